/*
 * A single scene-persistent MonoBehaviour holds game-wide settings and shared text data, and
 * offers static helpers for display and language values. Awake publishes the instance through the
 * static TotalMMMng field, sets the default thread cultures and records the screen size. Start
 * marks the title scene and schedules the title music. Update polls the screen size each frame and
 * raises OnChangedScreenSize when it changes. The static WorkingEventSystem and StartByContinue
 * properties read through TotalMMMng, so they only work after some Awake has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;

using UnityScreen = UnityEngine.Screen;
using UnityEngine;
using Debug = UnityEngine.Debug;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using TMPro;

public class TotalMMManager : MonoBehaviour
{

    public enum ENEMY_HP_BAR_DISPLAY_TYPE
    {
        FAD,
        ONLY_NOT_FULL,
        ALWAYS_TURN_ON,
        ALWAYS_TURN_OFF
    }


    [Tooltip("")]
    public GameObject NormalInputModule;

    [Tooltip("")]
    public GameObject RewiredInputModule;

    [SerializeField][Tooltip("")]
    protected GearTextData m_GearTextData;

    /// <summary>
    /// Assigned in Awake, so a later instance replaces the earlier one; before any Awake it is null
    /// and the static accessors throw NullReferenceException.
    /// </summary>
    public static TotalMMManager TotalMMMng;

    [SerializeField][Tooltip("")]
    protected TalentTextData m_TalentTextData;

    [SerializeField][Tooltip("")]
    protected CentralModuleTextData m_CentralModuleTextData;

    [SerializeField]
    protected EventSystem m_WorkingEventSystem;

    /// <summary>
    /// 是否透過  起始界面中的 "繼續遊戲"  進入狀態,  作為讀檔標準
    /// </summary>    
    protected bool m_StartByContinue = false;

    public string GameVersion = "";

    public string MidwaySaveVersion = "";


    //錯誤日誌需求
    public TMP_Text Lab_GameVersion;
    public GameObject EOSPre;

    //語言需求
    public enum GameBaseScene
    {
        TitleScene = 0,
        LoadingScene,
        MainLevel,
    }
    public enum LanguageOfGame
    {
        Chinese = 0,//中文
        English = 1,//英文
        Japanese = 2, //日文
        Italy = 3, //意大利文
        Spain = 4, //西班牙文
        Portugal = 5, //葡萄牙文
        Germany = 6, //德文
        France = 7,//法文
        SouthKorea = 8, //韓文
    }
    public GameBaseScene CurBaseScene;
    public LanguageOfGame GameLanguage;


    //其他參數與需求
    protected bool m_AbleCameraShake = true;

    [SerializeField]
    protected ENEMY_HP_BAR_DISPLAY_TYPE m_EnemyHPBarDisplayType = ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_ON;
    public ENEMY_HP_BAR_DISPLAY_TYPE LastHPDisplayType = ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_OFF;

    /// <summary>
    /// Raised from Update with no arguments, so subscribers must read Screen themselves for the new
    /// size.
    /// </summary>
    public System.Action OnChangedScreenSize;

    public GearTextData GearTextData
    {
        get
        {
            return m_GearTextData;
        }
    }

    public TalentTextData TalentTextData
    {
        get
        {
            return m_TalentTextData;
        }
    }

    public CentralModuleTextData CentralModuleTextData
    {
        get
        {
            return m_CentralModuleTextData;
        }
    }

    public static EventSystem WorkingEventSystem
    {
        get
        {
            return TotalMMMng.m_WorkingEventSystem;
        }
    }


    //是否透過  起始界面中的 "繼續遊戲" 進入狀態
    public static bool StartByContinue
    {
        get
        {
            return TotalMMMng.m_StartByContinue;
        }
        set
        {
            TotalMMMng.m_StartByContinue = value;
        }
    }

    public string GameLanguageCode
    {
        // ConvertToCode throws for values outside the enum, such as an integer 9 cast to
        // LanguageOfGame.
        get { return ConvertToCode(GameLanguage); }
    }


    public bool AbleCameraShake
    {
        get
        {
            return m_AbleCameraShake;
        }
        set
        {
            m_AbleCameraShake = value;
        }
    }


    private void Awake()
    {
        TotalMMMng = this;
        DontDestroyOnLoad(this.gameObject);//确保该对象在加载新场景时不被销毁

        // Threads whose culture is not set explicitly format and parse numbers and dates as zh-CN,
        // whatever the player's system locale is.
        CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("zh-CN");
        CultureInfo.DefaultThreadCurrentUICulture = new CultureInfo("zh-CN");

        // Seeding the stored size here keeps the first Update from raising the resize event unless
        // the size has really changed.
        m_lastScreenResolution.height = UnityEngine.Screen.height;
        m_lastScreenResolution.width = UnityEngine.Screen.width;
    }
    void Start()
    {

        TotalMMMng.CurBaseScene = GameBaseScene.TitleScene;
        // The coroutine waits 5.08 seconds and then calls AudioManager.AudioMngIns, which must
        // exist by then.
        StartCoroutine(DelyPlayTitleBGM());

    }

    public void SwitchLanguageByWindowsSystemLang()
    {
    }

    protected IEnumerator DelyPlayTitleBGM()
    {
        yield return new WaitForSeconds(5.08f);
        AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.Title, AudioManager.TypeOfBGMLinkUp.Immediately);
    }

    public ENEMY_HP_BAR_DISPLAY_TYPE EnemyHPBarDisplayType
    {
        get { return m_EnemyHPBarDisplayType; }
        set { m_EnemyHPBarDisplayType = value; }
    }

    public static void SetVSync(bool _isOn)
    {
        QualitySettings.vSyncCount = (_isOn) ? 1 : 0;
        // With vSync off, a target of -1 lets the platform choose the frame rate; with it on,
        // targetFrameRate is left as it was.
        if (QualitySettings.vSyncCount == 0)
            Application.targetFrameRate = -1;
    }

    public static string GetAspectRatio(int _width, int _height)
    {
        int _originalW = _width, _originalH = _height, _temp;

        // Euclid's algorithm leaves the greatest common divisor in _width, e.g. 1920x1080:
        // 1920%1080=840, 1080%840=240, 840%240=120, 240%120=0, giving 120.
        while (_height != 0)
        {
            _temp = _width % _height;
            _width = _height;
            _height = _temp;
        }

        // Both sides are divided by that divisor, so 1920x1080 becomes 16:9. A height of 0 skips
        // the loop and gives "1:0", while 0x0 divides by zero.
        string _result = string.Format("{0}:{1}", _originalW / _width, _originalH / _width);
        // Some reduced ratios are renamed to their common labels: 1680x1050 reduces to 8:5 and
        // becomes 16:10, and 2560x1080 (divisor 40) reduces to 64:27 and becomes 21:9.
        if (string.Equals(_result, "8:5"))
        {
            _result = "16:10";
        }
        else if (string.Equals(_result, "64:27"))
        {
            _result = "21:9";
        }

        return _result;
    }

    public static Resolution? ConvertStringToRes(string _str)
    {
        if (string.IsNullOrEmpty(_str))
        {
            return null;
        }

        // The match is unanchored and expects digits, a space, "x" and a space, so "1920 x 1080"
        // yields groups "1920" and "1080", while "1920x1080" does not match.
        Match match = Regex.Match(_str, "([0-9]*) x ([0-9]*)");
        if (!match.Success && match.Groups.Count != 0)
        {
            return null;
        }

        // Empty or oversized digit groups fail TryParse, so null is returned.
        if (int.TryParse(match.Groups[1].Value, out var _resultW) && int.TryParse(match.Groups[2].Value, out var _resultH))
        {
            // Only width and height are set; the other Resolution fields keep their defaults.
            return new Resolution()
            {
                width = _resultW,
                height = _resultH,
            };
        }

        return null;
    }

    /// <summary>
    /// Holds the last size seen, which Awake seeds and Update compares against each frame.
    /// </summary>
    private Resolution m_lastScreenResolution;

    //語言程式轉換
    public static string ConvertToCode(LanguageOfGame _language)
    {
        switch (_language)
        {
            case LanguageOfGame.Chinese:
                return "CN";
            case LanguageOfGame.English:
                return "EN";
            case LanguageOfGame.Japanese:
                return "JP";
            case LanguageOfGame.Italy:
                return "IT";
            case LanguageOfGame.Spain:
                return "ES";
            case LanguageOfGame.Portugal:
                // This is the only three-letter code, so lookups keyed by these codes must use
                // "POR".
                return "POR";
            case LanguageOfGame.Germany:
                return "DE";
            case LanguageOfGame.France:
                return "FR";

            case LanguageOfGame.SouthKorea:
                return "KO";

            default:
                throw new System.ArgumentOutOfRangeException(nameof(_language));
        }
    }

    private void Update()
    {
        if (UnityScreen.width != m_lastScreenResolution.width || UnityScreen.height != m_lastScreenResolution.height)
        {
            // The stored size is updated before invoking the event, so each change raises it once.
            m_lastScreenResolution.height = UnityScreen.height;
            m_lastScreenResolution.width = UnityScreen.width;
            OnChangedScreenSize?.Invoke();
        }
    }


}

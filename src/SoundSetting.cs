/*
 * Settings page for master, music and effect volume. Each Assign method clamps its value to 0–1,
 * writes it into AudioManager and shows it as a whole percentage. A selected SoundSelecter reports
 * itself through UpdateCurSelect, and while the page is enabled InputCheck turns
 * DPadLeft/DPadRight into VolDown/VolUp on that row. When m_HaveAnyChange is set, CheckCanDireQuit
 * asks through a confirm box before the page is left.
 */
using DG.Tweening;
using Rewired;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public class SoundSetting : BasicSettingPage
{
    [Header("文本")]
    [Tooltip("文本 总音量")]
    public Text TotalVolText;
    [Tooltip("文本 音乐音量")]
    public Text MusicVolText;
    [Tooltip("文本 音效音量")]
    public Text SEVolText;

    [Header("调整按钮")]
    [Tooltip("")]
    public SoundVolButton TotalVolButton_Low;

    [Tooltip("")]
    public SoundVolButton TotalVolButton_High;

    [Tooltip("")]
    public SoundVolButton MusicVolButton_Low;

    [Tooltip("")]
    public SoundVolButton MusicVolButton_High;

    [Tooltip("")]
    public SoundVolButton SEVolButton_Low;

    [Tooltip("")]
    public SoundVolButton SEVolButton_High;

    [Header("显示数值")]
    [Tooltip("")]
    public Text TotalVolValueTex;

    [Tooltip("")]
    public Text MusicVolValueTex;

    [Tooltip("")]
    public Text SEVolValueTex;

    [HideInInspector]
    public float TotalVolumeV;

    [HideInInspector]
    public float MusicVolumeV;
    [HideInInspector]
    public float SEVolumeV;

    /// <summary>
    /// Parent of the label texts, nudged by Dely after the layout has had a frame.
    /// </summary>
    private RectTransform m_rebuildTarget;
    /// <summary>
    /// Set by a language change so the next enable runs Dely again.
    /// </summary>
    private bool m_needUpdate = false;

    private Coroutine _inputCheckCoro;
    protected float m_PassedTime;
    /// <summary>
    /// True during the 0.1 s pause after a volume step.
    /// </summary>
    protected bool m_StartInputDely;
    /// <summary>
    /// Target of DPad steps; InputCheck needs a row to be selected before a direction is pressed.
    /// </summary>
    private SoundSelecter _curSelecter;

    private void Start()
    {

        m_rebuildTarget = TotalVolText.transform.parent.GetComponent<RectTransform>();

        TotalVolButton_Low.InitSoundVolButton(this);
        TotalVolButton_High.InitSoundVolButton(this);

        MusicVolButton_Low.InitSoundVolButton(this);
        MusicVolButton_High.InitSoundVolButton(this);

        SEVolButton_Low.InitSoundVolButton(this);
        SEVolButton_High.InitSoundVolButton(this);


        // Runs after the first frame, then the labels are filled and kept in sync with language
        // changes.
        StartCoroutine(Dely());

        UpdateUIText();
        UITextManager.Instance.OnLangChangeEvent += UpdateUIText;
    }

    private void OnDestroy()
    {
        UITextManager.Instance.OnLangChangeEvent -= UpdateUIText;
        StopAllCoroutines();
    }

    private void UpdateUIText()
    {
        m_needUpdate = true;
        TotalVolText.text = UITextManager.PM_Sec_SoundSetting_MasterVol;
        MusicVolText.text = UITextManager.PM_Sec_SoundSetting_BGMVol;
        SEVolText.text = UITextManager.PM_Sec_SoundSetting_SEVol;
    }

    public IEnumerator Dely()
    {
        yield return null;
        // Sets the label parent's local position to (0, 0.01, 0).
        m_rebuildTarget.localPosition = new Vector3(0f, 0.01f, 0f);
    }

    private void OnEnable()
    {
        m_HaveAnyChange = false;

        if (m_needUpdate)
        {
            StartCoroutine(Dely());
            m_needUpdate = false;
        }

        if (_inputCheckCoro == null)
        {
            _inputCheckCoro = StartCoroutine(InputCheck());
        }
    }

    private void OnDisable()
    {
        // 切换时也会刷新文本，避免刷新错误导致坐标偏离
        if (m_needUpdate)
        {
            // With a language change pending, stops every coroutine, including a pending Dely.
            StopAllCoroutines();
        }

        // InputCheck is stopped and its handle cleared in every case, so OnEnable starts a fresh
        // one.
        if(_inputCheckCoro != null)
        {
            StopCoroutine(_inputCheckCoro);
            _inputCheckCoro = null;
        }
    }

    public override void UpdateSettingByFile(MMArchiveData.GameSettingData data)
    {
        AssignTotalVolume(data.TotalVolume);
        AssignMusicVolume(data.MusicVolume);
        AssignSEVolume(data.SEVolume);
    }

    protected string TransformString(float value)
    {
        // Truncates toward zero: 0.999 shows "99%", 0.5 shows "50%".
        return string.Format("{0}%", ((int)(value * 100f)).ToString());
    }

    public void AssignTotalVolume(float value)
    {
        // Clamps to 0–1: 1.2 becomes 1 and shows "100%", -0.1 becomes 0.
        TotalVolumeV = value;
        if (TotalVolumeV > 1f)
        {
            TotalVolumeV = 1f;
        }
        if (TotalVolumeV < 0f)
        {
            TotalVolumeV = 0f;
        }
        AudioManager.GlobalVolRate = TotalVolumeV;
        TotalVolValueTex.text = TransformString(TotalVolumeV);
    }

    public void AssignMusicVolume(float value)
    {
        MusicVolumeV = value;
        if (MusicVolumeV > 1f)
        {
            MusicVolumeV = 1f;
        }
        if (MusicVolumeV < 0f)
        {
            MusicVolumeV = 0f;
        }

        // Same clamp as master volume, applied to the music rate.
        AudioManager.BGMVolRate = MusicVolumeV;
        MusicVolValueTex.text = TransformString(MusicVolumeV);
    }

    public void AssignSEVolume(float value)
    {
        SEVolumeV = value;
        if (SEVolumeV > 1f)
        {
            SEVolumeV = 1f;
        }
        if (SEVolumeV < 0f)
        {
            SEVolumeV = 0f;
        }

        // Same clamp, applied to the sound effect rate.
        AudioManager.SEVolRate = SEVolumeV;
        SEVolValueTex.text = TransformString(SEVolumeV);
    }

    public override void ConfirmChange()
    {
        m_HaveAnyChange = false;
    }

    public override void GiveUpChange()
    {
        m_HaveAnyChange = false;
    }

    public override void UseDefValue()
    {
        // Defaults are master 1, music 0.5, effects 1; the flag is cleared so no prompt follows.
        AssignTotalVolume(1f);
        AssignMusicVolume(0.5f);
        AssignSEVolume(1f);
        m_HaveAnyChange = false;
    }

    public override bool CheckCanDireQuit(bool isExitCheck)
    {
        if(!m_HaveAnyChange)
        {
            return true;
        }

        // Returns false after showing the box; its buttons finish the navigation themselves.
        UIConfirmBox curConfirmBox = TotalSettingMenu.ShowOutConfirBox(UITextManager.PM_Sec_IfComfirmChange);
        // Left confirms and right gives up; both then close the box, leave settings on an exit
        // check or go to the next page otherwise, and clear the box's handlers.
        curConfirmBox.LeftButton.MyButtonComp.onClick.AddListener(() =>
        {
            ConfirmChange();
            TotalSettingMenu.CloseConfirBox();
            if (isExitCheck)
            {
                TotalSettingMenu.CheckBackToPauseMenuOrLeaveSettingMenu();

            }
            else
            {
                TotalSettingMenu.JumpToNextPage();
            }
            curConfirmBox.ClearAllEvent();
        });
        curConfirmBox.RightButton.MyButtonComp.onClick.AddListener(() =>
        {
            GiveUpChange();
            TotalSettingMenu.CloseConfirBox();
            if (isExitCheck)
            {
                TotalSettingMenu.CheckBackToPauseMenuOrLeaveSettingMenu();
            }
            else
            {
                TotalSettingMenu.JumpToNextPage();
            }
            curConfirmBox.ClearAllEvent();
        });
        return false;
    }

    /// <summary>
    /// Checks left before right, so holding both only lowers. Held input steps on one frame, waits
    /// about 0.1 s of unscaled time, then steps again one frame after the pause ends.
    /// </summary>
    protected System.Collections.IEnumerator InputCheck()
    {
        m_PassedTime = 0f;
        while (true)
        {
            if (!m_StartInputDely)
            {
                // DPadRight与左摇杆向右Input Action对应
                // DPadLeft与左摇杆向左Input Action对应
                if (InputManager.GetButton("DPadLeft"))
                {
                    _curSelecter.VolDown();
                    m_StartInputDely = true;
                }
                else if (InputManager.GetButton("DPadRight"))
                {
                    _curSelecter.VolUp();
                    m_StartInputDely = true;
                }
            }
            else
            {
                m_PassedTime += Time.unscaledDeltaTime;
                if (m_PassedTime >= 0.1f)
                {
                    m_StartInputDely = false;
                    m_PassedTime = 0f;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Called from SoundSelecter.OnSelect.
    /// </summary>
    public void UpdateCurSelect(SoundSelecter ss)
    {
        _curSelecter = ss;
    }

    /// <summary>
    /// Leaving is always allowed here; unsaved-change prompts come from CheckCanDireQuit.
    /// </summary>
    public override bool AbleToQuitThisPage()
    {
        return true;
    }
}

/*
 * Runs the display settings page for full screen, vertical sync and resolution. Awake builds the
 * resolution list from the screen's supported modes plus extras read from setting.ini. OnEnable
 * shows the current screen state in the controls. Edits only set the change flag through
 * MarkChanged, and ConfirmChange applies them only when that flag is set. UpdateSettingByFile
 * applies saved values immediately.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GraphSetting : BasicSettingPage
{
    public Toggle ToggleFullScreen;
    public Toggle ToggleVSync;
    public Dropdown ResolutionSelector;
    [SerializeField] private Text m_fullScreenText;
    [SerializeField] private Text m_vSyncText;
    [SerializeField] private Text m_resolutionsText;

    private void Awake() 
    {
        // Built in Awake, which runs before OnEnable, so SelectResolution has options to search.
        RefreshResolutionOptions(Screen.resolutions.ToList());
    }

    private void Start()
    {
        OnLangChange();
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;

        ToggleFullScreen.onValueChanged.AddListener(MarkChanged<bool>);
        ToggleVSync.onValueChanged.AddListener(MarkChanged<bool>);
        ResolutionSelector.onValueChanged.AddListener(MarkChanged<int>);
    }

    private void OnEnable()
    {
        base.m_HaveAnyChange = false;
        var TMMng = TotalMMManager.TotalMMMng;
        
        ToggleFullScreen.isOn = Screen.fullScreen;
        // Only a vSyncCount of exactly 1 shows as on.
        ToggleVSync.isOn = QualitySettings.vSyncCount == 1;


        SelectResolution(string.Format("{0} x {1}", Screen.width, Screen.height));
    }
    private void RefreshResolutionOptions(List<Resolution> _resList)
    {
        var iniValues = GetIniFileResolutionOptions();
        if (iniValues != null)
        {
            _resList.AddRange(iniValues);
        }

        // New Resolution values keep only width and height, so Distinct merges modes that differ
        // in refresh rate. For example, 1920x1080 at 60 Hz and at 144 Hz become one "1920 x 1080".
        // The stable sort keeps list order for equal widths.
        var Filtered = _resList.Select(res => new Resolution { width = res.width, height = res.height }).Distinct().OrderBy(n => n.width);

        ResolutionSelector.ClearOptions();
        List<string> TempStringList = new List<string>();
        foreach (var item in Filtered)
        {
            TempStringList.Add(string.Format("{0} x {1}", item.width, item.height));
        }
        ResolutionSelector.AddOptions(TempStringList);
    }

    /// <summary>
    /// Reads AdditionalResolution in the GraphSetting section of dataPath/setting.ini as
    /// comma-separated entries. For example, "1280x720,bad,1600 X 900" yields two resolutions,
    /// since IgnoreCase accepts X. Entries that fail the regex or overflow int are skipped. A
    /// missing file, an empty value or any exception gives null, meaning no extras.
    /// </summary>
    private ICollection<Resolution> GetIniFileResolutionOptions()
    {
        try
        {
            var iniFilePath = Application.dataPath + "/setting.ini";
            if (!IOHelper.IsFileExists(iniFilePath))
            {
                return null;
            }
            var iniParser = new IniParser.FileIniDataParser();
            var iniData = iniParser.ReadFile(iniFilePath);
            if (iniData == null)
            {
                return null;
            }
            var values = iniData["GraphSetting"]["AdditionalResolution"];
            if (string.IsNullOrEmpty(values))
            {
                return null;
            }

            var additionalResolution = new List<Resolution>();
            var resoList = values.Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            var pattern = @"(\d+)\s*x\s*(\d+)\s*";
            var r = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.Multiline | System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            foreach (var resoStr in resoList)
            {
                System.Text.RegularExpressions.Match m = r.Match(resoStr);
                if (m.Success && m.Groups.Count == 3)
                {
                    if (int.TryParse(m.Groups[1].Value, out int width) && int.TryParse(m.Groups[2].Value, out int height))
                    {
                        additionalResolution.Add(new Resolution
                        {
                            width = width,
                            height = height
                        });
                    }
                }
            }

            return additionalResolution;
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The last matching option wins because the loop does not break. With no match, index 0, the
    /// narrowest width, is chosen.
    /// </summary>
    private void SelectResolution(string _resString)
    {
        int? ind = null;
        for (int i = 0; i < ResolutionSelector.options.Count; i++)
        {
            if (ResolutionSelector.options[i].text == _resString)
            {
                ind = i;
            }
        }
        if (ind != null)
        {
            ResolutionSelector.value = (int)ind;
        }
        else
        {
            ResolutionSelector.value = 0;
        }
    }

    void OnLangChange()
    {
        m_fullScreenText.text = UITextManager.PM_Sec_GraphSetting_FullScreen?? "N/a";
        m_vSyncText.text = UITextManager.PM_Sec_GraphSetting_VSync?? "N/a";
        m_resolutionsText.text = UITextManager.PM_Sec_GraphSetting_Resolution?? "N/a";
    }

    private void OnDestroy()
    {
        UITextManager.Instance.OnLangChangeEvent -= OnLangChange;
    }

    public override void UseDefValue()
    {
        ToggleFullScreen.isOn = Screen.fullScreen;
        ToggleVSync.isOn = QualitySettings.vSyncCount == 1;
    }

    public override void ConfirmChange()
    {
        if (!base.m_HaveAnyChange)
        {
            return;
        }
        base.m_HaveAnyChange = false;

        TotalMMManager.SetVSync(ToggleVSync.isOn);
        
        // Option text is "W x H", the format built in RefreshResolutionOptions. A null result
        // skips the call, and full screen is applied only through SetResolution.
        var newRes = TotalMMManager.ConvertStringToRes(ResolutionSelector.options[ResolutionSelector.value].text);
        if (newRes != null)
        {
            Screen.SetResolution(newRes.Value.width, newRes.Value.height, ToggleFullScreen.isOn);
        }
    }

    public override void GiveUpChange()
    {
        base.m_HaveAnyChange = false;
    }

    public override bool CheckCanDireQuit(bool isExitCheck)
    {
        return true;
    }

    public override void UpdateSettingByFile(MMArchiveData.GameSettingData data)
    {
        base.UpdateSettingByFile(data);
        // The VSync toggle is not updated here; the setting goes straight to
        // TotalMMManager.SetVSync.
        ToggleFullScreen.isOn = data.IfFullScreen;
        TotalMMManager.SetVSync(data.IfVSync);
        SelectResolution(data.ResolutionStr);
        var newRes = TotalMMManager.ConvertStringToRes(data.ResolutionStr);
        if (newRes != null)
        {
            Screen.SetResolution(newRes.Value.width, newRes.Value.height, ToggleFullScreen.isOn);
        }
    }

    public override bool AbleToQuitThisPage()
    {
        return true;
    }
    
    private void MarkChanged<T>(T value)
    {
        m_HaveAnyChange = true;
    }
}

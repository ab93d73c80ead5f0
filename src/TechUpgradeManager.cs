/*
 * Runs the style unlock panel and tracks which central-module style is active. InitTechUpgrade
 * builds one button per entry in the central module cost table, makes sure the default style is
 * unlocked, unlocks the buttons listed in UnlockedStyleList and marks the working style. The
 * buttons call back through IStyleUnlock for unlocking, hover text, progress and selection, and
 * each persistent change saves the archive. Opening the panel blocks player actions and enters a
 * UI module; Cancel or Start closes it and fires OnClosePanel once. ExecuteTech applies the
 * enhancement prefab named after the working style, and DismissTech reverts it.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 机体风格（中央模块）升级：解锁面板、当前生效风格、进入地牢时执行风格强化
/// </summary>
public class TechUpgradeManager : MonoBehaviour, IStyleUnlock, IUIModuleSwitcher
{
    /// <summary>
    /// Set in Awake; a second manager would overwrite it.
    /// </summary>
    public static TechUpgradeManager TechUpgradeManagerIns;

    [Tooltip("解锁面板")] public GameObject UnlockPanel;
    [Tooltip("风格按钮父节点")] public Transform StyleBoxRoot;
    [Tooltip("风格按钮预制体")] public BtnStyleUpgrade StyleBoxPre;
    [Tooltip("解锁进度条")] public Image Img_UnlockProcess;
    [Tooltip("风格名")] public TMP_Text Lab_StyleName;
    [Tooltip("风格描述")] public TMP_Text Lab_StyleDesc;
    [Tooltip("风格强化预制体路径(Resources)")] public string CommonLEPath = "GamePlayComponents/LevelEnhancement/";

    /// <summary>
    /// ID of the active style; left empty until InitTechUpgrade or a style change fills it.
    /// </summary>
    [HideInInspector] public string CurWorkingStyle = "";
    /// <summary>
    /// IDs of unlocked styles; UnlockIt and LockIt change it and then save the archive.
    /// </summary>
    [HideInInspector] public List<string> UnlockedStyleList = new List<string>();
    public event Action OnClosePanel;

    protected const string m_DefStyle = "1000";
    protected List<BtnStyleUpgrade> m_StyleBoxList = new List<BtnStyleUpgrade>();
    /// <summary>
    /// Kept so DismissTech can Unapply the same enhancement that ExecuteTech applied.
    /// </summary>
    protected LevelEnhancement m_ExecutedTech;
    protected bool m_IsOpen;

    private void Awake()
    {
        TechUpgradeManagerIns = this;
    }

    private void Update()
    {
        // Input closes the panel only while it is open.
        if (m_IsOpen && (InputManager.GetButtonDown("Cancel") || InputManager.GetButtonDown("Start")))
        {
            ClosePanel();
        }
    }

    /// <summary>
    /// 按中央模块价格表生成风格按钮，已解锁的直接解锁
    /// </summary>
    public void InitTechUpgrade()
    {
        if (!UnlockedStyleList.Contains(m_DefStyle))
        {
            UnlockedStyleList.Add(m_DefStyle);
        }
        // Buttons are built only on the first successful call; later calls reuse m_StyleBoxList
        // and only refresh the unlock and working states.
        if (m_StyleBoxList.Count == 0 && StyleBoxPre && StyleBoxRoot && TechUpgradeUIData.InsTechData != null)
        {
            foreach (var _pair in TechUpgradeUIData.InsTechData.CentralModuleCostDic)
            {
                var _box = Instantiate(StyleBoxPre.gameObject, StyleBoxRoot).GetComponent<BtnStyleUpgrade>();
                _box.InitBox(_pair.Key, this, _pair.Value, IconManager.GetStyleIcon(_pair.Key, true));
                m_StyleBoxList.Add(_box);
            }
        }
        foreach (BtnStyleUpgrade _box in m_StyleBoxList)
        {
            // The UnlockComplete check keeps an already unlocked button from being unlocked again.
            if (UnlockedStyleList.Contains(_box.StrID) && !_box.UnlockComplete)
            {
                _box.DirectUnlock();
            }
        }
        // An empty working style falls back to the default style.
        DirChangeWorkingStyle(string.IsNullOrEmpty(CurWorkingStyle) ? m_DefStyle : CurWorkingStyle);
        if (UnlockPanel)
        {
            UnlockPanel.SetActive(false);
        }
    }

    public void OpenUnlockPanel()
    {
        if (UnlockPanel)
        {
            UnlockPanel.SetActive(true);
        }
        m_IsOpen = true;
        // Player actions are blocked with this object as the source; ClosePanel lifts the block
        // using the same source.
        MainLevelScene.Instance.TogglePlayerActionPermit(false, gameObject);
        UIManager.UIMInstance.EnterNewModule(this);
    }

    protected void ClosePanel()
    {
        m_IsOpen = false;
        if (UnlockPanel)
        {
            UnlockPanel.SetActive(false);
        }
        UIManager.UIMInstance.LeaveCurModule(this);
        MainLevelScene.Instance.TogglePlayerActionPermit(true, gameObject);
        //重生后打开面板时，场景的操作屏蔽在关闭面板时解除
        MainLevelScene.Instance.TogglePlayerActionPermit(true, MainLevelScene.Instance.gameObject);
        // The event is copied and cleared before it is invoked, so each subscriber runs once and a
        // handler that resubscribes waits for the next close.
        Action _onClose = OnClosePanel;
        OnClosePanel = null;
        _onClose?.Invoke();
    }

    /// <summary>
    /// 直接切换生效风格
    /// </summary>
    public void DirChangeWorkingStyle(string _styleID)
    {
        // Null becomes empty; then no button matches, and every button is set to not working.
        CurWorkingStyle = _styleID ?? "";
        foreach (BtnStyleUpgrade _box in m_StyleBoxList)
        {
            if (_box.StrID == CurWorkingStyle)
            {
                _box.EnterWorking();
            }
            else
            {
                _box.CancelWorking();
            }
        }
    }

    /// <summary>
    /// 进入地牢：应用当前风格的强化
    /// </summary>
    public void ExecuteTech()
    {
        // The previous enhancement is undone first, so re-entering applies only the current style.
        DismissTech();
        // The path is CommonLEPath followed by the style ID.
        GameObject _pre = Resources.Load<GameObject>(CommonLEPath + CurWorkingStyle);
        // A missing prefab or component leaves m_ExecutedTech null, and nothing is applied.
        m_ExecutedTech = _pre ? _pre.GetComponent<GamePlayEnhancement>() : null;
        if (m_ExecutedTech)
        {
            m_ExecutedTech.Apply();
        }
    }

    /// <summary>
    /// 回到出生点：撤销风格强化
    /// </summary>
    public void DismissTech()
    {
        if (m_ExecutedTech)
        {
            m_ExecutedTech.Unapply();
        }
        m_ExecutedTech = null;
    }

    #region IStyleUnlock
    public void UnlockIt(BtnStyleUpgrade box)
    {
        // An already unlocked ID is not added again and does not trigger a save.
        if (!UnlockedStyleList.Contains(box.StrID))
        {
            UnlockedStyleList.Add(box.StrID);
            MMArchiveManager.ArchiveMngIns.SaveArchive();
        }
    }

    public void LockIt(BtnStyleUpgrade box)
    {
        // Removing an ID that is not listed does nothing, but the button is still set to Locked
        // and the archive is still saved.
        UnlockedStyleList.Remove(box.StrID);
        box.SetLockState(BtnStyleUpgrade.StateOfUnlock.Locked);
        MMArchiveManager.ArchiveMngIns.SaveArchive();
    }

    public void OnPEnter(BtnStyleUpgrade box)
    {
        var _data = TechUpgradeUIData.InsTechData?.CentralModuleData;
        if (_data == null || !_data.ContainsKey(box.StrID))
        {
            return;
        }
        // The language index is clamped into the array; with 2 entries and language 5, index 1 is
        // used.
        var _text = _data[box.StrID][Mathf.Clamp((int)TotalMMManager.TotalMMMng.GameLanguage, 0, _data[box.StrID].Length - 1)];
        if (Lab_StyleName)
        {
            Lab_StyleName.text = _text.Name;
        }
        if (Lab_StyleDesc)
        {
            Lab_StyleDesc.text = _text.Description;
        }
    }

    public void OnPExit(BtnStyleUpgrade box)
    {
        if (Lab_StyleName)
        {
            Lab_StyleName.text = "";
        }
        if (Lab_StyleDesc)
        {
            Lab_StyleDesc.text = "";
        }
    }

    /// <summary>
    /// Releasing confirm or cancel resets the progress bar to empty.
    /// </summary>
    public void ConfirmBtnUp()
    {
        UpdateUnlockProcess(0f);
    }

    public void CancelBtnUp()
    {
        UpdateUnlockProcess(0f);
    }

    public void UpdateUnlockProcess(float fillamount)
    {
        if (Img_UnlockProcess)
        {
            Img_UnlockProcess.fillAmount = fillamount;
        }
    }

    /// <summary>
    /// Locking progress is shown on the same bar as unlocking.
    /// </summary>
    public void UpdateLockProcess(float fillAmout)
    {
        UpdateUnlockProcess(fillAmout);
    }

    public void ChangeWorkingStyle(BtnStyleUpgrade target)
    {
        DirChangeWorkingStyle(target.StrID);
        // The save happens here rather than in DirChangeWorkingStyle, so the call from
        // InitTechUpgrade does not save.
        MMArchiveManager.ArchiveMngIns.SaveArchive();
    }
    #endregion

    #region IUIModuleSwitcher
    public string GetName()
    {
        return gameObject.name;
    }

    public void OnLeaveThisModule()
    {
    }

    public void OnEnterThisModule()
    {
        // With controller input, the first button receives focus when the module is entered.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            ChangeToControllerMode(true);
        }
    }

    public void ChangeToControllerMode(bool activeModule)
    {
        // If no buttons were built, the selection is left unchanged.
        if (m_StyleBoxList.Count > 0)
        {
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(m_StyleBoxList[0].gameObject);
        }
    }

    public void ChangeToKeyboradNMouseMode(bool activeModule)
    {
        // Keyboard and mouse mode clears the focus.
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
    }
    #endregion
}

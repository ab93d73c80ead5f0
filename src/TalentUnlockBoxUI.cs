/*
 * Talent cell in the unlock panel: holding confirm on a locked cell fills the info box's install
 * bar over HoldKeyTimeForUnlock and, when it is full, unlocks the talent through
 * TalentPoolManager, plays the unlock animation and spends UnlockCost of HammondEmblem. A click
 * only records that the press began here; the per-frame down hook does the work and the up hook
 * stops the process sound. While a hold is in progress input gear switching is turned off and
 * restored on release. InitPAbBoxData fills the icons and takes the price from CurrencyMng.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PathologicalGames;


/// <summary>
/// 天赋解锁框体
/// </summary>
public class TalentUnlockBoxUI : BasicTalentPAbBoxUI
{

    #region UI 相关
    [Header("天赋解锁框体")]
    [Tooltip("解锁后图片")] public Image UnlockedImage;

    [Tooltip("解锁动画")] public BoxUIAnimEvent UnlockAnim;


    /// <summary>
    /// Replaced in InitPAbBoxData by CurrencyMng's price for RelativePAbID.
    /// </summary>
    public int UnlockCost = 10;
    [Tooltip("")] public int CostEachLv = 0;

    [Tooltip("选择状态下边框图片")] public GameObject OnSelectImg;

    /// <summary>
    /// Seconds of unscaled holding needed to unlock; not shown in the Inspector.
    /// </summary>
    protected float HoldKeyTimeForUnlock = 1f;  //长按触发时长
    [HideInInspector] public RectTransform RectTran;

    protected SoundEffectObj m_SEUnlockProcess;

    protected override void Start()
    {
        base.Start();

        // Cached once in Start; the as cast yields null if the transform is not a RectTransform.
        RectTran = transform as RectTransform;
    }

    /// <summary>
    /// 刷新时的处理
    /// </summary>
    /// <param name="pool"></param>
    public override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);
        OnSelectImg.SetActive(false);
    }


    public bool IfMachineLabCanWork() {
        return true; 
    }


    public override void InitPAbBoxData()
    {
        base.InitPAbBoxData();
        // The hover and chosen images reuse the talent icon, each only when assigned.
        image.sprite = IconManager.GetPAbIcon(RelativePAbID);
        if (ImageOnPEnter)
        {
            ImageOnPEnter.sprite = image.sprite;
        }
        if (ImageOnChosen)
        {
            ImageOnChosen.sprite = image.sprite;
        }

        UnlockCost = CurrencyMng.CurrencyMngIns.GetTalentUnlockPrice(RelativePAbID);
    }

    /// <summary>
    /// Only marks the press origin; a click never unlocks or changes anything else.
    /// </summary>
    public override void PointerFunc_ConfirmButtonClick()
    {
        m_ClickFromHere = true;
    }


    public override void PointerFunc_ConfirmButtonDown()
    {
        if (!m_ClickFromHere)
            return;
        // Progress only on locked cells, only for presses begun here, and not once the bar is
        // full.
        if (UnlockState != StateOfUnlock.Locked)
            return;

        if(HoldActionPassedTime >= HoldKeyTimeForUnlock)
        {
            return;
        }

        if (!CheckIfEnoughCurrency(true))
            return;

        // Input gear switching stays blocked while the hold runs and is turned back on in
        // ConfirmButtonUp.
        InputManager.AbleToChangeInputGearType = false;
        if (!m_SEUnlockProcess)
            m_SEUnlockProcess = AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.UIProcessBar);
        // Example: 0.3 s held of the 1 s needed sets the bar to 0.3.
        HoldActionPassedTime += Time.unscaledDeltaTime;
        TalentPoolManager.PAbInfoBox.KeepInstallBarGrow(HoldActionPassedTime / HoldKeyTimeForUnlock);

        if (HoldActionPassedTime >= HoldKeyTimeForUnlock)
        {
            // Clamps to exactly one full bar, then unlocks.
            HoldActionPassedTime = HoldKeyTimeForUnlock;
            UnlockTheTalent();
            if (m_SEUnlockProcess)
            {
                m_SEUnlockProcess.StopAndDespawnSFX();
                m_SEUnlockProcess = null;
            }
        }
    }

    public override void PointerFunc_ConfirmButtonUp()
    {
        base.PointerFunc_ConfirmButtonUp();
        if (m_SEUnlockProcess)
        {
            m_SEUnlockProcess.StopAndDespawnSFX();
            m_SEUnlockProcess = null;
        }
        InputManager.AbleToChangeInputGearType = true;
    }

    public override void UpdatePAbInfoBoxByCurSituation()
    {
        FillStringIntoPAbInfoBox();
        // Shows UnlockCost in the info box next to the talent text.
        TalentPoolManager.PAbInfoBox.UpdateCostCurrencyInfo(UnlockCost, true);
    }



    /// <summary>
    /// Shows UnlockedImage while locked and hides it once unlocked.
    /// </summary>
    public void SetLockState(StateOfUnlock state)
    {
        UnlockState = state;
        switch (state)
        {
            case StateOfUnlock.Locked:
                UnlockedImage.gameObject.SetActive(true);

                break;
            case StateOfUnlock.Unlocked:
                UnlockedImage.gameObject.SetActive(false);
                break;
        }
    }

    protected void UnlockTheTalent()
    {
        // Records the unlock in TalentPoolManager, switches state, shows the animation that hides
        // itself when it recycles, spends HammondEmblem, then resets the press.
        TalentPoolManager.UnlockATalent(RelativePAbID);
        SetLockState(StateOfUnlock.Unlocked);
        UnlockAnim.gameObject.SetActive(true);
        UnlockAnim.OnRecycleEvent += delegate () { UnlockAnim.gameObject.SetActive(false); };
        CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.HammondEmblem, UnlockCost);
        PointerFunc_ConfirmButtonUp();
    }



    #endregion UI 相关
    #region

    protected bool CheckIfEnoughCurrency(bool displayTip)
    {
        bool canUnlock = CurrencyMng.CurrencyMngIns.CheckHasEnoughCurreny(CurrencyMng.TypeOfCurrency.HammondEmblem, UnlockCost);
        if (displayTip)
        {
            // A tip already on screen suppresses both the new tip and the press reset, but false
            // is still returned so no progress is added.
            if (!canUnlock && !UIManager.UIMInstance.IsTipsShowing)
            {
                UIManager.UIMInstance.ShowCustomTip(UITextManager.NoEnoughCash);
                PointerFunc_ConfirmButtonUp(); //不计入计时
            }
        }
        return canUnlock;
    }

    #endregion

    protected override void OnDisable()
    {
        base.OnDisable();
        // Disabling hides the unlock animation and selection frame and stops the process sound.
        UnlockAnim.gameObject.SetActive(false);
        OnSelectImg.SetActive(false);
        if (m_SEUnlockProcess)
        {
            m_SEUnlockProcess.StopAndDespawnSFX();
            m_SEUnlockProcess = null;
        }
    }

    public override bool DetailPanelPer()
    {
        return MachineLabUI.Instance.TalentPoolManager.CurTalentUnlockPanel.ShowDetailPanel;
    }

    public override void PointerFunc_PEnter()
    {
        base.PointerFunc_PEnter();
        // The selection frame follows hover and selection enter and exit.
        OnSelectImg.SetActive(true);
    }

    public override void PointerFunc_PExit()
    {
        base.PointerFunc_PExit();
        OnSelectImg.SetActive(false);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.None)
            return;

        base.OnSelect(eventData);
        // After the base selection runs, tells the unlock panel which cell is now selected;
        // skipped when no input equipment is active.
        MachineLabUI.Instance.TalentPoolManager.CurTalentUnlockPanel.OnSelectCellChange(this);
    }

}

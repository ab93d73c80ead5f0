/*
 * A confirmation dialog for a talent passive-ability box. InitComfirmBox records the target box,
 * the action and the content kind, and sets the prompt text. EnterThisBox then registers the
 * dialog as the current UI module and turns MachineLabUI action permission off. Confirming, by
 * button or submit, can first unload shields from the player and refund synthetic metal, then
 * performs the recorded action on the target box. Rejecting only closes that box's info panel, and
 * both paths restore permission and leave the module. Controller tips are shown, and the dialog
 * selected, when controller input is active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ConfirmActionTalentBox : BasicConfirmBox, ISubmitHandler, ICancelHandler, ISelectHandler, IUIModuleSwitcher
{
    [Tooltip("手柄用按键交互提示")]
    public GameObject[] ControllerTipsList;
    /// <summary>
    /// Chooses the prompt text in InitComfirmBox; of the three kinds, only NeedToUnloadShield also
    /// changes what ConfirmFunc does.
    /// </summary>
    public enum TypeOfContent
    {
        NormalConfirm,
        NeedToUnloadShield,
        NeedToChangeE
    }
    [HideInInspector]
    public TypeOfContent ConfirmContentType;
    protected TalentPAbPoolManager m_TalentManager;
    protected BasicTalentPAbBoxUI relativePAbBox;
    /// <summary>
    /// 记录对应词条执行的行为
    /// </summary>
    protected BasicTalentPAbBoxUI.TypeOfAction CurActionType;
    /// <summary>
    /// Reset to 0 on every InitComfirmBox call and filled from the target box only in
    /// NeedToUnloadShield mode.
    /// </summary>
    protected int ShieldNumNeedToUnload;

    protected override void Start()
    {
        base.Start();
        m_TalentManager = MachineLabUI.Instance.TalentPoolManager;
        UpdateUIText();
        // The first UpdateUIText call sets the labels now, and the subscription keeps them in step
        // with later language switches.
        UITextManager.Instance.OnLangChangeEvent += UpdateUIText;
    }
    private void UpdateUIText()
    {
        // Both the normal and the pointer-enter label are set, so the hovered text matches the
        // current language too.
        ConfirmButton.RelText.text = ConfirmButton.RelTextOnPEnter.text = UITextManager.Confirm;
        RejectButton.RelText.text = RejectButton.RelTextOnPEnter.text = UITextManager.Cancel;
    }

    /// <summary>
    /// 进入改模块
    /// </summary>
    public override void EnterThisBox()
    {
        // Registering with UIManager lets LeaveCurModule in ConfirmFunc or RejectFunc step back
        // out. Until one of those runs, ToggleActPermission(false) keeps other machine-lab actions
        // locked.
        UIManager.UIMInstance.EnterNewModule(this);
        base.EnterThisBox();
        MachineLabUI.Instance.ToggleActPermission(false, gameObject);
    }


    /// <summary>
    /// 配置该确认框类型
    /// </summary>
    /// <param name="PAbBox"></param>
    /// <param name="actionType"></param>
    /// <param name="confirmType"></param>
    public void InitComfirmBox(BasicTalentPAbBoxUI PAbBox, BasicTalentPAbBoxUI.TypeOfAction actionType, TypeOfContent confirmType)
    {
        // Must run before the dialog is confirmed or rejected, since both of those dereference
        // relativePAbBox.
        this.relativePAbBox = PAbBox;
        CurActionType = actionType;
        ConfirmContentType = confirmType;
        ShieldNumNeedToUnload = 0;
        switch (ConfirmContentType)
        {
            case TypeOfContent.NormalConfirm:
                TipText.text = UITextManager.Confirm2RemoveEffect;
                break;
            case TypeOfContent.NeedToUnloadShield:
                ShieldNumNeedToUnload = relativePAbBox.ShieldWillUnloadWhenChangeCW;
                // The count is joined with non-breaking spaces around the colon; a count of 3
                // appends " : 3", which cannot wrap there.
                TipText.text = UITextManager.ActionCauseOWNeedUnloadAP + "\u00A0:\u00A0" + ShieldNumNeedToUnload.ToString();
                break;
            case TypeOfContent.NeedToChangeE:
                TipText.text = UITextManager.ActionCauseOWNeedRbEquip;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 执行确认操作
    /// </summary>
    public override void ConfirmFunc()
    {
        // Permission is restored before the action runs and before the module is left.
        MachineLabUI.Instance.ToggleActPermission(true, gameObject);
        if (ConfirmContentType == TypeOfContent.NeedToUnloadShield)
        {
            // Shields are taken off the player and paid back as synthetic metal at
            // Param_ShieldToSM per shield; 3 shields at a rate of 50 give 150.
            MainLevelScene.PlayerSc.UnloadShield(ShieldNumNeedToUnload);
            CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal, ShieldNumNeedToUnload * CurrencyMng.CurrencyMngIns.Param_ShieldToSM);
        }
        // LevelUp and LevelDown pass the neighbouring level to UpdateMyPAbToLvEffect, so level 2
        // becomes 3 or 1.
        switch (CurActionType)
        {
            case BasicTalentPAbBoxUI.TypeOfAction.Install:
                relativePAbBox.InstallMyPAbToPlayer();
                break;
            case BasicTalentPAbBoxUI.TypeOfAction.Uninstall:
                relativePAbBox.UninstallMyPAbFromPlayer();
                break;
            case BasicTalentPAbBoxUI.TypeOfAction.LevelUp:
                relativePAbBox.UpdateMyPAbToLvEffect(relativePAbBox.CurPAbLevel + 1);
                break;
            case BasicTalentPAbBoxUI.TypeOfAction.LevelDown:
                relativePAbBox.UpdateMyPAbToLvEffect(relativePAbBox.CurPAbLevel - 1);
                break;
            default:
                break;
        }
        UIManager.UIMInstance.LeaveCurModule();
    }

    /// <summary>
    /// 执行拒绝操作
    /// </summary>
    public override void RejectFunc()
    {
        MachineLabUI.Instance.ToggleActPermission(true, gameObject);
        // Rejecting performs no action on the player and only closes the target box's info panel.
        relativePAbBox.TogglePAbInfoBox(false);
        UIManager.UIMInstance.LeaveCurModule();
    }

    /// <summary>
    /// A submit from the event system takes the same path as the confirm button and then also hides
    /// the complex tip box.
    /// </summary>
    public void OnSubmit(BaseEventData eventData)
    {
        ConfirmFunc();
        UIManager.UIMInstance.ToggleComplexTipBoxUI(this, false);
    }

    public void OnCancel(BaseEventData eventData)
    {
        RejectFunc();
        UIManager.UIMInstance.ToggleComplexTipBoxUI(this, false);
    }

    /// <summary>
    /// A controller user gets the tips and an immediate selection, so that submit and cancel events
    /// reach this object. Keyboard-and-mouse users get the tips hidden.
    /// </summary>
    void IUIModuleSwitcher.OnEnterThisModule()
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
        {
            ToggleTips(true);
            Select();
        }
        else
        {
            ToggleTips(false);
        }
    }

    void IUIModuleSwitcher.OnLeaveThisModule()
    {

    }

    string IUIModuleSwitcher.GetName()
    {
        return name;
    }

    /// <summary>
    /// Both mode switches ignore activeModule and apply at once.
    /// </summary>
    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        ToggleTips(true);
        Select();
    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        ToggleTips(false);
    }

    protected void ToggleTips(bool toggle)
    {
        for (int i = 0; i < ControllerTipsList.Length; i++)
        {
            ControllerTipsList[i].SetActive(toggle);
        }
    }
}

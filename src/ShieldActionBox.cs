/*
 * Runs the shield dialog of the machine lab UI with four purposes. Two are fixed unloads that show
 * a centered count and the currency gained; the custom mode lets a slider pick the target shield
 * total. The slider's onValueChanged drives AssignShieldActionNum, which recomputes the signed
 * change, the cost or refund text and the projected payload. The add and reduce buttons, the L1
 * and R1 buttons and held D-pad directions all act only by moving the slider. ConfirmFunc either
 * applies a fixed unload at once or, in custom mode, settles Plus or Minus and starts the lab's
 * shield action, while CallActualShieldAction applies the stored change with its currency.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class ShieldActionBox : BasicConfirmBox, ISubmitHandler, ICancelHandler
{
    #region 装甲片动作用途定义
    public enum PurposeOfAct
    {
        Null,
        AutoUnloadWhenChangeE,
        UnloadAllShWhenUnloadA,
        CustomShieldPlus,
        CustomShieldMinus

    }

    /// <summary>
    /// Selects the branch in EnterThisBox, ConfirmFunc, RejectFunc and CallActualShieldAction, and
    /// RejectFunc resets it to Null. Custom mode is always entered as CustomShieldPlus, and only
    /// ConfirmFunc turns it into Minus.
    /// </summary>
    public PurposeOfAct ActPurpose;

    #region 关于该动作需要的字段

    /// <summary>
    /// For the fixed unloads this is the number of shields to remove; in custom mode it is the
    /// target total read from the slider, not the change.
    /// </summary>
    [HideInInspector]
    public int ShieldNumToAct;
    #endregion
    #endregion
    /// <summary>
    /// Free room for adding, taken from CalculateAddToMaxShieldNum and added to the current count
    /// to form the slider maximum.
    /// </summary>
    protected int MaxAddNumThisTime;

    #region 自定义参数
    [Tooltip("装甲片数量Text")]
    public Text ActShieldNumText;
    [Tooltip("调整滑动条")]
    public Slider AdjustSlider;
    [Tooltip("资源图标")]
    public Image ResourceIcon;
    [Tooltip("对话框中间位置提示文本，用于不显示滑动条时")]
    public Text CenterTipText;
    [Tooltip("装甲片增加按钮")]
    public EventSingleButton Btn_AddShield;
    [Tooltip("装甲片减少按钮")]
    public EventSingleButton Btn_ReduceShield;

    #endregion

    /// <summary>
    /// Target minus current shield count: positive adds and negative unloads. Written by
    /// AssignShieldActionNum, and by ConfirmFunc on the unload-all path.
    /// </summary>
    protected int m_ActuChangeValue;
    /// <summary>
    /// True when the change is zero or positive; picks the sign shown and which currency rate
    /// applies.
    /// </summary>
    private bool m_shieldChangeType;

    #region 关于按下按键时不用重新按下的相关参数

    /// <summary>
    /// Seconds since the last repeated step of a held D-pad direction, compared with BtnExeBreak.
    /// </summary>
    protected float m_CurBreak;
    /// <summary>
    /// Seconds the direction has been held, compared with BtnTriggerHold by HoldDownCheck.
    /// </summary>
    protected float m_HoldCheck;
    /// <summary>
    /// Set once the hold passes BtnTriggerHold, after which repeated steps move by 5 instead of 1.
    /// </summary>
    protected bool m_HoldFlag;
    /// <summary>
    /// A non-null value means that direction's repeat is already running, so CheckShieldValueChange
    /// does not start another each frame.
    /// </summary>
    protected Coroutine m_L1Coro;
    protected Coroutine m_L2Coro;
    protected Coroutine m_HoldCoro;

    #endregion
    protected override void Start()
    {
        base.Start();
        // Every change to the slider value, whether from dragging, a button or code, recomputes
        // the texts through AssignShieldActionNum.
        AdjustSlider.onValueChanged.AddListener(AssignShieldActionNum);
        Btn_AddShield.OnClickEvent += AddShield;
        Btn_AddShield.OnHoldClickEvent += HoldToAddShield;
        Btn_ReduceShield.OnClickEvent += ReduceShield;
        Btn_ReduceShield.OnHoldClickEvent += HoldToReduceShield;
        // Navigation is a struct, so it is copied, edited and written back; mode None turns off
        // automatic navigation from this box while the D-pad adjusts the slider.
        Navigation nav = navigation;
        nav.mode = Navigation.Mode.None;
        navigation = nav;
        // Button interactability is set from the slider range 0.02 seconds later, not within Start
        // itself.
        Invoke("CheckBtnInter", 0.02f);
    }


    #region 确认框行为

    public override void EnterThisBox()
    {
        // Blocks the lab's other actions while this box is open; ExitThisBox and RejectFunc give
        // them back.
        MachineLabUI.Instance.ToggleActPermission(false, gameObject);
        // The fixed unloads show only the centered tip, and the custom modes show the slider
        // instead.
        switch (ActPurpose)
        {
            case PurposeOfAct.AutoUnloadWhenChangeE:
            case PurposeOfAct.UnloadAllShWhenUnloadA:
                AdjustSlider.gameObject.SetActive(false);
                CenterTipText.gameObject.SetActive(true);
                break;
            case PurposeOfAct.CustomShieldMinus:
            case PurposeOfAct.CustomShieldPlus:
                AdjustSlider.gameObject.SetActive(true);
                CenterTipText.gameObject.SetActive(false);
                break;
            default:
                break;
        }
        base.EnterThisBox();
        // Selecting the box lets the EventSystem send it submit and cancel events, which OnSubmit
        // and OnCancel handle.
        Select();
    }

    public override void ExitThisBox()
    {
        base.ExitThisBox();
        MachineLabUI.Instance.ToggleActPermission(true, gameObject);
    }
    /// <summary>
    /// 切换装甲前的自动卸载提示
    /// </summary>
    public void AutoUnloadShieldTipWhenChangeE(int shieldNum)
    {
        AdjustSlider.gameObject.SetActive(false);
        ActPurpose = PurposeOfAct.AutoUnloadWhenChangeE;
        ShieldNumToAct = shieldNum;//自动卸载装甲数量
        ActShieldNumText.text = "";
        // The refund shown is the count times Param_ShieldToSM; e.g. 3 shields at a rate of 2 show
        // "+ 6".
        TipText.text = "+ " + (ShieldNumToAct * CurrencyMng.CurrencyMngIns.Param_ShieldToSM);
        CenterTipText.text = UITextManager.OverWeightWillNeed2UnloadArmorPieces + "\u00A0：\u00A0" + ShieldNumToAct; ;
    }
    /// <summary>
    /// 上一界面卸载所有装甲片动作
    /// </summary>
    public void UnloadAllShieldWhenUnloadArmor()
    {
        AdjustSlider.gameObject.SetActive(false);
        ActPurpose = PurposeOfAct.UnloadAllShWhenUnloadA;
        // The count comes from the player script rather than from the caller, unlike in
        // AutoUnloadShieldTipWhenChangeE.
        ShieldNumToAct = MainLevelScene.PlayerSc.CheckUnloadShieldNumWhenUnloadArmor();
        TipText.text = "+ " + (ShieldNumToAct * CurrencyMng.CurrencyMngIns.Param_ShieldToSM);
        ActShieldNumText.text = "";
        CenterTipText.text = UITextManager.AllArmorPiecesWillBeUnloadNum + "\u00A0：\u00A0" + ShieldNumToAct;
    }

    /// <summary>
    /// Disables add at the slider's top and reduce at its bottom, and enables each otherwise; the
    /// step methods apply the same rule after each change.
    /// </summary>
    protected void CheckBtnInter()
    {
        if (AdjustSlider.value >= AdjustSlider.maxValue)
        {
            //add按钮设为不可交互
            Btn_AddShield.ToggleInteractPermit(false);
        }
        else
        {
            Btn_AddShield.ToggleInteractPermit(true);
        }
        if (AdjustSlider.value <= AdjustSlider.minValue)
        {
            //remove按钮设为不可交互
            Btn_ReduceShield.ToggleInteractPermit(false);
        }
        else
        {
            Btn_ReduceShield.ToggleInteractPermit(true);
        }
    }
    /// <summary>
    /// 自定义增加减少装甲片
    /// </summary>
    public bool CustomShieldAction()
    {
        // Starts ShieldNumToAct at the current count, so an unmoved slider means no change.
        ShieldNumToAct = MainLevelScene.PlayerSc.ShieldValue;
        //最大值的确定是用当前最大容量和自身金属片之中比较小的值
        int ShieldMax = MainLevelScene.PlayerSc.ArmorMode.CurMaxShieldV;
        // Caps the shield count by what SynMetalNum can pay for; e.g. CurMaxShieldV 10,
        // Param_SMToShield 3 and SynMetalNum 20 give 30 > 20, so ShieldMax becomes 6.
        if (ShieldMax * CurrencyMng.CurrencyMngIns.Param_SMToShield > CurrencyMng.CurrencyMngIns.SynMetalNum)
        {
            ShieldMax = Mathf.FloorToInt(CurrencyMng.CurrencyMngIns.SynMetalNum / CurrencyMng.CurrencyMngIns.Param_SMToShield);
        }
        else
        {
            ShieldMax = MainLevelScene.PlayerSc.ArmorMode.CurMaxShieldV;
        }
        //最大卸载数量为现有装甲片数
        //最大装配数量为装备当前挂载装备最大装甲数-当前装甲片数 （用于上限显示）
        MaxAddNumThisTime = MainLevelScene.PlayerSc.CalculateAddToMaxShieldNum(ShieldMax);
        // The slider holds the target total: 0 unloads everything and the top adds
        // MaxAddNumThisTime. E.g. 4 shields with room for 3 give a range of 0 to 7, starting at 4.
        AdjustSlider.maxValue = MaxAddNumThisTime + ShieldNumToAct;
        AdjustSlider.minValue = 0;
        // If this changes the value, onValueChanged fires and writes the texts, which the lines
        // below then overwrite with the neutral "±0" view.
        AdjustSlider.value = MainLevelScene.PlayerSc.ShieldValue;
        AdjustSlider.gameObject.SetActive(true);
        CheckBtnInter();
        // Custom mode always starts as Plus; ConfirmFunc settles the real direction.
        ActPurpose = PurposeOfAct.CustomShieldPlus;
        TipText.text = "±\u00A00"; 
        ActShieldNumText.text = string.Format(UITextManager.ExpectShieldNumAfterAction + "\u00A0:\u00A0({0}±<color=\"yellow\">0</color>)/{1}", MainLevelScene.PlayerSc.ShieldValue, AdjustSlider.maxValue);
        return true;
    }
    #endregion

    /// <summary>
    /// Reads the slider itself rather than the value argument and truncates it to int. E.g. with 4
    /// shields, a slider at 7 gives a change of +3, the text "(4+3)/max" and a cost of 3 times
    /// Param_SMToShield. A slider at 1 gives -3, shown as "(4-3)" because the negative number
    /// carries its own sign, and a refund of 3 times Param_ShieldToSM.
    /// </summary>
    public void AssignShieldActionNum(float value)
    {
        ShieldNumToAct = (int)AdjustSlider.value;
        m_ActuChangeValue = ShieldNumToAct - MainLevelScene.PlayerSc.ShieldValue;
        m_shieldChangeType = m_ActuChangeValue >= 0;
        ActShieldNumText.text = string.Format(UITextManager.ExpectShieldNumAfterAction + "\u00A0:\u00A0({0}{1}{2})/{3}", MainLevelScene.PlayerSc.ShieldValue,
            m_shieldChangeType ? "+" : "", ColorDef.GetColoredString(m_ActuChangeValue.ToString(), Color.yellow), AdjustSlider.maxValue);
        // A zero change is shown in white; a real cost or refund uses the weaker or stronger
        // color.
        if (m_shieldChangeType)
        {
            if (m_ActuChangeValue == 0)
            {
                TipText.text = ColorDef.GetColoredString("- " + m_ActuChangeValue * CurrencyMng.CurrencyMngIns.Param_SMToShield,"white");
            }
            else
            {
                TipText.text = ColorDef.GetColoredString("- " + m_ActuChangeValue * CurrencyMng.CurrencyMngIns.Param_SMToShield, ColorDef.ColorIns.WeakerStrColor);
            }
        }
        else
        {
            if (m_ActuChangeValue == 0)
            {
                TipText.text = ColorDef.GetColoredString("+ " + -m_ActuChangeValue * CurrencyMng.CurrencyMngIns.Param_ShieldToSM,"white");
            }
            else
            {
                TipText.text = ColorDef.GetColoredString("+ " + -m_ActuChangeValue * CurrencyMng.CurrencyMngIns.Param_ShieldToSM, ColorDef.ColorIns.StrongerStrColor);
            }
        }
        // Previews the payload as the total mass plus the change times PerShieldMass, against the
        // current carry limit.
        MachineLabUI.PayloadChange(MainLevelScene.PlayerSc.TotalMass + m_ActuChangeValue * MainLevelScene.PlayerSc.PerShieldMass, MainLevelScene.PlayerSc.CurMaxCarryWeight);
    }

    protected void AddShield()
    {
        // The slider clamps to its range, so a step past maxValue stays at max; the change fires
        // AssignShieldActionNum.
        AdjustSlider.value += 1;
        if (AdjustSlider.value >= AdjustSlider.maxValue)
        {
            Btn_AddShield.ToggleInteractPermit(false);
        }
        // Any upward step leaves room below, so reduce becomes usable again.
        Btn_ReduceShield.ToggleInteractPermit(true);
        AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.ChangeValue);
    }

    protected void HoldToAddShield()
    {
        // A step of 5 near the top is clamped to maxValue by the slider, and the add button is
        // then disabled.
        AdjustSlider.value += 5;
        if (AdjustSlider.value >= AdjustSlider.maxValue)
        {
            Btn_AddShield.ToggleInteractPermit(false);
        }
        Btn_ReduceShield.ToggleInteractPermit(true);
        AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.ChangeValue);
    }

    protected void AddShieldToMax()
    {
        // Reached by the R1 shortcut, which plays the confirm sound instead of the step sound.
        AdjustSlider.value = AdjustSlider.maxValue;
        Btn_AddShield.ToggleInteractPermit(false);
        Btn_ReduceShield.ToggleInteractPermit(true);
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIConfirm);
    }

    protected void ReduceShieldToMin()
    {
        // Reached by the L1 shortcut; jumping to 0 means unloading every shield.
        AdjustSlider.value = AdjustSlider.minValue;
        Btn_ReduceShield.ToggleInteractPermit(false);
        Btn_AddShield.ToggleInteractPermit(true);
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIConfirm);
    }

    protected void ReduceShield()
    {
        AdjustSlider.value -= 1;
        if (AdjustSlider.value <= AdjustSlider.minValue)
        {
            Btn_ReduceShield.ToggleInteractPermit(false);
        }
        Btn_AddShield.ToggleInteractPermit(true);
        AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.ChangeValue);
    }

    public void HoldToReduceShield()
    {
        // A step of 5 near the bottom is clamped to minValue by the slider, and the reduce button
        // is then disabled.
        AdjustSlider.value -= 5;
        if (AdjustSlider.value <= AdjustSlider.minValue)
        {
            Btn_ReduceShield.ToggleInteractPermit(false);
        }
        Btn_AddShield.ToggleInteractPermit(true);
        AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.ChangeValue);
    }

    #region 确认文本框的按键处理
    public override void ConfirmFunc()
    {
        switch (ActPurpose)
        {
            // Fixed unloads apply at once: the player script unloads and equips, and
            // ShieldActManager refunds the same count.
            case PurposeOfAct.AutoUnloadWhenChangeE:
                MainLevelScene.PlayerSc.UnloadAndEquip(ShieldNumToAct);
                MachineLabUI.Instance.ShieldActManager.GetCurrencyByUnloadShield(ShieldNumToAct);
                break;
            case PurposeOfAct.UnloadAllShWhenUnloadA:
                // Keeps m_ActuChangeValue equal to the count unloaded on this path.
                m_ActuChangeValue = ShieldNumToAct;
                MainLevelScene.PlayerSc.UnloadAndEquip(m_ActuChangeValue);
                MachineLabUI.Instance.ShieldActManager.GetCurrencyByUnloadShield(m_ActuChangeValue);
                break;
            case PurposeOfAct.CustomShieldPlus:
            case PurposeOfAct.CustomShieldMinus:
                // Settles the direction by comparing the target with the current count; an
                // unchanged target only closes the box and leaves the module, without starting a
                // shield action.
                if (ShieldNumToAct > MainLevelScene.PlayerSc.ShieldValue)
                {
                    ActPurpose = PurposeOfAct.CustomShieldPlus;
                }
                else if (ShieldNumToAct < MainLevelScene.PlayerSc.ShieldValue)
                {
                    ActPurpose = PurposeOfAct.CustomShieldMinus;
                }
                else
                {
                    ExitThisBox();
                    UIManager.UIMInstance.LeaveCurModule();
                    return;
                }
                MachineLabUI.Instance.ReEnterByShieldAction = true;
                MachineLabUI.Instance.StartShieldAction();
                UIManager.UIMInstance.LeaveCurModule();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Backing out of a fixed unload only gives the lab back its permissions; backing out of custom
    /// mode also drops the pending equipment and leaves the module.
    /// </summary>
    public override void RejectFunc()
    {
        switch (ActPurpose)
        {
            case PurposeOfAct.AutoUnloadWhenChangeE:
            case PurposeOfAct.UnloadAllShWhenUnloadA:
                MachineLabUI.Instance.ToggleActPermission(true, MachineLabUI.Instance.gameObject);
                break;
            case PurposeOfAct.CustomShieldMinus:
            case PurposeOfAct.CustomShieldPlus:
                MainLevelScene.PlayerSc.EquipmentToBeEquipped = null;
                UIManager.UIMInstance.LeaveCurModule();
                break;
            default:
                break;
        }
        // While the purpose is Null, ConfirmFunc and CallActualShieldAction do nothing until a
        // setup method runs again.
        ActPurpose = PurposeOfAct.Null;
        MachineLabUI.Instance.ToggleActPermission(true, gameObject);
    }

    /// <summary>
    /// Applies the change stored by AssignShieldActionNum. Plus pays currency and adds that many
    /// shields; Minus negates the negative change, so -3 refunds and unloads 3.
    /// </summary>
    public void CallActualShieldAction()
    {
        switch (ActPurpose)
        {
            case PurposeOfAct.CustomShieldPlus:
                MachineLabUI.Instance.ShieldActManager.CostCurrencyByAddShield(m_ActuChangeValue);
                MainLevelScene.PlayerSc.AddShieldOnce(m_ActuChangeValue);
                break;
            case PurposeOfAct.CustomShieldMinus:
                MachineLabUI.Instance.ShieldActManager.GetCurrencyByUnloadShield(-m_ActuChangeValue);
                MainLevelScene.PlayerSc.UnloadShield(-m_ActuChangeValue);
                break;
            default:
                break;
        }
        MachineLabUI.Instance.ToggleActPermission(true, gameObject);
    }

    /// <summary>
    /// Submit and cancel act like the confirm and reject buttons, then close the tip box through
    /// UIManager.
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
    #endregion

    /// <summary>
    /// CheckShieldValueChange runs whenever UIManager raises ModuleAction, between OnEnterBox and
    /// OnLeaveBox; each enter needs a matching leave, or the handler is subscribed more than once
    /// and runs once for each subscription.
    /// </summary>
    public void OnEnterBox()
    {
        UIManager.UIMInstance.ModuleAction += CheckShieldValueChange;
    }

    public void OnLeaveBox()
    {
        UIManager.UIMInstance.ModuleAction -= CheckShieldValueChange;
    }

    /// <summary>
    /// Also resets the state, so a box shown again starts with no held direction and fresh timers.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();
        #region 回弹前强行关掉协程，防止出现错误
        if (m_L1Coro != null)
        {
            StopCoroutine(m_L1Coro);
            m_L1Coro = null;
        }
        if (m_L2Coro != null)
        {
            StopCoroutine(m_L2Coro);
            m_L2Coro = null;
        }
        if (m_HoldCoro != null)
        {
            StopCoroutine(m_HoldCoro);
            m_HoldCoro = null;
        }
        #endregion
        #region 回弹后修正数值
        m_L1Coro = null;
        m_HoldFlag = false;
        m_CurBreak = 0;
        m_HoldCheck = 0;
        #endregion
    }
    #region 关于按键按下时不需要重新按下的方法 + 检测函数
    /// <summary>
    /// L1 and R1 jump to the ends on the frame they are pressed. A held D-pad direction starts one
    /// repeat coroutine plus the hold timer, and left wins when both are held. Releasing both stops
    /// all three coroutines and clears the timers and the flag.
    /// </summary>
    protected void CheckShieldValueChange()
    {
        if(InputManager.GetButtonDown("L1"))
        {
            ReduceShieldToMin();
        }
        else if(InputManager.GetButtonDown("R1"))
        {
            AddShieldToMax();
        }
        if (InputManager.GetButton("DPadLeft"))
        {
            if (m_L1Coro == null)
            {
                m_L1Coro = StartCoroutine(StartL1Down());
                m_HoldCoro = StartCoroutine(HoldDownCheck());
            }
        }
        else if (InputManager.GetButton("DPadRight"))
        {
            if (m_L2Coro == null)
            {
                m_L2Coro = StartCoroutine(StartL2Down());
                m_HoldCoro = StartCoroutine(HoldDownCheck());
            }
        }
        else
        {
            if (m_L1Coro != null)
            {
                StopCoroutine(m_L1Coro);
                m_L1Coro = null;
            }
            if (m_L2Coro != null)
            {
                StopCoroutine(m_L2Coro);
                m_L2Coro = null;
            }
            if (m_HoldCoro != null)
            {
                StopCoroutine(m_HoldCoro);
                m_HoldCoro = null;
            }
            m_HoldFlag = false;
            m_CurBreak = 0;
            m_HoldCheck = 0;
        }
    }

    /// <summary>
    /// Steps once right away, then once every BtnExeBreak seconds while the direction is held: by 1
    /// before the hold threshold and by 5 after it. E.g. with BtnExeBreak 0.1 and BtnTriggerHold
    /// 0.5, single steps come about every 0.1 s and steps of 5 start after about half a second. It
    /// loops until CheckShieldValueChange or OnDisable stops it.
    /// </summary>
    protected IEnumerator StartL1Down()
    {
        ReduceShield();
        while (true)
        {
            yield return null;
            m_CurBreak += Time.deltaTime;
            if (m_CurBreak >= MachineLabUI.Instance.ShieldActManager.BtnExeBreak)
            {
                m_CurBreak = 0;
                if (m_HoldFlag)
                {
                    HoldToReduceShield();
                }
                else
                {
                    ReduceShield();
                }
            }
        }
    }

    /// <summary>
    /// Adding counterpart of StartL1Down; it shares m_CurBreak and m_HoldFlag with it.
    /// </summary>
    protected IEnumerator StartL2Down()
    {
        AddShield();
        while (true)
        {
            yield return null;
            m_CurBreak += Time.deltaTime;
            if (m_CurBreak >= MachineLabUI.Instance.ShieldActManager.BtnExeBreak)
            {
                m_CurBreak = 0;
                if (m_HoldFlag)
                {
                    HoldToAddShield();
                }
                else
                {
                    AddShield();
                }
            }
        }
    }

    /// <summary>
    /// Waits at least one frame, then sets m_HoldFlag once the accumulated hold time reaches
    /// BtnTriggerHold; the flag stays set until release clears it.
    /// </summary>
    protected IEnumerator HoldDownCheck()
    {
        do
        {
            yield return null;
            m_HoldCheck += Time.deltaTime;
        } while (m_HoldCheck < MachineLabUI.Instance.ShieldActManager.BtnTriggerHold);
        m_HoldFlag = true;
    }
    #endregion
}

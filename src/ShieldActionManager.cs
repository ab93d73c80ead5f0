/*
 * Drives the shield add and remove action in the machine lab UI. A plus button opens a
 * ShieldActionBox tip box, and shield counts are turned into synthetic metal gains or costs
 * through CurrencyMng. EnterCustomShieldLoad drops focus elsewhere, hands this object to UIManager
 * as the new module, then shows the box and sets controller tips and the virtual cursor for the
 * current input device. As an IUIModuleSwitcher it forwards module enter and leave to the box, and
 * repeats the same tip and cursor switching when the input mode changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

public class ShieldActionManager : MonoBehaviour, IUIModuleSwitcher
{
    #region 可编辑属性
    [HideInInspector]
    public int Param_SMToShield = 2;
    [HideInInspector]
    public int Param_ShieldToSM = 1;

    [Tooltip("自定义增加按钮")]
    public CustomButton CustomPlusButton;

    [Tooltip("装甲片自动操作提示框")]
    public ShieldActionBox MyShieldActionBox;

    [Tooltip("按钮按下事件执行间隔")]
    public float BtnExeBreak;

    [Tooltip("按钮长按效果触发等待间隔")]
    public float BtnTriggerHold;
    #endregion

    [Tooltip("")]
    public List<GameObject> ControllerTipsList;

    #region 外部访问方法
    public void ClearPEnterState()
    {
        CustomPlusButton.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
    }

    public void ToggleActionPermission(bool flag)
    {
        CustomPlusButton.interactable = flag;
        return;
    }

    // set button interact based on glod num
    public void AdjustActionAvailable()
    {
        // With no player in the scene the shield count is taken as zero, so the button then
        // depends on metal alone.
        int extraSheild =  MainLevelScene.PlayerSc ? MainLevelScene.PlayerSc.ShieldValue : 0;
        // this set interactable
        if(CurrencyMng.CurrencyMngIns.SynMetalNum >= CurrencyMng.CurrencyMngIns.Param_SMToShield ||
            extraSheild > 0)
        {
            ToggleActionPermission(true);
        }
        else
        {
            ToggleActionPermission(false);
        }
    }

    public void AutoUnloadShieldTipWhenChangeE(int shieldNum)
    {
        MyShieldActionBox.AutoUnloadShieldTipWhenChangeE(shieldNum);
        UIManager.UIMInstance.ToggleComplexTipBoxUI(MyShieldActionBox, true);
    }

    public void UnloadAllShieldWhenUnloadArmor(int shieldNum)
    {
        // When the check reports nothing to unload, the unload is applied at once with 0 and the
        // refund is 0 × rate, so no metal is added; otherwise the box is shown to ask.
        if(MainLevelScene.PlayerSc.CheckUnloadShieldNumWhenUnloadArmor() == 0)
        {
            MainLevelScene.PlayerSc.UnloadAndEquip(0);
            MachineLabUI.Instance.ShieldActManager.GetCurrencyByUnloadShield(0);
        }
        else
        {
            MyShieldActionBox.UnloadAllShieldWhenUnloadArmor();
            UIManager.UIMInstance.ToggleComplexTipBoxUI(MyShieldActionBox, true);
        }
    }

    // actul function
    public void EnterCustomShieldLoad()
    {
        // if is in ani,escape
        if((!MachineLabUI.Instance.CanAct) || (!MachineLabUI.Instance.CanSubPageUIWork))
        {
            return;
        }

        // Focus on equipped and inventory elements is dropped before this module takes over.
        MachineLabUI.Instance.OnLostFocusOnEquippedBox();
        MachineLabUI.Instance.OnLostFocusOnInventoryEle();

        MyShieldActionBox.Select();

        // Hands this object, as an IUIModuleSwitcher, to UIManager as the newly entered module.
        UIManager.UIMInstance.EnterNewModule(this);

        CustomPlusButton.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER,false);
        // The tip box and the input-specific tips appear only when CustomShieldAction returns
        // true; the panel resets after this block run either way.
        if (MyShieldActionBox.CustomShieldAction())
        {
            UIManager.UIMInstance.ToggleComplexTipBoxUI(MyShieldActionBox,true);

            InputManager.TypeOfInputEquipment curIEType = InputManager.Ins.InputEquipmentType;
            // Input types other than these two leave the tips and the cursor as they are.
            switch (curIEType)
            {
                case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                    {
                        ToggleTips(false, ControllerTipsList);
                        VirtualCursorManager.ToggleCursorVisible(true);
                    }
                    break;

                case InputManager.TypeOfInputEquipment.Controller:
                    {
                        ToggleTips(true, ControllerTipsList);
                        VirtualCursorManager.ToggleCursorVisible(false);
                        MyShieldActionBox.Select();
                    }
                    break;
            }
        }


        MachineLabUI.Instance.EquipGearPanle.ResetAllBoxState();

        // reset last selected
        if (MachineLabUI.Instance.LastSelectedEBUI != null)
        {
            MachineLabUI.Instance.LastSelectedEBUI.ChangeButtonState(CustomButton.TARGET_STATE.ON_CHOOSEN, false);
            MachineLabUI.Instance.LastSelectedEBUI.ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER, false);
            MachineLabUI.Instance.LastSelectedEBUI = null;
        }

        // Both detail panels are hidden so that only the shield box stays in view.
        MachineLabUI.Instance.EquipGearPanle.InventoryDetailPanel.gameObject.SetActive(false);
        MachineLabUI.Instance.EquipGearPanle.EquippedGearDetailPanel.gameObject.SetActive(false);
    }

    public void CallActualShieldAction()
    {
        MyShieldActionBox.CallActualShieldAction();
    }

    public void ToggleActionButtons(bool toggle)
    {
        CustomPlusButton.gameObject.SetActive(toggle);
    }

    public void GetCurrencyByUnloadShield(int shieldNum)
    {
        // The refund is shieldNum × CurrencyMng.Param_ShieldToSM; for example, 3 shields at a rate
        // of 1 give 3 metal.
        CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal, shieldNum * CurrencyMng.CurrencyMngIns.Param_ShieldToSM);
    }

    public void CostCurrencyByAddShield(int shieldNum)
    {
        // The cost is shieldNum × CurrencyMng.Param_SMToShield; for example, 2 shields at 2 each
        // cost 4 metal. No balance check happens in this method.
        CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal, shieldNum * CurrencyMng.CurrencyMngIns.Param_SMToShield);
    }
    #endregion

    #region 界面模块化
    public void OnEnterThisModule()
    {
        MyShieldActionBox.OnEnterBox();
    }

    public void OnLeaveThisModule()
    {
        MyShieldActionBox.OnLeaveBox();
    }

    string IUIModuleSwitcher.GetName()
    {
        return name;
    }

    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        ToggleTips(true, ControllerTipsList);
        VirtualCursorManager.ToggleCursorVisible(false);
        // Tips and cursor switch even for an inactive module; only selecting the box requires this
        // to be the active one.
        if (activeModule == false)
            return;
        MyShieldActionBox.Select();
    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        // Unlike controller mode, no selection is made here, whatever activeModule is.
        ToggleTips(false, ControllerTipsList);
        VirtualCursorManager.ToggleCursorVisible(true);
    }

    #endregion

    protected void ToggleTips(bool toggle, List<GameObject> targetList)
    {
        // Every object in the list gets the same active state.
        for (int i = 0; i < targetList.Count; i++)
        {
            targetList[i].SetActive(toggle);
        }
    }
}

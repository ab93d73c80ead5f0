/*
 * Turns a button into one tab of a group run by a TagButtonManager. Start routes both
 * pointer-click confirmation and submit input to the same confirm handler. Confirming asks the
 * manager whether this TagIndex is already the current tag, and only a new tag goes on to update
 * the group's visuals and fire OnChooseEvent. MyTagManager is hidden from the Inspector and used
 * without a null check, so it must be assigned before any confirm arrives.
 */
using PathologicalGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 基础标签按钮类
/// </summary>
public class BasicTagButton : CustomButton
{
    [Header("标签按钮")]
    #region 标签组件类参数

    /// <summary>
    /// 标签序号
    /// </summary>
    [Tooltip("标签序号")] 
    public int TagIndex;

    /// <summary>
    /// 父物体
    /// </summary>
    [HideInInspector]
    public TagButtonManager MyTagManager;

    /// <summary>
    /// 是否为一次性的选中事件
    /// </summary>
    [Tooltip("选中事件是否在执行后清空")]
    public bool OnceEvent;

    /// <summary>
    /// 选择事件
    /// </summary>
    public event OnChooseHandle OnChooseEvent;
    #endregion

    protected override void Start()
    {
        OnPointerClickEvent_Confirm += PointerFunc_ConfirmButtonClick;
        OnSubmitDownEvent += PointerFunc_ConfirmButtonClick;
    }

    /// <summary>
    /// 按钮确认时的回调
    /// </summary>
    public virtual void PointerFunc_ConfirmButtonClick()
    {
        if (CanBePEnterState)
            ChangeButtonState(TARGET_STATE.ON_ENTER , false);

        // The repeat check stores its answer in IfRepeatedCurTag, so it must run before that flag
        // is read below; confirming the current tag again then does nothing beyond the hover
        // state.
        MyTagManager.CheckIfRepeatCurTag(TagIndex);
        if (MyTagManager.IfRepeatedCurTag == false)
            ActualChooseTagFunc();
    }

    /// <summary>
    /// TagButton被自动选中的回调
    /// </summary>
    public virtual void OnBeAutoChosenAsFirstTag()
    {
    }

    /// <summary>
    /// 实际调用的选中标签时的回调
    /// </summary>
    public virtual void ActualChooseTagFunc()
    {
        //修改TagManager管理的标签序号
        MyTagManager.ChangeTagVisualState(this);
        //执行选中的状态改变事件
        if (OnChooseEvent != null)
        {
            OnChooseEvent();
            // Clearing the event drops every subscriber after the first firing, so later choices
            // only change the visual state.
            if(OnceEvent)
                OnChooseEvent = null;
        }
    }

    /// <summary>
    /// 切换按钮可交互性
    /// </summary>
    /// <param name="toggle"></param>
    public void ToggleInteractPermit(bool toggle)
    {
        interactable = toggle;
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        // The hook runs after the base hover handling, so overrides see the button's updated
        // state.
        ExePFunc_PointerEnter();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        ExePFunc_PointerExit();
    }

    protected virtual void ExePFunc_PointerEnter()
    {

    }

    protected virtual void ExePFunc_PointerExit()
    {

    }


    /// <summary>
    /// 实验室系统是否允许按键交互的判断函数
    /// </summary>
    /// <returns></returns>
    public virtual bool IfMachineLabCanWork()
    {
        // This depends on MachineLabUI.Instance being set when it is called.
        return MachineLabUI.Instance.CanAct;
    }
}

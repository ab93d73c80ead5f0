/*
 * A tab button for the little-map interface that switches between the map tab (index 0) and the
 * inventory/scan tab (index 1). Hover and the chosen state share one look: full scale in
 * EnterColor, against 0.7 scale in NormalColor. Choosing the tab marks it chosen and wires the map
 * manager's show and hide handlers for its index. It then fires the tab change and sets the
 * manager's module before running the tag-specific extra check. IfMachineLabCanWork returns true
 * unconditionally.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapTagButton : BasicTagButton
{
    #region 相关属性

    /// <summary>
    /// 按钮对应的地图页签
    /// </summary>
    [Tooltip("按钮对应的地图页签")]
    public GameObject TabObject;

    /// <summary>
    /// 按钮大小改变的部分
    /// </summary>
    protected Vector3 m_TargetSize = new Vector3(0.7f, 0.7f, 1);
    /// <summary>
    /// 对应的小地图管理者
    /// </summary>
    [Tooltip("对应的小地图管理者")]
    public LittleMapManager MyMapManager;

    public Color NormalColor;
    public Color EnterColor;
    #region 按钮上的UI组件
    public Transform SizeChangePart;
    public Image Icon;
    public Text LabText;

    #endregion
    #endregion

    public override void OnBeAutoChosenAsFirstTag()
    {
        base.OnBeAutoChosenAsFirstTag();
        // The first auto-chosen tag is treated as the map module, matching index 0 in
        // ActualChooseTagFunc.
        MyMapManager.LMapModule = LittleMapManager.ModuleOfLMapInterface.LittleMap;
    }
    protected override void ExePFunc_PointerEnter()
    {
        base.ExePFunc_PointerEnter();
        ChangeStateToSelect();
    }
    protected override void ExePFunc_PointerExit()
    {
        base.ExePFunc_PointerExit();
        // Pointer exit leaves the chosen tab highlighted, so only unchosen tabs shrink back.
        if (MyTagManager.CurChosenTagIndex == TagIndex)
        {
            return;
        }
        ChangeStateToUnSelect();
    }

    /// <summary>
    /// 将按钮状态转为选中态
    /// </summary>
    protected void ChangeStateToSelect()
    {
        SizeChangePart.localScale = Vector3.one;
        Icon.color = EnterColor;
        LabText.color = EnterColor;
    }
    /// <summary>
    /// 将按钮状态转为未选中态
    /// </summary>
    protected void ChangeStateToUnSelect()
    {
        SizeChangePart.localScale = m_TargetSize;
        Icon.color = NormalColor;
        LabText.color = NormalColor;
    }

    /// <summary>
    /// 改变按钮状态API
    /// </summary>
    /// <param name="targetState">需要操作的状态</param>
    /// <param name="toggle">状态状态</param>
    public override void ChangeButtonState(TARGET_STATE targetState, bool toggle)
    {
        base.ChangeButtonState(targetState, toggle);
        // Only ON_CHOOSEN drives this visual; other states are handled by the base alone.
        if (targetState != TARGET_STATE.ON_CHOOSEN)
        {
            return;
        }
        if (toggle)
        {
            ChangeStateToSelect();
        }
        else
        {
            ChangeStateToUnSelect();
        }
    }

    #region 标签点击后的实际处理 （覆写）

    public override void ActualChooseTagFunc()
    {
        base.ActualChooseTagFunc();
        // ShowTab goes through ChangeButtonState, so the tab is marked chosen before any handlers
        // are wired.
        ShowTab();
        switch (TagIndex)
        {
            case 0:
                // Index 0 pairs showing the map with hiding scan mode, and index 1 does the
                // reverse; any other index adds no handlers.
                MyMapManager.ActiveTabEvent += MyMapManager.ShowMapTab;
                MyMapManager.HideTabEvent += MyMapManager.HideMLabScanMode;
                break;
            case 1:
                MyMapManager.ActiveTabEvent += MyMapManager.ShowMLabScanMode;
                MyMapManager.HideTabEvent += MyMapManager.HideMapTab;
                break;
            default:
                break;
        }
        // Runs after the handlers are added, so the pair just wired takes part in this change.
        MyMapManager.ExecuteTabChangeAct();
        switch (TagIndex)
        {
            case 0:
                MyMapManager.LMapModule = LittleMapManager.ModuleOfLMapInterface.LittleMap;
                MyMapManager.AdditCheckForMapTag();
                break;
            case 1:
                MyMapManager.LMapModule = LittleMapManager.ModuleOfLMapInterface.Inventory;
                MyMapManager.AdditCheckForInventTag();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// HideTab and ShowTab are shortcuts for clearing or setting the ON_CHOOSEN state.
    /// </summary>
    public void HideTab()
    {
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
    }
    public void ShowTab()
    {
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, true);
    }

    #endregion

    /// <summary>
    /// 检查是否可以正常运行
    /// </summary>
    /// <returns></returns>
    public override bool IfMachineLabCanWork()
    {
        //  原则上小地图界面任何时候都可以用（大部分情况下），
        //  所以地图按钮中应该不会使用范围变量使该方法返回false
        return true;
    }

}

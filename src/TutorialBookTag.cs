/*
 * A tab in the tutorial book. Choosing it runs the base choose logic and then asks TutorialBookMng
 * to show the content for this tab's TagIndex. UnlockThisTag reveals the tab with its new-content
 * icon, and HideNewTagIcon clears that icon. MyTutoBookMng is hidden in the inspector, so code
 * must set it before the tab is chosen.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TutorialBookTag : BasicTagButton
{
    #region 参数
    [HideInInspector]
    public TutorialBookMng MyTutoBookMng;

    #region UI参数
    [Header("教程内容标签")]

    [Tooltip("关联的内容面板")]
    public GameObject RelativeContentPanel;

    [Tooltip("作为新内容解锁时的Icon")]
    public GameObject NewTagIcon;
    #endregion


    #endregion

    public override bool IfMachineLabCanWork()
    {
        return true;
    }

    public void ToggleMyContent(bool toggle)
    {
        RelativeContentPanel.SetActive(toggle);
    }

    #region 交互相关
    public override void ActualChooseTagFunc()
    {
        base.ActualChooseTagFunc();
        MyTutoBookMng.ShowContentOfSelectedTag(TagIndex);
    }

    /// <summary>
    /// Activates the tab as well as the icon, so a tab that stayed hidden until unlocked appears
    /// already marked as new.
    /// </summary>
    public void UnlockThisTag()
    {
        gameObject.SetActive(true);
        NewTagIcon.SetActive(true);
    }

    public void HideNewTagIcon()
    {
        NewTagIcon.SetActive(false);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        base.OnDeselect(eventData);
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
    }

    public override void Select()
    {
        base.Select();
        // Besides marking the tab chosen, selecting it also calls PointerFunc_ConfirmButtonClick.
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, true);
        PointerFunc_ConfirmButtonClick();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
        PointerFunc_ConfirmButtonClick();
    }
    #endregion
}

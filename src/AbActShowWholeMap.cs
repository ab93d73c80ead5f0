/*
 * Reveals every room on the level map when executed, and hides the unexplored rooms again when the
 * act fails.
 */
using UnityEngine;
using Pixeye.Unity;

//展示整个地图所有房间
public class AbActShowWholeMap : BasicAbAction
{
    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        UIManager.UIMInstance.LMapManager.ShowWholeMap();
    }

    public override void FailureAction()
    {
        base.FailureAction();
        UIManager.UIMInstance.LMapManager.HideUnexploredRoom();
    }
}

/*
 * An interactive object that joins the scene's render sort list while spawned and opens the
 * enhance module panel when used.
 */
using UnityEngine;

public class EnhanceModNPC : InteractiveObj
{
    protected override void OnSpawned()
    {
        base.OnSpawned();
        MainLevelScene.Instance.AddToRenderSortList(this);
    }

    protected override void OnDespawned()
    {
        // The object leaves the sort list before the base despawn runs, the reverse order of
        // OnSpawned.
        MainLevelScene.Instance.RemoveFromRenderSortList(this);
        base.OnDespawned();
    }

    public override void ActualInteractFunc()
    {
        base.ActualInteractFunc();
        EnhanceModulePanel.OpenPanel();
    }
}

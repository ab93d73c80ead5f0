/*
 * Breakable trap whose own QuitRoomRenderSort does nothing, so the base render-sort exit runs only
 * from EndLife.
 */
using UnityEngine;

public class Pillar : BasicBreakableTrap
{
    [Tooltip("崩塌的伤害区域判定发射物")]public GameObject EffectArea;

    public override void SpecialAnimAction()
    {
        Debug.LogError("未处理完毕");
        base.SpecialAnimAction();
        
    }

    public override void QuitRoomRenderSort()
    {
        
    }

    public override void EndLife()
    {
        base.QuitRoomRenderSort();
    }
}

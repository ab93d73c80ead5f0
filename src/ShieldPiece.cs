/*
 * A piece that, after the base trigger handling, adds 5 shield to the player and returns itself to
 * the pool on touching layer 10.
 */
using UnityEngine;

/// <summary>
/// 护盾碎片
/// </summary>
public class ShieldPiece : PiecesGizmos
{
    protected override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        //触碰完指定层级即回收
        if ((1 << other.gameObject.layer) == 1 << 10)
        {
            MainLevelScene.PlayerSc.AddShieldOnce(5);
            MainLevelScene.Instance.GizmosPool.Despawn(transform);
        }
    }

}

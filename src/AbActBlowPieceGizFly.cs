/*
 * Spawns a pooled physics effect collider at this object's position and passes it the range,
 * center force and range correction that push debris-type obstacles away.
 */
using UnityEngine;
//将碎片型障碍物吹飞的行为
public class AbActBlowPieceGizFly : BasicAbAction
{
    [Header("将碎片型杂物吹飞 相关")]
    [Tooltip("效果预制体")]
    public GameObject Pre_PhyCollider;
    [Tooltip("中心区域吹飞力度")]
    public float ForceInCenter = 40;
    [Tooltip("范围补正")]
    public float RangeParam = 0.2f;
    [Tooltip("效果作用距离")]
    public float EffectRange;

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        Transform spawnObj = MainLevelScene.EffectPool.Spawn(Pre_PhyCollider);
        spawnObj.position = transform.position;
        spawnObj.GetComponent<Projectile.EffectCollider>().InitEffectCollider(EffectRange, ForceInCenter, RangeParam, 0.05f);
    }
   
}

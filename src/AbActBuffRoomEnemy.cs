/*
 * Gives every living enemy in the owner's current room a timed property buff, passing
 * PropertyEffectRate and EffectTime. The check requires a room and a prefab, and the room must not
 * be cleared and must hold at least one living enemy.
 */
using UnityEngine;

/// <summary>
/// 给当前房间的所有敌人添加Buff
/// </summary>
public class AbActBuffRoomEnemy : BasicAbAction
{
    /// <summary>
    /// buff类prefab
    /// </summary>
    [Tooltip("相关联的buff预制体")]
    public GameObject RelativeBuffPre;

    /// <summary>
    /// buff持续时间
    /// </summary>
    [Tooltip("buff持续时间")]
    public float EffectTime;

    /// <summary>
    /// 并非abtemplate的作用效果 
    /// <para>属性型buff  对属性的影响比率 (按字面意义, 加减20%都为0.2f)</para>
    /// </summary>
    [Tooltip("属性型buff  对属性的影响比率 (按字面意义, 加减20%都为0.2f)")]
    public float PropertyEffectRate;


    /// <summary>
    /// 该Action被执行时添加的Buff
    /// </summary>
    [HideInInspector]
    public Buff SpawnedBuffThisTime;

    /// <summary>
    /// CheckValue has an empty body, so this adds nothing beyond the base initialisation.
    /// </summary>
    public override void TotalInitAbAction(BasicAbility ba)
    {
        base.TotalInitAbAction(ba);
        CheckValue();
    }

    protected void CheckValue()
    {

    }

    protected override bool CheckSpecificExtraCond()
    {

        if (MyAvaOwner.RelativeDungRoom == null || RelativeBuffPre == null)
        {
            return false;
        }

        if (!MyAvaOwner.RelativeDungRoom.IsCleared && MyAvaOwner.RelativeDungRoom.CurRoomAliveEnemyList.Count > 0)
        {
            return true;
        }
        return false;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        for (int i = 0; i < MyAvaOwner.RelativeDungRoom.CurRoomAliveEnemyList.Count; ++i)
        {
            // SpawnedBuffThisTime is overwritten for each enemy, so after the loop it holds only
            // the last enemy's spawned buff, whether or not that enemy added it.
            SpawnedBuffThisTime = MyAvaOwner.RelativeDungRoom.CurRoomAliveEnemyList[i].
                SpawnAndAssignBuff<AbActBuffRoomEnemy>(RelativeBuffPre, this, PropertyEffectRate, EffectTime);

            MyAvaOwner.RelativeDungRoom.CurRoomAliveEnemyList[i].CheckBuffAndAdd(SpawnedBuffThisTime);
        }

    }
}

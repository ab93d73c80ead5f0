/*
 * Runs action 0 and then action 1 of the turret-placing ability on successive hooks, and ends that
 * ability on a third hook. It also starts action 0 of the death ability.
 */
using UnityEngine;


/// <summary>
///  维修员E自定义动画事件
/// </summary>
public class MechanicEAnimEvent : EnemyAnimEvent
{
    [Tooltip("放置炮台技能")]
    public EnemyAbility.BasicEnemyAbility PlaceTurretAb;
    [Tooltip("死亡时释放Pro技能")]
    public EnemyAbility.BasicEnemyAbility DeathEMPAb;

    #region AnimEvent

    public void SpawnTurretEffect()
    {
        PlaceTurretAb.ExecuteAssignedMyAct(PlaceTurretAb.EnemyAbActionList[0]);
    }


    public void OnPlaceTurret()
    {
        PlaceTurretAb.ExecuteAssignedMyAct(PlaceTurretAb.EnemyAbActionList[1]);
    }


    public void OnEndPlaceTurret()
    {
        PlaceTurretAb.EndAbility();
    }


    public void TriggerDeathEMP()
    {
        DeathEMPAb.EnemyAbActionList[0].ReadyToExeAction();
    }


    #endregion
}

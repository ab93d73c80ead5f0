/*
 * Spawns an air-strike gizmo at a random point near either the owner or an avatar that an owner
 * projectile hit, then tells it which side to strike from and starts it. CheckSpecificExtraCond
 * chooses the base point and BeforeSpawnAGizmos scatters it. AfterSpawnAGizmos then hands the
 * final point and a direction flag to GizAirStrike. Hits from projectiles recorded in
 * BombSpawnedProList are refused as triggers.
 */
using System;
using System.Collections.Generic;
using Projectile;
using UnityEngine;

public class AbActSpawnAirStrikeGiz : AbActSpawnGizmos
{
    [Header("生成空袭方式的 gizmos")]

    [Tooltip("目标区域半径")]
    public float TargetAreaRadius = 6;

    [Tooltip("空袭方向")]
    public TowardOfStrike StrikeToward;
    public enum TowardOfStrike { Auto, FromLeftUp, FromRightUp, Random }

    protected GizAirStrike SpawnedASGiz;

    /// <summary>
    /// Projectiles registered through RecordBombSpawnedMeleePro; a hit by any of them does not
    /// start another strike.
    /// </summary>
    protected List<BasicProjectile> BombSpawnedProList = new List<BasicProjectile>();

    protected override bool CheckSpecificExtraCond()
    {
        bool Flag = false;

        switch (SpawnPosForPAb)
        {

            case SpawnPosByPAb.AtOwnerPos:

                Flag = true;
                m_spawnedPos = MyAvaOwner.transform.position;
                break;

            case SpawnPosByPAb.AtHittedAvaPos:

                if (RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva)
                {
                    if (BombSpawnedProList.Contains(ProWhichHitTarget))
                    {
                        return false;
                    }

                    Flag = true;
                    m_spawnedPos = AvaOwnerAtked.transform.position;
                }

                break;
        }

        m_StartPos = m_spawnedPos;
        return Flag;

        
    }

    protected override void BeforeSpawnAGizmos()
    {
        // Each axis shifts by at most TargetAreaRadius, so a radius of 6 keeps x and y within 6
        // units of the base point.
        Vector3 offsetPos = new Vector3(UnityEngine.Random.insideUnitCircle.x * TargetAreaRadius, UnityEngine.Random.insideUnitCircle.y * TargetAreaRadius, 0);
        m_spawnedPos += offsetPos;
    }

    protected override bool SetSpanwPos()
    {
        // Accepts the spawn position as already set by CheckSpecificExtraCond and
        // BeforeSpawnAGizmos, without changing it.
        return true;
    }

    protected override void AfterSpawnAGizmos()
    {
        base.AfterSpawnAGizmos();

        // 0 is used for FromLeftUp and as the default. 1 is used for FromRightUp, for Auto when
        // the owner is left of the strike point, and for about half of Random rolls.
        int strikeTowardFlag = 0;

        switch (StrikeToward)
        {
            case TowardOfStrike.Auto:
                if (MyAvaOwner.transform.position.x < m_spawnedPos.x)
                {
                    strikeTowardFlag = 1;
                }
                break;

            case TowardOfStrike.FromRightUp:
                strikeTowardFlag = 1;
                break;

            case TowardOfStrike.Random:
                strikeTowardFlag = UnityEngine.Random.Range(0,1f)>0.5f?0:1;
                break;
        }

        SpawnedASGiz = SpawnedGizThisTime.GetComponent<GizAirStrike>();
        SpawnedASGiz.GetRelativeData(this, m_spawnedPos,strikeTowardFlag);
        SpawnedASGiz.StartToStrike();

        // Resets the spawn point to the owner, so an offset added later starts from the owner
        // rather than piling onto this strike point.
        m_spawnedPos = MyAvaOwner.transform.position;


    }

    public void RecordBombSpawnedMeleePro(BasicProjectile pro)
    {
        if (!BombSpawnedProList.Contains(pro)) 
            BombSpawnedProList.Add(pro);
    }

    public void IgnoreBombSpawnedMeleePro(BasicProjectile pro)
    {
        if (BombSpawnedProList.Contains(pro))
            BombSpawnedProList.Remove(pro);
    }
}

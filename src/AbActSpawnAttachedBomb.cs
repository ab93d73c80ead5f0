/*
 * Sticks bomb gizmos onto an avatar hit by the owner's projectile and keeps a count of the bombs
 * attached to each target. It acts only for hit-avatar, all-at-same-time spawns triggered by an
 * owner projectile hit, and it ignores hits from projectiles in BombSpawnedProList. ExecuteAction
 * first finds or adds the target's entry in AttachedAvaInfoList and stores its index.
 * AfterSpawnAGizmos then raises that count and places the bomb, and CheckContiSpawnGizCdt stops
 * further spawns once MaxNum is reached. OnTheBombExplored lowers the count when a bomb goes off.
 */
using System;
using System.Collections.Generic;
using Projectile;
using UnityEngine;

public class AbActSpawnAttachedBomb : AbActSpawnGizmos
{
    [Header("生成依附于目标身上的炸弹Gizmos")]

    [Tooltip("同一目标依附是否有个数上限")]
    public bool IfHasMaxNum = false;
    [Tooltip("统一目标最大附着数量")]
    public int MaxNum = 5;

    [Tooltip("偏移角度范围")]
    public float OffsetAngleRange = 70;
    [Tooltip("偏移距离比率01")]
    public float OffsetDisRate01 = 0.85f;
    [Tooltip("偏移距离比率02")]
    public float OffsetDisRate02 = 1.1f;

    protected BasicAvatar TargetAvaThisTime;

    protected int TargetInfoIndex;


    /// <summary>
    /// A struct, so list entries are copies; every count change builds a new value and writes it
    /// back by index.
    /// </summary>
    [Serializable]
    public struct AttachedAvaInfo
    {
        public BasicAvatar TargetAva;
        public int AttachedNum;
    }

    public List<AttachedAvaInfo> AttachedAvaInfoList = new List<AttachedAvaInfo>();
    protected List<BasicProjectile> BombSpawnedProList = new List<BasicProjectile>();

    protected override bool CheckSpecificExtraCond()
    {
        bool Flag = false;

        if (SpawnPosForPAb == SpawnPosByPAb.AtHittedAvaPos 
            && SpawnType == TypeOfSpawn.AllAtSameTime
            && RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva
            )
        {
            if (BombSpawnedProList.Contains(ProWhichHitTarget))
            {
                return false;
            }

            Flag = true;
            TargetAvaThisTime = AvaOwnerAtked;
            m_spawnedPos = AvaOwnerAtked.transform.position;
        }

        return Flag;
        
    }

    protected override void ExecuteAction()
    {
        // Runs before the base spawn, so TargetInfoIndex is set when AfterSpawnAGizmos and
        // CheckContiSpawnGizCdt read it.
        CheckTargetAvaIfInList();

        base.ExecuteAction();
    }

    protected void CheckTargetAvaIfInList()
    {
        int i = 0;

        for (i=0;i<AttachedAvaInfoList.Count;i++)
        {
            if (AttachedAvaInfoList[i].TargetAva == TargetAvaThisTime)
            {
                TargetInfoIndex = i;
                break;
            }
        }

        // The loop ends with i equal to Count only when no entry matched, so a new entry with a
        // count of 0 is appended.
        if (i == AttachedAvaInfoList.Count)
        {
            AttachedAvaInfo addedInfo = new AttachedAvaInfo();
            addedInfo.TargetAva = TargetAvaThisTime;
            addedInfo.AttachedNum = 0;
            AttachedAvaInfoList.Add(addedInfo);
            TargetInfoIndex = AttachedAvaInfoList.Count - 1;
        }
    }

    protected override void AfterSpawnAGizmos()
    {
        base.AfterSpawnAGizmos();

        // Skips the count update when the stored index is past the end of the list, for example
        // index 2 when two entries remain.
        if (AttachedAvaInfoList.Count < TargetInfoIndex + 1)
        {
            return;
        }

        AttachedAvaInfo updatedInfo = new AttachedAvaInfo();
        updatedInfo.TargetAva = AttachedAvaInfoList[TargetInfoIndex].TargetAva;
        updatedInfo.AttachedNum = AttachedAvaInfoList[TargetInfoIndex].AttachedNum+1;
        AttachedAvaInfoList[TargetInfoIndex] = updatedInfo;

        //炸弹贴身
        Vector3 subVecBaseOnOwner = (MyAvaOwner.transform.position - TargetAvaThisTime.transform.position).normalized;
        // Turns the direction from target to owner by a random angle about the z axis, within plus
        // or minus OffsetAngleRange, which is up to 70 degrees either way by default.
        Vector3 offsetSubVec = Quaternion.AngleAxis(UnityEngine.Random.Range(-OffsetAngleRange,OffsetAngleRange),-Vector3.forward) * subVecBaseOnOwner;
        // Distance scale for the point on the target, picked between OffsetDisRate01 and
        // OffsetDisRate02, which is 0.85 to 1.1 by default.
        float offsetDisRate = UnityEngine.Random.Range(OffsetDisRate01, OffsetDisRate02);
        SpawnedGizThisTime.transform.position += TargetAvaThisTime.GetPointOnSelfByRandom(offsetSubVec,offsetDisRate);
        // Faces the bomb opposite to its offset direction, back toward the target.
        SpawnedGizThisTime.AssignTowardVec(-offsetSubVec);
        SpawnedGizThisTime.AttachToAvatar(TargetAvaThisTime);

        SpawnedGizThisTime.GetComponent<GizDragonBomb>().GetRelativeData(this, TargetAvaThisTime);
    }

    protected override bool CheckContiSpawnGizCdt()
    {
        if (AttachedAvaInfoList.Count < TargetInfoIndex + 1)
        {
            return false;
        }

        if (AttachedAvaInfoList[TargetInfoIndex].AttachedNum >= MaxNum)
        {
            return false;
        }

        return true;
    }


    public void OnTheBombExplored(GizDragonBomb bomb)
    {

        int i=0;

        for (i = 0; i<AttachedAvaInfoList.Count; i++)
        {
            if (AttachedAvaInfoList[i].TargetAva == bomb.AttachedAva)
            {

                AttachedAvaInfo updatedInfo = new AttachedAvaInfo();
                updatedInfo.TargetAva = AttachedAvaInfoList[i].TargetAva;
                updatedInfo.AttachedNum = AttachedAvaInfoList[i].AttachedNum - 1;
                AttachedAvaInfoList[i] = updatedInfo;

                // An entry whose count reaches zero is removed from the list.
                if (AttachedAvaInfoList[i].AttachedNum == 0)
                {
                    AttachedAvaInfoList.RemoveAt(i);
                }


                break;
            }
        }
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

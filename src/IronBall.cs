/*
 * Tracks whether an iron ball enemy's shield is intact, switching to ShieldBroken when the shield
 * is fully broken and back to Normal when shield is regained from zero. Each switch restarts the
 * behavior tree so it reevaluates through CheckSpecificStateByIndex.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using Rewired;

public  class IronBall : Enemy
{
    protected enum LOOP_PER
    {
        Normal = 1, 
        ShieldBroken = 2
    }

    protected LOOP_PER m_LoopPer;

    protected override void InitEnemyData()
    {
        base.InitEnemyData();
        m_LoopPer = LOOP_PER.Normal;
    }

    protected override void OnShieldTotallyBroken()
    {
        base.OnShieldTotallyBroken();
        m_LoopPer=LOOP_PER.ShieldBroken;
        // The restart comes after the state change so the new tree run reads ShieldBroken.
        RestartMyBT();
    }

    public override void OnGetShieldVFromZero()
    {
        base.OnGetShieldVFromZero();
        m_LoopPer=LOOP_PER.Normal;
        RestartMyBT();
    }

    public override bool CheckSpecificStateByIndex(int index)
    {
        if ((int)m_LoopPer==index)
        {
            return true;
        }
        return false;
    }

    public override void ChangeCurSpecStateByIndex(int index)
    {
        switch (index)
        { 
            case (int)LOOP_PER.Normal:
                m_LoopPer=LOOP_PER.Normal;
            break;

            case (int)LOOP_PER.ShieldBroken:
                m_LoopPer=LOOP_PER.ShieldBroken;
                break;
            
            // Unknown indices are ignored.
            default:
            break;
        }
    }

   
}

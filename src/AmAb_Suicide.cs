/*
 * Self-destruct ability. Starting it makes the owner unstoppable, optionally faces the target and
 * stops movement, then calls Suicide. Ending it notifies the behaviour-tree task and removes the
 * unstoppable buff.
 */
using UnityEngine;

/// <summary>
/// Am 自杀型Ability
/// </summary>
public class AmAb_Suicide : AutomataAbility.BasicAmAbility
{
    public override void ReadyToExeAbility()
    {
        BeFailedFlag = false;

        m_UnstoppableBuff = MyAutomataOwner.MakeMeUnstoppable();

        if (IfForceFaceToTarget)
        {
            MyAutomataOwner.FaceToMyTargetVec();
        }

        if (NeedStopMoving)
        {
            MyAutomataOwner.StopMoving();
        }

        MyAutomataOwner.Suicide();
    }

    /// <summary>
    /// Suspension does nothing here, so only EndAbility removes the unstoppable buff.
    /// </summary>
    public override void SuspendAbility()
    {
    }

    public override void EndAbility()
    {

        if (MyBtTask != null)
        {
            MyBtTask.OnAbilityEnd();
        }

        //移除 霸体效果
        if (m_UnstoppableBuff)
        {

            MyAutomataOwner.RemoveBuffByIns(m_UnstoppableBuff, Buff.TypeOfEnding.NaturalEnding);
            m_UnstoppableBuff = null;

        }
    }




}

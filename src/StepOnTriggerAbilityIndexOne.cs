/*
 * A step-on trap that runs its first trap ability when a target steps on and ends it according to
 * a cooldown mode. Automata, enemy and player step events all feed one shared counter through
 * WhenTargetStepOn and WhenTargetStepOut. While the CDChecker coroutine runs, the trigger boxes
 * are shifted to z 20 and new activations are blocked. DataReset clears the counter, the cooldown
 * and the box offset on despawn or quit.
 */
using System.Collections;
using UnityEngine;
using static StepOnTrap;

public class StepOnTriggerAbilityIndexOne : StepOnTrap
{
    [SerializeField, Tooltip("行为触发cd")]
    protected float m_TriggerCD;
    [SerializeField, Tooltip("CD触发方式")]
    protected CD_TRIGGER_TYPE m_CDTriggerType;
    [SerializeField]
    protected BoxCollider[] m_TrapTriggerColliderGroup;

    /// <summary>
    /// Chooses when the cooldown starts: right after activation, when the last target leaves, or
    /// when any target leaves.
    /// </summary>
    public enum CD_TRIGGER_TYPE
    {
        ONCE_TIRGGER_TRAP,
        ON_ALL_TARGET_LEAVE,
        ANY_TARGET_LEAVE,
    }

    protected bool m_InCD;
    /// <summary>
    /// Number of targets currently on the trap; ON_ALL_TARGET_LEAVE waits for it to fall back to 0.
    /// </summary>
    protected int m_OnTriggerTargetCount;
    /// <summary>
    /// Running cooldown coroutine, or null; WhenTargetStepOut returns early while it is set.
    /// </summary>
    protected Coroutine m_CoroTriggerCD;

    protected override void OnDespawned()
    {
        base.OnDespawned();
        DataReset();
    }

    public override void QuitWork()
    {
        base.QuitWork();
        DataReset();
    }

    protected void DataReset()
    {
        m_OnTriggerTargetCount = 0;
        m_InCD = false;

        if (m_CoroTriggerCD != null)
        {
            StopCoroutine(m_CoroTriggerCD);
            m_CoroTriggerCD = null;
        }

        //重置碰撞箱
        foreach (var _item in m_TrapTriggerColliderGroup)
        {
            // Puts each box back at z 0, undoing the shift made by CDChecker if that coroutine was
            // stopped midway.
            _item.center = new Vector3(_item.center.x, _item.center.y, 0);
        }
    }

    protected void WhenTargetStepOn()
    {
        // Counted before the cooldown check, so targets arriving during cooldown are still tracked
        // for the leave logic.
        m_OnTriggerTargetCount++;

        if (m_InCD == true)
            return;


        TrapAbilitiesList[0].ReadyToExeTrapAb();
        // Set even when m_TriggerCD is 0 or less; in that case only DataReset clears it again.
        m_InCD = true;

        if (m_TriggerCD <= 0)
            return;
        // In this mode the cooldown starts at activation and replaces any running one; the other
        // modes start it on leave.
        if (m_CDTriggerType == CD_TRIGGER_TYPE.ONCE_TIRGGER_TRAP)
        {
            if (m_CoroTriggerCD != null)
            {
                StopCoroutine(m_CoroTriggerCD);
            }
            m_CoroTriggerCD = StartCoroutine(CDChecker());
            Debug.Log(m_TrapTriggerColliderGroup[0].GetComponent<Collider>().contactOffset.ToString());
        }
    }

    protected void WhenTargetStepOut()
    {
        m_OnTriggerTargetCount--;
        if (m_TriggerCD <= 0)
            return;
        // For example, in ONCE mode with a 3 s cooldown, a target leaving after 1 s does not end
        // the ability, but one leaving after 4 s does.
        if (m_CoroTriggerCD != null)
            return;

        switch (m_CDTriggerType)
        {
            case CD_TRIGGER_TYPE.ONCE_TIRGGER_TRAP:
                TrapAbilitiesList[0].EndTrapAb();
                break;
            case CD_TRIGGER_TYPE.ANY_TARGET_LEAVE:
                TrapAbilitiesList[0].EndTrapAb();

                if (m_TriggerCD > 0 && m_CoroTriggerCD == null)
                {
                    m_CoroTriggerCD = StartCoroutine(CDChecker());
                }
                break;
            case CD_TRIGGER_TYPE.ON_ALL_TARGET_LEAVE:
                // Example: two targets on, one leaves giving count 1 and nothing happens; the
                // second leaves giving 0, so the ability ends and the cooldown starts.
                if (m_OnTriggerTargetCount == 0)
                {
                    TrapAbilitiesList[0].EndTrapAb();

                    if (m_TriggerCD > 0 && m_CoroTriggerCD == null)
                    {
                        m_CoroTriggerCD = StartCoroutine(CDChecker());
                    }
                }
                break;
        }
    }

    protected IEnumerator CDChecker()
    {
        m_InCD = true;
        foreach (var _item in m_TrapTriggerColliderGroup)
        {
            // Moves each box centre to z 20 for the cooldown; it is set back to 0 when the wait
            // ends.
            _item.center = new Vector3(_item.center.x, _item.center.y, 20);
        }
        yield return new WaitForSeconds(m_TriggerCD);
        m_InCD = false;
        // Clearing the handle lets later leaves end the ability and start a new cooldown.
        m_CoroTriggerCD = null;
        foreach (var _item in m_TrapTriggerColliderGroup)
        {
            _item.center = new Vector3(_item.center.x, _item.center.y, 0);
        }
    }

    /// <summary>
    /// Every target kind goes to the same shared handlers, so all of them count toward one total.
    /// </summary>
    protected override void WhenAutomataStepOn()
    {
        WhenTargetStepOn();
    }

    protected override void WhenAutomataStepOut()
    {
        WhenTargetStepOut();
    }

    protected override void WhenEnemyStepOn()
    {
        WhenTargetStepOn();
    }

    protected override void WhenEnemyStepOut()
    {
        WhenTargetStepOut();
    }

    protected override void WhenPlayerStepOn()
    {
        WhenTargetStepOn();
    }

    protected override void WhenPlayerStepOut()
    {
        WhenTargetStepOut();
    }
}

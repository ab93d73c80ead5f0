/*
 * Relays machine-lab animation events to the machine and the upgrade NPC. The operate and
 * shield-finish events set a flag that a later CheckAndChangeActPre event uses up, so the
 * machine's delayed act toggle runs only after one of those events from this object.
 */
using UnityEngine;

public class TFAnimEvent : MonoBehaviour
{
    [HideInInspector] public MachineLabMachine MyMachineLabM;
    protected bool m_ChangeByHere = false;
    [SerializeField][Tooltip("")] protected MechaUpgradeNPC m_RelNPC;

    public void ChangeMecha()
    {
        m_RelNPC.ChangeMecha();
    }

    public void WorkAnimComplete()
    {
        m_RelNPC.BuildComplete();
    }

    public void PlayBracketWorkAnim()
    {
        MyMachineLabM.PlayBracketWorkAnim();
    }

    public void OperateTheEquipment()
    {
        MyMachineLabM.OperateTheEquipment();
        m_ChangeByHere = true;
    }

    public void FinishShieldAction()
    {
        MyMachineLabM.FinishShieldAction();
        m_ChangeByHere = true;
    }

    public void PlayDoorOpenSE()
    {
        MyMachineLabM.PlayDoorOpenSE();
    }

    public void OnWorkAnimEnd()
    {
        MyMachineLabM.OnWorkAnimEnd();
    }

    public void CheckAndChangeActPre()
    {
        // The flag is cleared after the toggle, so a second check with no new operate or shield
        // event does nothing.
        if (!m_ChangeByHere) { return; }

        MyMachineLabM.DelyToggleAct();
        m_ChangeByHere = false;
    }

}

/*
 * A MiniAC flying vehicle that takes its AAb_MiniAC controller and flight flag from the summoning
 * action at init and adopts the controller's current target. Each frame it keeps z at 0 and, while
 * its motion ability is Surrounding and the controller allows it, tries the Lv3 bomb ability. A
 * new target from the controller sends a surrounding vehicle back to FlyingToFlag, and its death
 * is reported to the controller.
 */
using UnityEngine;

public class MiniACFlyingVehicle : Automata
{
    public enum FlyVehicleState
    {
        FlyingToFlag = 0,
        Surrounding = 1,
        ReturnToBase = 2, 
        Locked = 3
    }


    [HideInInspector] public BodyEqAAb.AAb_MiniAC MyACAb;
    [HideInInspector] public Transform FlightFlag;


    [Header("MiniAC 飞机")]
    [Tooltip("特定的运动技能")]
    public AutomataAbility.AmAb_ACFlyMotion MyMotionAb;

    [Tooltip("Lv3的轰炸技能")]
    public AutomataAbility.BasicAmAbility Lv3BombAb;


    public override void InitAutomata<T>(T summoner)
    {
        base.InitAutomata(summoner);

        // Requires a summoning action whose BEAAb carries AAb_MiniAC, since RelativeAbAct is read
        // directly.
        MyACAb = RelativeAbAct.RelativeBEAAb.GetComponent<BodyEqAAb.AAb_MiniAC>();
        FlightFlag = MyACAb.FlightFlag.transform;

        if(MyACAb.TargetObj)
        {
            ForceToGetAvaAsTarget(MyACAb.TargetObj.GetComponent<BasicAvatar>());
        }
    }

    public override void OnLifeTime()
    {
        base.OnLifeTime();
        CorrectValueOfZ();

        #region FlyVehBehav
        if(MyMotionAb.FlyVehState == AutomataAbility.AmAb_ACFlyMotion.FlyVehicleState.Surrounding)
        {
            if(MyACAb.BombingPermitOfLv3)
            {
                DoLv3BombAb();
            }
        }
        #endregion
    }

    protected void DoLv3BombAb()
    {
        // The first act in AllAbActList runs only if the exe condition passes after the readiness
        // check.
        Lv3BombAb.ReadyToExeAbility();
        if(Lv3BombAb.IfPassExeCondt)
        {
            Lv3BombAb.ExecuteAssignedMyAct(Lv3BombAb.AllAbActList[0]);
        }
    }

    protected virtual void CorrectValueOfZ()
    {
        float zz = transform.position.z;
 
        // Subtracting the current z moves the vehicle back onto the z = 0 plane every frame.
        transform.position += new Vector3(0, 0, -zz);
    }


    public override bool CheckSpecificStateByIndex(int index)
    {
        // The index is compared with the motion ability's fly state.
        if ((int)MyMotionAb.FlyVehState == index)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void EnterDyingInLogic()
    {
        base.EnterDyingInLogic();
        MyACAb.OnRecycleFV(this);
    }

    public void ReceiveNewTargetFromAC(GameObject go)
    {
        ForceToGetAvaAsTarget(go.GetComponent<Enemy>());
        if (MyMotionAb.FlyVehState == AutomataAbility.AmAb_ACFlyMotion.FlyVehicleState.Surrounding)
        {
            // Only a Surrounding vehicle is switched; one in another state keeps its mode and just
            // gets the new target.
            MyMotionAb.ChangeFlyMode(AutomataAbility.AmAb_ACFlyMotion.FlyVehicleState.FlyingToFlag);
        }
    }
}

/*
 * Pooled effect that hits one enemy. ReadyForDmg must run first: it stores the target and the act,
 * and copies the act's damage type and value. NoneParaFun01 then applies that damage on behalf of
 * the act's player and raises AfterDealDmgEvent, which detaching from the target also raises.
 */
using UnityEngine;
using PathologicalGames;

public class DmgEnemyEffect : EffectAnimObj
{
    public delegate void AfterDealDmgHandle();
    public event AfterDealDmgHandle AfterDealDmgEvent;

    protected BasicAvatar.TypeOfDmgOrHeal DmgType;
    protected int DmgValue;
    protected Enemy TargetEnemy;

    protected AbActSpawnEffectToDmg TheAct;
    protected Vector3 HitBackVec;

    public override void OnDespawned()
    {
        base.OnDespawned();
        // Cleared on despawn so that handlers added during one use are not called when the pooled
        // instance is reused.
        AfterDealDmgEvent = null;
    }


    public override void DetachFromTargetAva()
    {
        if(AfterDealDmgEvent != null)
        {
            AfterDealDmgEvent();
        }
        base.DetachFromTargetAva();
    }


    public void ReadyForDmg(Enemy targetE,AbActSpawnEffectToDmg act)
    {
        TargetEnemy = targetE;
        TheAct = act;
        DmgType = act.DmgType;
        // The value is copied here, so later changes to the act's FinalDmgV do not change this
        // hit.
        DmgValue = act.FinalDmgV;
    }

    protected void DealDmgAtAnimPoint()
    {
        TargetEnemy.GetHittedJudgement<Player>(TheAct.MyPlayer, DmgType, DmgValue, TargetEnemy.transform.position);
    }


    public override void NoneParaFun01()
    {
        DealDmgAtAnimPoint();

        if (AfterDealDmgEvent != null)
        {
            AfterDealDmgEvent();
        }
    }
}

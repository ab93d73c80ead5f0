/*
 * Pooled effect that turns an enemy's remaining flame DoT into a single hit. ReadyForDotExplosion
 * captures the remaining value and removes the buff. NoneParaFun01 then deals that value as normal
 * damage with a random knockback and raises AfterExplosionEvent, which detaching also raises.
 */
using UnityEngine;
using PathologicalGames;


public class ExpDotObjEffect : EffectAnimObj
{
    /// <summary>
    /// 引爆发生后的事件
    /// </summary>
    public delegate void AfterrExplosionHandle();
    public event AfterrExplosionHandle AfterExplosionEvent;

    [Header("引爆燃烧状态敌人的特效")]
    protected Enemy TargetEnemy;
    protected int DmgValue;

    protected AbActExplodeDotObj TheAct;
    protected Vector3 HitBackVec;




     /// <summary>
     /// Knockback speed and duration passed to StartHitBackForceMove.
     /// </summary>
     protected float HitBackV = 8f;
     protected float HitBackT = 0.3f;


    public override void OnDespawned()
    {
        base.OnDespawned();
        AfterExplosionEvent = null;
    }


    public virtual void ReadyForDotExplosion(Enemy targetE, AbActExplodeDotObj act)
    {
        TargetEnemy = targetE;
        TheAct = act;
        // Mathf.RoundToInt rounds halves to even, e.g. 12.5 becomes 12 and 13.5 becomes 14.
        // Negative results are logged and set to 0.
        DmgValue = Mathf.RoundToInt(TargetEnemy.FlameDotBuff.RemainValue);
        if (DmgValue <0)
        {
            Debug.LogError("find neg value : " + DmgValue);
            DmgValue = 0;
        }


        // The damage value is already stored above, before the buff is ended as suspended.
        TargetEnemy.RemoveBuffByIns(TargetEnemy.FlameDotBuff,Buff.TypeOfEnding.BeSuspended);
    }

    protected virtual void DealDmgByDotLayers()
    {
        // Unity's null check skips the hit if the enemy has been destroyed since preparation.
        if (TargetEnemy)
        {
            TargetEnemy.GetHittedJudgement<Player>(TheAct.MyPlayer, BasicAvatar.TypeOfDmgOrHeal.Normal, DmgValue, TargetEnemy.transform.position);

            // Each insideUnitCircle call draws a new point, so x and y come from two separate
            // samples and the vector is not normalized.
            HitBackVec = new Vector3(Random.insideUnitCircle.x, Random.insideUnitCircle.y, 0);
            TargetEnemy.StartHitBackForceMove<Player>(TheAct.MyPlayer, HitBackVec, HitBackV, HitBackT, 0, BehavLimitDebuff.TypeOfBehavLimit.Lv2);
        }
    }


    public override void DetachFromTargetAva()
    {
        if(AfterExplosionEvent != null)
        {
            AfterExplosionEvent();
        }
        base.DetachFromTargetAva();
    }

    public override void NoneParaFun01()
    {
        DealDmgByDotLayers();

        if(AfterExplosionEvent != null)
        {
            AfterExplosionEvent();
        }
    }
}

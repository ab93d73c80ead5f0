/*
 * Scales the owner's global passive cooldown rate by a factor set in InitPAbData. The factor is
 * multiplied in when the passive becomes ready and divided back out on failure, and then every
 * passive in the owner's trigger lists recomputes its cooldown. Several of these passives compose
 * by multiplication; for example, 0.8 and 1.3 give 1.04.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 使所有被动技能CD 增加或减少 短或长
/// </summary>
public class LTWReducePAbCDPAb : BasicPassiveAbility
{

    protected TypeOfEffect EffectType;//效果类型，分为 增加CD 与 减少CD
    protected float EffectRate;//作用的CD修饰量
    protected float ActualEffectRate;//全局 被动 CD减少增加比率

    /// <summary>
    /// 初始化该PAb的作用类型以及修饰量
    /// </summary>
    /// <param name="effectType">增加或减少</param>
    /// <param name="effectCDRate">CD修饰量</param>
    public virtual void InitPAbData(TypeOfEffect effectType, float effectCDRate)
    {
        switch(effectType)
        {
            case TypeOfEffect.Reduce:
                EffectRate = -effectCDRate;
                break;
            case TypeOfEffect.Increase:
                EffectRate = effectCDRate;
                break;
        }
        // The factor is 1 plus the signed rate: Reduce with 0.2 gives 0.8, and Increase with 0.3
        // gives 1.3.
        ActualEffectRate = EffectRate + 1;
    }

    public override void PAbReadyToWork()
    {
        if (MyAvaOwner == null)
        {
            return;
        }

        // PAbReadyToWork and FailurePAb must come in pairs. An extra ready without a matching
        // failure leaves the rate scaled twice; for example, 0.8 applied twice gives 0.64.
        MyAvaOwner.GlobalPassiveAbCDRate *= ActualEffectRate;
        
        //通知拥有者给所有被动刷新CD值
        UpdateValueOfAllOwnerPAb();

    }

    public override void FailurePAb()
    {
        base.FailurePAb();

        if (MyAvaOwner == null)
        {
            return;
        }
        // Dividing by the same factor undoes the earlier multiplication, so InitPAbData must not
        // change the factor between ready and failure.
        MyAvaOwner.GlobalPassiveAbCDRate /= ActualEffectRate;

        //通知拥有者给所有被动刷新CD值
        UpdateValueOfAllOwnerPAb();
    }

    //刷新拥有者所有被动的CD数据
    protected virtual void UpdateValueOfAllOwnerPAb()
    {
        EffectEveryEleOfOwnerPAb(MyAvaOwner.OnAtkPAbList);
        EffectEveryEleOfOwnerPAb(MyAvaOwner.OnDmgAvaPAbList);
        EffectEveryEleOfOwnerPAb(MyAvaOwner.OnHurtPAbList);
        EffectEveryEleOfOwnerPAb(MyAvaOwner.OnShieldHurtPAbList);
        EffectEveryEleOfOwnerPAb(MyAvaOwner.OnStructHurtPAbList);
        EffectEveryEleOfOwnerPAb(MyAvaOwner.OnHittedBackPAbList);
        EffectEveryEleOfOwnerPAb(MyAvaOwner.OnTakeDeadlyDmgPAbList);
        EffectEveryEleOfOwnerPAb(MyAvaOwner.OnDeathPAbList);

        // The player-only trigger lists are refreshed only when the owner is a player.
        if (MyPlayerOwner)
        {
            EffectEveryEleOfOwnerPAb(MyPlayerOwner.OnKillEnemyPAbList);
            EffectEveryEleOfOwnerPAb(MyPlayerOwner.OnReleaseActSkillPAbList);
            EffectEveryEleOfOwnerPAb(MyPlayerOwner.OnStoreWeaponPAbList);
            EffectEveryEleOfOwnerPAb(MyPlayerOwner.OnOpenWeaponPAbList);
            EffectEveryEleOfOwnerPAb(MyPlayerOwner.OnEnterOverHeatPAbList);
            EffectEveryEleOfOwnerPAb(MyPlayerOwner.InOverHeatPAbList);
            EffectEveryEleOfOwnerPAb(MyPlayerOwner.OnKeepMovingPAbList);
            EffectEveryEleOfOwnerPAb(MyPlayerOwner.OnKeepStaticPAbList);
        }

    }

    protected virtual void EffectEveryEleOfOwnerPAb(List<BasicPassiveAbility> PAbList)
    {
        for(int i = 0;i < PAbList.Count;i++)
        {
            PAbList[i].UpdateValueOfCDTime();
        }
    }
    //PAb的作用类型
    public enum TypeOfEffect { Reduce, Increase }

}

/*
 * Boss-specific animation events built on EnemyAnimEvent. The on-stage and hit-down events act
 * only when Init found a BasicBoss, and the sleep events only when it found a boss-part enemy;
 * otherwise they return at once. Entering hit-down or sleep spawns an optional effect over the
 * owner. Ending either one, or the on-stage animation, hands control back to the boss or part.
 */
using Pixeye.Unity;
using UnityEngine;

public class BossAnimEvent : EnemyAnimEvent
{
    [Foldout("Boss本体相关", false)][Tooltip("Boss进入倒地模式时的特效")] public GameObject EffectPreOnBossEnterHitDown;
    [Foldout("Boss部位敌人相关", false)] [Tooltip("Boss部位进入休眠时的特效")] public GameObject EffectPreOnBossPartEnterSleep;

    public void FinishBossOnStage()
    {
        if (!MyBoss)
        {
            return;
        }
        // The on-stage ability, if there is one, is ended before the boss is told the animation is
        // over.
        if (MyBoss.BossOnStageAb)
        {
            MyBoss.BossOnStageAb.EndAbility();
        }
        MyBoss.OnStageAnimEnd();
    }

    public void OnEnterBossHitDown()
    {
        if (!MyBoss)
        {
            return;
        }
        if (EffectPreOnBossEnterHitDown)
        {
            Owner.SpawnEffectAtSpecificPos(EffectPreOnBossEnterHitDown, Owner.transform.position, BasicAvatar.TypeOfEffectRenderSort.CoverOwner,false);
        }
    }

    public void OnEndBossHitDown()
    {
        if (!MyBoss)
        {
            return;
        }
        MyBoss.OnEndExitHitDown();
    }

    public void OnEnterBossPartSleepMode()
    {
        if (!MyBossPartEnemy)
        {
            return;
        }
        if (EffectPreOnBossPartEnterSleep)
        {
            Owner.SpawnEffectAtSpecificPos(EffectPreOnBossPartEnterSleep, Owner.transform.position, BasicAvatar.TypeOfEffectRenderSort.CoverOwner, false);
        }
    }

    public void OnEndBossPartSleepMode()
    {
        if (!MyBossPartEnemy)
        {
            return;
        }
        MyBossPartEnemy.OnEndExitSleepAnim();
    }
}

/*
 * Shutdown debuff that always registers as a level-2 behaviour limit and scales its duration by
 * the target's shutdown time rate when enabled. It then clamps that duration to separate bounds
 * for players and enemies. On start it fires the target's shutdown-entry trigger, and it passes
 * itself to the target's shutdown and recover calls.
 */
using UnityEngine;

//1.基本行为 ： 不让目标角色进行任何一类输入并发出指令的行为，包括激活小技能
//2.附加行为 ： 影响目标角色部分行为参数
//3.禁用建议 ： 玩家角色可以被禁用技能，禁用buff的设计较少，烈火是例外
//4.花销描述 ： 禁用减益时间存在上限和下限，玩家的max:3s，敌人的max:4s,min:1s
public class ShutDownBuff : BehavLimitDebuff
{
    protected float DurTimeUpperLimForE = 4f;
    protected float DurTimeLowerLimForE = 1f;
    protected float DurTimeUpperLimForP = 3f;
    protected float DurTimeLowerLimForP = 0.01f;//屏蔽下限

    [Tooltip("是否受目标角色效果加成影响")]
    public bool EffectByShutdownRate = true;

    public override void ChangeBuffProperty<T>(T sourceObj, TypeOfBehavLimit behavLimType, float durationTime) {
        base.ChangeBuffProperty(sourceObj, behavLimType, durationTime);
        // Replaces whatever limit level the caller passed.
        BehavLimitType = TypeOfBehavLimit.Lv2;
    }

    public override void ChangeBuffProperty<T>(T sourceObj, TypeOfBehavLimit behavLimType) {
        base.ChangeBuffProperty(sourceObj, behavLimType);
        BehavLimitType = TypeOfBehavLimit.Lv2;
    }

    public override void InitBuff(BasicAvatar targetAva) {
        base.InitBuff(targetAva);
        Lv2BehavLimSubClass = SubClassOfLv2BehavLim.ShutDownDebuff;
        if (EffectByShutdownRate) {
            DurationTime *= TargetAvatar.CurShutDownTimeRate;
        }
        float durUpperLim = DurTimeUpperLimForE;
        float durLowerLim = DurTimeLowerLimForE;
        if (TargetPlayer) {
            durUpperLim = DurTimeUpperLimForP;
            durLowerLim = DurTimeLowerLimForP;
        }
        // Example: 2 s at rate 2.5 becomes 5 s, which is clamped to 4 s on an enemy or 3 s on a
        // player. A 0.5 s duration on an enemy rises to 1 s.
        if (DurationTime > durUpperLim) { DurationTime = durUpperLim; }
        else if (DurationTime < durLowerLim) { DurationTime = durLowerLim; }

        // FinishTime is recomputed because the scaling and clamping above may have changed the
        // duration after the base init.
        FinishTime = Time.time + DurationTime;
    }

    public override void StartTheBuff() {
        base.StartTheBuff();
        TargetAvatar.TriggerEnterShutDownPAb();
    }

    public override void LimitBehaviour() {
        TargetAvatar.ShutDownByBuff(this);
    }

    public override void RecoverBehaviour() {
        if (TargetAvatar == null) { return; }
        TargetAvatar.RecoverShutDownByBuff(this);
    }
}

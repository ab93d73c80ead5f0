/*
 * Runs a damage- or healing-over-time buff. Spawning or a property change sets the total as the
 * per-hop value times the whole number of hops that fit in the duration. Once started, Update adds
 * frame time and fires a hop every BreakTime; each hop hits or heals the target, scaled by the
 * stack count, then recomputes the remaining value from the time left. Stacking raises
 * CurSuperposTimes up to the maximum and refreshes the totals.
 */
using UnityEngine;

using PathologicalGames;

public class DurationBuff : Buff
{
    #region 内部类型
    public enum TypeOfDurationEffect {Damage = 1, Healing }
    #endregion

    #region 属性
    public TypeOfDurationEffect DurationEffectType;

    [HideInInspector]
    public float TotalValue;
    [Tooltip("每跳的间隔时间")]
    public float BreakTime;
    [Tooltip("每跳的值")]
    public float ValuePerHop;
    [Tooltip("回复或损伤的针对类型")]
    public BasicAvatar.TypeOfDmgOrHeal DmgOrHealType;

    [HideInInspector]
    public int HasWorkedHop = 0;
    [HideInInspector]
    public float RemainValue;

    protected float passTimeForBreak = 0f;
    #endregion

    #region 缓动方法
    public override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);

        // Only whole hops count: DurationTime 5 and BreakTime 2 give (int)2.5 = 2 hops, so
        // ValuePerHop 10 makes a TotalValue of 20.
        TotalValue = ValuePerHop * (int)(DurationTime / BreakTime);

        HasWorkedHop = 0;
        RemainValue = TotalValue;
    }
    public override void OnDespawned()
    {
        base.OnDespawned();
    }
    #endregion


    #region 改变buff
    public override void ChangeBuffProperty<T>(T sourceObj, float valuePerHop, float breakTime, float durationTime)
    {
        base.ChangeBuffProperty(sourceObj, valuePerHop, breakTime, durationTime);

        if (IfGetPropertyFromOwner)
        {
            ValuePerHop = valuePerHop;
            BreakTime = breakTime;
            DurationTime = durationTime;
        }
        else
        {
            // When the owner's values are not used, they come from the source prefab's
            // DurationBuff. If the prefab has none, the current values stay.
            DurationBuff sourceBuff = SourceBuffPrefab.GetComponent<DurationBuff>();
            if (sourceBuff)
            {
                ValuePerHop = sourceBuff.ValuePerHop;
                BreakTime = sourceBuff.BreakTime;
                DurationTime = sourceBuff.DurationTime;
            }
        }

        // Non-positive durations become 0.5 s. With BreakTime 1 that gives (int)0.5 = 0 hops, so
        // the total is 0.
        if (DurationTime <= 0)
            DurationTime = 0.5f;

        TotalValue = ValuePerHop * (int)(DurationTime / BreakTime);

        RemainValue = TotalValue;
    }
    /// <summary>
    /// Same as the overload above; this one also passes the maximum stack layers to the base.
    /// </summary>
    public override void ChangeBuffProperty<T>(T sourceObj, float valuePerHop, float breakTime, float durationTime, int superposMaxLayers)
    {
        base.ChangeBuffProperty(sourceObj, valuePerHop, breakTime, durationTime, superposMaxLayers);

        if (IfGetPropertyFromOwner)
        {
            ValuePerHop = valuePerHop;
            BreakTime = breakTime;
            DurationTime = durationTime;
        }
        else
        {
            DurationBuff sourceBuff = SourceBuffPrefab.GetComponent<DurationBuff>();
            if (sourceBuff)
            {
                ValuePerHop = sourceBuff.ValuePerHop;
                BreakTime = sourceBuff.BreakTime;
                DurationTime = sourceBuff.DurationTime;
            }
        }

        if (DurationTime <= 0)
            DurationTime = 0.5f;

        TotalValue = ValuePerHop * (int)(DurationTime / BreakTime);

        RemainValue = TotalValue;
    }
    #endregion


    #region buff状态相关
    public override void StartTheBuff()
    {
        base.StartTheBuff();

        // The timer starts one frame short of BreakTime, so the next Update usually reaches
        // BreakTime and the first hop lands almost at once.
        passTimeForBreak = BreakTime - Time.deltaTime;
    }
    public override void EndTheBuffWork(TypeOfEnding endingType)
    {
        base.EndTheBuffWork(endingType);

        // The hop counter goes back to zero so a reused pooled buff starts counting fresh.
        HasWorkedHop = 0;
    }
    #endregion


    #region 每桢开始工作

    protected override void Update()
    {
        base.Update();

        if (HasStarted)
        {
            passTimeForBreak += Time.deltaTime;
            if (passTimeForBreak >= BreakTime)
            {
                // Resetting to zero rather than subtracting BreakTime throws away the frame
                // overshoot. Hops therefore fall slightly later than exact multiples of BreakTime.
                passTimeForBreak = 0;

                PerHopEffect();
            }
        }
    }

    /// <summary>
    /// 具体的每跳作用
    /// </summary>
    protected virtual void PerHopEffect()
    {
        switch (DurationEffectType)
        {
            case TypeOfDurationEffect.Damage:
                {
                    // An invincible or dead target takes no damage, but the hop still counts.
                    if (TargetAvatar.Invincible || TargetAvatar.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
                    {
                        HasWorkedHop++;
                    }
                    else
                    {
                        // The per-hop value is rounded before the stack multiply: 2.6 with 3
                        // stacks gives 3 * 3 = 9.
                        int dmg = Mathf.RoundToInt(ValuePerHop) * CurSuperposTimes;

                        if (MyAvatarOwner)
                        {
                            // The owner's rate scales and rounds again: 9 * 1.5 = 13.5, which
                            // becomes 14.
                            dmg = Mathf.RoundToInt(dmg * MyAvatarOwner.CurFlameDotDmgRate);
                        }

                        TargetAvatar.GetHittedJudgement(this, DmgOrHealType, dmg, TargetAvatar.transform.position);

                        HasWorkedHop++;
                    }
                }
                break;
            case TypeOfDurationEffect.Healing:
                {
                    int heal = Mathf.RoundToInt(ValuePerHop) * CurSuperposTimes;
                    TargetAvatar.BeHealed(this, DmgOrHealType, heal);

                    HasWorkedHop++;
                }

                break;
        }

        CalculateCurRemainValue();
    }

    public override void CalculateCurRemainValue()
    {
        base.CalculateCurRemainValue();

        // Only whole hops left before FinishTime count. With 3.9 s left and BreakTime 1 that is 3
        // hops, times the rounded per-hop value and the stacks.
        RemainValue = Mathf.RoundToInt(ValuePerHop) * CurSuperposTimes * (int)((FinishTime - Time.time) / BreakTime);
    }
    #endregion

    #region 叠状态
    public override void SuperpositionByLayers(int oriLayerCount, int layersToBeSuperpos, int newMaxSupLayers)
    {
        base.SuperpositionByLayers(oriLayerCount, layersToBeSuperpos, newMaxSupLayers);

        if (CurSuperposTimes < SuperpositionMaxTimes)//如果叠加次数没满
        {
            // Stacks are clamped to the maximum: with max 5, current 3 and 4 to add, the result is
            // 5.
            if (SuperpositionMaxTimes - CurSuperposTimes >= layersToBeSuperpos)
            {
                CurSuperposTimes += layersToBeSuperpos;
            }
            else
            {
                CurSuperposTimes = SuperpositionMaxTimes;
            }

            RefreshBuff();

            ExtraFuncOnSuperpos();
        }
        else //如果叠加满了
        {
            // At full stacks only the timing and totals refresh; ExtraFuncOnSuperpos is skipped.
            RefreshBuff();
        }
    }
    public override void RefreshBuff()
    {
        base.RefreshBuff();

        // Unlike the spawn calculation, this one rounds the per-hop value and includes the stack
        // count.
        TotalValue = Mathf.RoundToInt(ValuePerHop) * CurSuperposTimes * (int)(DurationTime / BreakTime);

        RemainValue = TotalValue;
    }
    #endregion
}

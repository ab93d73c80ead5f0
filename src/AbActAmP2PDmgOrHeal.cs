/*
 * Makes a drone (Automata) damage or heal its current target from a distance.
 * CheckSpecificExtraCond caches the automata's target in TargetAva. It accepts the target only if
 * it is alive, within MaxDistance and, when healing, not already full in the chosen value type.
 * ExecuteAction turns DealValue into an integer amount, either as is or as a share of the target's
 * maximum. For damage it then scales and clamps that amount with CheckDmgPropertyWithOwnerEffect,
 * hits, optionally pushes the target back and calls SpawnP2PAtkEffect; healing goes straight to
 * BeHealed with the unscaled amount.
 */
using UnityEngine;

/// <summary>
/// 无人机执行的点对点攻击或治疗动作
/// </summary>
public class AbActAmP2PDmgOrHeal : BasicAbAction
{
    [Header("无人机点对点 攻击/治疗")]
    [Tooltip("造成伤害还是治疗")]
    public TypeOfDeal DealType;
    [Tooltip("造成的伤害/治疗 的值")]
    public float DealValue;
    /// <summary>
    /// Rebuilt on every ExecuteAction; for damage it ends up as the scaled and clamped amount that
    /// is actually dealt.
    /// </summary>
    protected int FinalDealValue;
    [Tooltip("针对类型")]
    public BasicAvatar.TypeOfDmgOrHeal ValueType; // 同时会对生命值进行类型判断，只治疗生命护盾需目标仅受损该类型伤害
    [Tooltip("造成的是固定值或是比率")]
    public TypeOfValueCalcu ValueCalcuType;
    [Tooltip("可工作的与目标最大距离")]
    public float MaxDistance = 8f;
    [HideInInspector]
    public BasicAvatar TargetAva;
    /// <summary>
    /// Measured between the automata's and the target's transforms and compared against
    /// MaxDistance.
    /// </summary>
    protected float CurDisBtwTarget;

    [Tooltip("攻击的击退效果等级")]
    public Projectile.BasicProjectile.LevelOfHitBehavLim HitBackLv;
    protected BehavLimitDebuff.TypeOfBehavLimit FinalHitBackLv; // 需要依据HitBackLv转换而来
    [Tooltip("击退方向类型")]
    public VecOfHitBack HitBackVecType;
    /// <summary>
    /// Unit vector recomputed on each hit from HitBackVecType and handed to StartHitBackForceMove.
    /// </summary>
    protected Vector3 HitBackVec;
    [Tooltip("击退速度")]
    public float HitBackVelocity;
    [Tooltip("击退时间")]
    public float HitBackTime;
    [Tooltip("对boss击倒值")] [SerializeField]
    protected int m_HitDwonValue;


    [Pixeye.Unity.Foldout("点对点攻击表现", true)]
    [Tooltip("攻击时本体特效")]
    public GameObject AtkEffectPreOnAm; //攻击瞬间在挥舞武器处产生的EffectAnim
    [Tooltip("攻击特效生成位置")]
    public Transform AtkEffectTrans;
    [Tooltip("射向目标的激光特效")]
    public GameObject RayEffectPreToTarget; // 瞄准镜红线对应的射线特效
    /// <summary>
    /// Holds the ray effect just spawned so its direction and sprite size can be set right
    /// afterwards.
    /// </summary>
    protected EffectAnimObj SpawnedAtkRayEffect;

    [Tooltip("攻击的音效")]
    public GameObject SFXP2PAtk;


    public enum TypeOfDeal
    {
        Damage,
        Heal
    }

    public enum TypeOfValueCalcu
    {
        FixValue,
        RateByMaxValue
    }

    public enum VecOfHitBack
    {
        FromAmToTarget, // 所有击飞方向都有竖直分量
        Horizontal, // 击飞方向绝对水平
        FromTargetToAm // 击飞方向从目标指向无人机，可近似为使用子弹后的击飞
    }




    /// <summary>
    /// TargetAva is stored as soon as a target exists, before the alive and distance tests. A
    /// distance exactly equal to MaxDistance still passes.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        bool result;
        result = false;
        if (this.MyAutomata && this.MyAutomata.TargetAvatar)
        {
            TargetAva = MyAutomata.TargetAvatar;
            if (TargetAva.AvatarTotalState == global::BasicAvatar.TotalStateOfAvatar.Alive) // 目标活着
            {
                this.CurDisBtwTarget = Vector3.Distance(this.MyAutomata.transform.position,
                    this.TargetAva.transform.position); // isolated distance check
                if (CurDisBtwTarget <= MaxDistance)
                {
                    result = true;
                }
            }
        }

        // Healing is refused when the chosen pool is already full. A value type other than the
        // three listed keeps the result of the distance check.
        if (result == true && DealType == TypeOfDeal.Heal) // 特殊情况：治疗时，是否已满血
        {
            switch (ValueType)
            {
                case BasicAvatar.TypeOfDmgOrHeal.Normal:
                    // Normal looks at EntireHPRate rather than at the shield or structure pool
                    // alone.
                    if (TargetAva.EntireHPRate >= 1f) // 满血总血量
                    {
                        result = false;
                    }
                    break;
                case BasicAvatar.TypeOfDmgOrHeal.OnlyShield:
                    if (TargetAva.ShieldValue >= TargetAva.MaxShieldValue) // 如果非无限护盾，满护盾
                    {
                        result = false;
                    }
                    break;
                case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
                    if (TargetAva.StructValue >= TargetAva.MaxStructValue) // 满结构
                    {
                        result = false;
                    }
                    break;
            }
        }

        return result;
    }


    /// <summary>
    /// Uses the TargetAva cached by CheckSpecificExtraCond, while the null test is on the
    /// automata's current TargetAvatar, so the condition check must have run for this target first.
    /// </summary>
    protected override void ExecuteAction()
    {
        if (MyAutomata.TargetAvatar == null)
        {
            return;
        }


        FinalDealValue = Mathf.RoundToInt(DealValue); // 将浮点型转整型，用于设置伤害/治疗值为固定值及比率时均可用
        // MaxStructValue is the fallback when ValueType matches none of the cases below.
        int _maxValue = TargetAva.MaxStructValue;
        switch (ValueType)
        {
            case BasicAvatar.TypeOfDmgOrHeal.Normal:
                _maxValue = TargetAva.MaxStructValue + TargetAva.MaxShieldValue;
                break;
            case BasicAvatar.TypeOfDmgOrHeal.OnlyShield:
                _maxValue = TargetAva.MaxShieldValue;
                break;
            case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
                _maxValue = TargetAva.MaxStructValue;
                break;
        }

        switch (ValueCalcuType)
        {
            case TypeOfValueCalcu.FixValue:
                break;
            case TypeOfValueCalcu.RateByMaxValue:
                // Example: DealValue 0.25 with ValueType Normal, MaxStructValue 300 and
                // MaxShieldValue 100 gives 0.25 × 400 = 100. With FixValue, DealValue 12.6 becomes
                // 13.
                FinalDealValue = Mathf.RoundToInt(DealValue * _maxValue); // 若造成的是比率，根据目标最大生命换算，取整
                break;
        }


        switch (DealType)
        {
            case TypeOfDeal.Damage:
                // Must come before GetHittedJudgement, because it rewrites FinalDealValue with the
                // owner's damage rates and limits.
                CheckDmgPropertyWithOwnerEffect();
                TargetAva.GetHittedJudgement<Automata>(MyAutomata, ValueType, FinalDealValue,
                    TargetAva.transform.position);
                // Knockback applies only to damage and only when a level is set; Lv1 and Lv2 map
                // one to one onto the debuff levels.
                if (HitBackLv != Projectile.BasicProjectile.LevelOfHitBehavLim.None) // 发起击退
                {
                    switch (HitBackLv) // 击退
                    {
                        case Projectile.BasicProjectile.LevelOfHitBehavLim.Lv1:
                            FinalHitBackLv = BehavLimitDebuff.TypeOfBehavLimit.Lv1;
                            break;
                        case Projectile.BasicProjectile.LevelOfHitBehavLim.Lv2:
                            FinalHitBackLv = BehavLimitDebuff.TypeOfBehavLimit.Lv2;
                            break;
                    }

                    switch (HitBackVecType)
                    {
                        case VecOfHitBack.FromAmToTarget:
                            // Keeps any vertical offset between automata and target, so the push
                            // can lift the target or press it down.
                            HitBackVec = (TargetAva.transform.position - MyAutomata.transform.position).normalized;
                            break;
                        case VecOfHitBack.FromTargetToAm:
                            HitBackVec = (MyAutomata.transform.position - TargetAva.transform.position).normalized;
                            break;
                        case VecOfHitBack.Horizontal:
                            // Pushes along x only, away from the automata. With the automata at
                            // x=5 and the target at x=2 the result is Vector3.left; with equal x
                            // it is Vector3.right.
                            if (MyAutomata.transform.position.x > TargetAva.transform.position.x)
                            {
                                HitBackVec = Vector3.left;
                            }
                            else
                            {
                                HitBackVec = Vector3.right;
                            }

                            break;
                    }

                    TargetAva.StartHitBackForceMove<Automata>(MyAutomata, HitBackVec, HitBackVelocity, HitBackTime,
                        m_HitDwonValue, FinalHitBackLv);
                }


                SpawnP2PAtkEffect();

                break;
            case TypeOfDeal.Heal:
                TargetAva.BeHealed<Automata>(MyAutomata, ValueType, FinalDealValue);
                break;
        }
    }


    /// <summary>
    /// Multiplies FinalDealValue by the automata's and the player's damage rates, rounds, then
    /// clamps to the automata's limits. Example: 100 × 1.2 × 1.0 × 1.5 = 180, which becomes 150 if
    /// DamageValueUpperLim is 150 and stays 180 if it lies between the limits.
    /// </summary>
    protected void CheckDmgPropertyWithOwnerEffect()
    {
        int tmpDmg;
        tmpDmg = Mathf.RoundToInt(
            this.FinalDealValue *
            this.MyAutomata
                .GlobalDamageRate *
            MyPlayer
                .GlobalAmDmgRate *
            MyPlayer
                .GlobalDamageRate); // 修改伤害至最接近整数
        if (tmpDmg > this.MyAutomata
            .DamageValueUpperLim)
        {
            this.FinalDealValue = this.MyAutomata
                .DamageValueUpperLim; //使得伤害不超过上限
        }
        else if (tmpDmg < this.MyAutomata
            .DamageValueLowerLim)
        {
            this.FinalDealValue = this.MyAutomata
                .DamageValueLowerLim; //使得伤害不低于下限
        }
        else
        {
            this.FinalDealValue = tmpDmg;
        }
    }

    /// <summary>
    /// 产生点对点技能特效
    /// </summary>
    protected void SpawnP2PAtkEffect()
    {
        // Both effects spawn at AtkEffectTrans, so neither is drawn when that transform is
        // unassigned.
        if (this.AtkEffectPreOnAm && this.AtkEffectTrans) // 激光的炮口火花
        {
            this.SpawnEffectAtSpecPos(this.AtkEffectPreOnAm, this.AtkEffectTrans.position, TypeOfEffectRenderSort.CoverOwner);
        }

        if (this.RayEffectPreToTarget && this.AtkEffectTrans) // 红色线状特效照向目标
        {
            // The direction is taken from the automata's position, not from AtkEffectTrans, so the
            // ray runs parallel to the automata-target line.
            var dir = (TargetAva.transform.position - this.MyAutomata.transform.position)
                .normalized; // direction
            SpawnedAtkRayEffect =
                this.SpawnEffectAtSpecPos(this.RayEffectPreToTarget, this.AtkEffectTrans.position, TypeOfEffectRenderSort.CoverOwner);
            SpawnedAtkRayEffect.SetEffectToward(dir); // 调整方向
            var dis = Vector3.Distance(this.TargetAva.transform.position, this.MyAutomata.transform.position);
            // Width 0.1 and a length of a random 80–100% of the automata-target distance: at 5
            // units the ray is 4 to 5 units long.
            SpawnedAtkRayEffect.MySprite.size =
                new Vector2(0.1f, dis * Random.Range(0.8f, 1f)); // 将精灵高度设置为与目标相近，花火有很大随机性
        }
        
        if (this.SFXP2PAtk)
        {
            // Played at the automata's position whenever a sound prefab is set.
            AudioManager.PlaySoundEffectWithOverride(this.SFXP2PAtk, this.MyAutomata.transform.position);
        }
    }
}

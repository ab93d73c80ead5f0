/*
 * Weapon equipment driven by its owning Player. Each frame, Update advances the heat state
 * machine: Normal cools at OriHeatRate, reaching MaxHeat enters OverHeat for CurOverHeatTime, and
 * Recovering then drains the heat to zero over CurRecoveringTime. Update also runs the keep-firing
 * timer and the aim laser, and forwards Fire input to MyFireAb. UpdateAllProperty recomputes the
 * current stats from weapon data, the projectile's extra values and the player's global rates and
 * limits. Opening and closing go through animator states whose animation-event callbacks move
 * WeaponWorkState between Stored, Transforming and Working. Equipping and unloading keep the
 * player's Weapon01, Weapon02, CurrentWeapon and UnuseWeapon slots consistent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Weapon
{
    /// <summary>
    /// 武器装备：热量/过热、开火技能、打开/收纳、弹壳
    /// </summary>
    public class BasicWeapon : Equipment
    {
        /// <summary>
        /// None is set on spawn and on unload; only Normal accepts heat, dissipates heat or allows
        /// firing.
        /// </summary>
        public enum StateOfHeat { None, Normal, OverHeat, Recovering }
        public enum TypeOfWeapon { Energy, Launcher, Melee, Projector }
        public enum FIRE_ACTION_TYPE { SEMI, FULL_AUTO, CHARGE_RELEASE_SEMI, CHARGE_PRESS_AUTO }
        /// <summary>
        /// Transforming covers the open and close animations; only Working allows firing.
        /// </summary>
        public enum StateOfWeaponWork { Stored, Transforming, Working }
        /// <summary>
        /// First and Second correspond to equip sort 1 and 2 and to the player's Weapon01 and
        /// Weapon02.
        /// </summary>
        public enum InstallSort { First, Second }

        /// <summary>
        /// Only ShellPre is read here; ThrowShell picks the entry at CurShellWorkIndex.
        /// </summary>
        [Serializable]
        public struct ShellParam
        {
            public GameObject ShellPre;
            public BasicGizmos.TypeOfExist ExistType;
            public float GizmosLifeTime;
            public float MinHeightParam, MaxHeightParam;
            public float MinRotateSpd, MaxRotateSpd;
            public float ShellMinSpeed, ShellMaxSpeed;
            public float MinOriginAngle, MaxOriginAngle;
        }

        [Header("Weapon")]
        public TypeOfWeapon WeaponType;
        public BasicWeaponFireAb MyFireAb;
        public Transform DefFirePosition;
        public FirePositionDetect CanFireDetectArea;
        public List<Transform> OHEffectPointList = new List<Transform>();
        public bool CanRotateNaturally = true;
        public bool CanGetExtraHeatByOutside = true;
        [HideInInspector]
        public bool CanLaserAimPassive;
        public GameObject AimLaserPre;
        [HideInInspector]
        public Effect_AimLaser AimLaserEffect;
        public float AimLaserWidth = 0.1f;

        [Header("热量")]
        public float MaxHeat = 100f;
        [Tooltip("每秒散热量")]
        public float OriHeatRate = 25f;
        public float OriProSpeed = 20f;
        public float OriProLifeTime = 1.5f;
        public float OriAccuracy = 2f;
        public float OriHitForceV = 400f;
        public float OriHitBackTime = 0.2f;

        [Header("弹壳")]
        public List<ShellParam> ShellParamList = new List<ShellParam>();
        public Transform ShellThrowPos;
        /// <summary>
        /// Clamped into the list's range at every throw.
        /// </summary>
        [HideInInspector]
        public int CurShellWorkIndex;

        [HideInInspector] public StateOfHeat HeatState = StateOfHeat.None;
        [HideInInspector] public StateOfWeaponWork WeaponWorkState = StateOfWeaponWork.Stored;
        [HideInInspector] public InstallSort InsSort;
        [HideInInspector] public float CurHeatValue;
        /// <summary>
        /// Fraction of the maximum heat; for example, 50 of 100 gives 0.5, which is what the heat
        /// bar shows.
        /// </summary>
        public float CurHeatRate { get { return CurHeatValue / MaxHeat; } } //热量比
        [HideInInspector] public float CurHeatIncrease;
        [HideInInspector] public float CurOverHeatTime;
        [HideInInspector] public float CurRecoveringTime;
        [HideInInspector] public int CurDamage;
        [HideInInspector] public float CurCritChance;
        [HideInInspector] public float CurAtkSpeed;
        [HideInInspector] public float CurAccuracy;
        [HideInInspector] public float CurProSpeed;
        [HideInInspector] public float CurProLifeTime;
        [HideInInspector] public float CurHitForceV;
        [HideInInspector] public float CurHitBackTime;
        [HideInInspector] public float CurChargeSpdRate = 1f;
        [HideInInspector] public float OriRotateSpeed;
        [HideInInspector] public WeaponDataForUI WDataForUI;

        public event Action EventOnWeaponOpen;

        /// <summary>
        /// Loaded in InitData; the stat updates read it, so they need InitData to have run first.
        /// </summary>
        protected WeaponData m_Data;
        /// <summary>
        /// The minimum comes from the first part of the Dmg text, and the maximum from the MaxDmg
        /// field.
        /// </summary>
        protected int m_MinDmg, m_MaxDmg;
        /// <summary>
        /// Extra values supplied by the projectile; cleared in InitData and replaced as a set by
        /// BeUpdatedByPro.
        /// </summary>
        protected int m_ExDmg;
        protected float m_ExProSpd, m_ExProLifeTime, m_ExHeatIncrease, m_ExCritChance, m_ExAccuracy, m_ExHitForce, m_ExHitTime;
        /// <summary>
        /// Time spent in the current OverHeat phase.
        /// </summary>
        protected float m_OHPassedTime;
        /// <summary>
        /// Time spent in the current Recovering phase.
        /// </summary>
        protected float m_RecoverPassedTime;
        /// <summary>
        /// Slot number, 1 or 2; it also selects which heat bar is updated.
        /// </summary>
        protected int m_EquipSort = 1;
        /// <summary>
        /// Objects currently banning fire; firing is allowed only when the list is empty, and each
        /// object is stored once, so one RecoverCanFireByGo lifts its ban.
        /// </summary>
        protected List<GameObject> m_BanFireGoList = new List<GameObject>();
        /// <summary>
        /// True from the first fire state until the non-fire gap runs out; it gates the keep-fire
        /// passives.
        /// </summary>
        protected bool m_IsKeepFiring;
        protected float m_NonFirePassedTime;
        protected bool m_NonFireTiming;
        /// <summary>
        /// Seconds without a new fire state before continuous fire counts as stopped.
        /// </summary>
        protected float m_NonFireBreakTime = 1f;
        protected string m_IdleSName = "Idle";
        protected string m_OpenSName = "Open";
        protected string m_CloseSName = "Close";

        protected override void OnSpawned()
        {
            // The fire ability is looked up in the children when none is assigned.
            if (MyFireAb == null)
            {
                MyFireAb = GetComponentInChildren<BasicWeaponFireAb>();
            }
            base.OnSpawned();
            TypeOfEquipment = EquipmentType.Weapon;
            HeatState = StateOfHeat.None;
            WeaponWorkState = StateOfWeaponWork.Stored;
            m_BanFireGoList.Clear();
            // Subscribers are cleared on spawn, so listeners from before the spawn are dropped.
            EventOnWeaponOpen = null;
        }

        protected override void InitData(int eid)
        {
            base.InitData(eid);
            m_Data = GearData.GetWeaponDetailInfor(eid);
            // The Dmg text is split on the first character of GearData.DmgSplitChar, and its first
            // part is the minimum; null Dmg becomes "0", giving a minimum of 0.
            string[] dmg = (m_Data.Dmg ?? "0").Split(GearData.DmgSplitChar[0]);
            m_MinDmg = int.Parse(dmg[0]);
            m_MaxDmg = m_Data.MaxDmg;
            OriRotateSpeed = m_Data.RotateSpeed;
            ClearExtraProValue();
            CurHeatValue = 0;
            // Runs after the extras are cleared, so the stats reflect base data only.
            UpdateAllProperty();
        }

        #region 属性
        protected void ClearExtraProValue()
        {
            m_ExDmg = 0;
            m_ExProSpd = m_ExProLifeTime = m_ExHeatIncrease = m_ExCritChance = m_ExAccuracy = m_ExHitForce = m_ExHitTime = 0;
        }

        protected void UpdateAllProperty()
        {
            UpdatePerHitDamage();
            UpdateAtkSpeed();
            UpdateProSpeed();
            UpdateAccuracy();
            UpdateCritChance();
            UpdateHitForce();
            UpdateHitTime();
            UpdateChargeTime();
            UpdateHeatIncrease();
            UpdateOverHeatTimeTake();
            UpdateRecoveringTime();
            // Lifetime is the only stat here that is not scaled or clamped by the player.
            CurProLifeTime = OriProLifeTime + m_ExProLifeTime;
        }

        //子弹生成时用子弹的额外原始值刷新武器的当前值
        public void BeUpdatedByPro(int exDmg, float exProSpd, float exProLifeTime, float exHeatIncrease, float exCritChance, float exAccuracy, float exHitForce, float exHitTime)
        {
            // All eight extras replace the previous ones rather than adding to them.
            m_ExDmg = exDmg;
            m_ExProSpd = exProSpd;
            m_ExProLifeTime = exProLifeTime;
            m_ExHeatIncrease = exHeatIncrease;
            m_ExCritChance = exCritChance;
            m_ExAccuracy = exAccuracy;
            m_ExHitForce = exHitForce;
            m_ExHitTime = exHitTime;
            UpdateAllProperty();
        }

        protected float Clamp(float v, float a, float b)
        {
            // Accepts the bounds in either order; Clamp(5, 3, 1) returns 3. UpdateAtkSpeed relies
            // on this when it passes the upper limit first.
            return v < Mathf.Min(a, b) ? Mathf.Min(a, b) : (v > Mathf.Max(a, b) ? Mathf.Max(a, b) : v);
        }

        public void UpdatePerHitDamage()
        {
            // Range's integer maximum is exclusive, hence +1; the Max call keeps the maximum from
            // falling below the minimum. With min 10 and max 14 the roll is 10 to 14 plus the
            // extra, rerolled on every UpdateAllProperty.
            int baseDmg = UnityEngine.Random.Range(m_MinDmg, Mathf.Max(m_MinDmg, m_MaxDmg) + 1) + m_ExDmg;
            // Two player multipliers apply; a base of 12 at rates 1.5 and 1 gives 18.
            float rate = RelativePlayer ? RelativePlayer.GlobalDamageRate * RelativePlayer.GlobalWDmgRate : 1f;
            CurDamage = Mathf.RoundToInt(baseDmg * rate);
            if (RelativePlayer)
            {
                // The result is kept within the player's damage limits.
                CurDamage = Mathf.Clamp(CurDamage, RelativePlayer.DamageValueLowerLim, RelativePlayer.DamageValueUpperLim);
            }
        }

        //攻速数值为间隔，越小越快
        public void UpdateAtkSpeed()
        {
            // The data value is an interval; a non-positive value becomes 1 second.
            float ori = m_Data.AtkSpd > 0 ? m_Data.AtkSpd : 1f;
            // Dividing by the rate shortens the interval, so the upper limit acts as the small
            // bound; with an interval of 0.5 and a rate of 2 the result is 0.25 unless the limits
            // cut it.
            CurAtkSpeed = RelativePlayer ? Clamp(ori / RelativePlayer.GlobalAttackSpeedRate, RelativePlayer.AtkSpeedUpperLim, RelativePlayer.AtkSpeedLowerLim) : ori;
            if (EquipmentAnim)
            {
                // Animator speed is the ratio of the original interval to the current one; 0.5 /
                // 0.25 plays the attack at double speed.
                EquipmentAnim.SetFloat("AtkStateSpeed", ori / CurAtkSpeed);
            }
        }

        public void UpdateProSpeed()
        {
            float v = OriProSpeed + m_ExProSpd;
            // Without a player, the raw sum is used with no limits.
            CurProSpeed = RelativePlayer ? Clamp(v * RelativePlayer.GlobalProSpdRate, RelativePlayer.ProSpdLowerLim, RelativePlayer.ProSpdUpperLim) : v;
        }

        public void UpdateAccuracy()
        {
            float v = OriAccuracy + m_ExAccuracy;
            CurAccuracy = RelativePlayer ? Clamp(v * RelativePlayer.GlobalAccuracyRate, RelativePlayer.AccuracyLowerLim, RelativePlayer.AccuracyUpperLim) : v;
        }

        public void UpdateCritChance()
        {
            float v = m_Data.CritChance + m_ExCritChance;
            // Crit chance adds the player's delta instead of multiplying; 0.1 plus 0.05 gives 0.15
            // before clamping.
            CurCritChance = RelativePlayer ? Clamp(v + RelativePlayer.GlobalCritChanceDeltaValue, RelativePlayer.CritChanceLowerLim, RelativePlayer.CritChanceUpperLim) : v;
        }

        public void UpdateHitForce()
        {
            float v = OriHitForceV + m_ExHitForce;
            CurHitForceV = RelativePlayer ? Clamp(v * RelativePlayer.GlobalHitForceRate, RelativePlayer.HitForceLowerLim, RelativePlayer.HitForceUpperLim) : v;
        }

        public void UpdateHitTime()
        {
            float v = OriHitBackTime + m_ExHitTime;
            CurHitBackTime = RelativePlayer ? Clamp(v * RelativePlayer.GlobalHitTimeRate, RelativePlayer.HitTimeLowerLim, RelativePlayer.HitTimeUpperLim) : v;
        }

        public void UpdateChargeTime()
        {
            // Charge speed depends only on the player and is 1 without one.
            CurChargeSpdRate = RelativePlayer ? Clamp(RelativePlayer.GlobalWeaponChargeSpdRate, RelativePlayer.ChargeSpdRateLowerLim, RelativePlayer.ChargeSpdRateUpperLim) : 1f;
            if (EquipmentAnim)
            {
                EquipmentAnim.SetFloat("ChargeSpeed", CurChargeSpdRate);
            }
        }

        public void UpdateHeatIncrease()
        {
            float v = m_Data.HeatIncr + m_ExHeatIncrease;
            CurHeatIncrease = RelativePlayer ? Clamp(v * RelativePlayer.GlobalHeatIncreaseRate, RelativePlayer.HeatIncreaseLowerLim, RelativePlayer.HeatIncreaseUpperLim) : v;
        }

        public void UpdateOverHeatTimeTake()
        {
            // The data's overheat duration is scaled by the player rate and clamped.
            CurOverHeatTime = RelativePlayer ? Clamp(m_Data.HeatTime * RelativePlayer.GlobalOverHeatTimeTake, RelativePlayer.OverHeatTimeTakeLowerLim, RelativePlayer.OverHeatTimeTakeUpperLim) : m_Data.HeatTime;
        }

        public void UpdateRecoveringTime()
        {
            // The data's recovery duration is scaled by the player rate and clamped.
            CurRecoveringTime = RelativePlayer ? Clamp(m_Data.SuperHeatCoolTime * RelativePlayer.GlobalRecoveringFromSuperHeatTimeRate, RelativePlayer.RecoverFromSuperHeatTimeLowerLim, RelativePlayer.RecoverFromSuperHeatTimeUpperLim) : m_Data.SuperHeatCoolTime;
        }
        #endregion

        #region 热量
        //每次开火的升温
        public void IncreaseHeat()
        {
            IncreaseHeat(CurHeatIncrease);
        }

        public void IncreaseHeat(float value)
        {
            // Heat is ignored outside Normal, so firing cannot extend overheat or recovery.
            if (HeatState != StateOfHeat.Normal)
            {
                return;
            }
            CurHeatValue += value;
            CheckIfIntoOverheat();
            UpdateHeatBar(true);
        }

        //外部给予的热量；canCauseOH为假时不会使武器过热
        public void GetExtraHeat(float value, bool canCauseOH, bool byOutside)
        {
            // Outside heat is rejected when the weapon disallows it, and any heat is rejected
            // outside Normal.
            if ((byOutside && !CanGetExtraHeatByOutside) || HeatState != StateOfHeat.Normal)
            {
                return;
            }
            CurHeatValue += value;
            if (!canCauseOH)
            {
                // Capping at 99% keeps this heat from causing overheat; with MaxHeat 100, the heat
                // stops at 99.
                CurHeatValue = Mathf.Min(CurHeatValue, MaxHeat * 0.99f);
            }
            CheckIfIntoOverheat();
            UpdateHeatBar(true);
        }

        public void GetExtraHeatToOH(bool byOutside)
        {
            // Adds exactly the remaining room; at 70 of 100 it adds 30, which triggers overheat
            // unless the weapon rejects outside heat.
            GetExtraHeat(MaxHeat - CurHeatValue, true, byOutside);
        }

        //一次性散热；isActive为玩家主动散热
        public void DissHeatOnce(float value, bool triggerPAb, bool isActive)
        {
            // Nothing happens outside Normal or at zero heat, including the effects and passives
            // below.
            if (HeatState != StateOfHeat.Normal || CurHeatValue <= 0)
            {
                return;
            }
            // The loss is capped at the current heat; asking for 30 with 20 stored removes 20.
            float lost = Mathf.Min(value, CurHeatValue);
            CurHeatValue -= lost;
            OnHeatLost(lost);
            UpdateHeatBar(true);
            if (!RelativePlayer)
            {
                return;
            }
            if (RelativePlayer.DissHeatEffectPre)
            {
                RelativePlayer.PlayDissHeatEffect();
            }
            if (RelativePlayer.DissHeatSoundPre)
            {
                RelativePlayer.PlayDissHeatSound();
            }
            // Passives run only when requested, and the active or passive player trigger is chosen
            // by isActive.
            if (triggerPAb)
            {
                TriggerOnDissHeatLocPAb();
                if (isActive)
                {
                    RelativePlayer.TriggerOnActiveDissHeat();
                }
                else
                {
                    RelativePlayer.TriggerOnPassiveDissHeat();
                }
            }
        }

        //热量变化后刷新武器热量条
        protected void UpdateHeatBar(bool withTwAnim)
        {
            // m_EquipSort selects which of the two heat bars is updated.
            UIManager.UIMInstance.WeaponStateBoxMng.UpdateHeatState(m_EquipSort, CurHeatRate, withTwAnim);
        }

        protected void OnHeatLost(float lost)
        {
            // Lost heat accumulates on the player for the abilities that count it.
            if (RelativePlayer && lost > 0)
            {
                RelativePlayer.CurLostHeatValue += lost;
                RelativePlayer.TriggerLTWPAbByCurLostHeat();
            }
        }

        //子弹生成时判断：本次开火是否会使武器过热
        public StateOfHeat ProCheckHeatState()
        {
            // Predicts whether this shot's heat will reach the maximum; 90 plus 15 against 100
            // returns OverHeat while the state is still Normal.
            if (HeatState == StateOfHeat.Normal && CurHeatValue + CurHeatIncrease >= MaxHeat)
            {
                return StateOfHeat.OverHeat;
            }
            return HeatState;
        }

        public void CheckIfIntoOverheat()
        {
            if (HeatState == StateOfHeat.Normal && CurHeatValue >= MaxHeat)
            {
                // Excess heat is capped at the maximum, so 110 becomes 100.
                CurHeatValue = MaxHeat;
                HeatState = StateOfHeat.OverHeat;
                m_OHPassedTime = 0;
                FuncOnEnterOverHeat();
                UpdatePlayerOHState();
            }
        }

        //过热状态改变后刷新玩家的过热减益与冒烟效果
        protected void UpdatePlayerOHState()
        {
            // Only the current weapon changes the player's overheat debuff and smoke; a stored
            // weapon overheating does not.
            if (RelativePlayer && RelativePlayer.CurrentWeapon == this)
            {
                RelativePlayer.CheckDebuffWhenOverHeat();
                RelativePlayer.CheckAndToggleOHParticle();
            }
        }

        protected virtual void FuncOnEnterOverHeat()
        {
            // Firing is interrupted before the overheat passives run.
            InterruptFire();
            if (MyFireAb)
            {
                MyFireAb.OnWeaponEnterOH();
            }
            if (!RelativePlayer)
            {
                return;
            }
            // Resets the player's counter of time spent without overheat.
            RelativePlayer.KeepNonOverHeatTime = 0;
            if (RelativePlayer.OverHeatSoundPre)
            {
                RelativePlayer.PlayOverHeatSound();
            }
            TriggerOnEnterOverHeatLocPAb(this);
            RelativePlayer.TriggerOnEnterOverHeatPAb(this);
            StartOnLastOverHeatLocPAb(this);
            RelativePlayer.StartOnLastOverHeatPAb(this);
        }

        protected virtual void FuncOnExitOverHeat()
        {
            if (MyFireAb)
            {
                MyFireAb.OnWeaponExitOH();
            }
            if (RelativePlayer)
            {
                EndOnLastOverHeatLocPAb();
                RelativePlayer.StopOnLastOverHeatPAb();
            }
        }

        //过热持续CurOverHeatTime，之后在CurRecoveringTime内热量降为0
        protected virtual void UpdateHeat(float dt)
        {
            switch (HeatState)
            {
                case StateOfHeat.Normal:
                    if (CurHeatValue > 0)
                    {
                        // Cooling is the per-second rate times the frame time, capped at the
                        // stored heat; 25 per second at dt 0.02 removes 0.5.
                        float lost = Mathf.Min(OriHeatRate * dt, CurHeatValue);
                        CurHeatValue -= lost;
                        OnHeatLost(lost);
                        UpdateHeatBar(false);
                    }
                    // Non-overheat time accrues only for the current weapon while it is in Normal.
                    if (RelativePlayer && RelativePlayer.CurrentWeapon == this)
                    {
                        RelativePlayer.KeepNonOverHeatTime += dt;
                        RelativePlayer.TriggerLTWPAbByNonOHTime();
                    }
                    break;
                case StateOfHeat.OverHeat:
                    m_OHPassedTime += dt;
                    // The exit hooks run when overheat ends, not when recovery finishes; firing
                    // stays blocked through Recovering because the state is not Normal.
                    if (m_OHPassedTime >= CurOverHeatTime)
                    {
                        HeatState = StateOfHeat.Recovering;
                        m_RecoverPassedTime = 0;
                        FuncOnExitOverHeat();
                        UpdatePlayerOHState();
                    }
                    break;
                case StateOfHeat.Recovering:
                    m_RecoverPassedTime += dt;
                    float before = CurHeatValue;
                    // Heat drains linearly from the maximum; with a recovery time of 2 and 0.5
                    // seconds passed, 75 of 100 remains. A recovery time of zero empties the heat
                    // in the same frame.
                    CurHeatValue = CurRecoveringTime > 0 ? MaxHeat * Mathf.Clamp01(1 - m_RecoverPassedTime / CurRecoveringTime) : 0;
                    // The drop since the last frame is reported as lost heat.
                    OnHeatLost(before - CurHeatValue);
                    UpdateHeatBar(false);
                    if (CurHeatValue <= 0)
                    {
                        CurHeatValue = 0;
                        HeatState = StateOfHeat.Normal;
                    }
                    break;
            }
        }

        public void ExitOHStateImmediately()
        {
            // Exit hooks run only from OverHeat, because Recovering has already run them.
            if (HeatState == StateOfHeat.OverHeat)
            {
                FuncOnExitOverHeat();
            }
            if (HeatState == StateOfHeat.OverHeat || HeatState == StateOfHeat.Recovering)
            {
                HeatState = StateOfHeat.Normal;
                CurHeatValue = 0;
                UpdateHeatBar(false);
                UpdatePlayerOHState();
            }
        }

        public void ClearHeatBeforeRespawn()
        {
            ExitOHStateImmediately();
            // Heat is also cleared in Normal, which ExitOHStateImmediately leaves untouched, and
            // both phase timers are reset.
            CurHeatValue = 0;
            m_OHPassedTime = m_RecoverPassedTime = 0;
        }
        #endregion

        #region 开火
        public bool AbleToFire()
        {
            // Every condition must hold; a null RelativeAvatar counts as allowed.
            return TotalState == EquipmentState.Active
                && WeaponWorkState == StateOfWeaponWork.Working
                && HeatState == StateOfHeat.Normal
                && m_BanFireGoList.Count == 0
                && (RelativeAvatar == null || RelativeAvatar.CanFire);
        }

        public void BanFireByGo(GameObject go)
        {
            if (!m_BanFireGoList.Contains(go))
            {
                m_BanFireGoList.Add(go);
            }
            // A new ban also stops any fire already in progress.
            InterruptFire();
        }

        public void RecoverCanFireByGo(GameObject go)
        {
            // Removing an object that holds no ban has no effect.
            m_BanFireGoList.Remove(go);
        }

        public void InterruptFire()
        {
            if (MyFireAb && MyFireAb.HasBeenInit)
            {
                // Fire is stopped as Suspend, and only when the fire ability has been initialized.
                MyFireAb.StopCurrentFire(BasicWeaponFireAb.TypeOfFinishFire.Suspend);
            }
        }

        //开火动画进入开火工作状态（动画事件）
        public void EnterFireWorkState()
        {
            // Entering the fire state cancels the non-fire timer, so steady firing keeps the
            // keep-fire passives running.
            m_NonFireTiming = false;
            if (MyFireAb)
            {
                MyFireAb.OnWeaponEnterFireState();
            }
            // Keep-fire passives start only on the transition into continuous fire.
            if (!m_IsKeepFiring && RelativePlayer)
            {
                m_IsKeepFiring = true;
                StartOnKeepFireLocPAb();
                RelativePlayer.StartOnWeaponKeepFirePAb();
            }
        }

        //开火结束后计时，超过间隔视为停止持续开火
        public void StartNonFireAnimTimer()
        {
            m_NonFirePassedTime = 0;
            m_NonFireTiming = true;
        }

        protected void UpdateNonFireTimer(float dt)
        {
            if (!m_NonFireTiming)
            {
                return;
            }
            m_NonFirePassedTime += dt;
            // With a 1 second break time, one second without a new fire state stops continuous
            // fire.
            if (m_NonFirePassedTime >= m_NonFireBreakTime)
            {
                m_NonFireTiming = false;
                StopKeepFire();
            }
        }

        protected void StopKeepFire()
        {
            if (m_IsKeepFiring && RelativePlayer)
            {
                EndOnKeepFireLocPAb();
                RelativePlayer.StopWeaponKeepFirePAb();
            }
            m_IsKeepFiring = false;
        }

        protected virtual void CheckFireInput()
        {
            // Input is read only when this is the current weapon, the fire ability is ready, the
            // game is ongoing in fight mode with no UI module open, and the player is free and not
            // shut down.
            if (RelativePlayer.CurrentWeapon != this || !MyFireAb || !MyFireAb.HasBeenInit
                || MainLevelScene.Instance == null || UIManager.UIMInstance == null
                || MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing
                || MainLevelScene.Instance.GameActionMode != MainLevelScene.ActionModeOfGame.FightMode
                || UIManager.UIMInstance.CurUITotalModule != UIManager.TotalModuleOfUI.Null
                || RelativePlayer.IsShutDown || RelativePlayer.PlayerTotalActPermitState != Player.PlayerTotalActPermit.Free)
            {
                return;
            }
            // Down, hold and up are each checked, so the press frame calls both OnNormalKeyClick
            // and OnHoldNormalKey.
            if (InputManager.GetButtonDown("Fire"))
            {
                MyFireAb.OnNormalKeyClick();
            }
            if (InputManager.GetButton("Fire"))
            {
                MyFireAb.OnHoldNormalKey();
            }
            if (InputManager.GetButtonUp("Fire"))
            {
                MyFireAb.OnNormalKeyUp();
            }
        }

        //按精准度随机偏转子弹朝向
        public void CheckProTowardByAccuracy(Projectile.BasicProjectile pro)
        {
            // A uniform random angle within ±CurAccuracy degrees about z is applied; an accuracy
            // of 2 gives up to ±2°, so a larger value means more spread.
            float offset = UnityEngine.Random.Range(-CurAccuracy, CurAccuracy);
            pro.SetTowardVec(Quaternion.Euler(0, 0, offset) * pro.transform.right);
        }

        public void ThrowShell(int shellNum)
        {
            // No shell entries or no gizmo pool means no shells are thrown.
            if (ShellParamList.Count == 0 || MainLevelScene.Instance.GizmosPool == null)
            {
                return;
            }
            // An out-of-range index is clamped to a valid entry; index 5 with 2 entries uses index
            // 1.
            CurShellWorkIndex = Mathf.Clamp(CurShellWorkIndex, 0, ShellParamList.Count - 1);
            GameObject pre = ShellParamList[CurShellWorkIndex].ShellPre;
            if (!pre)
            {
                return;
            }
            Transform pos = ShellThrowPos ? ShellThrowPos : transform;
            for (int i = 0; i < shellNum; i++)
            {
                // Each shell spawns at the throw point with its rotation and is handed this weapon
                // through InitGizmos.
                Transform shell = MainLevelScene.Instance.GizmosPool.Spawn(pre.transform);
                shell.position = pos.position;
                shell.rotation = pos.rotation;
                PiecesGizmos giz = shell.GetComponent<PiecesGizmos>();
                if (giz)
                {
                    giz.InitGizmos(this);
                }
            }
        }
        #endregion

        #region 动画
        public void PlayAnimByStateName(string stateName, float normalizedTime)
        {
            // An empty state name is ignored.
            if (EquipmentAnim && stateName != "")
            {
                EquipmentAnim.Play(stateName, 0, normalizedTime);
                AnimStateInfo = EquipmentAnim.GetCurrentAnimatorStateInfo(0);
            }
        }

        public bool CheckWAnimInTargetState(string stateName)
        {
            return EquipmentAnim && EquipmentAnim.GetCurrentAnimatorStateInfo(0).IsName(stateName);
        }

        public bool CheckWAnimInTargetTag(string tag)
        {
            return EquipmentAnim && EquipmentAnim.GetCurrentAnimatorStateInfo(0).IsTag(tag);
        }

        public void RecoverAnimToIdleState()
        {
            PlayAnimByStateName(m_IdleSName, 0);
        }

        //朝向修正：翻转武器图片
        public void WeaponPartSPriteCorrect(BasicAvatar.CharacterToward toward)
        {
            Vector3 s = transform.localScale;
            // Facing right makes y negative and any other facing makes it positive, with the
            // magnitude kept.
            s.y = Mathf.Abs(s.y) * (toward == BasicAvatar.CharacterToward.Right ? -1 : 1);
            transform.localScale = s;
        }

        public override void UpdateERenderSort(int baseSpriteSort)
        {
            base.UpdateERenderSort(baseSpriteSort);
            if (MySpriteRender)
            {
                // The weapon's sprite draws two orders above the base sort.
                MySpriteRender.sortingOrder = baseSpriteSort + 2;
            }
        }

        protected void UpdateAimLaser()
        {
            // The laser needs a prefab, the Working state and this being the current weapon, plus
            // either the passive flag or the player's aim-laser ability.
            bool need = AimLaserPre && WeaponWorkState == StateOfWeaponWork.Working && RelativePlayer.CurrentWeapon == this
                && (CanLaserAimPassive || RelativePlayer.AbleWeaponAimLaser);
            if (!need)
            {
                if (AimLaserEffect)
                {
                    // The laser is despawned as soon as it is no longer needed.
                    MainLevelScene.EffectPool.Despawn(AimLaserEffect.transform);
                    AimLaserEffect = null;
                }
                return;
            }
            Transform start = DefFirePosition ? DefFirePosition : transform;
            if (!AimLaserEffect)
            {
                // Spawned under the fire position with its local transform reset, so it starts
                // exactly at that point.
                AimLaserEffect = MainLevelScene.EffectPool.Spawn(AimLaserPre, start).GetComponent<Effect_AimLaser>();
                AimLaserEffect.transform.localPosition = Vector3.zero;
                AimLaserEffect.transform.localRotation = Quaternion.identity;
            }
            RaycastHit hit;
            // Casts along the weapon's right for up to 100 units; on a miss, the laser is drawn at
            // the full 100.
            bool ok = Physics.Raycast(start.position, transform.right, out hit, 100f);
            AimLaserEffect.SetMySpriteSize(ok ? hit.distance : 100f, AimLaserWidth);
            // One sort order below the weapon, so the laser draws behind it.
            AimLaserEffect.AssignSpriteRenderSort(MySpriteRender ? MySpriteRender.sortingOrder - 1 : 0);
            if (MyFireAb)
            {
                MyFireAb.OnUpdateAimLaserEnd(ok, hit);
            }
        }
        #endregion

        #region 打开/收纳/切换
        //折叠当前武器（切换武器）
        public void SwitchToCloseState()
        {
            InterruptFire();
            // Transforming blocks firing until ExitCloseAnimation stores the weapon.
            WeaponWorkState = StateOfWeaponWork.Transforming;
            if (RelativePlayer.WeaponTransSoundPreList != null && RelativePlayer.WeaponTransSoundPreList.Count > 0)
            {
                RelativePlayer.PlayWeaponTransformSound();
            }
            PlayAnimByStateName(m_CloseSName, 0);
        }

        public void EnterCloseAnimation()
        {
            WeaponWorkState = StateOfWeaponWork.Transforming;
        }

        //折叠完成：收纳自身，交换时打开另一把武器
        public void ExitCloseAnimation()
        {
            BeStored();
            AvaWithIndeWeapon p = RelativePlayer;
            // During an exchange with a different unused weapon, that weapon becomes current and
            // opens; otherwise the transform purpose is cleared.
            if (p.WTransPurpose == AvaWithIndeWeapon.PurposeOfWTransform.Exchange && p.UnuseWeapon && p.UnuseWeapon != this)
            {
                BasicWeapon other = p.UnuseWeapon;
                p.AssignCurrentWeapon(other);
                // Index 1 for First and 2 for Second, matching m_EquipSort.
                p.CurrentWeaponIndex = other.InsSort == InstallSort.First ? 1 : 2;
                other.StartOpen();
            }
            else
            {
                p.WTransPurpose = AvaWithIndeWeapon.PurposeOfWTransform.Null;
            }
        }

        protected void StartOpen()
        {
            TotalState = EquipmentState.Active;
            WeaponWorkState = StateOfWeaponWork.Transforming;
            MySprite.SetActive(true);
            RelativePlayer.UpdatePropByWeapon(this);
            RelativePlayer.AssignAvaToward(RelativePlayer.CharaToward);
            PlayAnimByStateName(m_OpenSName, 0);
        }

        public void EnterOpenAnimation()
        {
            WeaponWorkState = StateOfWeaponWork.Transforming;
        }

        //打开完成：进入工作状态
        public virtual void ExitOpenAnimation()
        {
            WeaponWorkState = StateOfWeaponWork.Working;
            TotalState = EquipmentState.Active;
            // Clearing the purpose ends any exchange that led to this opening.
            RelativePlayer.WTransPurpose = AvaWithIndeWeapon.PurposeOfWTransform.Null;
            RelativePlayer.StopWeaponTransformSound();
            RecoverAnimToIdleState();
            if (MyFireAb)
            {
                MyFireAb.OnWeaponOpenIntoUsing();
            }
            TriggerOnOpenWeaponLocPAb(this);
            RelativePlayer.TriggerOnOpenWeaponPAb(this);
            // Copied and cleared before it is invoked, so the listeners run once per subscription.
            Action e = EventOnWeaponOpen;
            EventOnWeaponOpen = null;
            e?.Invoke();
        }

        public void BeOpenedAsTheOnlyWeapon()
        {
            StartOpen();
        }

        public void BeStored()
        {
            InterruptFire();
            StopKeepFire();
            WeaponWorkState = StateOfWeaponWork.Stored;
            TotalState = EquipmentState.InActive;
            MySprite.SetActive(false);
            if (MyFireAb)
            {
                MyFireAb.OnWeaponBeStored();
            }
            if (RelativePlayer)
            {
                TriggerOnStoreWeaponLocPAb(this);
                RelativePlayer.TriggerOnStoreWeaponPAb(this);
            }
        }

        /// <summary>
        /// Puts the weapon straight into Working without the open animation, with heat cleared and
        /// every fire ban lifted.
        /// </summary>
        public void ForceToResetWeapon()
        {
            InterruptFire();
            ClearHeatBeforeRespawn();
            m_BanFireGoList.Clear();
            WeaponWorkState = StateOfWeaponWork.Working;
            TotalState = EquipmentState.Active;
            MySprite.SetActive(true);
            RecoverAnimToIdleState();
        }
        #endregion

        #region 装备/卸载
        public void BeEquippedByMechanical(int sort)
        {
            // A mechanical install passes the slot directly; a Normal install reads it from the UI
            // panel's selected slot.
            m_EquipSort = sort;
            OnBeEquiped(TypeOfEquipInstall.ByMechanical);
        }

        public override void OnBeEquiped(TypeOfEquipInstall actType)
        {
            if (actType == TypeOfEquipInstall.Normal)
            {
                m_EquipSort = MachineLabUI.Instance.EquipGearPanle.SelectedWSort;
            }
            base.OnBeEquiped(actType);
            Player p = RelativePlayer;
            // Any sort other than 2 becomes First.
            InsSort = m_EquipSort == 2 ? InstallSort.Second : InstallSort.First;
            if (InsSort == InstallSort.First)
            {
                p.Weapon01 = this;
            }
            else
            {
                p.Weapon02 = this;
            }
            // Parented to the install point, or to the player when there is none.
            transform.parent = p.WeaponInstallPos ? p.WeaponInstallPos : p.transform;
            transform.localPosition = Vector3.zero;
            HeatState = StateOfHeat.Normal;
            CurHeatValue = 0;
            UpdateAllProperty();
            if (CanFireDetectArea)
            {
                CanFireDetectArea.InitForRealWeapon(this);
            }
            if (MyFireAb)
            {
                MyFireAb.AssignRelativeObj(this);
                MyFireAb.OnWeaponEquiped();
            }
            // The special init action is skipped while the game is still initializing.
            if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Initialization)
            {
                SpecialInitAction();
            }

            // The weapon becomes current when there is none, when it already is current, or when
            // its slot is the current index; otherwise it is stored as the unused weapon. For
            // example, equipping slot 2 while slot 1 is current stores it.
            if (p.CurrentWeapon == null || p.CurrentWeapon == this || p.CurrentWeaponIndex == m_EquipSort)
            {
                p.AssignCurrentWeapon(this);
                p.CurrentWeaponIndex = m_EquipSort;
                ForceToResetWeapon();
                p.UpdatePropByWeapon(this);
            }
            else
            {
                p.UnuseWeapon = this;
                BeStored();
            }
            p.TriggerOnEquipOneWeapon();
            p.TriggerLTWPAbByWeaponNum();
            MachineLabUI.Instance.OnEquipComplete(this, actType);
        }

        public override void OnBeUnloaded(TypeOfEquipInstall actType)
        {
            Player p = RelativePlayer;
            InterruptFire();
            StopKeepFire();
            // Overheat is left before the base unload so its exit hooks still see the player.
            ExitOHStateImmediately();
            if (MyFireAb)
            {
                MyFireAb.OnWeaponUnloaded();
            }
            if (CanFireDetectArea)
            {
                CanFireDetectArea.DetachRelation();
            }
            base.OnBeUnloaded(actType);
            SpecialUnloadAction();
            BeHidden(2);
            HeatState = StateOfHeat.None;
            WeaponWorkState = StateOfWeaponWork.Stored;
            if (p.Weapon01 == this)
            {
                p.Weapon01 = null;
            }
            if (p.Weapon02 == this)
            {
                p.Weapon02 = null;
            }
            if (p.UnuseWeapon == this)
            {
                p.UnuseWeapon = null;
            }
            if (p.CurrentWeapon == this)
            {
                p.CurrentWeapon = null;
                // The fallback prefers Weapon01 over Weapon02; both slots were cleared of this
                // weapon above, so it cannot pick itself.
                BasicWeapon other = p.Weapon01 ? p.Weapon01 : p.Weapon02;
                if (other)
                {
                    p.AssignCurrentWeapon(other);
                    p.CurrentWeaponIndex = other.InsSort == InstallSort.First ? 1 : 2;
                    // The remaining weapon is now current, so no weapon is left unused.
                    p.UnuseWeapon = null;
                    other.BeOpenedAsTheOnlyWeapon();
                }
            }
            p.TriggerOnEquipOneWeapon();
            p.TriggerLTWPAbByWeaponNum();
            MachineLabUI.Instance.OnUnloadComplete(this, actType);
        }

        public override void PackageDataForUI()
        {
            WeaponDataForUI data;
            data.Name = EquipmentName;
            data.Mass = Mass;
            data.Dmg = m_Data.Dmg;
            data.MaxDmg = m_Data.MaxDmg;
            data.AtkSpd = m_Data.AtkSpd;
            data.CritChance = m_Data.CritChance;
            data.HeatIncr = m_Data.HeatIncr;
            data.HeatTime = m_Data.HeatTime;
            data.RotateSpeed = m_Data.RotateSpeed;
            data.Description = StoryInfo;
            data.AbilityDescription = AbilityInfo;
            WDataForUI = data;
            // Only an existing entry is replaced; no new entry is added.
            if (MachineLabUI.Instance.EquipGearPanle.WeaponUIDataDic.ContainsKey(EquipmentID))
            {
                MachineLabUI.Instance.EquipGearPanle.WeaponUIDataDic[EquipmentID] = WDataForUI;
            }
        }
        #endregion

        protected override void Update()
        {
            base.Update();
            // Locked or unowned weapons skip all per-frame work.
            if (TotalState == EquipmentState.Locked || RelativePlayer == null)
            {
                return;
            }
            // Heat runs before input, so a shot this frame sees the heat state after cooling or
            // recovery.
            UpdateHeat(Time.deltaTime);
            UpdateNonFireTimer(Time.deltaTime);
            UpdateAimLaser();
            CheckFireInput();
        }
    }
}

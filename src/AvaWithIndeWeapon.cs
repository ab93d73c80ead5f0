/*
 * Drives an avatar that carries independent weapons in two slots, Weapon01 and Weapon02. Each
 * frame, CheckDirection turns WeaponAimDir toward the target at a capped angular speed.
 * CheckAimDir and ChangeCharaToward sort the aim and body directions into quadrants and flip the
 * body once they cross a 22.5-degree band. WeaponTransCorrect then writes the aim into the
 * weapon's local rotation. HasWEnterLockedArea is set by ChangeCharaToward at the end of one
 * CheckDirection call and read at the start of the next, so that order of calls matters.
 * ExchangeWeapon, the Update timer and CheckToOpenTheOnlyWeapon handle swapping slots, and the
 * EffectOn overrides pass stat refreshes to the current weapon for players.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using Weapon;

public class AvaWithIndeWeapon : BasicAvatar
{
    /// <summary>
    /// Unclamped products that EffectOnWRotSpeed and EffectOnWExchangeSpd compute before limiting
    /// them into the Cur fields.
    /// </summary>
    protected float tempWRotSpd;
    protected float tempWExchangeSpdRate;
    #region 武器系统相关参数
        /// <summary>
        /// Base rotation speed, used as radians per second because CheckDirection feeds it into
        /// Vector3.RotateTowards as the maximum angle per frame.
        /// </summary>
        [HideInInspector]
        public float OriWRotateSpeed = 2.5f;
        [HideInInspector]
        public float OriWExchangeSpdRate = 1f;
        [HideInInspector]
        public float CurWRotateSpeed = 2.5f;
        [HideInInspector]
        public float CurWExchangeSpdRate = 1f;
        [HideInInspector]
        public float WRotSpeedUpperLim = 10f;
        [HideInInspector]
        public float WExchangeSpdUpperLim = 3f;
        [HideInInspector]
        public float WRotSpeedLowerLim = 0.5f;
        [HideInInspector]
        public float WExchangeSpdLowerLim = 0.33f;
        /// <summary>
        /// 全局武器旋转速度增益
        /// </summary>
        [HideInInspector]
        public float GlobalWRotateSpeedRate;
        /// <summary>
        /// 全局武器换弹速度增益
        /// </summary>
        [HideInInspector]
        public float GlobalWExchangeSpdRate;

        /// <summary>
        /// 发射点所有的PointData
        /// </summary>
        protected List<Vector3> LaunchPAimDir = new List<Vector3>();
        //武器与瞄准方向的座位象限
        protected int quadrant_Aim = 1;
        //武器与人物方向的所在象限
        protected int quadrant = 1;
        /// <summary>
        /// Rotation speed used instead of CurWRotateSpeed while no weapon is held, so an unarmed
        /// avatar turns faster.
        /// </summary>
        protected float AimSpdWhenNonWeapon = 10f;
        /// <summary>
        /// Seconds that IsExchangeCD stays set after a successful exchange; Update counts
        /// m_WChangeTime up to this value.
        /// </summary>
        protected float ExchangeWeaponCD = .5f;
        
        /// <summary>
        /// Slot being held: 1 means Weapon01 and 2 means Weapon02, which is how
        /// CheckToOpenTheOnlyWeapon reads it.
        /// </summary>
        [HideInInspector]
        public int CurrentWeaponIndex = 1;
        /// <summary>
        /// Only true while LimitWeaponRotGoList is empty; BanCanRotWByGo and RecoverRotWByGo
        /// maintain that.
        /// </summary>
        [HideInInspector]
        public bool CanRotateWeapon = true;
        [HideInInspector]
        public bool CanRotateWeaponByGo = true;
        /// <summary>
        /// 禁止武器旋转的物体列表
        /// </summary>
        [HideInInspector]
        public List<GameObject> LimitWeaponRotGoList = new List<GameObject>();
        #endregion

        #region AvatarWithWeapon挂件及数据
        [Header("独立武器Ava相关")]
        public BasicWeapon CurrentWeapon;
        [HideInInspector]
        public BasicWeapon UnuseWeapon;
        protected SpriteRenderer WeaponSprite;
        /// <summary>
        /// 当前武器安放位置点
        /// </summary>
        [Tooltip("当前武器安放位置点")]
        public Transform WeaponInstallPos;
        /// <summary>
        /// Origin used by CheckDirection when it measures the aim vector; InitAvatar sets it to
        /// WeaponInstallPos.
        /// </summary>
        protected Transform m_CurrentWeaponPos;

        /// <summary>
        /// Current aim of the weapon. It lags AimTargetDir by at most CurWRotateSpeed * deltaTime
        /// radians per frame.
        /// </summary>
        [HideInInspector]
        public Vector3 WeaponAimDir;
        [HideInInspector]
        public Vector3 AimTargetDir;
        /// <summary>
        /// Aim used to decide the body flip. It is one rotation step ahead of WeaponAimDir, so the
        /// body turns slightly before the weapon does.
        /// </summary>
        [HideInInspector]
        public Vector3 BodyAimDir;

        //瞄准方向判断相关
        protected float dotResult_h_Aim, dotResult_v_Aim;
        /// <summary>
        /// Angles in degrees between the aim and the avatar's up and down axes, compared against
        /// 22.5 in CheckAimDir.
        /// </summary>
        protected float angle_up_Aim, angle_down_Aim;
        [HideInInspector]
        public TowardOfAimDir AimDirToward;
        //人物朝向判断相关
        protected float dotResult_h, dotResult_v;
        /// <summary>
        /// Same measurements as the aim fields, taken from BodyAimDir and used by
        /// ChangeCharaToward.
        /// </summary>
        protected float angle_up, angle_down;
        //是否进入瞄准锁定区域 | 是否进入武器锁定改变朝向区域
        [HideInInspector]
        public bool HasAimedLockedArea, HasWEnterLockedArea;
        
        /// <summary>
        /// 是否正在武器交换cd
        /// </summary>
        [HideInInspector]
        public bool IsExchangeCD;
        /// <summary>
        /// Seconds counted since the exchange cooldown started; Update resets it to zero when the
        /// cooldown ends.
        /// </summary>
        protected float m_WChangeTime;
        
        public BasicWeapon Weapon01, Weapon02;
        /// <summary>
        /// 武器动画组件
        /// </summary>
        [HideInInspector]
        public Animator MyWeaponAnim;
        /// <summary>
        /// 武器变形目的
        /// </summary>
        [HideInInspector]
        public PurposeOfWTransform WTransPurpose;

        /// <summary>
        /// 瞄准方向，判定正在瞄向哪边
        /// </summary>
        public enum TowardOfAimDir{ Right,Left}
        /// <summary>
        /// ExchangeWeapon sets Exchange before closing the current weapon, so code that reacts to
        /// the transform can tell why it ran.
        /// </summary>
        public enum PurposeOfWTransform{Null,Exchange,Open,Close}
        #endregion

        /// <summary>
        /// Resets facing, aim vectors, quadrant and lock flags to the right-facing defaults when
        /// the object is despawned.
        /// </summary>
        protected override void OnDespawned()
        {
            base.OnDespawned();
            AssignAvaToward(CharacterToward.Right);
        }

        #region 重写基础方法
        /// <summary>
        /// Restores the weapon-system limits and gains, then recomputes CurWRotateSpeed. The upper
        /// rotation limit set here (200) replaces the field initializer value of 10.
        /// </summary>
        public override void PreInitPropertyData()
        {
            base.PreInitPropertyData();
            //武器系统属性的初始赋值
            GlobalWRotateSpeedRate = 1f;
            GlobalWExchangeSpdRate = 0f;
            WRotSpeedUpperLim = 200f;
            WExchangeSpdUpperLim = 3f;
            WRotSpeedLowerLim = 0.5f;
            WExchangeSpdLowerLim = 0.33f;
            EffectOnWRotSpeed();
        }
        /// <summary>
        /// Defaults the install point to the avatar itself, so CheckDirection always has an origin,
        /// and does this before base initialization runs.
        /// </summary>
        public override void InitAvatar()
        {
            WeaponAimDir = transform.right;
            BodyAimDir = transform.right;
            if (WeaponInstallPos == null)
                WeaponInstallPos = transform;
            m_CurrentWeaponPos = WeaponInstallPos;
            base.InitAvatar();
        }
        /// <summary>
        /// Snaps everything to a fixed facing. Right uses quadrant 1, flip argument 2 and a weapon
        /// angle of -45 degrees; Left uses quadrant 2, flip argument 1 and 225 degrees. Both lock
        /// flags are cleared so the next aim check starts unlocked.
        /// </summary>
        public override void AssignAvaToward(CharacterToward toward)
        {
            base.AssignAvaToward(toward);
            switch (toward)
            {
                case CharacterToward.Right:
                    WeaponAimDir = Vector3.right;
                    BodyAimDir = Vector3.right;
                    AimDirToward = TowardOfAimDir.Right;
                    CharaToward = CharacterToward.Right;
                    quadrant = 1;
                    HasWEnterLockedArea = false;
                    HasAimedLockedArea = false;
                    FlipBodyByToward(2);
                    // AssignCurWeaponRotation also recomputes WeaponAimDir from the angle. It
                    // returns early without a rotatable weapon, and then the Vector3.right set
                    // above stays in place.
                    AssignCurWeaponRotation(new Vector3(0, 0, -45));
                    break;
                case CharacterToward.Left:
                    WeaponAimDir = Vector3.left;
                    BodyAimDir = Vector3.left;
                    AimDirToward = TowardOfAimDir.Left;
                    CharaToward = CharacterToward.Left;
                    quadrant = 2;
                    HasWEnterLockedArea = false;
                    HasAimedLockedArea = false;
                    FlipBodyByToward(1);
                    AssignCurWeaponRotation(new Vector3(0, 0, 225));
                    break;
            }
        }

        /// <summary>
        /// Cooldown timer. Once m_WChangeTime reaches ExchangeWeaponCD (0.5 s), the flag clears on
        /// the following frame and the counter resets.
        /// </summary>
        protected override void Update()
        {
            base.Update();
            //更换武器CD计时
            if (IsExchangeCD)
            {
                if (m_WChangeTime < ExchangeWeaponCD)
                {
                    m_WChangeTime += Time.deltaTime;
                }
                else
                {
                    IsExchangeCD = false;
                    m_WChangeTime = 0;
                }
            }
        }
        /// <summary>
        /// 禁止武器被旋转
        /// </summary>
        /// <param name="go">使禁言生效的物体</param>
        public virtual void BanCanRotWByGo(GameObject go)
        {
            LimitWeaponRotGoList.Add(go);
            CanRotateWeapon = false;
        }
        /// <summary>
        /// 解除禁止武器被旋转
        /// </summary>
        /// <param name="go">使禁言生效的物体</param>
        public virtual void RecoverRotWByGo(GameObject go)
        {
            // List.Remove drops only one occurrence, so a blocker that was added twice has to be
            // recovered twice.
            if(LimitWeaponRotGoList.Contains(go))
                LimitWeaponRotGoList.Remove(go);
            if(LimitWeaponRotGoList.Count==0)
                CanRotateWeapon = true;
        }
        /// <summary>
        /// Registers the buff's GameObject as a rotation blocker, so recovering rotation needs
        /// RecoverRotWByGo with that same object.
        /// </summary>
        public override void BanAllBehaviourByBuff(Buff b)
        {
            base.BanAllBehaviourByBuff(b);
            BanCanRotWByGo(b.gameObject);
        }
        #endregion
        #region 虚拟瞄准系统
        /// <summary>
        /// 判断武器或人物的朝向以及合理性
        /// </summary>
        /// <returns></returns>
        public override void CheckDirection(Vector3 targetPos)
        {
            //瞄准时武器的方向
            AimTargetDir = targetPos - m_CurrentWeaponPos.position;
            Debug.DrawRay(m_CurrentWeaponPos.position, AimTargetDir, Color.green);
            //首先判断瞄准方向                        
            CheckAimDir();
            // While rotation is banned, AimTargetDir and the aim lock still update, but the
            // weapon, the body aim and the facing are left as they were.
            if (!CanRotateWeapon)
                return;
            // Rotation stops only when both locks hold: the aim lock from this call and the body
            // lock left by the previous ChangeCharaToward call.
            if (!HasAimedLockedArea || !HasWEnterLockedArea)
            {
                // Maximum turn this frame in radians. For example, 2.5 * 0.016 s gives 0.04 rad,
                // about 2.3 degrees. A magnitude delta of 0 keeps the vector's length unchanged.
                float spd=CurWRotateSpeed * Time.deltaTime;
                
                //非武器Ava状态下，转向更迅速，提升手感
                if(CurrentWeapon==null)
                    spd = AimSpdWhenNonWeapon * Time.deltaTime;
                WeaponAimDir=Vector3.RotateTowards(WeaponAimDir, AimTargetDir, spd, 0);
            }

            Debug.DrawRay(m_CurrentWeaponPos.position, WeaponAimDir, Color.blue);
            //人物方向的基准，从瞄准方向直接拿来减轻运算量，再判断是否满足翻转条件
            BodyAimDir = Vector3.RotateTowards(WeaponAimDir, AimTargetDir, CurWRotateSpeed * Time.deltaTime, 0);

            //覆盖修正武器transform
            if (CurrentWeapon)
                WeaponTransCorrect();

            //先实际模拟旋转转动转向逻辑
            ChangeCharaToward();
        }

        /// <summary>
        /// Classifies AimTargetDir against the avatar's right and up axes: 1 is upper right, 2
        /// upper left, 3 lower left and 4 lower right, with zero dot products counted as right or
        /// up. The aim lock is set only where a facing change would be needed but CanFlipBody is
        /// false.
        /// </summary>
        public override void CheckAimDir()
        {
            HasAimedLockedArea = false;
            dotResult_h_Aim = Vector3.Dot(AimTargetDir.normalized, transform.right);
            dotResult_v_Aim = Vector3.Dot(AimTargetDir.normalized, transform.up);
            angle_up_Aim = Vector3.Angle(AimTargetDir.normalized, transform.up);
            angle_down_Aim = Vector3.Angle(AimTargetDir.normalized, -transform.up);
            // Example: aiming straight right gives a horizontal dot of 1 and a vertical dot of 0,
            // so this becomes quadrant 1 and toward Right.
            if (dotResult_h_Aim < 0 && dotResult_v_Aim >= 0) { quadrant_Aim = 2; AimDirToward = TowardOfAimDir.Left; }
            else if (dotResult_h_Aim < 0 && dotResult_v_Aim < 0) { quadrant_Aim = 3; AimDirToward = TowardOfAimDir.Left; }
            else if (dotResult_h_Aim >= 0 && dotResult_v_Aim >= 0) { quadrant_Aim = 1; AimDirToward = TowardOfAimDir.Right; }
            else if (dotResult_h_Aim >= 0 && dotResult_v_Aim < 0) { quadrant_Aim = 4; AimDirToward = TowardOfAimDir.Right; }
        
            switch (CharaToward)
            {
                case CharacterToward.Left:
                    switch (quadrant_Aim)
                    {
                        case 2: break;
                        // Facing left and aiming right-side: more than 22.5 degrees from straight
                        // up counts as crossing over. A straight-right aim, at 90 degrees,
                        // therefore locks if the body cannot flip.
                        case 1 or 4:
                            if (angle_up_Aim > 22.5)
                                HasAimedLockedArea = !CanFlipBody;
                            break;
                        case 3:
                            if (angle_down_Aim < 22.5)
                                HasAimedLockedArea = !CanFlipBody;
                            break;
                    }
                    break;
                case CharacterToward.Right:
                    switch (quadrant_Aim)
                    {
                        // Facing right, quadrant 4 has no case, so aiming down-right never locks.
                        case 1:
                            if (angle_up_Aim < 22.5)
                                HasAimedLockedArea = !CanFlipBody;
                            break;
                        case 3 or 2:
                            if (angle_down_Aim > 22.5)
                                HasAimedLockedArea = !CanFlipBody;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// 保证手持武器持续性转向，武器居中手持，且满足判定附在武器上
        /// </summary>
        public override void WeaponTransCorrect()
        {
            // All three guards leave the weapon's rotation as it was, including when only the
            // weapon disallows natural rotation.
            if (CurrentWeapon == null)
                return;
            if (!CanRotateWeapon)
                return;
            if (!CurrentWeapon.CanRotateNaturally)
                return;
            //武器自旋
            float angle = Vector3.Angle(WeaponAimDir, transform.right);
            if (Vector3.Dot(WeaponAimDir, Vector3.up) > 0)
                angle *= 1;
            else
                angle *= -1;
            CurrentWeapon.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }
    
        /// <summary>
        /// 绘制武器当前角度，用于重绘武器原始角度（忽视-又是局部与全局旋转的矩阵计算歧义痛点）
        /// </summary>
        /// <param name="eulerAngle"></param>
        public void AssignCurWeaponRotation(Vector3 eulerAngle)
        {
            if (CurrentWeapon == null)
                return;
            if (!CurrentWeapon.CanRotateNaturally)
                return;
            CurrentWeapon.transform.localRotation = Quaternion.Euler(eulerAngle);
            float subAngle = eulerAngle.z;
            float dirX = Mathf.Cos(Mathf.Deg2Rad * subAngle);
            float dirY = Mathf.Sin(Mathf.Deg2Rad * subAngle);
            WeaponAimDir = new Vector3(dirX, dirY, 0).normalized;
        }
        #endregion

        #region 自身Ava逻辑
    
        /// <summary>
        /// 判断人物转向的逻辑代码，由瞄准方向自动判断锁定范围以及改变朝向
        /// </summary>
        /// <returns></returns>
        public override void ChangeCharaToward()
        {
            // Cleared on every call so the flag only reflects a flip triggered during this
            // evaluation.
            HasWEnterLockedArea = false;
            dotResult_h = Vector3.Dot(BodyAimDir.normalized, transform.right);
            dotResult_v = Vector3.Dot(BodyAimDir.normalized, transform.up);
            angle_up = Vector3.Angle(BodyAimDir.normalized, transform.up);
            angle_down = Vector3.Angle(BodyAimDir.normalized, -transform.up);
            if (dotResult_h < 0 && dotResult_v >= 0) quadrant = 2;
            else if (dotResult_h < 0 && dotResult_v < 0) quadrant = 3;
            else if (dotResult_h >= 0 && dotResult_v >= 0) quadrant = 1;
            else if (dotResult_h >= 0 && dotResult_v < 0) quadrant = 4;
        
            switch (CharaToward)
            {
                case CharacterToward.Left:
                    switch (quadrant)
                    {
                        case 2: break;
                        case 1 or 4:
                            if (angle_up > 22.5f)
                            {
                                HasWEnterLockedArea = true;
                                FlipBodyByToward(2);
                            }
                            break;
                        case 3:
                            if (angle_down < 22.5f)
                            {
                                HasWEnterLockedArea = true;
                                FlipBodyByToward(2);
                            }
                            break;
                    }
                    break;
                case CharacterToward.Right:
                    switch (quadrant)
                    {
                        case 1:
                            if (angle_up < 22.5f)
                            {
                                HasWEnterLockedArea = true;
                                FlipBodyByToward(1);
                            }
                            break;
                        case 3 or 2:
                            if (angle_down > 22.5f)
                            {
                                HasWEnterLockedArea = true;
                                FlipBodyByToward(1);
                            }
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// 状态改变下，武器朝向的校正
        /// </summary>
        /// <param name="toward"></param>
        public override void BodyPartSpriteCorrect(CharacterToward toward)
        {
            if(CurrentWeapon && CurrentWeapon.CanRotateNaturally)
            {
                switch (toward)
                {
                    case CharacterToward.Right:
                        CurrentWeapon.WeaponPartSPriteCorrect(CharacterToward.Left);
                        break;
                    case CharacterToward.Left:
                        CurrentWeapon.WeaponPartSPriteCorrect(CharacterToward.Right);
                        break;
                }
                CurrentWeapon.UpdateERenderSort(BaseSprite.sortingOrder);
            }
        }

        /// <summary>
        /// Keeps the weapon's renderers on the same order the render sort assigns to the body.
        /// </summary>
        public override void UpdateSpriteRenderSort(int orderinlayer)
        {
            base.UpdateSpriteRenderSort(orderinlayer);
            if (CurrentWeapon)
            {
                CurrentWeapon.UpdateERenderSort(orderinlayer);
            }
        }

        /// <summary>
        /// 由自身变形后的矫正，与ChangeState接口参数有关联
        /// </summary>
        public virtual void CorrectWeaponRotation()
        {
            if (CurrentWeapon && CurrentWeapon.CanRotateNaturally)
            {
                CurrentWeapon.transform.localRotation = Quaternion.Euler (new Vector3(0, 0, 180));
            }
        }
        
        /// <summary>
        /// 武器与人物朝向自动矫正
        /// </summary>
        public void AutoRotWeaponAndToward(CharacterToward toward)
        {
            Vector3 desRot = Vector3.zero;
            switch (toward)
            {
                case CharacterToward.Right:
                    FlipBodyByToward(2);
                    WeaponAimDir = Vector3.right;
                    desRot = new Vector3(0,0, 0);
                    break;
                case CharacterToward.Left:
                    FlipBodyByToward(1);
                    WeaponAimDir = Vector3.left;
                    desRot = new Vector3(0,0,180);
                    break;
            }
            //出生给一个武器简单的转向动画（游戏手感）
            if (CurrentWeapon&& CurrentWeapon.CanRotateNaturally)
                CurrentWeapon.gameObject.transform.DORotate(desRot, 1);
        }
        
        /// <summary>
        /// 交换武器
        /// </summary>
        public virtual void ExchangeWeapon()
        {
            bool cant = false;
            if (IsExchangeCD == false)
            {
                if (CurrentWeapon == null || UnuseWeapon == null)
                {
                    cant = true;
                }else
                {
                    if (CurrentWeapon.WeaponWorkState == BasicWeapon.StateOfWeaponWork.Transforming 
                        || CurrentWeapon.WeaponWorkState == BasicWeapon.StateOfWeaponWork.Stored 
                        || UnuseWeapon.WeaponWorkState == BasicWeapon.StateOfWeaponWork.Transforming)
                    {
                        cant = true;
                    }
                }
                if (cant)
                    return;
                if(CurrentWeapon)
                    CurrentWeapon.InterruptFire();
            
                //若条件满足，当前武器开始自己的变形过程
                WTransPurpose = PurposeOfWTransform.Exchange;
                if (Weapon01 != null && Weapon02 != null)
                {
                    IsExchangeCD = true;
                    CurrentWeapon.SwitchToCloseState();
                }
                WhenExchangeWeapon();
            }
            else
            {
                WhenExchangeOnCD();
            }
           
        }

        /// <summary>
        /// 武器交换进入cd
        /// </summary>
        protected virtual void WhenExchangeOnCD()
        {
            
        }
        /// <summary>
        /// 检查现有武器数量
        /// </summary>
        public virtual void CheckToOpenTheOnlyWeapon()
        {
            //如果已经变形完成后仍只剩下一把武器，将自己持有的武器变形为Open状态
            switch (CurrentWeaponIndex)
            {
                //持有的武器1
                case 1:
                    if (Weapon01 == null && Weapon02 != null)
                    {
                        Weapon02.BeOpenedAsTheOnlyWeapon();
                        CurrentWeapon = Weapon02;
                        CurrentWeaponIndex = 2;
                        UnuseWeapon = null;
                    }
                    break;
                //持有的武器2
                case 2:
                    if (Weapon02 == null && Weapon01 != null)
                    {
                        Weapon01.BeOpenedAsTheOnlyWeapon();
                        CurrentWeapon = Weapon01;
                        CurrentWeaponIndex = 1;
                        UnuseWeapon = null;
                    }
                    break;
            }
            WhenExchangeWeapon();
        }
        /// <summary>
        /// 武器交换完成事件（有人类差不多是完成变形事件）
        /// </summary>
        protected virtual void WhenExchangeWeapon()
        {
            
        }
        /// <summary>
        /// 动态分配当前武器
        /// </summary>
        /// <param name="targetW">目标武器</param>
        public void AssignCurrentWeapon(BasicWeapon targetW)
        {
            CurrentWeapon = targetW;
            switch (targetW.InsSort)
            {
                case  BasicWeapon.InstallSort.First:
                    UnuseWeapon = Weapon02 ? Weapon02 : null;
                    break;
                case BasicWeapon.InstallSort.Second:
                    UnuseWeapon = Weapon01 ? Weapon01 : null;
                    break;
            }
        }
        #endregion
        #region  Ava数值变化逻辑
        /// <summary>
        /// For a player holding a weapon, the weapon recomputes the stat itself; otherwise the base
        /// avatar does. The other EffectOn overrides below follow the same pattern.
        /// </summary>
        public override void EffectOnPerHitDamage()
        {
            if (ClassType == TypeOfClass.Player&& CurrentWeapon)
            {
                CurrentWeapon.UpdatePerHitDamage();
            }
            else
            {
                base.EffectOnPerHitDamage();
            }
        }
        public override void EffectOnAtkSpeed()
        {
            // This branch depends on the body structure, not on the class type or whether a weapon
            // is present.
            if (BodyStruct == StructOfBody.Whole)
            {
                CurrentWeapon.UpdateAtkSpeed();
            }
            else
            {
                base.EffectOnAtkSpeed();
            }
        }
        public override void EffectOnProSpeed()
        {
            if (ClassType == TypeOfClass.Player&& CurrentWeapon)
            {
                CurrentWeapon.UpdateProSpeed();
            }
            else
            {
                base.EffectOnProSpeed();
            }
        }
        public override void EffectOnCritChance()
        {
            if (ClassType == TypeOfClass.Player&& CurrentWeapon)
            {
                CurrentWeapon.UpdateCritChance();
            }
            else
            {
                base.EffectOnCritChance();
            }
        }
        public override void EffectOnCritDmg()
        {
            base.EffectOnCritDmg();
        }
        public override void EffectOnAccuracy()
        {
            if (ClassType == TypeOfClass.Player&& CurrentWeapon)
            {
                CurrentWeapon.UpdateAccuracy();
            }
            else
            {
                base.EffectOnAccuracy();
            }
        }
        
        public override void EffectOnHitForce()
        {
            if (ClassType == TypeOfClass.Player&& CurrentWeapon)
            {
                CurrentWeapon.UpdateHitForce();
            }
            else
            {
                base.EffectOnHitForce();
            }
        }

        public override void EffectOnHitTime()
        {
            if (ClassType == TypeOfClass.Player&& CurrentWeapon)
            {
                CurrentWeapon.UpdateHitTime();
            }
            else
            {
                base.EffectOnHitTime();
            }
        }
        /// <summary>
        /// 角色武器转速的影响
        /// </summary>
        public virtual void EffectOnWRotSpeed()
        {
            //计算临时最终速度
            tempWRotSpd = OriWRotateSpeed * GlobalWRotateSpeedRate;
            if(tempWRotSpd>WRotSpeedUpperLim)
                CurWRotateSpeed = WRotSpeedUpperLim;
            else if(tempWRotSpd<=WRotSpeedUpperLim&&tempWRotSpd>=WRotSpeedLowerLim)
                CurWRotateSpeed = tempWRotSpd;
            else
                CurWRotateSpeed = WRotSpeedLowerLim;
        }
        /// <summary>
        /// 角色武器原转速的对外更新接口
        /// </summary>
        /// <param name="newWRotSpd">新武器转速</param>
        public virtual void UpdateNewWRotSpd(float newWRotSpd)
        {
            OriWRotateSpeed = newWRotSpd;
            EffectOnWRotSpeed();
        }
        /// <summary>
        /// 角色武器换弹速度的影响
        /// </summary>
        public virtual void EffectOnWExchangeSpd()
        {
            //计算临时最终速度
            tempWExchangeSpdRate = OriWExchangeSpdRate + GlobalWExchangeSpdRate;
            if(tempWExchangeSpdRate>=WExchangeSpdUpperLim)
                CurWExchangeSpdRate = WExchangeSpdUpperLim;
            //临时速度小于等于下限则覆盖
            else if(tempWExchangeSpdRate<=WExchangeSpdLowerLim)
                CurWExchangeSpdRate = WExchangeSpdLowerLim;
            else
                CurWExchangeSpdRate = tempWExchangeSpdRate;
        }
        #endregion
    }

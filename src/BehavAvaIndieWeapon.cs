/*
 * Drives a weapon part that sits apart from its owning BehavAvatar. It handles showing and hiding,
 * animator parameters, hit and status flashes through SpriteCustomRender, an aim-laser effect and
 * muzzle-flash spawning. InitBehavAvaIW must run first, because it caches the renderer helper,
 * fire-point detector and owner references that the other methods use. The owner's lifecycle calls
 * GetPreparation, EnterWork and HideWhenDeath, while attack start and end switch OnLaser.
 * FixedUpdate then spawns the laser from the shared effect pool when needed and resizes it each
 * physics step, until CancleAimLaser returns it to the pool.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 关联具体Ava 和 独立部位 播放特效
/// </summary>
public class BehavAvaIndieWeapon : MonoBehaviour
{
    #region 武器 参数 （玩家、敌人、自动人偶通用）
    [Tooltip("主体部分")] public GameObject MainPart;
    [Tooltip("主图片")] public SpriteRenderer MainSpriteRender;
    [Tooltip("Animator")] public Animator MyAnimator;

    /// <summary>
    /// Taken from MainSpriteRender's object in InitBehavAvaIW, and every flash method goes through
    /// it, so those methods need init first.
    /// </summary>
    protected SpriteCustomRender m_CR;

    [HideInInspector] public BehavAvatar MyBehavAva;
    protected Enemy MyEnemy;
    protected Automata MyAm;

    protected EnemyAnimEvent m_EnemyAnimEvent;
    protected AutomataAnimEvent m_AmAnimEvent;

    [Tooltip("开火点位")] public Transform FirePos;
    protected FirePositionDetect FirePosDetect;

    [Tooltip("是否默认隐藏该武器主体")] public bool IfHideMainPartNaturally;
    [Tooltip("是否随Ava待机/走路动画")] public bool IfBaseAnimWithOwner;
    [Tooltip("是否会随Ava做出僵直动画")] public bool IfRigidityWithOwner;

    /// <summary>
    /// InitBehavAvaIW forces this to false when the main part is hidden by default.
    /// </summary>
    [Tooltip("在Ava瞄准时是否随着转动")] public bool IfRotateWithOwnerAim = true;

    /// <summary>
    /// ChangeIdleSName swaps this name, and RecoverIdleSNameToOrigin puts it back to "Idle".
    /// </summary>
    [HideInInspector] public string IdleStateAnimName = "Idle";
    protected string LockedTransName = "Locked";
    protected string WalkTransName = "Walk";
    protected string RigidityAnimStateName = "RigidityState";
    protected string ExitRigidityTransName = "RecoverRigidity";
    #endregion

    #region 武器开火特效
    [Header("开火特效相关")]
    [Tooltip("开火特效物体")] public GameObject FireEffectObj;
    [Tooltip("开火特效生成点")] public Transform FireEffectPos;
    [Tooltip("开火特效是否跟随")] public bool IfGunFlameFollow;
    #endregion

    #region 武器瞄准线特效
    [Header("AimLaser")]
    [Tooltip("攻击前是否显示瞄准线")] public bool HaveAimLaser;
    [Tooltip("瞄准线预制体")] public GameObject AimLaserPrefab;
    public Effect_AimLaser MyAimLaserEffect;
    [Tooltip("瞄准线起始位置（空则默认FirePos）")] public Transform LaserStartPoint;
    [Tooltip("瞄准线宽度")] public float LaserWidth;
    [Tooltip("")] public LayerMask EndPointHitLayer;

    /// <summary>
    /// StartAimLaser sets it and CancleAimLaser clears it, and UpdateAimLaserEndPos draws the laser
    /// only while it is true.
    /// </summary>
    [HideInInspector] public bool OnLaser;
    protected Coroutine m_timer;
    #endregion


    void Awake()
    {
        
    }

    public void FixedUpdate()
    {
        // Runs every physics step, but the method does nothing unless a laser is requested and the
        // owner is working and visible.
        UpdateAimLaserEndPos();
    }

    /// <summary>
    /// 初始化黏附
    /// </summary>
    /// <param name="bAva"></param>
    public void InitBehavAvaIW(BehavAvatar bAva)
    {
        if (FirePos)
        {
            FirePosDetect = FirePos.GetComponent<FirePositionDetect>();
        }

        m_CR = MainSpriteRender.gameObject.GetComponent<SpriteCustomRender>();

        // 瞄准线
        if (HaveAimLaser && !LaserStartPoint)
        {
            LaserStartPoint = FirePos;
        }

        MyBehavAva = bAva;

        // Only Enemy and Automata owners get their anim-event component tied to them, and other
        // class types skip this wiring.
        switch (MyBehavAva.ClassType)
        {
            case BasicAvatar.TypeOfClass.Enemy:

                MyEnemy = MyBehavAva.GetComponent<Enemy>();
                m_EnemyAnimEvent = MainSpriteRender.gameObject.GetComponent<EnemyAnimEvent>();
                // The EnemyAnimEvent must be present on the main sprite object, because Init is
                // called on it directly.
                m_EnemyAnimEvent.Init(MyEnemy);

                break;
            case BasicAvatar.TypeOfClass.Automata:

                MyAm = MyBehavAva.GetComponent<Automata>();
                m_AmAnimEvent = MainSpriteRender.gameObject.GetComponent<AutomataAnimEvent>();
                m_AmAnimEvent.AssignAutomata(MyAm);

                break;
        }

        // A weapon hidden by default must not turn with aim, so rotation is switched off before it
        // is hidden.
        if (IfHideMainPartNaturally)
        {
            IfRotateWithOwnerAim = false;
            HideIndieWeapon();
        }
    }

    /// <summary>
    /// 更新渲染层级
    /// </summary>
    /// <param name="sortNum"></param>
    public void UpdateRenderSort(int sortNum)
    {
        MainSpriteRender.sortingOrder = sortNum;
    }

    // 武器准备阶段
    public virtual void GetPreparation()
    {
        if (IfHideMainPartNaturally)
        {
            HideIndieWeapon();
        }
        else
        {
            ShowIndieWeapon();
        }
        // The animator is disabled during preparation even when the part is shown, and
        // ShowIndieWeapon in EnterWork is what re-enables it.
        MyAnimator.enabled = false;
    }

    // 武器登场
    public virtual void EnterWork()
    {
        if (IfHideMainPartNaturally)
        {
            HideIndieWeapon();
        }
        else
        {
            ShowIndieWeapon();
            // Locked is cleared only after ShowIndieWeapon has re-enabled the animator.
            MyAnimator.SetBool(LockedTransName, false);
        }

        // The custom renderer is re-enabled in both branches, which undoes HideWhenDeath.
        m_CR.enabled = true;
    }

    // 隐藏主要部件
    public virtual void HideIndieWeapon()
    {
        StopHittedFlash();

        if (MainPart)
        {
            MainPart.SetActive(false);
        }

        MyAnimator.enabled = false;
    }

    // 显示主要部件
    public virtual void ShowIndieWeapon()
    {
        if (MainPart)
        {
            MainPart.SetActive(true);
        }

        MyAnimator.enabled = true;

        // Once the part is visible, the owner is asked to correct the weapon transform and facing.
        MyBehavAva.WeaponTransCorrect();
        MyBehavAva.ChangeCharaToward();
    }

    // 被击中闪烁
    public void FlashWhenHitted()
    {
        m_CR.Z_StartFlashColorByHitted();
    }

    public void StopHittedFlash()
    {
        m_CR.Z_StopFlashHittedColor();
    }

    // 开关瘫痪特效
    public void ToggleShutDownEffect(bool toggle)
    {
        if (toggle)
        {
            m_CR.Z_StartContinueShutDownFlash();
        }
        else
        {
            m_CR.Z_StopShutDownFlash();
        }
    }

    // 开关不可被击倒特效
    public void ToggleUnstoppableEffect(bool toggle)
    {
        if (toggle)
        {
            m_CR.Z_StartUnstoppableOLFlash();
        }
        else
        {
            m_CR.Z_StopUnstoppableOLFlash();
        }
    }

    public void CancleAimLaser()
    {
        OnLaser = false;
        if (MyAimLaserEffect)
        {
            // The effect goes back to the shared pool and the reference is cleared, so
            // UpdateAimLaserEndPos spawns a new one the next time.
            MainLevelScene.EffectPool.Despawn(MyAimLaserEffect.transform);
            MyAimLaserEffect = null;
        }

        // StopAllCoroutines ends every coroutine on this component, not just m_timer.
        StopAllCoroutines();
        m_timer = null;
    }


    public void StartAimLaser()
    {
        // With no prefab the request is ignored and OnLaser stays false.
        if (AimLaserPrefab)
        {
            OnLaser = true;
        }
    }

    public void ResetAimLaserParam(GameObject laserObj, Transform laserStartPoint, float laserWidth, float atkDely)
    {

        if (laserObj)
        {
            AimLaserPrefab = laserObj;
        }

        if (laserStartPoint)
        {
            LaserStartPoint = laserStartPoint;
        }

        // -1 keeps the current width, and a null object or start point also keeps the current
        // value. For example, ResetAimLaserParam(null, null, -1, t) changes nothing.
        if (laserWidth != -1)
        {
            LaserWidth = laserWidth;
        }

    }

    /// <summary>
    /// 更新终止点位置
    /// </summary>
    protected void UpdateAimLaserEndPos()
    {
        if (AimLaserPrefab &&
            OnLaser &&
            MyBehavAva.BehavAvaWorkState == BehavAvatar.WorkStateOfBehavAva.Working && !MyBehavAva.IsInvisible)
        {
            // Spawned lazily as a child of LaserStartPoint with zero local position and rotation,
            // so it begins exactly at the start point.
            if (!MyAimLaserEffect)
            {
                MyAimLaserEffect = MainLevelScene.EffectPool.Spawn(AimLaserPrefab, LaserStartPoint).GetComponent<Effect_AimLaser>();
                MyAimLaserEffect.transform.localPosition = Vector3.zero;
                MyAimLaserEffect.transform.localRotation = Defination.ConstValue.ZeronQuaternion;
            }

            bool onWall = false;
            // A box with half-extents ZZPO at the start point that overlaps anything on the Player
            // layer counts as an instant wall hit.
            if (Physics.CheckBox(LaserStartPoint.position, Defination.ConstValue.ZZPO, Defination.ConstValue.ZeronQuaternion, (1 << LayerMask.NameToLayer("Player"))))
            {
                //强行重叠判定当成即时撞墙
                onWall = true;
            }

            RaycastHit hit;
            // A box cast along world forward from the start point, against all layers, also counts
            // as a wall hit when the first collider it hits has any tag other than Untagged.
            if (Physics.BoxCast(LaserStartPoint.position, Defination.ConstValue.ZZPO, Vector3.forward, out hit))
            {
                if (!hit.collider.gameObject.CompareTag("Untagged"))
                {
                    onWall = true;
                }
            }

            if (onWall)//LaserStartPoint正在撞墙
            {
                // Against a wall the laser shrinks to length 0.01 rather than being hidden.
                MyAimLaserEffect.SetMySpriteSize(0.01f, LaserWidth);
            }
            else
            {
                RaycastHit hit2;

                // Otherwise the length is the distance to the first EndPointHitLayer hit along the
                // owner's aim within 100 units, so a hit 7.5 units away gives length 7.5. With no
                // hit in range, the size from the previous step is kept.
                if (Physics.Raycast(this.LaserStartPoint.transform.position, this.MyBehavAva.CurAimVec, out hit2, 100, EndPointHitLayer))
                {
                    MyAimLaserEffect.SetMySpriteSize(Vector2.Distance(hit2.point, this.LaserStartPoint.transform.position), LaserWidth);
                    // The local Y scale copies the owner's IndieWeaponPart Y scale.
                    MyAimLaserEffect.transform.localScale = new Vector3(1, MyBehavAva.IndieWeaponPart.localScale.y, 1);
                }
            }

            // Sorting one below the weapon sprite draws the laser behind it, so a weapon at order
            // 20 puts the laser at 19.
            MyAimLaserEffect.AssignSpriteRenderSort(MainSpriteRender.sortingOrder - 1);
        }
    }


    public void OnNormalAtkStart()
    {
        if (HaveAimLaser)
        {
            StartAimLaser();
        }
    }


    public void OnNormalAtkEnd()
    {
        CancleAimLaser();
    }
    #region 武器动画播放
    /// <summary>
    /// 播放闲置动画
    /// </summary>
    public void PlayIdleAnim()
    {
        if (!IfBaseAnimWithOwner) return;
        MyAnimator.SetBool(WalkTransName, false);
    }

    /// <summary>
    /// 播放走路动画
    /// </summary>
    public void PlayWalkAnim()
    {
        if (!IfBaseAnimWithOwner) return;
        MyAnimator.SetBool(WalkTransName, true);
    }

    /// <summary>
    /// 播放僵直动画
    /// </summary>
    public void PlayRigidityAnim()
    {
        if (!IfRigidityWithOwner) return;
        MyAnimator.SetBool(ExitRigidityTransName, false);
        // The exit flag is cleared first, then Play restarts the rigidity state at time 0 on layer
        // 0, even if it is already playing.
        MyAnimator.Play(RigidityAnimStateName, 0, 0);
    }

    /// <summary>
    /// 播放解除僵直动画
    /// </summary>
    public void ExitRigidityAnim()
    {
        // Unlike the entry animation, this checks only that the animator is active and enabled,
        // not IfRigidityWithOwner.
        if (!MyAnimator.isActiveAndEnabled) return;

        MyAnimator.SetBool(ExitRigidityTransName, true);
    }

    /// <summary>
    /// 使闲置状态变种
    /// </summary>
    /// <param name="newName"></param>
    public void ChangeIdleSName(string newName)
    {
        IdleStateAnimName = newName;
    }

    /// <summary>
    /// 恢复闲置动画状态名
    /// </summary>
    public void RecoverIdleSNameToOrigin()
    {
        IdleStateAnimName = "Idle";
    }

    /// <summary>
    /// 播放指定Transition参数
    /// </summary>
    /// <param name="transName"></param>
    public void PlayAssignedAnim(string transName)
    {
        // An empty name is skipped, so callers can pass "" for no animation, and Walk is cleared
        // first only when the weapon follows the owner's base animation.
        if (transName == "") return;

        if (IfBaseAnimWithOwner)
        {
            MyAnimator.SetBool(WalkTransName, false);
        }

        MyAnimator.SetBool(transName, true);
    }


    /// <summary>
    /// 清除各种状态并隐藏武器
    /// </summary>
    public void HideWhenDeath()
    {
        if (IfBaseAnimWithOwner)
        {
            MyAnimator.SetBool(WalkTransName, false);
        }
       
        StopHittedFlash();

        ToggleShutDownEffect(false);
        ToggleUnstoppableEffect(false);

        m_CR.enabled = false;
        // MainPart must be assigned here, because it is deactivated without the null check that
        // HideIndieWeapon uses.
        MainPart.SetActive(false);
        MyAnimator.enabled = false;
    }
    #endregion

    /// <summary>
    /// 生成开火特效
    /// </summary>
    public void SpawnGunFlameEffect()
    {
        // Prefers an effect found by FireEffectObj's name through EffectLoader, and falls back to
        // FireEffectObj itself when the lookup returns nothing.
        GameObject neededEft = EffectLoader.GetEffectObj(FireEffectObj.name);
        neededEft = neededEft ? neededEft : FireEffectObj;

        Transform fire = MainLevelScene.EffectPool.Spawn(neededEft);

        // The spawn point is FireEffectPos, or FirePos when FireEffectPos is unset.
        Transform f_pos = FireEffectPos ? FireEffectPos : FirePos;

        fire.position = f_pos.position;

        EffectAnimObj temAnim = fire.GetComponent<EffectAnimObj>();

        temAnim.SetEffectToward(this.transform.right);

        // The flash is sorted one above the weapon sprite, the opposite of the aim laser.
        temAnim.AssignSpriteRenderSort(MainSpriteRender.sortingOrder + 1);

        // A following flash is parented to the spawn point with unit local scale so it moves with
        // it, and otherwise it stays where it was spawned.
        if (IfGunFlameFollow)
        {
            temAnim.StarttoFollowTrans(f_pos);
            fire.SetParent(f_pos);
            fire.localScale = Vector3.one;
        }
    }

}

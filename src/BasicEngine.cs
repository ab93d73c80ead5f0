/*
 * Turns axis input into movement for the player's carrier and keeps the engine's speed, facing,
 * loop sound and idle/moving state in step with it. InitData loads the speed and carry limits.
 * UpdateMoveSpeed turns the player's punishment and global rates into CurMoveSpeed.
 * CheckMovementInput reads the axes into InputMoveVec and m_hvMaxSpeed and drives the Idle/Walk
 * switch, and Movement writes the rigidbody velocity from those values. Update runs only in fight
 * mode with no UI open, and it times the delayed switch from Moving to Static. The equip hook
 * parents the engine under the player and registers it as EngineMode and BaseSprite; the unload
 * hook stops the sound, hides the sprite and recomputes the speed punishment.
 */
using UnityEngine;

public class BasicEngine : BodyEquipment
{
    // ===>>> 引擎基础属性区域

    [HideInInspector]
    public int MaxCarryWeight;                              // 最大负重值

    [HideInInspector]
    public float MaxSpeed;                                  // 最大速度

    [HideInInspector]
    public float MinSpeed;                                  // 最小速度

    [HideInInspector]
    public float ChangeableSpeedRate;                       // 可发生变化的速度比例，等于 ( 1 - MinSpeed/MaxSpeed )

    [HideInInspector]
    public int FreeMassThresold;                            // 舒适无惩罚重量 = 水缸质量 + 引擎质量 = OriginArmorMass + Mass;

    [HideInInspector]
    public float PercentPunishRate;                         // 每1%负重降速值(每1%负重变化导致的【变化比例】差值)

    protected int OriginArmorMass;                          // 水缸原始质量（用做压重上限的计算参数）

    /// <summary>
    /// Scratch value in UpdateMoveSpeed that holds the unclamped speed before it is limited to the
    /// player's lower and upper bounds.
    /// </summary>
    protected float tempMoveSpd;

    // =====>>>


    // ===>>> 更新时行为相关数据区域

    [HideInInspector]
    public float CurMoveSpeed;                              // 当前玩家移动速度

    [HideInInspector]
    public EngineDataForUI EDataForUI;                      // 用于UI展示数据的引擎数据结构

    protected float m_HorizonInput;                         // 水平输入（-1～1)

    protected float m_VerticalInput;                        // 垂直输入（-1～1）

    [HideInInspector]
    public float m_hvMaxSpeed;                              // 水平/垂直轴方向上较大的输入

    [HideInInspector]
    public float m_hvMinSpeed;                              // 水平/垂直轴方向上较小的输入

    [Header("Engine")]
    [Tooltip("输入量额外倍率值(默认1.0)")]
    public float InputMultiRate = 1.0f;                     // 引擎输入额外加成比例

    [HideInInspector]
    public Vector3 InputMoveVec;                            // 引擎输入矢量

    /// <summary>
    /// Written only when the input vector is non-zero, so it keeps the last direction after the
    /// stick is released.
    /// </summary>
    protected Vector3 m_LastNotZeroInputMoveVec;            // 最近一次非0输入值矢量

    /// <summary>
    /// Read on every CheckMovementInput call before the CanMove check, so the virtual values stay
    /// current even while the player cannot move or is in a state other than Idle or Walk.
    /// </summary>
    protected float virtual_HInput;

    protected float virtual_VInput;

    [HideInInspector]
    public float virtual_hvMax;

    [HideInInspector]
    public float virtual_hvMin;

    [HideInInspector]
    public Vector3 VirtualInputVec;                         // 引擎虚拟输入（不影响输入矢量方向）

    protected bool StartStopMovingCheck;                    // 启动当前引擎的“判定是否停止移动”的开关

    protected float m_timeForStopMovingCheck = 0.75f;       // 用来确认判定引擎是否处于停止状态的前摇时间

    protected float m_passedSMCheckTime;                    // “判定停止移动状态”前摇已经过去的时间

    // =====>>>


    // ===>>> 与引擎朝向和位置相关数据区域

    protected Vector3 m_OriBasePointLocPos;

    // 引擎朝向
    public enum TowardOfEngine {
        Right,
        Left
    }

    [HideInInspector]
    public TowardOfEngine EngineToward;                     // 引擎当前朝向


    [HideInInspector]
    public float b_SpeedRate;                               // 由于BUFF导致的速度比例变化

    [HideInInspector]
    public float PassiveSpeedRate;                          // 由于被动能力导致的速度比例变化（一般不会同时存在多个类型为 PassiveSpeedRate 的被动能力）

    protected float m_FinalSpeedRate;                       // 最终速度倍率（根据自身和载体的不同状态进行调整）

    // =====>>> 


    // ===>>> 行为状态相关

    // 移动状态
    public enum StateOfMovement {
        Static,                 // 引擎输入为 0，处于静止状态
        Moving                  // 引擎输入大于 0，处于移动状态
    }

    [HideInInspector]
    public StateOfMovement MovementState;// 引擎当前输入量对应的控制状态

    /// <summary>
    /// Advanced by Update according to MovementState; both timers reset to zero when the engine
    /// starts moving from Static.
    /// </summary>
    protected float KeepMovingTime;         // 持续处于移动状态的时长

    protected float KeepStaticTime;         // 持续处于静止状态的时长

    /// <summary>
    /// Non-null only while a loop sound is playing; PlayMoveSE uses it to avoid spawning a second
    /// one, and every stop path despawns it and sets it back to null.
    /// </summary>
    protected SoundEffectObj m_SpawnedMoveSE;       // 持续行走对应的音效生成对象

    [Tooltip("移动循环音效类型")]
    public AudioManager.LOOP_MOVE_SE_TYPE LoopMoveSE;     // 移动音效源类型（引擎自带）

    // =====<<< 


    protected float MinEffectiveInputValue = 0.01f;         // 最小有效输入值

    protected float m_SpriteAdjustLength = 0.73f;           // 引擎自身被挂载上载体后，因同样位于载体精灵的子节点上，需要根据所需的位置稍微调整举例，

    public Vector3 LastNotZeroInputMoveVec {
        get {
            return m_LastNotZeroInputMoveVec;
        }
    }


    // for init

    protected override void OnSpawned() 
    {
        base.OnSpawned();

        // An engine with no active ability takes its ExtraAbility as the active one and clears
        // ExtraAbility, so one ability is not held in both slots.
        if (!MyActiveAbility)
        {
            MyActiveAbility = ExtraAbility;
            ExtraAbility = null;
        }

        TypeOfEquipment = EquipmentType.Engine;             // 设置当前装备的类型

        MyBodyESkillKeyCode = ExESkillKeyCode = "EngineSkill";                     // 用于获取引擎类主动技能的按键码


        // Lifts the sprite by m_SpriteAdjustLength while unequipped; ShowSpriteAndInitAnim puts it
        // back to zero once the engine is equipped.
        MySprite.transform.localPosition = new Vector3(0, m_SpriteAdjustLength, 0);


        // A spawn starts with no pending stop check and a zeroed pre-roll timer.
        StartStopMovingCheck = false;

        m_passedSMCheckTime = 0f;

    }

    protected override void OnDespawned() 
    {
        // 生成的移动音效存在，则停止并回收
        if (m_SpawnedMoveSE)
        {
            m_SpawnedMoveSE.StopAndDespawnSFX();
            m_SpawnedMoveSE = null;
        }

        base.OnDespawned();

        // Undoes the spawn-time sprite lift.
        MySprite.transform.localPosition = Vector3.zero;

    }


    // From Equipment.

    protected override void InitData(int eid)
    {
        base.InitData(eid);

        // Carry weight and speed limits come from the data for this engine id; the armor mass
        // comes from the loot manager instead.
        EngineData engineInfo = GearData.GetEngineDetailInfor(eid);

        MaxCarryWeight = engineInfo.CarryWeight;

        MaxSpeed = engineInfo.MaxSpeed;

        MinSpeed = engineInfo.MinSpeed;

        OriginArmorMass = LootManager.LootMngIns.OriginArmorMass;

        // Example: OriginArmorMass 30 and engine Mass 20 give a threshold of 50.
        FreeMassThresold = OriginArmorMass + Mass;

        // Example: MaxSpeed 10 and MinSpeed 4 give 1 - 0.4 = 0.6, the share of speed that load can
        // take away; MaxSpeed has to be non-zero here.
        ChangeableSpeedRate = 1.0f - MinSpeed / MaxSpeed;

        // Continuing the example, 0.6 / 100 = 0.006 of speed rate lost for each 1% of load.
        PercentPunishRate = ChangeableSpeedRate / 100.0f;

        // Starts at full speed until UpdateMoveSpeed applies the player's punishment.
        CurMoveSpeed = MaxSpeed;

    }

    public override void OnBeEquiped(Equipment.TypeOfEquipInstall actType)
    {
        base.OnBeEquiped(actType);

        // Puts the engine at the origin of the player's engine mount so it follows the player.
        transform.parent = RelativePlayer.EnginePos;

        transform.localPosition = Vector3.zero;

        // When a BasePoint exists, the player's base point moves to its world position so the
        // player lines up with this engine.
        if (BasePoint)
        {
            RelativePlayer.ResetBasePointPosition(BasePoint.position);
        }

        ShowSpriteAndInitAnim();        // 激活并显示MySprite


        // Registers this engine and its renderer on the player so later player calls reach this
        // engine.
        RelativePlayer.EngineMode = this;

        RelativePlayer.BaseSprite = MySpriteRender;

        RelativePlayer.CalculateMoveSpeedPunishment();    // 计算速度惩罚，并实际应用移动速度

        TotalState = EquipmentState.Active;         // 设置自身状态

        // 默认Start()的阶段，游戏状态是 MainLevelScene.GameTotalState.Init ，所以只有在进入战斗后，且记录添加引擎时，才会调用下面的方法
        // 关于Awake()/Start()与安装引擎/应用引擎的猫腻：opened.
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Initialization)      // 若是先进入战斗，再调用绑定逻辑，则需要将载体的跨场景初始化更新代码放在引擎脚本
        {
            // Only when the engine is equipped after the scene has left Initialization does it run
            // its own SpecialInitAction and start syncing idle state with another engine.
            SpecialInitAction();

            // 若存在另一个引擎，则将另一个引擎的idle状态同步过来
            base.StartCoroutine(SyncIdleStateWithAnotherBE());
        }


        // Pushes this engine's properties to the player after registration and initialisation are
        // done.
        RelativePlayer.UpdatePropByEngine(this);


        if (MachineLabUI.Instance.MLabMode == MachineLabUI.ModeOfMLab.Normal)     // 在改装界面装备时，保证玩家朝向为默认朝向（普通模式）
        {
            FlipEngine(TowardOfEngine.Left);
        }

        MachineLabUI.Instance.OnEquipComplete(this, actType);       // 进入装备完毕时的回调

    }

    /// <summary>
    /// 引擎的卸载
    /// </summary>
    public override void OnBeUnloaded(Equipment.TypeOfEquipInstall actType)
    {
        // 将移动音效停止并回收
        if (m_SpawnedMoveSE)
        {
            m_SpawnedMoveSE.StopAndDespawnSFX();
            m_SpawnedMoveSE = null;
        }

        // Restores the lifted sprite offset used while the engine is unequipped.
        MySprite.transform.localPosition = new Vector3(0, 0.73f, 0);

        base.OnBeUnloaded(actType);

        // ...除去在此类自身绑定到Player的事件管理器中的相关重复注册的事件检测方法（此方法触发的可能是Player的事件而不是由自身触发的）
        // ...除去在载体上设置的初始化数据
        // ...卸载载体模式
        SpecialUnloadAction();

        RelativePlayer.BaseSprite = null;

        BeHidden(2);            // 隐藏该引擎的MySprite

        RelativePlayer.CalculateMoveSpeedPunishment();        // 改变自身基础质量后，触发特定时段的重新计算载体的移动参数的方法

        MachineLabUI.Instance.OnUnloadComplete(this, actType);

    }

    /// <summary>
    /// 激活并显示MySprite（在装备这一类型的安装操作时调用）
    /// </summary>
    public override void ShowSpriteAndInitAnim()
    {
        base.ShowSpriteAndInitAnim();

        // An equipped engine sits at the mount origin, undoing the spawn-time lift.
        MySprite.transform.localPosition = Vector3.zero;

        // 将引擎的动画引入角色身上
        RelativePlayer.m_EngineAnim = EquipmentAnim;

        // 通过脚本设置Animation event
        MySprite.GetComponent<BodyEquipAnimEvent>().InitAnimEvent(this);

        // Starts the animator outside its locked state.
        EquipmentAnim.SetBool("EnterLocked", false);
    }

    /// <summary>
    /// 设置角色当前实际移动速度是多少（考虑负重惩罚）
    /// </summary>
    public void UpdateMoveSpeed()
    {
        // Example: MaxSpeed 10, MoveSpeedPunishRate 0.2 and GlobalMoveSpeedRate 1.0 give 8. With
        // MoveSpeedUpperLim 7 the first branch sets CurMoveSpeed to 7, and a value below
        // MoveSpeedLowerLim is raised to that limit.
        tempMoveSpd = MaxSpeed * (1.0f - RelativePlayer.MoveSpeedPunishRate) * RelativePlayer.GlobalMoveSpeedRate;

        // 限制角色实际移动速度不超过全局约束的 ”速度最高值“
        if (tempMoveSpd > RelativePlayer.MoveSpeedUpperLim)
        {
            CurMoveSpeed = RelativePlayer.MoveSpeedUpperLim;
        }
        else if (tempMoveSpd <= RelativePlayer.MoveSpeedUpperLim && tempMoveSpd >= RelativePlayer.MoveSpeedLowerLim)
        {
            CurMoveSpeed = tempMoveSpd;
        }
        else
        {
            CurMoveSpeed = RelativePlayer.MoveSpeedLowerLim;
        }

        // The animation rate is the share of MaxSpeed that remains: 7 / 10 plays at 0.7, while 5 /
        // 10 is raised to 0.6.
        float rate = CurMoveSpeed / MaxSpeed;
        if (rate < 0.6f)
        {
            rate = 0.6f;        // 约束其最低比例永远有0.6
        }

        EquipmentAnim.SetFloat("MoveSpeedRate", rate);

        // Engine and armor animators get the same rate so their walk cycles stay matched.
        RelativePlayer.ArmorMode.EquipmentAnim.SetFloat("MoveSpeedRate", rate);
    }


    // 处理输入 ==========
    protected override void Update()
    {
        // The base update runs before any of the gates below.
        base.Update();

        // 引擎的激活状态控制执行代码的开关
        if (TotalState == Equipment.EquipmentState.Locked)
        {
            return;
        }

        // 游戏运行状态控制执行代码的开关
        if (MainLevelScene.Instance.GameActionMode != MainLevelScene.ActionModeOfGame.FightMode)
        {
            return;
        }


        // UI系统是否处于非开启状态（例如开启插件模式必须所有的UI都未开启）
        if (UIManager.UIMInstance.CurUITotalModule != UIManager.TotalModuleOfUI.Null)
        {
            return;
        }



        // 判断虚拟输入是否为零，判定角色转入idle状态（虚拟输入判定，可以一定程度上完成取消判定输入设备影响的方式）
        if (StartStopMovingCheck)
        {
            // Runs before the timers so that a switch to Static in this frame is counted as static
            // time at once.
            CheckIfStoppedMoving();
        }

        switch (MovementState)
        {
            case StateOfMovement.Static:
                CountKeepStaticTime();
                break;

            case StateOfMovement.Moving:
                CountKeepMovingTime();
                break;

            default:
                break;
        }



    }

    /// <summary>
    /// 检测移动输入，进行朝向调整
    /// </summary>
    public virtual void CheckMovementInput()
    {
        // Returns unless the game is Ongoing, a player is attached and its actions are not fully
        // banned; in that case none of the input fields change.
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing) {
            return;
        }

        if (RelativePlayer == null) {
            return;
        }

        if (RelativePlayer.PlayerTotalActPermitState == Player.PlayerTotalActPermit.BanAll) {
            return;
        }


        // 由于存在需要引擎输入，但自身忽略引擎输入的情况，使用虚拟输入值通过其他手段进行处理

        virtual_HInput = InputManager.GetAxis("Horizontal");
        virtual_VInput = InputManager.GetAxis("Vertical");

        // 虚拟输入矢量
        VirtualInputVec = new Vector3(virtual_HInput, virtual_VInput, 0f).normalized;
        VirtualInputVec *= InputMultiRate;

        // 虚拟输入的lx/ly
        virtual_hvMax = Mathf.Max(Mathf.Abs(virtual_HInput), Mathf.Abs(virtual_VInput));

        virtual_hvMin = Mathf.Min(Mathf.Abs(virtual_HInput), Mathf.Abs(virtual_VInput));


        // From here on only real input is read; when the player cannot move, InputMoveVec and
        // m_hvMaxSpeed keep their previous values.
        if (!RelativePlayer.CanMove) {
            return;
        }


        if (RelativePlayer.PlayerMoveState == Player.StateOfPlayerMove.Idle || RelativePlayer.PlayerMoveState == Player.StateOfPlayerMove.Walk)      // 支持站立状态下引擎的朝向调整
        {

            // 受玩家输入影响的方式，执行移动代码

            // 实际输入（如果移动，朝向是由实际输入决定的）
            m_HorizonInput = InputManager.GetAxis("Horizontal");
            m_VerticalInput = InputManager.GetAxis("Vertical");

            // 输入矢量
            InputMoveVec = new Vector3(m_HorizonInput, m_VerticalInput, 0f).normalized;
            // Example: a half-tilted stick (0.5,0) normalises to (1,0) with m_hvMaxSpeed 0.5, so
            // Movement moves at half of CurMoveSpeed times InputMultiRate.
            InputMoveVec *= InputMultiRate;

            // A zero vector is not stored, so the last direction survives while the stick is
            // released.
            if (InputMoveVec.sqrMagnitude != 0f)
            {
                m_LastNotZeroInputMoveVec = InputMoveVec;
            }


            // 输入的lx/ly值
            m_hvMaxSpeed = Mathf.Max(Mathf.Abs(m_HorizonInput), Mathf.Abs(m_VerticalInput));

            m_hvMinSpeed = Mathf.Min(Mathf.Abs(m_HorizonInput), Mathf.Abs(m_VerticalInput));


            // 动画状态设置(移动就播动画）

            // 输入的lx/ly大于某一值
            if (m_hvMaxSpeed >= MinEffectiveInputValue)
            {
                PlayMoveSE();

                // 角色处于站立状态时
                if (RelativePlayer.PlayerMoveState == Player.StateOfPlayerMove.Idle)         // idle->walk
                {
                    RelativePlayer.PlayerMoveState = Player.StateOfPlayerMove.Walk;

                    // 引擎以及该引擎绑定的角色依次转入移动状态

                    // 引擎刚进入静止状态
                    if (MovementState == StateOfMovement.Static)
                    {
                        MovementState = StateOfMovement.Moving;

                        KeepStaticTime = 0f;

                        KeepMovingTime = 0f;

                        OnStartToMove();            // 引擎和该引擎绑定的主角第一次进入移动状态时的一些逻辑处理都放在该方法中（避免连续的移动的第二时间该方法再次执行）

                    }


                    EquipmentAnim.SetBool("Run", true);

                    RelativePlayer.m_ArmorAnim.SetBool("Run", true);


                    // Input during the stop pre-roll cancels the pending switch to Static;
                    // MovementState is still Moving, so OnStartToMove is not called again.
                    StartStopMovingCheck = false;
                }
            }
            else
            {
                // Any frame without effective input stops the loop sound, even when the player is
                // already Idle.
                EndMoveSE();

                // 角色处于移动状态时
                if (RelativePlayer.PlayerMoveState == Player.StateOfPlayerMove.Walk)
                {
                    // 将角色状态转为idle
                    RelativePlayer.PlayerMoveState = Player.StateOfPlayerMove.Idle;

                    EquipmentAnim.SetBool("Run", false);

                    RelativePlayer.m_ArmorAnim.SetBool("Run", false);


                    // 准备进入悬空静止状态之前的静止状态对应的前摇
                    StartCheckIfStoppedMoving();
                }
            }


            // 调整状态 35: 翻转前后座(影响到与引擎相对应的方向的翻转)
            if (CanTurnToward)
            {
                // Facing changes only with a non-zero horizontal component; purely vertical input
                // or no input keeps the current facing.
                if (InputMoveVec.x > 0)
                {
                    FlipEngine(TowardOfEngine.Right);
                }
                else if (InputMoveVec.x < 0)
                {
                    FlipEngine(TowardOfEngine.Left);
                }
            }


        }

    }


    // 处理移动 ==========

    public virtual void BeForcedToMove(Vector3 vec, float velocity)
    {
        // Moves the rigidbody position directly, bypassing velocity and CanMove; because the
        // direction is normalised and scaled by Time.deltaTime, velocity is in units per second,
        // and a zero vector moves nothing.
        RelativePlayer.m_rigid.position += vec.normalized * velocity * Time.deltaTime;
    }

    /// <summary>
    /// 根据方向，设置角色刚体的速度，角色移动起来
    /// </summary>
    public virtual void Movement()
    {
        if (RelativePlayer.CanMove)
        {
            if (m_hvMaxSpeed >= MinEffectiveInputValue)
            {
                // 受玩家输入影响的方式，执行移动代码
                if (RelativePlayer.HasCollideObs)      // 处于障碍物接触状态下
                {
                    // A non-negative dot product means the input does not push against the contact
                    // normal, so it is used as it is; otherwise the component along the normal is
                    // removed. Example: normal (1,0,0) and input (-0.707,0.707,0) give a negative
                    // dot and project to (0,0.707,0), so only the slide along the surface remains,
                    // at 0.707 of the speed.
                    if (Vector3.Dot(InputMoveVec, RelativePlayer.OnColliNormal) >= 0)  // 即趋向与撞击法线同一方向运动的分量（1,0,0）--> 取消掉这个为（0,1,0）
                    {
                        RelativePlayer.AssignRigiVelocity(InputMoveVec * m_hvMaxSpeed * CurMoveSpeed);
                    }
                    else    // 这么写暂时有些诡异，...若是法向量与(1,0,0)间的夹角后，看起来就什么事都没有发生...
                    {
                        Vector3 vv = Vector3.ProjectOnPlane(InputMoveVec, RelativePlayer.OnColliNormal);       // 计算得到的与法向量垂直的向量(法向量摆正之后和x轴是垂直的，所以得到y轴方向上的移动)
                        RelativePlayer.AssignRigiVelocity(vv * m_hvMaxSpeed * CurMoveSpeed);

                        // 即将企图前进方向上的移动分量给取消掉
                    }

                }
                else
                {
                    RelativePlayer.AssignRigiVelocity(InputMoveVec * m_hvMaxSpeed * CurMoveSpeed);
                }


                DuringMovement();       // 在移动过程中，根据状态准自动施加的一些效果
            }
            else    // 否则赋值为0
            {
                // 设置角色移动速度为0
                RelativePlayer.AssignRigiVelocity(Vector3.zero);

            }
        }


    }
    /// <summary>
    /// 播放移动音效
    /// </summary>
    protected void PlayMoveSE()
    {
        // 已经生成过则不处理
        if (m_SpawnedMoveSE)
        {
            return;
        }

        // Only WHEEL engines have a loop sound; with any other type nothing is spawned and
        // EndMoveSE finds nothing to stop.
        if (LoopMoveSE == AudioManager.LOOP_MOVE_SE_TYPE.WHEEL)       // 轮子引擎的移动音效
        {

            m_SpawnedMoveSE = AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioMngIns.SE_WheelEngineMove);

            // Placed at the engine's origin so the sound follows the engine.
            m_SpawnedMoveSE.transform.SetParent(transform);
            m_SpawnedMoveSE.transform.localPosition = Vector3.zero;
        }

    }
    /// <summary>
    /// 停止移动音效
    /// </summary>
    public void EndMoveSE()
    {
        if (m_SpawnedMoveSE)
        {
            m_SpawnedMoveSE.StopAndDespawnSFX();
            m_SpawnedMoveSE = null;
        }
    }

    /// <summary>
    /// 同load引擎类型移动状态一起调用
    /// </summary>
    protected virtual void OnStartToMove() {

        // Stops the keep-static passives before it starts the keep-moving ones; OnEnterStatic does
        // the reverse.
        RelativePlayer.StopOnKeepStaticPAb();

        RelativePlayer.StartOnKeepMovingPAb();

        PlayTrailEffect();        // 开启玩家移动特效

    }

    /// <summary>
    /// 移动时的检查
    /// </summary>
    protected virtual void DuringMovement() { }

    /// <summary>
    /// 开始输入判定
    /// </summary>
    public void StartCheckIfStoppedMoving()
    {
        StartStopMovingCheck = true;
    }

    /// <summary>
    /// 检测输入是否为0
    /// </summary>
    public virtual void CheckIfStoppedMoving()
    {
        // 若在前摇期间输入了有效值，直接关闭判定步骤
        if (m_hvMaxSpeed >= MinEffectiveInputValue)
        {
            StartStopMovingCheck = false;

            m_passedSMCheckTime = 0f;
        }

        // 当前摇期间未输入有效值
        m_passedSMCheckTime += Time.deltaTime;

        // Example: at 60 fps the pre-roll reaches 0.75 s after about 45 frames without input.
        // KeepStaticTime then starts at 0.75, so it includes the pre-roll.
        if (m_passedSMCheckTime >= m_timeForStopMovingCheck)
        {
            // 引擎角色刚进入站立状态
            MovementState = StateOfMovement.Static;

            KeepMovingTime = 0f;

            KeepStaticTime = m_timeForStopMovingCheck;         // 进入静止状态的前摇时长

            StartStopMovingCheck = false;

            m_passedSMCheckTime = 0f;

            OnEnterStatic();        // 在进入静止状态的一刹那进行的处理操作
        }
    }

    /// <summary>
    /// 引擎角色刚踏入站立状态的频闪
    /// </summary>
    public virtual void OnEnterStatic()
    {
        RelativePlayer.StopOnKeepMovingPAb();

        RelativePlayer.StartOnKeepStaticPAb();
    }

    protected void CountKeepMovingTime()
    {
        KeepMovingTime += Time.deltaTime;
    }

    protected void CountKeepStaticTime()
    {
        KeepStaticTime += Time.deltaTime;
    }



    /// <summary>
    /// 停止移动
    /// </summary>
    public virtual void PureStopMoving()
    {
        // 将角色状态设置为idle
        RelativePlayer.PlayerMoveState = Player.StateOfPlayerMove.Idle;

        // 设置角色刚体为静止状态
        RelativePlayer.m_rigid.velocity = Vector3.zero;

        // Zeroing the stored input magnitude stops Movement from applying velocity again and keeps
        // the stop check from being cancelled until new input arrives.
        m_hvMaxSpeed = 0f;

        EquipmentAnim.SetBool("Run", false);

        RelativePlayer.m_ArmorAnim.SetBool("Run", false);

        // 进入静止状态的第一刹那进行的一些处理
        OnPlayerStopMoving();


        // The armor and, if one is held, the current weapon get the same stop notice after the
        // engine's own.
        RelativePlayer.ArmorMode.OnPlayerStopMoving();

        if (RelativePlayer.CurrentWeapon){
            RelativePlayer.CurrentWeapon.OnPlayerStopMoving();
        }

    }

    /// <summary>
    /// BasicPlayer转入限制角色行动的状态时，需要做出响应的停止移动状态的操作（被允许闲置）
    /// </summary>
    public virtual void StopMovingOnBanMove()
    {
        // 应该是在判断输入之后的逻辑
        StartCheckIfStoppedMoving();


        // 将角色的动效播放全部转为停止移动状态
        Player.StateOfPlayerMove curState = RelativePlayer.PlayerMoveState;

        // Idle needs nothing more and only Walk goes through PureStopMoving; any other move state
        // keeps just the armed stop check.
        switch (curState)
        {
            case Player.StateOfPlayerMove.Idle:
                break;

            case Player.StateOfPlayerMove.Walk:
                PureStopMoving();
                break;            
        }
    }



    /// <summary>
    /// 翻转引擎自身，配合BasicPlayer进行朝向调整
    /// </summary>
    /// <param name="toward"></param>
    public virtual void FlipEngine(TowardOfEngine toward)
    {
        // Facing is the sign of the local x scale, 1 for Right and -1 for Left; the same facing is
        // passed to OnFlipBody and stored in EngineToward.
        switch (toward)
        {
            case TowardOfEngine.Right:
                transform.localScale = new Vector3(1, 1, 1);

                OnFlipBody(BasicAvatar.CharacterToward.Right);

                EngineToward = TowardOfEngine.Right;

                break;
            case TowardOfEngine.Left:
                transform.localScale = new Vector3(-1, 1, 1);

                OnFlipBody(BasicAvatar.CharacterToward.Left);

                EngineToward = TowardOfEngine.Left;

                break;
        }
    }


    /// <summary>
    /// 调用该方法将使用从游戏中获取的最新数据更新用于UI展示的EngineDataForUI数据结构;
    /// </summary>
    public override void PackageDataForUI()
    {
        // A local struct is filled field by field and then copied into EDataForUI.
        EngineDataForUI eDataForUI;

        eDataForUI.Name = EquipmentName;
        eDataForUI.Mass = Mass;
        eDataForUI.Description = StoryInfo;
        eDataForUI.CarryWeight = MaxCarryWeight;
        eDataForUI.MaxSpeed = MaxSpeed;
        eDataForUI.MinSpeed = MinSpeed;
        eDataForUI.AbilityDescription = AbilityInfo;
        eDataForUI.AbilityDescriptionUp1 = AbUpgradeInfo01;
        eDataForUI.AbilityDescriptionUp2 = AbUpgradeInfo02;
        eDataForUI.PerPointAbUpDesc = PerPointAbUpDescStr;

        EDataForUI = eDataForUI;

        // The UI dictionary is updated only for an id it already contains; a missing id is not
        // added.
        if (MachineLabUI.Instance.EquipGearPanle.EngineUIDataDic.ContainsKey(EquipmentID))
        {
            MachineLabUI.Instance.EquipGearPanle.EngineUIDataDic[EquipmentID] = EDataForUI;
        }

    }

}

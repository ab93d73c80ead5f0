/*
 * Runs the main level scene. Awake loads base data. Start raises the generation curtain, builds
 * object pools and starts a chain of coroutines: the player robot is spawned and equipped, then
 * the player moves between the born place, generated dungeon levels and the tutorial. Each move
 * follows the same pattern: raise the curtain, set GameState to Generating, clear the render-sort
 * lists and pools, recreate the pools, generate the area, then place the player with
 * PlayerOnStage. Most long flows keep their Coroutine in a field that is checked before starting
 * and reset to null at the end, and BackToBornPlace stops all of these before it rebuilds. The
 * static Instance, PlayerSc, ActivedEnemies and the render-sort lists are shared state. LateUpdate
 * re-sorts registered objects by height while the game is Ongoing, and a request table decides
 * which time-scale slowdown wins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DG.Tweening;
using PathologicalGames;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.UI;
using System.Linq;
using static MainLevelScene;


/// <summary>
/// Scene controller that is assigned to the static Instance in Awake. BattleInforCamera, the
/// PlayerSc setter and PlayerOnTransport read or write through Instance without a null check, so
/// they are only usable once Awake has run. The PlayerSc getter is the one static accessor that
/// returns null when there is no instance.
/// </summary>
public class MainLevelScene : MonoBehaviour

{
     //单例
    [HideInInspector]
   public static MainLevelScene Instance;



    [Header("与场景中对象相关")]
     public GameObject MainCamera;
    /// <summary>
    /// Filled in Start from the CameraController on MainCamera, so that object must carry one.
    /// Every camera call in this class, such as ResetCamPos or ToggleCamFollow, goes through this
    /// field.
    /// </summary>
    [HideInInspector]
   public CameraController MainCamControl;
    public Action OnPlayerRefSetted;
    /// <summary>
    /// Raised by OnEnterDungeon from LaunchRocketToStartLevel before the dungeon is confirmed
    /// loaded. It fires whether the run starts fresh or from a midway save.
    /// </summary>
    public Action OnPlayerEnterDungeon;
    /// <summary>
    /// Raised by OnEnteredDungeon and by ExecuteOnEntererDungeon. The latter runs from
    /// OnCompletePlayerStage once the player has actually finished staging in a dungeon.
    /// </summary>
    public Action OnPlayerEnteredDungeon;
   /// <summary>
   /// Invoked near the end of StageOnBornRoom, after the camera follow and cursor are restored and
   /// any continue launch has been kicked off.
   /// </summary>
   public Action OnEnterBornPlace;
   public Action OnPlayerDead;

    /// <summary>
    /// Start subscribes HandleOnFinalBossDefeated to this event. Invoking it clears AbleToContinue,
    /// sets IsFinalBossDefeated and saves the archive.
    /// </summary>
    public System.Action OnFinalBossDefeated;
    public const float WeaponRotAccMultiplier = 4f;
    /// <summary>
    /// Set true whenever the player is staged in a dungeon and cleared by
    /// HandleOnFinalBossDefeated. A midway save is loaded only when this flag,
    /// TotalMMManager.StartByContinue and MidwaySaveManager.PreMidSave() all hold.
    /// </summary>
    public bool AbleToContinue;
    public bool IsFinalBossDefeated{get;private set;}
    /// <summary>
    /// Wrapper that lets LaunchRocketToStartLevel raise OnPlayerEnterDungeon. The null-conditional
    /// invoke makes it a no-op when nothing is subscribed.
    /// </summary>
    public void OnEnterDungeon(){
        OnPlayerEnterDungeon?.Invoke();
    }
    /// <summary>
    /// Same effect as ExecuteOnEntererDungeon: both invoke OnPlayerEnteredDungeon when it has
    /// subscribers.
    /// </summary>
    public void OnEnteredDungeon(){
        OnPlayerEnteredDungeon?.Invoke();
    }

     #region 变量
        /// <summary>
        /// Resources folder prefix for base data. Awake passes it to GearData.InitData and appends
        /// "Enemy" to it for the enemy CSV, giving "CSV/BaseData/Enemy".
        /// </summary>
        string BaseDataPath01 = "CSV/BaseData/";
             /// <summary>
             /// Static shortcut to the inspector-assigned battle-info camera. It dereferences
             /// Instance directly, so reading it before Awake throws.
             /// </summary>
             public static Camera BattleInforCamera{
                get{ return Instance.m_BattleInforCamera;}
             }

             /// <summary>
             /// Static read-only access to the text-data folder prefix. Being static, it is
             /// readable before any instance exists.
             /// </summary>
             public static string TextDataPath01
                {
                get{return m_textDataPath01; }
                }
                static string m_textDataPath01 = "CSV/TextData/";

             [SerializeField]
                public Camera m_BattleInforCamera;
         #region 与SpawnPool相关  
                /// <summary>
                /// Parent for the pools created at runtime in CreateRelativePools. This keeps
                /// recreated pools grouped under one node across rebuilds.
                /// </summary>
                [Tooltip("SpawnPool总父节点")]
                    public Transform SpawnPoolRootTrans;
                    //基础SpawnPool              
                        public SpawnPool EquipmentPool;
                        public SpawnPool PlayerPool;
                        /// <summary>
                        /// EnemyPool, EnermyProjectilePool, EffectPool and GizmosPool are created
                        /// by name in CreateRelativePools when their field is null, and destroyed
                        /// by name in CleanRelativePools. The other pools here are never created or
                        /// destroyed by this class; it only despawns their contents or hands them
                        /// to other managers.
                        /// </summary>
                        public SpawnPool EnemyPool;
                            /// <summary>
                            /// Pool name given to PoolManager when the enemy pool is created.
                            /// CleanRelativePools destroys by EnemyPool.poolName, which is this
                            /// same name.
                            /// </summary>
                            string EnemyPoolName="Enemy";
                        public SpawnPool PlayerProjectilePool;
                        public SpawnPool EnermyProjectilePool;
                            string EnermyProPoolName="EnermyPro";
                        public SpawnPool AutomataPool;
                        public SpawnPool GPComponentPool;
                        /// <summary>
                        /// Static, so SpawnPlayerTransportEffect and PreEndCG share one reference.
                        /// CreateRelativePools rebuilds it only when the field compares equal to
                        /// null. That is why BackToBornPlace and ReGenerateLevel yield between
                        /// cleaning and recreating: it gives the destroyed pool objects time to go.
                        /// </summary>
                        public static SpawnPool EffectPool;
                            string EffectPoolName="Effect";
                        public SpawnPool GizmosPool;
                            string GizmosPoolName="Gizmos";
                        public SpawnPool BuffPool;
                        public SpawnPool AbilityPool;
                        public SpawnPool UIPool;
                        public SpawnPool AudioPool;
                        public SpawnPool InteractObjPool;
                    //在生成时所用框架
                        public GameObject DespawnedProjectileGrave;
                        /// <summary>
                        /// Spawn point the freshly installed robot is moved to in both install
                        /// coroutines, before it is later relocated to the born place.
                        /// </summary>
                        public Transform PosforTest;//测试站位点
                        public Transform PosforEnermy;//一般敌人位置点
                        
                    //SpawnPool生成物列表
                        [HideInInspector]
                        public List<GameObject> PlayerProjInService;//在场的玩家射击物体
        #endregion



        /// <summary>
        /// Root object of the spawned player robot. It is set together with PlayerSc in the install
        /// coroutines, and read by the transport coroutines for the take-off position.
        /// </summary>
        [HideInInspector]
        public GameObject PlayerObj;
        
        protected Player m_PlayerSc;

        

        /// <summary>
        /// Static access to the player script. The getter returns null when there is no Instance.
        /// The setter writes through Instance unchecked, so it must only be used after Awake.
        /// </summary>
        public static Player PlayerSc {
            get{
            if(Instance) { return Instance.m_PlayerSc; }
            else return null;
            }
            set
            {Instance.m_PlayerSc = value;}
        }

        //管理中心对象


        #region Transform通用预制体
        [Header("通用预制体")]
                    [Tooltip("玩家机甲所用的框架")]
            public GameObject PlayerRobotFrame;
                    /// <summary>
                    /// InitAmManager is called on this manager at the end of
                    /// AfterFinishInstallingPlayer, once the robot and its gear exist.
                    /// </summary>
                    [Tooltip("玩家无人机管理节点")]
            public AutomataManager PlayerAmManager;
                    [Tooltip("回收装备飞行器特效")]
            public GameObject RecycleBotEffect;
    #endregion

    #region 功能变量
            /// <summary>
            /// Global phase of the scene. RenderSortObjByYPosition does nothing unless the phase is
            /// Ongoing, and Quitting saves only in Ongoing. Rebuild coroutines switch to Generating
            /// while they tear down and regenerate, and the install coroutines start in
            /// Initialization.
            /// </summary>
            public enum GameTotalState
            {
                Initialization,//初始化状态
                Generating,//生成状态
                Ongoing,//进行中状态
                OnPause,//暂停状态
            }
        public GameTotalState GameState;

            /// <summary>
            /// Chosen by OnCompletePlayerStage: FightMode only for InDungeon, PeaceMode for the
            /// born place and the tutorial.
            /// </summary>
            public enum ActionModeOfGame
            {
                PeaceMode,
                FightMode
            }
        public ActionModeOfGame GameActionMode;

            /// <summary>
            /// Where the player currently is. InitialBornPlace and OnCompletePlayerStage write it,
            /// PlayerOnStage branches on the requested value, and the transport coroutines read it
            /// to decide whether the tutorial needs a callback.
            /// </summary>
            public enum PartOfGame//游戏进度
            {
                AtBornPlace,
                InDungeon,
                InTutorial,
            }
        public PartOfGame GamePart;

             /// <summary>
             /// Scratch counter reset to zero on every sort pass and raised by LayersNumPerUnit for
             /// each object.
             /// </summary>
             protected int TempSortLayer;
             [Tooltip("每一段定义的层级包含多少个图片层级")]
             public int LayersNumPerUnit=5;
             [Tooltip("发射物以及大部分特效的渲染层级")]
             public int TopRenderSortLayer=550;
            [Tooltip("地面特效所在渲染层级")]
             public int GroundEffectRenderSort=-1;
            [Tooltip("BasicObj影子所在渲染层级")]
             public int ShadowRenderSort=-1;
            [Tooltip("地面装饰物所在渲染层级")]
             public int GroundGizmosRenderSort=-4;
            [Tooltip("悬崖背景渲染层级")]
             public int CliffBackRenderSort=-17;
             /// <summary>
             /// Prefab spawned from EffectPool by PreEndCG; it must carry a VideoPlayer, which
             /// PreEndCG fetches with GetComponent.
             /// </summary>
             [Tooltip("")]
             public GameObject EndCG;
    #endregion


    /// <summary>
    /// Equipment currently being collected. EndCollectingEquipment removes an item from this list
    /// 0.1 seconds after parking it under the equipment pool.
    /// </summary>
    [HideInInspector]
    public List<Equipment> CurCollectingEList = new List<Equipment>();//当前正在被回收的物体列表
    /// <summary>
    /// Live enemy set. Both spawn methods add to it, RemoveEnemy takes dead ones out, and
    /// CleanRelativeObjAndDataThisGame clears it. Being an ObservableCollection, subscribers
    /// receive change notifications for each add, remove and clear.
    /// </summary>
    public ObservableCollection<BasicAvatar> ActivedEnemies = new ObservableCollection<BasicAvatar>();//一个即时获取当前激活敌人的方法
    /// <summary>
    /// BasicObj members of the per-frame height sort. They are added through AddToRenderSortList,
    /// and the player is added directly after install and rebuilds because every rebuild clears
    /// this list.
    /// </summary>
    protected List<BasicObj> OrderRenderSortObjList = new List<BasicObj>();//参与渲染排序的BasicObj物体
    /// <summary>
    /// Non-BasicObj sort members. They are merged with the BasicObj list into one buffer before
    /// sorting, so both kinds interleave by height.
    /// </summary>
    protected List<ISortObj> OrderRenderISortObjList = new List<ISortObj>();//其他参与渲染排序的物体
    /// <summary>
    /// Reused merge buffer. It is cleared each pass and then replaced by the sorted copy that
    /// OrderByDescending and ToList produce.
    /// </summary>
    private List<ISortObj> _tempSortList = new List<ISortObj>();
    [Tooltip("过场基础等待时间")]
    public float CurtainWaitingTime = 2f;
    /// <summary>
    /// Pause taken after cleanup and Resources.UnloadUnusedAssets, before anything is regenerated.
    /// </summary>
    protected float unloadResWaitingTime = .5f;

    public Buff AtkBuff;
    protected Buff m_SpawnedAtkBuff;
    public Buff MoveSpdBuff;

    /// <summary>
    /// Reset to true on every return to the born place and set false on entering the tutorial.
    /// </summary>
    [HideInInspector]
    public bool ShowDoorTip = true;

    /// <summary>
    /// Static, so it outlives this component. StageOnBornRoom flips it false on the first
    /// born-place staging, marks the tutorial as entered and triggers the tutorial entrance object
    /// once.
    /// </summary>
    [HideInInspector]
    public static bool IsFirstTimeToEnterGame = true;

    /// <summary>
    /// Cleared by LaunchRocketToStartLevel only when the player neither died nor continued from a
    /// save, so a death run keeps the recorded entries.
    /// </summary>
    public Dictionary<int, int> LastActiveRandomPAb = new Dictionary<int, int>();

    //关卡相关
    protected int m_PassLv;//通关到的关卡数的记录
    /// <summary>
    /// Highest passed level. PlayEndCG raises it by one only when CurSelectLv is at least its
    /// current value, and caps it at 5.
    /// </summary>
    public int PassLv{
        get{return m_PassLv;}
        set{m_PassLv=value;}
    }
    public int CurSaveLv = 0;//存档到的关卡数记录
    /// <summary>
    /// Compared with m_PassLv in PlayEndCG to decide whether finishing counts as new progress.
    /// </summary>
    public int CurSelectLv;//选择要玩的关卡数记录

    public bool ShowEnemyDetailOnHpBar = false;

    /// <summary>
    /// The OS cursor is hidden in both cases. True confines it to the window, false locks it.
    /// Callers in this class pass true after staging and rebuilds.
    /// </summary>
    public void ToggleCursor(bool toggle){
        Cursor.visible = false;
        if(!toggle){
            Cursor.lockState = CursorLockMode.Locked;
            return;
        }
        Cursor.lockState = CursorLockMode.Confined;
    }
   
        #region 开始游戏相关
                
            /// <summary>
            /// Unity calls Awake before any Start, so Instance is set first and every later Awake
            /// or Start can reach this scene. Base gear, talent and enemy data are then loaded, and
            /// three managers are added as components at runtime. This requires
            /// TotalMMManager.TotalMMMng to exist already, because its GearTextData is read here.
            /// </summary>
            private void Awake()//第一个初始化
            {
                //单例初始化
                Instance = this;
                //基础设定加载
                new GearData();
                    TalentData.GetInstantiate();
                    // The gear table is created first, then initialised from the base data folder
                    // and the text data held by TotalMMManager.
                    GearData.InitData( this. BaseDataPath01 , TotalMMManager.TotalMMMng.GearTextData );
                    // EnemyData is created on this object and immediately reads
                    // "CSV/BaseData/Enemy", so enemy stats are in memory before any pool or level
                    // exists.
                    gameObject. AddComponent< EnemyData>( ).ReadEnermyCSV ( this. BaseDataPath01 + "Enemy" );
                    gameObject. AddComponent<EnhanceModuleManager>();
                    gameObject. AddComponent<DeathLoopManager>();
                //清理内存
                    Resources.UnloadUnusedAssets();

                }

        /// <summary>
        /// Applies carry-over from the title scene: the base scene is marked as the main level, and
        /// audio and the virtual cursor get their main-level setup.
        /// </summary>
        private void EnterMainLevelFromTitleScene()
        {
            //做一些进入游戏后，从标题游戏中带入的设定
                TotalMMManager.TotalMMMng.CurBaseScene = TotalMMManager.GameBaseScene.MainLevel;
                    AudioManager.AudioMngIns.InitAfterEnterMainLevel();
                        VirtualCursorManager.VCursorMngIns.OnEnterMainLevelScene();
        }


             /// <summary>
             /// Handle checked in Start before InitialBornPlace is started, and stopped and nulled
             /// by BackToBornPlace. InitialBornPlace clears it when it ends.
             /// </summary>
             protected Coroutine _coroInitBornPlace;
             /// <summary>
             /// Checked before InitialBornPlace starts the install coroutine, and stopped by
             /// BackToBornPlace. OriInstallPlayerRobot nulls it at its end.
             /// </summary>
             protected Coroutine _coroOriInistallPlayerRobot;
             //初始化开始
             protected void Start()
                {
                    #region 基础物件和参数初始化
                    //分配池
                         AssignOriginPool();
                    
                     //做一些进入游戏后，从标题游戏中带入的设定
                         EnterMainLevelFromTitleScene();
                    showTestButton = false;//调试按钮显现

                    //启动程序
                    ToggleGenerationCurtain(true);
                        // Start raises the curtain first, so the UI camera is off while setup
                        // runs. It then empties both render-sort lists, so the first sorting pass
                        // begins with nothing registered.
                        OrderRenderSortObjList.Clear();
                        OrderRenderISortObjList.Clear();
                    // MainCamera must carry a CameraController. InitCamera runs here, before the
                    // born-place coroutine, which resets the camera position later.
                    MainCamControl = MainCamera.GetComponent<CameraController>();
                    MainCamControl.InitCamera();
                    
                    // The archive and game settings are read before the born-place coroutine
                    // starts. As a result they are already loaded when the install coroutine calls
                    // GetRelativeData.
                    MMArchiveManager.ArchiveMngIns.ReadArchive();
                    SettingRecordMng.GameSettingMngIns.ReadGameSetting();
                    #endregion
                    #region 游戏初始化开始
                    //游戏开始
                    if (_coroInitBornPlace == null)
                        StartCoroutine(InitialBornPlace());
                   // Invoke looks the method up by its name string, so renaming InitialOthers
                   // breaks this call without a compile error. The 0.02 second delay defers it
                   // past this Start call.
                   Invoke( "InitialOthers",.02f);
                    #endregion
                    //testfunc
                        ToggleTestCanvas(false);//关闭调试按钮
                        // The version label is filled from TotalMMManager.GameVersion.
                        UIManager.UIMInstance.UpdateVerLab(TotalMMManager.TotalMMMng.GameVersion);//显示当前版本信息
                    new CommonProjectileCheck();

                    _firstEnter = true;

                    // Hooks the final-boss handler once per scene start. Invoking
                    // OnFinalBossDefeated from elsewhere then disables continue and saves.
                    OnFinalBossDefeated+=HandleOnFinalBossDefeated;
                }
                
                /// <summary>
                /// Runs 0.02 seconds after Start via Invoke. It prepares the battle-info manager
                /// and forces the equipment unlock panel to refresh its data.
                /// </summary>
                private void InitialOthers()
                {

                    BattleInfoShowMng. BIMInstance.InitialOutside();
                    //强制初始化装备界面
                         LootManager. LootMngIns.LootInfoMng. EUnlockPanel.UpdateEquipmentData();
                    }

                
                #region 调试工具
                bool showTestButton;
                /// <summary>
                /// Shows or hides the debug button group through UIManager; Start calls it with
                /// false.
                /// </summary>
                protected void ToggleTestCanvas(bool toggle){
                    UIManager.UIMInstance.ToggleTestButtonGroup(toggle);
                }
                protected void ToggleVerLab(bool flag){UIManager.UIMInstance.ToggleAdditVerLab(flag);}
                #endregion
            /// <summary>
            /// 切换对应语言
            /// </summary>
            public void SwitchLanguageByLangSetting()
            {
                //语言相关
                    //解析器和数据生成相关
                        string langCode = TotalMMManager.TotalMMMng.GameLanguageCode;
                        // Gear text is refreshed first, then the talent pool's texts, so both
                        // panels switch to the language held by TotalMMManager.
                        GearData.UpateLanguage();
                        MachineLabUI.Instance.TalentPoolManager.UpdateAllPAbText();
            }

            //分配原始池
            protected void AssignOriginPool(){
                    // Hands the inspector-assigned UI pool to UIManager. It runs first in Start,
                    // before any UI is spawned.
                    UIManager.UIMInstance.UIPool = UIPool;
                }
            //创建所有相关池
                    public void CreateRelativePools(){
                        //创建硬性相关池
                            if (EnemyPool == null){
                                    // Each named pool is created only when its field is null, so a
                                    // second call reuses existing pools. New pools are parented
                                    // under SpawnPoolRootTrans. After UIManager creates its own
                                    // pools, ReAssignPool pushes the current pool references to
                                    // the player, its automata and the inventory page.
                                    EnemyPool = PoolManager.Pools.Create(EnemyPoolName);EnemyPool.transform.parent = SpawnPoolRootTrans; }
                            if(EnermyProjectilePool == null){
                                EnermyProjectilePool = PoolManager.Pools.Create(EnermyProPoolName);
                                    EnermyProjectilePool.transform.parent = SpawnPoolRootTrans; }
                            if(EffectPool == null){
                                    EffectPool = PoolManager.Pools.Create(EffectPoolName);
                                        EffectPool.transform.parent = SpawnPoolRootTrans; }
                            if(GizmosPool == null){
                                    GizmosPool = PoolManager.Pools.Create(GizmosPoolName) ;
                                        GizmosPool.transform.parent = SpawnPoolRootTrans; }
                        //创建其他相关池
                            UIManager.UIMInstance.CreateRelativePools();
                        //池更新
                            ReAssignPool();
                    }
                     //重新选定池
                        public void ReAssignPool(){
                            //改变玩家当前使用的池
                                if(PlayerSc){
                                        // Skipped while no player exists. That is the case on the
                                        // first call from InitialBornPlace, because the robot is
                                        // spawned afterwards; only the inventory page is updated
                                        // then. When a player exists, it and each automaton in
                                        // MyAutomataList re-fetch their current pools.
                                        PlayerSc.AssignPlayerCurPools();
                                        for( int i =0;i < PlayerSc.MyAutomataList.Count; i++ ){
                                                PlayerSc.MyAutomataList[i].AssignCurPools();
                                            }
                                    }
                            //改变库存页相关池
                                MachineLabUI.Instance.AssignECurPool();

                            }
            //清理所有池
                    public void CleanRelativePools(){
                        //清理硬性池
                            PoolManager.Pools.Destroy(EnemyPool.poolName);
                            // The four named pools are destroyed by name, which requires them to
                            // exist. PlayerProjectilePool is inspector-assigned and is only
                            // emptied, so its reference stays valid across rebuilds.
                            PoolManager.Pools.Destroy(EnermyProjectilePool.poolName);
                            PoolManager.Pools.Destroy(EffectPool.poolName);
                            PoolManager.Pools.Destroy(GizmosPool.poolName);
                            PlayerProjectilePool.DespawnAll();
                        //清理其他池
                            UIManager.UIMInstance.CleanRelativePools();                                                                
                    }

             #region 生成游戏部分
                 
                 /// <summary>
                 /// First-start flow. It sets peace mode at the born place, builds pools and the
                 /// origin place, waits CurtainWaitingTime behind the curtain, then starts the
                 /// robot install.
                 /// </summary>
                 public IEnumerator InitialBornPlace()
                    {
                        WaitForSeconds waitTime = new WaitForSeconds(CurtainWaitingTime);
                        GameActionMode = ActionModeOfGame.PeaceMode;
                        GamePart = PartOfGame.AtBornPlace;
                        //生成池
                            CreateRelativePools();
                        //生成起始部分
                            BornPlaceManager.BornPlaceMIns.GenerateOriginPlace();

                        yield return waitTime;
                        //部署玩家角色
                            if(_coroOriInistallPlayerRobot==null)
                        StartCoroutine(CustomInstallPlayerRobot());//原始安装玩家机甲
                        // StartCoroutine runs the install coroutine up to its first yield. So the
                        // default gear already exists when InitTechUpgrade runs, but
                        // AfterFinishInstallingPlayer has not run yet.
                        TechUpgradeManager.TechUpgradeManagerIns.InitTechUpgrade();
                        _coroInitBornPlace=null;
                    }
                        /// <summary>
                        /// Public entry for leaving the born place; it is called from
                        /// StageOnBornRoom when the game was started by continue.
                        /// </summary>
                        public void StartLevel(){
                            StartCoroutine( LaunchRocketToStartLevel());
                        }
                        /// <summary>
                        /// Launch from the born place into a dungeon. It locks the player and shows
                        /// the curtain. It then either loads a midway save or sets the working
                        /// style, generates level 1 and hands out starter weapons. It waits until
                        /// dungeon resources and the origin room exist, stages the player there and
                        /// destroys the born place. Finally it resets run data if this is a fresh
                        /// start.
                        /// </summary>
                        protected IEnumerator LaunchRocketToStartLevel()//从准备起点进入
                        {
                            MachineLabUI.Instance.ToggleArmoryTip(true);
                            MachineLabUI.Instance.ToggleMapTip(true);
                            // Snapshot of whether this launch is a continue. It is kept because
                            // TotalMMManager.StartByContinue is cleared elsewhere, and the reset
                            // check at the end must still know how the run began.
                            _ableToContinueThisTime = AbleToContinue && TotalMMManager.StartByContinue;
                        //原始设定
                            BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false, PlayerObj);
                            TogglePlayerActionPermit(false, gameObject);
                            ToggleGenerationCurtain(true);
                            
                            // PreMidSave is only evaluated when the first two flags hold, because
                            // && short-circuits.
                            if(AbleToContinue && TotalMMManager.StartByContinue && MidwaySaveManager.PreMidSave()){
                                Debug.Log("<color=\"red\">load : " + AbleToContinue.ToString() + "</color>");
                                MidwaySaveManager.Instance.Load();
                            }else{
                                Debug.Log("<color=\"red\">load : Dire start : " + AbleToContinue.ToString()+ " | " + TotalMMManager.StartByContinue.ToString() + "</color>");
                               // Applies the current working style directly. When none is set, it
                               // falls back to the same default style string that
                               // CustomInstallPlayerRobot treats as its first case.
                               if(!TechUpgradeManager.TechUpgradeManagerIns.CurWorkingStyle.Equals("")){ 
                                  TechUpgradeManager.TechUpgradeManagerIns.DirChangeWorkingStyle(TechUpgradeManager.TechUpgradeManagerIns.CurWorkingStyle);
                               }else{// 至关重要 山峰看起来会直接出现
                                   TechUpgradeManager.TechUpgradeManagerIns.DirChangeWorkingStyle("1000");
                                   }
                                // Level 1 generation starts only if no generation coroutine is
                                // already running, and the handle is stored so Dely and
                                // BackToBornPlace see it.
                                if(_coroGenerateLevelByLvIndex == null){
                                    _coroGenerateLevelByLvIndex = StartCoroutine( GenerateLevelByLvIndex(1) );
                                }
                                // The 0.2 second pause is shorter than the 0.5 second wait inside
                                // GenerateLevelByLvIndex, so weapons are given before the dungeon
                                // is generated. PlayerGetRookieWeapons returns early when the
                                // player already holds a weapon.
                                yield return new WaitForSeconds(0.2f);
                                PlayerGetRookieWeapons();
                            }

                        //进入副本
                            //触发副本进入事件
                            OnEnterDungeon();


                            // Polls once per frame until DataPreLoad reports dungeon resources
                            // loaded and the generator has an origin room. Both the save-load path
                            // and the fresh path meet here. There is no timeout, so the coroutine
                            // waits as long as either condition stays false.
                            while (!DataPreLoad.DungeonResLoadComplete || !MMDungeonGenerator.MMDGIns.OriginDungRoom)
                            {
                                yield return null;
                            }
                            // The player is staged in the dungeon before the born place is
                            // destroyed.
                            PlayerOnStage(PartOfGame.InDungeon);
                            BornPlaceManager.BornPlaceMIns.DestroyOriginPlace();
                        //清理内存
                            Resources.UnloadUnusedAssets();
                        ///变更状态栏显示
                            UIManager.UIMInstance.WeaponStateBoxMng.gameObject.SetActive(true);

                        //判定重生时重置
                          if(!m_PlayerDeadThisTime && !_ableToContinueThisTime)
                           {  
                               // Run data is reset only on a fresh start. If the player died last
                               // run, or this launch continued a save, LastActiveRandomPAb and the
                               // currencies are kept. Otherwise the stored entries are cleared and
                               // the first two currency flags are reset.
                               LastActiveRandomPAb.Clear();//清理被动存储


                            CurrencyMng.CurrencyMngIns.ResetCurrencyAfterPlayFail(
                                    true, //雷蒙科技块
                                    true, //剧情数据
                                    false //金钱
                             );
                           }
                        //刷新状态
                          m_PlayerDeadThisTime = false;
                          // Per-launch flags are cleared, so the next launch evaluates death and
                          // continue afresh.
                          _firstEnter = false;
                          _ableToContinueThisTime = false;
                        }
                        private bool _firstEnter=true;
                        private bool _ableToContinueThisTime;
                


                    /// <summary>
                    /// Wraps a single talent id in a one-entry dictionary with count 1. For
                    /// example, id 12 becomes {12: 1}, the shape ActiveRandomTalent expects.
                    /// </summary>
                    public void AddRandomTalent(int id){
                        Dictionary<int, int> targetTalent = new Dictionary<int, int>();
                            targetTalent.Add( id, 1 );
                        MachineLabUI.Instance.TalentPoolManager.ActiveRandomTalent(targetTalent);
                        }
                /// <summary>
                /// 将生成的所有内容进行清理，然后回退到出生地开始
                /// </summary>
                protected Coroutine m_CoroBackToBornPlace;
                /// <summary>
                /// Public entry that starts BackToBornPlace. M_EndCGPlayer_loopPointReached starts
                /// the same coroutine directly, without this method.
                /// </summary>
                public void FuncBackToBornPlace(){
                     if (m_CoroBackToBornPlace == null)
                     StartCoroutine(BackToBornPlace());
                }
                ///回城协程
                public bool RebornOpen;
                #region
                /// <summary>
                /// Full reset to the born place. It unloads level resources and preloads level 1,
                /// hides UI, stops every tracked coroutine, and raises the curtain in Generating
                /// state. It then clears all run objects, recreates pools and the origin place,
                /// stages the player at the born place, resets gear and currencies, and saves both
                /// the archive and a midway save.
                /// </summary>
                public IEnumerator BackToBornPlace()
                {
                    Debug.Log("back and clear all data");
                    // Current level resources are unloaded before level 1 resources are requested,
                    // so the next dungeon run has level 1 ready.
                    DataPreLoad.InsPreData.UnloadLevelResources();

                    //UI先隐藏
                        UIManager.UIMInstance?.AnnBoardMng?.CloseAnnBoard();//关闭公告板
                        MachineLabUI.Instance.ToggleArmoryTip(false);
                        MachineLabUI.Instance.ToggleMapTip(false);
                    //预加载关卡1附属资源
                    DataPreLoad.InsPreData.LoadLevelResources(DataPreLoad.TARGET_LEVEL.LV1);
                    //清除选框
                    TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
                    //关卡临时调整器重置
                    LevelAdjuster.InsLevelAdjuster.OnResetLevel();
                    ShowDoorTip = true;
                    UIManager.UIMInstance.ClearModuleAction();
                    //强制进入简易模式
                    MachineLabUI.Instance.ToggleTagInteract(1,true);
                    //玩家机甲显现被隐藏
                        UIManager.UIMInstance.WeaponStateBoxMng.ResetWeaponStateBox();
                        UIManager.UIMInstance.WeaponStateBoxMng.gameObject.SetActive(false);
                    //基础设置
                        AudioManager.AudioMngIns.StopCurBGM(MusicObj.TypeOfMusicStop.FadeGradually);
                        AudioManager.StopAllSE();
                        // When the player was in a dungeon room, that room is told the run failed
                        // before anything is torn down.
                        if(PlayerSc.RelativeDungRoom){
                            PlayerSc.RelativeDungRoom.OnPlayFailedInTheRoom();   
                        }

                //停止Coroutine
                    if (_coroInitBornPlace != null)
                    {
                        // Every coroutine that could touch objects about to be destroyed is
                        // stopped, and its handle nulled, so its start guard allows it to run
                        // again later. This coroutine's own handle is not among them.
                        StopCoroutine(_coroInitBornPlace);
                        _coroInitBornPlace=null;
                    }
                    if (_coroOriInistallPlayerRobot != null)
                    {
                        StopCoroutine(_coroOriInistallPlayerRobot);
                        _coroOriInistallPlayerRobot=null;
                    }
                    if (_coroGenerateLevelByLvIndex != null)
                    {
                        StopCoroutine(_coroGenerateLevelByLvIndex);
                        _coroGenerateLevelByLvIndex=null;
                    }
                    if (_coroStageOnBornRoom != null)
                    {
                        StopCoroutine(_coroStageOnBornRoom);
                        _coroStageOnBornRoom=null;
                    }
                    if (_coroStageOnTutorialLevel != null)
                    {
                        StopCoroutine(_coroStageOnTutorialLevel);
                        _coroStageOnTutorialLevel=null;
                    }
                    if (_coroEndCollectingEquipment != null)
                    {
                        StopCoroutine(_coroEndCollectingEquipment);
                        _coroEndCollectingEquipment=null;
                    }
                    if (_coroDely != null)
                    {
                        StopCoroutine(_coroDely);
                        _coroDely=null;
                    }
                    if (_coroTransportToTPM != null)
                    {
                        StopCoroutine(_coroTransportToTPM);
                        _coroTransportToTPM=null;
                    }
                    if (_coroTransPlayerToARoomPos != null)
                    {
                        StopCoroutine(_coroTransPlayerToARoomPos);
                        _coroTransPlayerToARoomPos=null;
                    }

               //开启过场幕布，屏蔽操作
                    TogglePlayerActionPermit(false, gameObject);
                    ToggleGenerationCurtain(true);
                    // Generating stops RenderSortObjByYPosition from touching the sort lists while
                    // they are being emptied.
                    GameState = GameTotalState.Generating;

                    //玩家重生前的动作
                    PlayerSc.ActionBeforeRespawn();

                    //停止玩家状态栏显示
                     UIManager.UIMInstance.ShowBattleStateBox(false, false);

                //清理前置准备
                    CleanRelativeObjAndDataThisGame();
                        
                    //清理车载图
                     UIManager.UIMInstance.LMapManager.CleanCurMapData();
                         // The map data and show limits are cleared, then the map is closed and
                         // further showing is banned, with this object as the requester.
                         UIManager.UIMInstance.LMapManager.CleanLMapShowLimit();
                UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
                //装备栏踢出
                MachineLabUI.Instance.LeaveMachineLab();


                    // Gives destroyed pools and unloaded assets this pause before
                    // CreateRelativePools checks the pool fields for null.
                    yield return new WaitForSeconds(unloadResWaitingTime);

                //生成池
                    CreateRelativePools();
                //生成起点
                    BornPlaceManager.BornPlaceMIns.GenerateOriginPlace();

                    // The origin place settles behind the curtain for CurtainWaitingTime (2
                    // seconds by default) before the player appears.
                    yield return new WaitForSeconds(CurtainWaitingTime);

                    

                //生成玩家机甲
                    PlayerOnStage(PartOfGame.AtBornPlace);

                //收尾操作
                    GameState = GameTotalState.Ongoing;
                    // StageOnBornRoom is still in its 1 second wait at this point. Setting Ongoing
                    // here resumes render sorting, and the gear is stripped while the player waits
                    // to be shown.
                    TransformPlayerFitToOrigin();

                    // Same reset as a fresh launch. Per the flag labels used throughout, the first
                    // two currencies are cleared and money is kept.
                    CurrencyMng.CurrencyMngIns.ResetCurrencyAfterPlayFail
                            (
                                    true, //雷蒙科技块
                                    true, //剧情数据
                                    false //金钱
                             );
                    
                    // The archive is saved first, then a midway save records the reset born-place
                    // state.
                    MMArchiveManager.ArchiveMngIns.SaveArchive();//存档一次

                //存档
                    MidwaySaveManager.Instance.Save(true);
                //解锁界面
                    if(RebornOpen){
                        TechUpgradeManager.TechUpgradeManagerIns.OpenUnlockPanel();
                    }else{TogglePlayerActionPermit(true,gameObject);}
                    // The enhance module panel opens whichever way RebornOpen went.
                    EnhanceModulePanel.OpenPanel();
                   
                    LootManager.LootMngIns.ResetHasNotDropList();
                    // The handle is nulled and unused assets are released as the last steps.
                    m_CoroBackToBornPlace = null;
           Resources.UnloadUnusedAssets();

                }
                #endregion
                //状态更改
                protected bool m_PlayerDeadThisTime;
                /// <summary>
                /// Set by IfPlayerDeadThisTime and cleared at the end of each
                /// LaunchRocketToStartLevel. CleanRelativeObjAndDataThisGame reads it to choose the
                /// death penalty.
                /// </summary>
                public bool PlayerDeadThisTime{
                    get{return m_PlayerDeadThisTime;}
                    set{m_PlayerDeadThisTime = value;}
                }
                protected bool m_EntertutThisTime;
                /// <summary>
                /// SecDataNum captured by EnterTutorialLevel, so leaving the tutorial can restore
                /// the exact amount.
                /// </summary>
                protected int m_SDBeforeEnterTutorial;
                /// <summary>
                /// Records whether the run ended by death: coming back from the menu counts as not
                /// dead. It resets the currencies the caller asks for, then sets SecrectData. After
                /// the tutorial, SecrectData goes back to the snapshot, e.g. 30 before entering
                /// gives 30 again. Otherwise it is set from totalcd.
                /// </summary>
                public void IfPlayerDeadThisTime(bool clearAllSM,bool clearAllSD,bool backFromMenu){
                    //玩家死亡
                    m_PlayerDeadThisTime = !backFromMenu;
                    //计算保底值
                        //one tech
                        int techoo = MachineLabUI.Instance.TalentPoolManager.GetActivePAbValue();
                        //剧情数据
                        int totalcd = techoo + CurrencyMng.CurrencyMngIns.SecDataNum;
                            // totalcd is forced to 0 after being summed, so the non-tutorial
                            // branch writes 0 either way: backFromMenu passes 0, and otherwise
                            // (int)(0 * 0.2f) is 0.
                            totalcd= 0; //暂时撤销这个保底奖励
                    //雷蒙科技块清理
                        CurrencyMng.CurrencyMngIns.ResetCurrencyAfterPlayFail
                            (
                                    clearAllSM, //雷蒙科技块
                                    clearAllSD, //剧情数据
                                    false //金钱
                             );
                    //剧情数据
                        if(!m_EntertutThisTime){
                            CurrencyMng.CurrencyMngIns.DireChangeCurrency(CurrencyMng.TypeOfCurrency.SecrectData, (backFromMenu)?totalcd :(int)(totalcd *0.2f) );    
                        }else{
                            CurrencyMng.CurrencyMngIns.DireChangeCurrency(CurrencyMng.TypeOfCurrency.SecrectData, m_SDBeforeEnterTutorial );
                            // The snapshot and tutorial flag are cleared, so the next call takes
                            // the normal branch.
                            m_SDBeforeEnterTutorial = 0;
                            m_EntertutThisTime=false;
                        }
                        
                    


                }


                 /// <summary>
               /// 进入一个特定关卡
               /// </summary>
               /// <param name="lvIndex"></param>
            protected Coroutine _coroGenerateLevelByLvIndex;
            /// <summary>
            /// Switches the dungeon to a level index. It despawns timers, records the level, tells
            /// loot the level changed and refreshes generator data. After freeing assets and
            /// waiting unloadResWaitingTime, it selects and generates the level. The handle is
            /// nulled at the end, so Dely and LaunchRocketToStartLevel can start another
            /// generation.
            /// </summary>
            public IEnumerator GenerateLevelByLvIndex(int lvIndex)
               {
                       BattleInfoShowMng.BIMInstance.DespawnAllSpawnedTimer();
                       m_CurLevel = lvIndex; LootManager.LootMngIns.OnLevelChange();
                       MMDungeonGenerator.MMDGIns.RefreshDungeonData();
                       Resources.UnloadUnusedAssets();
                       yield return new WaitForSeconds(unloadResWaitingTime);
                        MMDungeonGenerator.MMDGIns.SelectLevelIndex(lvIndex);
                   MMDungeonGenerator.MMDGIns.GenerateTheDungeon();
                   _coroGenerateLevelByLvIndex = null;
               }
                //清理当前终端相关对象和数据
                 public void CleanRelativeObjAndDataThisGame()
                    {
                        //列表清理
                            ActivedEnemies.Clear();
                            // Both sort lists are emptied before the pools are destroyed, so no
                            // sort pass can reach a despawned object.
                            OrderRenderSortObjList.Clear();OrderRenderISortObjList.Clear();
                        //池清理
                            CleanRelativePools();
                        //UI清理
                            BattleInfoShowMng.BIMInstance.DespawnAllBattleInfoUI();
                            // Dungeon objects and the born place are both destroyed, and the
                            // inventory is returned to its starting contents.
                            MMDungeonGenerator.MMDGIns.DestroyAllDungeonObj();
                                BornPlaceManager.BornPlaceMIns.DestroyOriginPlace();
                                    MachineLabUI.Instance.ResetInventoryToOrigin();
                        //数据清理
                            MMDungeonGenerator.MMDGIns.RecoverLevelDataToOrigin();
                            // After a death, the first currency flag is cleared as a penalty.
                            if (m_PlayerDeadThisTime)//死亡时候的团灭惩罚
                            {
                                CurrencyMng.CurrencyMngIns.ResetCurrencyAfterPlayFail(
                                    true,//excutor 
                                    false, //secdata 
                                    false //cash 
                                );
                                MachineLabUI.Instance.TalentPoolManager.GetActivePAbValue();

                            }
                            else
                            {
                                // Without a death, no currency is cleared; the UI is refreshed and
                                // the money carried into the run is shown again.
                                CurrencyMng.CurrencyMngIns.ResetCurrencyAfterPlayFail(
                                    false,//excutor 
                                    false, //secdata 
                                    false //cash 
                                );
                                CurrencyMng.CurrencyMngIns.UpdateCurrencyUI();
                                CurrencyMng.CurrencyMngIns.ForceToRefresh(); //带入金钱，重置金钱和显示
                            }
                            // The talent choices, their UI and stored data are reset. The tutorial
                            // is left, loot state reset and tech upgrades dismissed, so the next
                            // run starts clean.
                            MachineLabUI.Instance.TalentPoolManager.ResetAllTalentChoose();
                            MachineLabUI.Instance.TalentPoolManager.ResetAllUIDisplay();
                            MachineLabUI.Instance.TalentPoolManager.ClearStoreData();
                            TutorialManager.TutorialMngIns.FuncOnLeaveTutorial();
                            LootManager.LootMngIns.ResetAllLootSituation();
                             TechUpgradeManager.TechUpgradeManagerIns.DismissTech();

                             // Audio drops its data for the return to the born place, and unused
                             // assets are released last.
                             AudioManager.AudioMngIns.RefreshDataOnBackToBornPlace();
                             Resources.UnloadUnusedAssets();
                    }
                        //大关卡切换时的场景切换
                        public IEnumerator ReGenerateLevel()//大范围场景重新生成
                        {
                            // Between large levels, the player is frozen, its behaviours suspended
                            // and its weapon HUD hidden before the curtain goes up.
                            PlayerSc.TogglePlayerActionPermit(false, gameObject);
                            PlayerSc.SuspendAllBehaviour();
                            BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false, PlayerObj);
                            ToggleGenerationCurtain(true);
                            GameState = GameTotalState.Generating;

                            // Clears enemies, sort lists, pools, UI and run data. The wait that
                            // follows lets destroyed pools clear before CreateRelativePools.
                            CleanRelativeObjAndDataThisGame();//清理
                            
                            yield return new WaitForSeconds(unloadResWaitingTime);
                            
                        //池生成
                            CreateRelativePools();
                        //关卡生成
                            MMDungeonGenerator.MMDGIns.GenerateTheDungeon();
                        //等待资源加载
                            yield return new WaitForSeconds(0.2f);
                            // Together with the 0.2 second wait above, the new dungeon has 0.2 +
                            // CurtainWaitingTime seconds (2.2 s by default) behind the curtain
                            // before the player is staged.
                            yield return new WaitForSeconds(CurtainWaitingTime);
                            PlayerOnStage(PartOfGame.InDungeon);
                            GameState = GameTotalState.Ongoing;
                        }
                        /// <summary>
                        /// The rebuild clears OrderRenderSortObjList, so the player is put back
                        /// into the height sort before staging. The cursor is then confined and
                        /// hidden.
                        /// </summary>
                        public void AfterReGenerateLevel(MainLevelScene.PartOfGame gamepart)
                        {
                            OrderRenderSortObjList.Add(PlayerSc);
                            PlayerOnStage(gamepart);
                            ToggleCursor(true);
                        }
                    //生成教程关卡
                    public IEnumerator EnterTutorialLevel()
                    {
                        //enermyData
                        StartCoroutine(  DataPreLoad.InsPreData. LoadEnemy( "TutorialRoom"));
                        // Marks the tutorial as entered and snapshots SecDataNum.
                        // IfPlayerDeadThisTime later uses both to restore the exact amount.
                        m_EntertutThisTime = true;
                        m_SDBeforeEnterTutorial = CurrencyMng.CurrencyMngIns.SecDataNum;
                        //当前进入的是教程关，自动关闭库存页
                        MachineLabUI.Instance.ToggleTagInteract(1,false);
                        // The third tag button is disabled only when at least three exist, which
                        // avoids an index error on shorter lists.
                        if( MachineLabUI.Instance.TalentPoolManager.TotalTagManager.TagButtonList.Count > 2){
                        MachineLabUI.Instance.TalentPoolManager.TotalTagManager.TagButtonList[2].ToggleInteractPermit(false); 
                        }
                        

                        //地图关闭开启类
                        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(TutorialManager.TutorialMngIns.gameObject);
                        
                        // Door tips are off for the tutorial; BackToBornPlace turns them back on.
                        ShowDoorTip = false;

                        // The player is locked, then parked far off at (-30, -30, 0), out of the
                        // render sort and without camera follow, while the tutorial is generated.
                        TogglePlayerActionPermit(false, gameObject);
                        yield return new WaitForSeconds(.75f);
                        //玩家转移
                            PlayerSc.AssignNewPosition(new Vector3(-30,-30,0));
                            PlayerSc.MoveOutRenderSort();
                            ToggleCameraFollow(false , gameObject);
                        //关卡生成
                            ToggleGenerationCurtain(true);
                            MMDungeonGenerator.MMDGIns.GenerateTutorialLevel();
                        //玩家形态调整
                            TransformPlayerFitToTutorial();
                        //玩家位置调整
                            PlayerSc.UpdateSpriteRenderSort(-30);
                        // The born place is destroyed only after CurtainWaitingTime, with the
                        // curtain already up.
                        yield return new WaitForSeconds(CurtainWaitingTime);
                        BornPlaceManager.BornPlaceMIns.DestroyOriginPlace();
                        Resources.UnloadUnusedAssets();

                        // PlayerOnStage starts StageOnTutorialLevel, which moves the player to the
                        // tutorial entrance.
                        PlayerOnStage(PartOfGame.InTutorial);
                    }
                #endregion


                #region 装备生成部分
                    //根据名称生成装备
                    public Equipment GenerateEquipmentByName(string EName,Equipment.EquipmentType type,Transform pos){
                            // Builds a Resources path from the type folder and the name. For
                            // example, Weapon with name X loads "Equipment/Weapon/X". A type not
                            // listed adds no folder prefix.
                            string str = "";
                        //根据装备类型寻找子文档寻找字段
                            switch (type)
                            {
                                case Equipment.EquipmentType.Weapon:
                                    str = "Equipment/Weapon/";
                                    break;
                                case Equipment.EquipmentType.Armor:
                                    str = "Equipment/Armor/";
                                    break;
                                case Equipment.EquipmentType.Engine:
                                    str = "Equipment/Engine/";
                                    break;
                                case Equipment.EquipmentType.Core:
                                    str = "Equipment/Core/";
                                    break;
                                default:
                                    break;
                            }
                            Transform targetLoaded = Resources.Load<Transform>( str+ EName);
                        // The loaded prefab is spawned from EquipmentPool at the given transform's
                        // position, and its animation is set to the locked state.
                        Transform te = EquipmentPool.Spawn( targetLoaded);
                            te.position = pos.position;
                        Equipment eq = te.GetComponent<Equipment>();
                            eq.SetAnimToLocked();

                            int eID = eq.EquipmentID;
                        // Gear that is not an origin item loses its drop permission while spawned.
                        // RecycleEquipment restores it.
                        if (!GearData.IsOriginEquipment(eID))
                        {
                            LootManager.LootMngIns.BanGearDropPermission(eID);
                        }
                        return eq;
                    }
                    //根据装备ID生成装备
                    public Equipment GenerateEquipmentByID(int EID){
                        // Returns null for an id missing from the loot dictionary and for an entry
                        // whose prefab is null. Drop permission is banned before the prefab is
                        // checked.
                        if (!LootManager. LootMngIns.AllEquipmentDict.ContainsKey(EID)){
                            Debug.Log("  !!无该ID装备： id "+  EID);
                            return null;
                        }
                        //禁止生成
                            if (!GearData.IsOriginEquipment(EID))
                            {
                                LootManager.LootMngIns.BanGearDropPermission(EID);
                                    
                            }
                            GameObject targetPrefab = LootManager. LootMngIns.AllEquipmentDict[EID];
                            if (targetPrefab == null)
                                return null;
                        Transform te = EquipmentPool.Spawn(targetPrefab);
                        // Spawned at the world origin; callers place or equip it afterwards.
                        te.position = new Vector3(0,0,0);
                        Equipment eq = te.GetComponent<Equipment>();
                        eq.SetAnimToLocked();

                        return eq;
                    }
                    
                    //回收装备模板物体
                    public void RecycleEquipment(Equipment e){
                        // Reparented under the pool first, then despawned only when the pool
                        // reports it as spawned, so recycling an already despawned item does not
                        // despawn it again.
                        e.transform.parent = EquipmentPool.transform;
                            if (EquipmentPool.IsSpawned(e.transform))
                            {
                                EquipmentPool.Despawn(e.transform);
                                    
                            }

                        //是否不是初始装备
                            if (!GearData.IsOriginEquipment(e.EquipmentID))
                            {
                                // Non-origin gear regains its drop permission, reversing the ban
                                // applied when it was generated.
                                LootManager.LootMngIns.RecoverGearDropPermission( e.EquipmentID);//恢复掉落
                                    
                            }
                            //装备栏删除
                            MachineLabUI.Instance.EquipGearPanle.RemoveEquipmentInStore(e);
                        
                    }
                    #region 获得监测装备生成的方法
                    /// <summary>
                    /// Returns the live collection itself, so callers see later adds and removes
                    /// and can subscribe to its change events.
                    /// </summary>
                    public ObservableCollection<BasicAvatar> GetActivedEnemies()
                    {
                        return ActivedEnemies;
                    }

                    //清除一个敌人
                    public void RemoveEnemy(BasicAvatar deadEnemy)
                    {
                        // Contains is checked before Remove, so removing an enemy that is not
                        // listed does nothing.
                        if (ActivedEnemies.Contains(deadEnemy))
                        { ActivedEnemies.Remove(deadEnemy); }
                    }
                        #endregion
                #endregion

                #region 玩家对象生成
                    //玩家机甲初始部署协程
                    public IEnumerator OriInstallPlayerRobot()
                    {
                        // Install variant that always uses the default armor and engine. Like
                        // CustomInstallPlayerRobot, it spawns the robot frame, initialises UI,
                        // loot and archive data, and equips the gear. It also calls
                        // GetMyOriginBodyGear itself and nulls its handle at the end.
                        GameState = GameTotalState.Initialization;
                        //生成角色主体
                        PlayerObj =PlayerPool.Spawn(PlayerRobotFrame).gameObject;
                        PlayerSc = PlayerObj.GetComponent<Player>();
                        PlayerSc.PreInitPropertyData();
                        PlayerObj.transform.rotation = Quaternion.identity;
                        
                        
                        
                        UIManager.UIMInstance.InitAllUIData();
                        LootManager.LootMngIns.InitAllData();
                        MMArchiveManager.ArchiveMngIns.GetRelativeData();
                            //默认装甲和
                            Equipment defArmor = GenerateEquipmentByID(GearData.OriginArmor);
                            Equipment defEngine = GenerateEquipmentByID(GearData.OriginEngine);
                            MachineLabUI.Instance.AddSpecialEquipment(defArmor);
                            MachineLabUI.Instance.AddSpecialEquipment(defEngine);

                            PlayerSc.OriginEquiping(defEngine.gameObject);
                            PlayerSc.OriginEquiping(defArmor.gameObject);
                            PlayerSc.InitAvatar();
                            PlayerSc.GetMyOriginBodyGear(defArmor.GetComponent<BasicArmor>(), defEngine.GetComponent<BasicEngine>());
                            // The shield is filled once to the new armor's current maximum, so the
                            // robot starts at full shield.
                            PlayerSc.AddShieldOnce(defArmor.GetComponent<BasicArmor>().CurMaxShieldV);
                            
                        //玩家的玩具也生成
                        PlayerSc.AssignNewPosition(PosforTest.position);
                        MachineLabUI.Instance.EquipGearPanle.GetCurrentAllEData();
                       
                        yield return new WaitForSeconds(0.1f);
                        AfterFinishInstallingPlayer();
                        _coroOriInistallPlayerRobot =null;
                    }
                            //给玩家初始武器
                                protected void PlayerGetRookieWeapons(){
                            //选中的玩家角色为空
                                if (PlayerSc == null)
                                {
                                    // Returns early when no player exists yet.
                                    return;
                                }
                            //玩家角色有武器时，不返回
                                if (PlayerSc.CurrentWeapon){
                                // Returns early when the player already has a current weapon, so a
                                // continued run keeps its loaded weapons.
                                return;
                                }
                                
                            // The two origin weapons are generated, owned by PlayerObj and
                            // equipped into slots 1 and 2. Move speed is then recalculated and
                            // animation events rebound for the new loadout.
                            Weapon.BasicWeapon bw = GenerateEquipmentByID(GearData.OriginWeapon01).GetComponent<Weapon.BasicWeapon>();
                            Weapon.BasicWeapon bw02 = GenerateEquipmentByID(GearData.OriginWeapon02).GetComponent<Weapon.BasicWeapon>();
                            bw.GetMyOwner(PlayerObj);
                            bw02.GetMyOwner(PlayerObj);
                            bw.BeEquippedByMechanical(1);
                                bw02.BeEquippedByMechanical(2);
                            PlayerSc.CalculateMoveSpeedPunishment();
                            PlayerSc.InitAnimEvent();
                            }
                //额外协程部署玩家机甲，无需往后面添加
                    public IEnumerator CustomInstallPlayerRobot()
                    {
                        // Install used by InitialBornPlace. It chooses the starting armor and
                        // engine from TechUpgradeManager's current working style, so the robot's
                        // body matches the selected style.
                        GameState = GameTotalState.Initialization;
                        //生成角色主体
                        PlayerObj =PlayerPool.Spawn(PlayerRobotFrame).gameObject;
                        PlayerSc = PlayerObj.GetComponent<Player>();
                        PlayerSc.PreInitPropertyData();
                        PlayerObj.transform.rotation = Quaternion.identity;
                        
                        UIManager.UIMInstance.InitAllUIData();
                        LootManager.LootMngIns.InitAllData();
                        MMArchiveManager.ArchiveMngIns.GetRelativeData();
                            //默认装甲和
                            Equipment defArmor,defEngine ;
                            // Any style string not listed, as well as the default case label, uses
                            // the standard origin armor and engine. Each listed style uses its own
                            // pair of GearData ids.
                            string str = TechUpgradeManager.TechUpgradeManagerIns.CurWorkingStyle;
                            switch (str)    
                            {
                                case "1000"://普通模式
                                default:
                                    defArmor = GenerateEquipmentByID(GearData.OriginArmor);
                                    defEngine = GenerateEquipmentByID(GearData.OriginEngine);
                                    break;
                                case "1007"://忍型运动
                                defArmor = GenerateEquipmentByID(GearData.OriginArmor_Ninja);
                                    defEngine = GenerateEquipmentByID(GearData.OriginEngine_Ninja);
                                    break;
                                case "1005"://滑行炮台
                                defArmor = GenerateEquipmentByID(GearData.OriginArmor_Hercules);
                                    defEngine = GenerateEquipmentByID(GearData.OriginEngine_Hercules);
                                    break;
                                case "1006"://重炮战士
                                defArmor = GenerateEquipmentByID(GearData.OriginArmor_Ultraheat);
                                    defEngine = GenerateEquipmentByID(GearData.OriginEngine_Ultraheat);
                                    break;
                                case "1008"://战士
                                defArmor = GenerateEquipmentByID(GearData.OriginArmor_Warrior);
                                    defEngine = GenerateEquipmentByID(GearData.OriginEngine_Warrior);
                                    break;

                            }   
                            // GenerateOriginE registers the pair as origin body gear and adds both
                            // to the lab. The armor is then equipped before the engine.
                            GenerateOriginE(defArmor,defEngine);
                            PlayerSc.OriginEquiping(defArmor.gameObject);
                            PlayerSc.OriginEquiping(defEngine.gameObject);
                            PlayerSc.InitAvatar();
                                PlayerSc.AddShieldOnce(defArmor.GetComponent<BasicArmor>().CurMaxShieldV);

                        //玩家的玩具也生成
                        PlayerSc.AssignNewPosition(PosforTest.position);
                        MachineLabUI.Instance.EquipGearPanle.GetCurrentAllEData();
                       
                        // The 0.1 second pause lets the equipped gear initialise before
                        // AfterFinishInstallingPlayer runs.
                        yield return new WaitForSeconds(0.1f);
                        
                        AfterFinishInstallingPlayer();
                    }
                //转换玩家至教程状态
                    public void TransformPlayerFitToTutorial(){
                        //初始状态
                            PlayerSc.TakenAwayAllGears();
                        //移动方向看向右侧
                            PlayerSc.AssignAvaToward(BasicAvatar.CharacterToward.Right);
                    }
                //转换玩家至初始状态
                    public void TransformPlayerFitToOrigin(){
                        //初始状态
                            PlayerSc.TakenAwayAllGears();
                        //移动方向看向右侧
                            PlayerSc.AssignAvaToward(BasicAvatar.CharacterToward.Right);
                    }
                //完成玩家装备安装后的处理
                    public void AfterFinishInstallingPlayer()
                    {
                        //玩家生成完毕后,获取玩家
                            AudioManager.AudioMngIns.GetPlayerIns(PlayerSc);
                        //当前组件状态切换
                            PlayerSc.ArmorMode.SpecialInitAction();
                            // Armor and engine are always present after install, so they are
                            // called unconditionally. Both weapons and the core are checked first,
                            // because a new robot may not have them yet.
                            PlayerSc.EngineMode.SpecialInitAction();
                            if(PlayerSc.Weapon01){
                            PlayerSc.Weapon01.SpecialInitAction();
                            }
                            if(PlayerSc.Weapon02){
                            PlayerSc.Weapon02.SpecialInitAction();
                            }
                            if(PlayerSc.CoreMode){
                            PlayerSc.CoreMode.SpecialInitAction();
                            }
                        //数值刷新
                            MachineLabUI.Instance.UpdateAllPropertyBar();
                        //游戏安装完毕
                        UIManager.UIMInstance.ShowBattleStateBox(false, false);
                        // With the battle state box hidden, the property scan is refreshed and the
                        // player joins the height sort, ready for staging.
                        UIManager.UIMInstance.UpdatePropertyScanByMechanical();
                        OrderRenderSortObjList.Add(PlayerSc);

                        //新功能测试
                        DeathLoopManager.InitAfterPlayerBuildComplete();

                        // Every finished install stages the player at the born place.
                        PlayerOnStage(PartOfGame.AtBornPlace);//临时用
                        // The drone manager starts after staging begins. The player's completion
                        // event is then wired to back up the last active random entries.
                        PlayerAmManager. InitAmManager();
                    //PAB特性相关
                    PlayerSc.OnPlayerCompleteGame+= MachineLabUI.Instance.TalentPoolManager.BackupLastActiveRandomPAb;

                    }
                 #endregion

                #region //场地状态转换时重要操作封装块
                //玩家在场景上的操作
                    public void PlayerOnStage(PartOfGame gamepart){
                        // The curtain stays up when the game was started by continue, since
                        // StageOnBornRoom will launch straight into the dungeon; otherwise it is
                        // lowered.
                        ToggleGenerationCurtain(TotalMMManager.StartByContinue);     
                        PlayerSc.OnStageStart(gamepart);
                        switch(gamepart){
                            // At the born place, the staging coroutine starts only when one is not
                            // already running.
                            case PartOfGame.AtBornPlace:
                                    if (_coroStageOnBornRoom == null)
                                        _coroStageOnBornRoom = StartCoroutine(StageOnBornRoom());
                                break;
                            case PartOfGame.InDungeon:
                                    // Reaching a dungeon makes the run continuable from a midway
                                    // save.
                                    Instance.AbleToContinue = true;
                                StageOnDungeonOriRoom();
                                break;
                            case PartOfGame.InTutorial:
                                    // The tutorial staging coroutine is likewise started only when
                                    // none is running.
                                    if (_coroStageOnTutorialLevel == null)
                                        _coroStageOnTutorialLevel = StartCoroutine(StageOnTutorialLevel());
                                break;
                            default:
                                break;
                        }
                    }
                //玩家位于重生点动作操作
                    Coroutine _coroStageOnBornRoom;
                    /// <summary>
                    /// Sets CurLevel to -1 for the born place, centres the camera on the born point
                    /// and plays the born-place music. After 1 second it shows the arrival effect
                    /// and moves the player there. After 0.5 seconds more it restores follow,
                    /// completes staging and enables the cursor.
                    /// </summary>
                    IEnumerator StageOnBornRoom(){ 
                        m_CurLevel = -1;
                        ToggleCameraFollow(false,gameObject);
                            MainCamControl.ResetCamPos(BornPlaceManager.BornPlaceMIns.BornTrans.position);
                        AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.BornPlace, AudioManager.TypeOfBGMLinkUp.Immediately);

                        yield return new WaitForSeconds(1f);
                    //播放传送特效
                        SpawnPlayerTransportEffect(BornPlaceManager.BornPlaceMIns.BornTrans.position);
                        PlayerSc.AssignNewPosition(BornPlaceManager.BornPlaceMIns.BornTrans.position);
                        AudioManager.AudioMngIns.PlayTransportArriveSE(BornPlaceManager.BornPlaceMIns.BornTrans.position);

                        PlayerSc.MoveInRenderSort();
                    
                        yield return new WaitForSeconds(0.5f);
                        //关卡场景行为触发
                            ToggleCameraFollow(true,gameObject);
                            // The tech-upgrade flag is passed as whether the generator is on level
                            // 1, but OnCompletePlayerStage reads it only for InDungeon, so at the
                            // born place it has no effect.
                            OnCompletePlayerStage(PartOfGame.AtBornPlace, MMDungeonGenerator.MMDGIns.CurLevelIndex ==1, true);
                        //鼠标光标类
                            ToggleCursor(true);
                            // With a controller and the fixed-range virtual cursor mode, the
                            // camera starts its check routine.
                            if(InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller){
                                if(VirtualCursorManager.VCursorMngIns.MoveType==VirtualCursorManager.MOVE_TYPE.FIX_RANGE)
                                MainCamControl.StartCheck();
                            }
                        //判断该存储启动否
                            if (IsFirstTimeToEnterGame)
                            {
                                // The flag is static, so this branch runs once. It also marks the
                                // tutorial as entered, which makes IfPlayerDeadThisTime restore
                                // the SecrectData snapshot.
                                IsFirstTimeToEnterGame = false;
                                m_EntertutThisTime=true;
                                
                                BornPlaceManager.BornPlaceMIns.TheBornPlace.TutEnterObj.TriggerByFirstEnter();
                            }

                         //状态统领
                        if (TotalMMManager.StartByContinue)
                        {
                            // The curtain is raised and the dungeon launched at once. The flag is
                            // then cleared, so later returns to the born place do not auto-launch.
                            ToggleGenerationCurtain(true);

                            Instance.StartLevel();

                            TotalMMManager.StartByContinue = false;
                        }
                        
                        OnEnterBornPlace?.Invoke();
                            CurrencyMng.CurrencyMngIns.UpdateCurrencyUI();
                        //起始地特定的功能
                        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, gameObject);
                        // The map becomes showable again, and the handle is nulled so the next
                        // staging can start.
                        _coroStageOnBornRoom=null;

                    }
                //玩家位于副本起始房间的动作操作
                    private void StageOnDungeonOriRoom()
                    {
                        // Does nothing until the generator has an origin room. When it exists, the
                        // player is parked at (0, 0, 10) outside the height sort and the room's
                        // show is started. The camera stops following and is centred on the room's
                        // player cabin.
                        if (MMDungeonGenerator.MMDGIns.OriginDungRoom)
                        {
                            PlayerSc.MoveOutRenderSort();
                            PlayerSc.AssignNewPosition(new Vector3(0,0,10));
                            MMDungeonGenerator.MMDGIns.OriginDungRoom.StartOriRoomShow();
                            ToggleCameraFollow(false, gameObject);
                            UIManager.UIMInstance.LMapManager.CleanLMapShowLimit();
                            MainCamControl.ResetCamPos(MMDungeonGenerator.MMDGIns.OriginDungRoom.PlayerCabin.PlayerBornTrans.position);
                        }
                    }
                //玩家位于教程点的动作操作
                    Coroutine _coroStageOnTutorialLevel;
                    /// <summary>
                    /// Lets the tutorial prepare, moves the player and camera to the tutorial
                    /// entrance and notifies the pre-room. After 0.3 seconds it restores camera
                    /// follow and completes staging without tech upgrades.
                    /// </summary>
                    IEnumerator StageOnTutorialLevel()
                    {
                        //预处理
                            TutorialManager.TutorialMngIns.PreparationBeforePlayerStage();
                        //玩家转移
                            PlayerSc.AssignNewPosition( TutorialManager.TutorialMngIns.PlayerEnterTutoTrans.position );
                            TutorialManager.TutorialMngIns.OnPlayerEnterPreRoom();
                            MainCamControl.ResetCamPos(TutorialManager.TutorialMngIns.PlayerEnterTutoTrans.position);
                        PlayerSc.MoveInRenderSort();

                        yield return new WaitForSeconds(0.3f);
                        //关卡场景行为触发
                            ToggleCameraFollow(true,gameObject);
                            OnCompletePlayerStage(PartOfGame.InTutorial, false,true);

                        _coroStageOnTutorialLevel =null;
                    }

                //玩家进入关卡后的全部场景部分的访问形态记录
                    public void OnCompletePlayerStage(PartOfGame gamepart, bool needExeTechUp, bool recoverTobest){
                        // Records the area and chooses the action mode. In a dungeon it may run
                        // tech upgrades, then raises the entered-dungeon event and clears the UI
                        // selection. Finally the player is notified and GameState becomes Ongoing,
                        // which re-enables render sorting.
                        GamePart = gamepart;
                        switch (gamepart)
                        {
                            case PartOfGame.AtBornPlace:
                            GameActionMode = ActionModeOfGame.PeaceMode;
                                break;
                            case PartOfGame.InDungeon:
                                GameActionMode = ActionModeOfGame.FightMode;
                                //技术升级
                                if (needExeTechUp)
                                    TechUpgradeManager.TechUpgradeManagerIns.ExecuteTech();
                                //进入副本时触发的事件
                                    ExecuteOnEntererDungeon();
                                //清空选择器选框
                                    TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
                                    
                                break;
                            case PartOfGame.InTutorial:
                            GameActionMode = ActionModeOfGame.PeaceMode;
                                break;
                            default:
                                break;
                        }
                        //玩家在场景中的操作
                        PlayerSc.OnStageComplete(gamepart, recoverTobest);
                    //状态完成
                        GameState = GameTotalState.Ongoing;
                    }
                    /// <summary>
                    /// Same effect as OnEnteredDungeon; OnCompletePlayerStage calls this one.
                    /// </summary>
                    public void ExecuteOnEntererDungeon(){
                        OnPlayerEnteredDungeon?.Invoke();
                    }
                #endregion

                #region 生成玩家所需的敌人
            /// <summary>
            /// Returns null when the id is missing from the generator's prefab dictionary or its
            /// prefab is null. Otherwise the enemy is spawned from EnemyPool, initialised, placed,
            /// and added to ActivedEnemies so listeners see it.
            /// </summary>
            public Enemy SpawnEnemyByID(int enermyID, Vector3 spawnPos)
            {
                if (!MMDungeonGenerator.MMDGIns.EnemyPrefabDict.ContainsKey(enermyID))
                {
                    Debug.Log("<color=\"red\">Enemy---" + enermyID + "  不存在====</color>");
                    return null;
                }
                GameObject prefab = MMDungeonGenerator.MMDGIns.EnemyPrefabDict[enermyID];
                if (prefab)
                {
                    Enemy newEnemy = EnemyPool.Spawn(prefab).GetComponent<Enemy>();
                    newEnemy.InitAvatar();
                    newEnemy.PlaceMeAtAPos(spawnPos);
                    Instance.ActivedEnemies.Add(newEnemy);
                    return newEnemy;
                }
                else {
                    Debug.Log("Enemy---" + enermyID + "  不存在====");
                    return null; }

            }
            /// <summary>
            /// Same spawn path for a prefab already in hand; a null prefab returns null before
            /// anything is spawned.
            /// </summary>
            public Enemy GenerateEnemyByPrefab(GameObject prefab, Vector3 spawnPos)
            {
                if (prefab == null) { return null; }
                Enemy newEnemy = EnemyPool.Spawn(prefab).GetComponent<Enemy>();
                newEnemy.InitAvatar();
                newEnemy.PlaceMeAtAPos(spawnPos);
                Instance.ActivedEnemies.Add(newEnemy);
                return newEnemy;

            }
                #endregion

                #region 为特定延时发射物的具体处理
                /// <summary>
                /// Spawns the default origin armor and engine by their GearData ids. It sets them
                /// as the player's origin body gear and adds both to the lab as special equipment.
                /// </summary>
                public void GenerateOriginE(int armorID,int engineID){
                    Equipment orArmor = GenerateEquipmentByID(GearData.OriginArmor);
                    Equipment orEngine = GenerateEquipmentByID(GearData.OriginEngine);
                    PlayerSc.GetMyOriginBodyGear(orArmor.GetComponent<BasicArmor>(), orEngine.GetComponent<BasicEngine>());
                    MachineLabUI.Instance.AddSpecialEquipment(orArmor);
                    MachineLabUI.Instance.AddSpecialEquipment(orEngine);
                }
                /// <summary>
                /// Same registration for armor and engine that are already spawned. Each must carry
                /// BasicArmor or BasicEngine respectively.
                /// </summary>
                public void GenerateOriginE(Equipment armor,Equipment engine){
                    BasicArmor ba = armor.GetComponent<BasicArmor>();
                    BasicEngine be = engine.GetComponent<BasicEngine>();
                    PlayerSc.GetMyOriginBodyGear(ba,be);
                    MachineLabUI.Instance.AddSpecialEquipment(armor);
                    MachineLabUI.Instance.AddSpecialEquipment(engine);
                }
                /// <summary>
                /// Only one collection finish runs at a time; a call while one is pending starts
                /// nothing.
                /// </summary>
                public void EndCollectingE(Equipment targetE){
                    if (_coroEndCollectingEquipment == null)
                    _coroEndCollectingEquipment = StartCoroutine(EndCollectingEquipment(targetE));
                }
                Coroutine _coroEndCollectingEquipment;
                /// <summary>
                /// Parks the item under the equipment pool at local zero. After 0.1 seconds it
                /// drops the item from CurCollectingEList, then nulls the handle.
                /// </summary>
                public IEnumerator EndCollectingEquipment(Equipment targetE){
                    targetE.transform.parent = EquipmentPool.transform;
                    targetE.transform.localPosition = Vector3.zero;

                    yield return new WaitForSeconds(0.1f);
                    
                    if(CurCollectingEList.Contains(targetE))
                    CurCollectingEList.Remove(targetE);
                    _coroEndCollectingEquipment = null;
                }
                #endregion

            void Update()
            {
                
            }

            #region 关卡加载相关方法

                /// <summary>
                /// Current dungeon level index; StageOnBornRoom sets it to -1 at the born place.
                /// </summary>
                public int CurLevel
                {
                    get{return m_CurLevel;}
                }
                protected int m_CurLevel = -1;


            //神秘
                public void GenerLv(int lvIndex)
                {
                    // Index 10 generates no level. Instead, the player is locked and PlayEndCG is
                    // hooked to the caution mask's full event before the mask is shown. PreEndCG
                    // must have prepared the video player before the mask fills.
                    if (lvIndex == 10)
                    {
                        TogglePlayerActionPermit(false, gameObject);
                        SceneCurtainCtrl.CurtainCtrlIns.CautionMask.OnMaskFullEvent += PlayEndCG;
                        SceneCurtainCtrl.CurtainCtrlIns.CautionMask.gameObject.SetActive(true);

                        return;
                    }
                    
                    // Other indices follow the GenerateLevelByLvIndex pattern: the level is
                    // recorded, pools and the map are torn down, and Dely regenerates after its
                    // 0.5 second delay.
                    m_CurLevel = lvIndex;LootManager.LootMngIns.OnLevelChange();

                BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false, PlayerObj);
                TogglePlayerActionPermit(false, gameObject);
                ToggleGenerationCurtain(true);
                GameState = GameTotalState.Generating;

                //对队列进行清理
                OrderRenderSortObjList.Clear(); OrderRenderISortObjList.Clear();
                // Interactive objects and enemies are despawned, not destroyed, because these
                // pools stay alive across a level change.
                Instance.InteractObjPool.DespawnAll();
                EnemyPool.DespawnAll();

                //抹除有关地图生成残留
                MMDungeonGenerator.MMDGIns.DestroyAllDungeonObj(); 
                //传送车池和地图池重置
                        UIManager.UIMInstance.LMapManager.CleanLMPool();
                        // The map pool is destroyed and recreated, then map data and show limits
                        // are cleared and the map closed.
                        UIManager.UIMInstance.LMapManager.CreateLMPool();
                //清理地图显现数据和显示权限
                        UIManager.UIMInstance.LMapManager.CleanCurMapData();
                        UIManager.UIMInstance.LMapManager.CleanLMapShowLimit();
                UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);

                // Dely is started only when none is running. It yields before doing any work, so
                // the gizmo despawn after it runs first.
                if (_coroDely == null)
                    _coroDely = StartCoroutine(Dely(lvIndex));

                GizmosPool.DespawnAll();
                }

                /// <summary>
                /// Same teardown as GenerLv without choosing a level or regenerating.
                /// DelyStartGenLevel supplies the delayed generation afterwards.
                /// </summary>
                public void RecycleLevel()
                {
                    LootManager.LootMngIns.OnLevelChange();
                    BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false, PlayerObj);
                    TogglePlayerActionPermit(false, gameObject);
                    ToggleGenerationCurtain(true);
                    GameState = GameTotalState.Generating;

                    //对队列进行清理
                    OrderRenderSortObjList.Clear(); OrderRenderISortObjList.Clear();
                    Instance.InteractObjPool.DespawnAll();
                    EnemyPool.DespawnAll();

                    //抹除有关地图生成残留
                    MMDungeonGenerator.MMDGIns.DestroyAllDungeonObj(); 
                    //传送车池和地图池重置
                            UIManager.UIMInstance.LMapManager.CleanLMPool();
                            UIManager.UIMInstance.LMapManager.CreateLMPool();
                    //清理地图显现数据和显示权限
                            UIManager.UIMInstance.LMapManager.CleanCurMapData();
                            UIManager.UIMInstance.LMapManager.CleanLMapShowLimit();
                    UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);

                    GizmosPool.DespawnAll();

                }
                //严格延时调用进入关卡，不处理数据
                public void DelyStartGenLevel(int lvIndex)
                {
                    // Sets the level and starts the delayed generation without any cleanup.
                    m_CurLevel = lvIndex;
                    if (_coroDely == null)
                        _coroDely = StartCoroutine(Dely(lvIndex));
                }
                /// <summary>
                /// Changes only the stored index. No generation or cleanup follows.
                /// </summary>
                public void DirChangeCurLevelIndex(int lvIndex)
                {
                    m_CurLevel = lvIndex;
                }
                protected Coroutine _coroDely;
                /// <summary>
                /// Waits 0.5 seconds, starts generation if none is running, then polls each frame
                /// until resources are loaded and an origin room exists. It lowers the curtain,
                /// shows the weapon state box and sets Ongoing. The player rejoins the sort list,
                /// is staged in the origin room, and the previously loaded level's resources are
                /// unloaded.
                /// </summary>
                protected IEnumerator Dely(int lvIndex)
                {
                    yield return new WaitForSeconds(0.5f);
                    if (_coroGenerateLevelByLvIndex == null)
                        _coroGenerateLevelByLvIndex = StartCoroutine(GenerateLevelByLvIndex(lvIndex));

                    while (!DataPreLoad.DungeonResLoadComplete || !MMDungeonGenerator.MMDGIns.OriginDungRoom)
                    {
                        yield return null;
                    }
                    ToggleGenerationCurtain(false);
                    //显示玩家的状态栏
                    UIManager.UIMInstance.WeaponStateBoxMng. gameObject.SetActive(true);
                    GameState = GameTotalState.Ongoing;
                    OrderRenderSortObjList.Add(PlayerSc);
                    StageOnDungeonOriRoom();
                    _coroDely = null;

                    DataPreLoad.InsPreData.UnloadLastLoadedResources();
                }
            #endregion
      
            #region NewPlan
                /// <summary>
                /// LateUpdate runs after every Update in the frame, so sorting uses positions
                /// already final for that frame.
                /// </summary>
                void LateUpdate()
                {
                      RenderSortObjByYPosition();
                    
                }
                
            #endregion

            #region 时间调整方法

                /// <summary>
                /// BulletTime requests compete, and the lowest requested value wins. Multip scales
                /// time for everyone and is remembered in m_CurEffectValInMul.
                /// </summary>
                public enum ETypeOfTimeChange
                    {
                        BulletTime,
                        Multip
                    }
                    /// <summary>
                    /// Maps each requesting object to its requested bullet-time scale; the entry
                    /// with the lowest value decides the active scale.
                    /// </summary>
                    protected Dictionary<GameObject, float> m_TimeChangeRequList = new Dictionary<GameObject, float>();
                /// <summary>
                /// Running product of Multip effects. It starts at 1, is multiplied on change and
                /// divided on restore.
                /// </summary>
                protected float m_CurEffectValInMul = 1;


            /// <summary>
            /// With a multiplier of 1: A asks for 0.5 on an empty table, so A becomes current and
            /// the scale 0.5. Because A is now present, the update branch also runs and
            /// FindMaxTimeEffect keeps 0.5. B then asks for 0.2: it is new and lower, so the scale
            /// becomes 0.2 and B current. A higher new request is only stored.
            /// </summary>
            public void ChangeTimeScale(GameObject source, float effectValue, ETypeOfTimeChange timeChangeType)
                {
                    switch (timeChangeType)
                    {
                        case ETypeOfTimeChange.BulletTime:
                            if (m_TimeChangeRequList.Count == 0)
                            {
                                m_MaxTimeEffectObject = source;
                                m_TimeChangeRequList.Add(source, (effectValue));
                                ChangeTimeScale(effectValue * m_CurEffectValInMul);
                            }
                            if (!m_TimeChangeRequList.ContainsKey(source))
                            {
                                m_TimeChangeRequList.Add(source, effectValue);
                                if (effectValue < m_TimeChangeRequList[m_MaxTimeEffectObject])
                                {
                                    ChangeTimeScale(effectValue * m_CurEffectValInMul);
                                    m_MaxTimeEffectObject = source;
                                }
                            }
                            else
                            {
                                // An existing source changing its value: if it is the current
                                // winner, the winner is searched again, since its new value may no
                                // longer be lowest; otherwise it takes over only if it is now
                                // below the winner.
                                m_TimeChangeRequList[source] = effectValue;
                                if (source == m_MaxTimeEffectObject)
                                {
                                    FindMaxTimeEffect();
                                }
                                else
                                {
                                    if (effectValue < m_TimeChangeRequList[m_MaxTimeEffectObject])
                                    {
                                        m_MaxTimeEffectObject = source;
                                        ChangeTimeScale(effectValue * m_CurEffectValInMul);
                                    }
                                }
                            }
                            break;
                        case ETypeOfTimeChange.Multip:
                            // Multip scales whatever is active by the given factor. For example,
                            // 0.5 halves it, and restoring with the same 0.5 divides it back.
                            Time.timeScale *= effectValue;
                            m_CurEffectValInMul *= effectValue;
                            break;
                        default:
                            break;
                    }
                }

                /// <summary>
                /// Removes a source's bullet-time request. Removing the winner with nothing left
                /// restores 1 times the current multiplier. Removing the winner with others left
                /// picks the next lowest. Removing a non-winner leaves the scale unchanged. A
                /// source with no entry is ignored.
                /// </summary>
                public void RestoreTimeScale(GameObject source, float effectValue, ETypeOfTimeChange timeChangeType)
                {
                    switch (timeChangeType)
                    {
                        case ETypeOfTimeChange.BulletTime:
                            if (m_TimeChangeRequList.ContainsKey(source)){
                                m_TimeChangeRequList.Remove(source);
                                if (source == m_MaxTimeEffectObject){
                                    if (m_TimeChangeRequList.Count == 0)
                                    {
                                        ChangeTimeScale(1 * m_CurEffectValInMul);

                                    }
                                    else
                                    {
                                        FindMaxTimeEffect();
                                    }
                                }
                                else
                                {
                                        m_TimeChangeRequList.Remove(source);
                                }
                            }
                            break;
                        case ETypeOfTimeChange.Multip:
                            Time.timeScale /= effectValue;
                            m_CurEffectValInMul /= effectValue;
                            break;
                        default:
                            break;
                    }
                    
                }
                /// <summary>
                /// Linear scan for the lowest requested value, which becomes both the current
                /// source and Time.timeScale. It reads the first key, so the table must not be
                /// empty; both callers only call it when at least one entry exists.
                /// </summary>
                protected void FindMaxTimeEffect()
                {
                    var keys = m_TimeChangeRequList.Keys;
                    var value = m_TimeChangeRequList[keys.First()];
                    m_MaxTimeEffectObject = keys.First();
                    foreach (var key in keys)
                    {
                        if (m_TimeChangeRequList[key] < value)
                        {
                            value = m_TimeChangeRequList[key];
                            m_MaxTimeEffectObject = key;
                        }
                    }
                    Time.timeScale = value;
                }

                /// <summary>
                /// Sets the engine time scale and tells AudioManager, so audio can follow the new
                /// scale.
                /// </summary>
                public static void ChangeTimeScale(float scale)
                {
                    Time.timeScale = scale;
                    AudioManager.AudioMngIns.WhenChangeTimeScale(scale);
                }

                /// <summary>
                /// The source whose bullet-time request currently sets the scale, which is the
                /// lowest value in the table.
                /// </summary>
                protected GameObject m_MaxTimeEffectObject;


            #endregion

            #region 渲染排序相关
              /// <summary>
              /// Contains is checked before adding, so registering the same object twice keeps one
              /// entry.
              /// </summary>
              public  void AddToRenderSortList(BasicObj bo){
                    if ( !OrderRenderSortObjList.Contains(bo) )  { OrderRenderSortObjList.Add(bo); }
                }
                /// <summary>
                /// Removes the object only if listed.
                /// </summary>
                public void RemoveFromRenderSortList(BasicObj bo)
                {
                    if ( OrderRenderSortObjList.Contains(bo) )  { OrderRenderSortObjList.Remove(bo); }
            }
                /// <summary>
                /// 依靠物体的y坐标实现渲染排序
                /// 理论上区分两百个左右的层级
                /// </summary>
             public void RenderSortObjByYPosition()
                    {
                        // Sorting is paused unless the game is Ongoing, so nothing is sorted while
                        // rebuilds are clearing the lists.
                        if (GameState != GameTotalState.Ongoing) {
                            return;
                        }
                       _tempSortList.Clear();
                    //将两种排序类别的物体相加
                        for (int i = 0; i < OrderRenderSortObjList.Count; i++)
                        {
                            _tempSortList.Add(OrderRenderSortObjList[i]);
                        }
                        for (int i = 0; i < OrderRenderISortObjList.Count; i++)
                        {
                            _tempSortList.Add(OrderRenderISortObjList[i]);
                        }
                        // The highest base point comes first and gets the smallest order. For y
                        // values 3, 1 and -2 with LayersNumPerUnit 5, the orders are 5, 10 and 15,
                        // so objects lower on screen draw over those above them.
                        _tempSortList = _tempSortList.OrderByDescending(o => o.GetBasePoint().position.y).ToList();
                    //将排序物重排
                        
                        TempSortLayer=0;
                            for (int i = 0; i < _tempSortList.Count; i++)
                            {
                                TempSortLayer+=LayersNumPerUnit;
                                if (_tempSortList[i] != null)
                                    _tempSortList[i].UpdateSort(TempSortLayer);
                                

                            }
                               
                }

            #endregion

            #region 画面固定显示点相关方法

                    /// <summary>
                    /// Passes obj as the requester to the camera controller; callers pass this
                    /// object or the transport target.
                    /// </summary>
                    public void ToggleCameraFollow(bool toggle,GameObject obj){
                        MainCamControl.ToggleCamFollow(toggle,obj);
                    }
                    /// <summary>
                    /// Restores both the camera's follow permission and its anchor-move permission.
                    /// </summary>
                    public void RecoverCamAllPermission(){MainCamControl.RecoverFollowPermission(); MainCamControl.RecoverAnchorMovePermission();}

                #endregion

            #endregion

            #region 幕布相关
                    //幕布生成相关
                    public void ToggleGenerationCurtain(bool toggle){
                        // The curtain and the UI camera are opposites: raising the curtain turns
                        // the UI camera off, and lowering it turns the UI camera on.
                        SceneCurtainCtrl.CurtainCtrlIns.ToggleGenerationStuff(toggle);
                        UIManager.UIMInstance.ToggleUICamera(!toggle);
                    }
                   /// <summary>
                   /// Fades the curtain in for the given use and turns off the UI camera.
                   /// </summary>
                   public void FadeCurtainCover(SceneCurtainCtrl.TypeForUse useType)
                    {
                        SceneCurtainCtrl.CurtainCtrlIns.CurtainFadeCover(useType);
                        UIManager.UIMInstance.ToggleUICamera(false);
                    }
                    /// <summary>
                    /// Fades the curtain out and turns the UI camera back on.
                    /// </summary>
                    public void FadeCurtainRemove(SceneCurtainCtrl.TypeForUse useType)
                    {
                        SceneCurtainCtrl.CurtainCtrlIns.CurtainFadeRemove(useType);
                        UIManager.UIMInstance.ToggleUICamera(true);
                        
                    }
            #endregion

            #region 控制相关

                /// <summary>
                /// Does nothing while there is no player, which is the case during startup before
                /// the robot is spawned. sourceGo is passed on as the object making the request.
                /// </summary>
                public void TogglePlayerActionPermit(bool toggle, GameObject sourceGo){
                    if (PlayerSc == null)
                    {
                        return;
                    }
                    PlayerSc.TogglePlayerActionPermit( toggle,  sourceGo);
                }

                /// <summary>
                /// Two bullet-time phases under one source: slow, then speed up, each removed when
                /// its time ends. WaitForSeconds counts scaled time, so a 0.03 second phase at
                /// scale 0.1 lasts about 0.3 real seconds, and 0.4 seconds at 1.5 lasts about 0.27.
                /// </summary>
                public IEnumerator ControlTimeScale(GameObject source, float slowScaleV, float slowTime, float speedupScaleV, float speedupTime)
                    {
                        ChangeTimeScale(source, slowScaleV, ETypeOfTimeChange.BulletTime);
                        yield return new WaitForSeconds(slowTime);
                        RestoreTimeScale(source, slowScaleV, ETypeOfTimeChange.BulletTime);
                        ChangeTimeScale(source, speedupScaleV, ETypeOfTimeChange.BulletTime);
                        yield return new WaitForSeconds(speedupTime);
                        RestoreTimeScale(source, speedupScaleV, ETypeOfTimeChange.BulletTime);
                    }

                #region 传送机相关
            /// <summary>
            /// A transport starts only when none is already in progress.
            /// </summary>
            public void StartTranspotToTPM(TransportMachine targetTPM)
            {
                if (_coroTransportToTPM == null)
                    _coroTransportToTPM = StartCoroutine(TransportToTPM(targetTPM));
            }

                /// <summary>
                /// Static flag read through Instance. It is true for the whole TransportToTPM run.
                /// </summary>
                public static bool PlayerOnTransport
                {
                    set { Instance.m_PlayerOnTransport = value; }
                    get { return Instance.m_PlayerOnTransport; }
                }
                protected bool m_PlayerOnTransport=false;

            protected Coroutine _coroTransportToTPM;
            /// <summary>
            /// Timeline: at once, camera and control are taken and the departure effect plays. At
            /// 0.5 s the camera jumps to the machine; at 1.0 s the player arrives and enters the
            /// room; at 1.25 s sorting, camera follow, control, transfers and the map return.
            /// </summary>
            protected IEnumerator TransportToTPM(TransportMachine targetTPM)
            {
                
                PlayerOnTransport = true;

                // The room mask is hidden only when the machine, its room and the mask all exist.
                if (targetTPM && targetTPM.RelativeDungRoom && targetTPM.RelativeDungRoom.RoomMask)
                {
                    targetTPM.RelativeDungRoom.RoomMask.SetActive(false);
                }
                UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
                ToggleCameraFollow(false, targetTPM.gameObject);
                PlayerSc.TogglePlayerActionPermit(false, targetTPM.gameObject);

                //存储取出点
                targetTPM.RecordLastPosAndRoom(PlayerObj.transform.position, PlayerSc.RelativeDungRoom);
                SpawnPlayerTransportEffect(PlayerObj.transform.position);
                    AudioManager.AudioMngIns.PlayTransportAwaySE(PlayerObj.transform.position);
                PlayerSc.MoveOutRenderSort();
                PlayerSc.OnPlayerLeaveCurRoom();

                yield return new WaitForSeconds(0.5f);
                MainCamControl.ResetCamPos(targetTPM.TransportTrans.position);
                // The target room is captured here so the tutorial callback at the end receives
                // it.
                DungeonRoom thisroom = targetTPM.RelativeDungRoom? targetTPM.RelativeDungRoom :null  ;
                //从重生点进入
                MMDungeonGenerator.MMDGIns.AssignTransferAsArrived(targetTPM.RelativeDungRoom.SortIndex);
                
                yield return new WaitForSeconds(0.5f);
                SpawnPlayerTransportEffect(targetTPM.TransportTrans.position);
                    AudioManager.AudioMngIns.PlayTransportArriveSE(targetTPM.TransportTrans.position);
                    // The arrival position takes x and y from the machine's transport point, with
                    // z forced to 0.
                    PlayerSc.AssignNewPosition(new Vector3(targetTPM.TransportTrans.position.x,targetTPM.TransportTrans.position.y, 0));
                targetTPM.RelativeDungRoom.OnPlayerEnterRoom();

                yield return new WaitForSeconds(0.25f);
                //设置玩家敌人角色影响关系
                PlayerSc.MoveInRenderSort();
                ToggleCameraFollow(true, targetTPM.gameObject);
                   PlayerSc.TogglePlayerActionPermit(true, targetTPM.gameObject);
                    // All transfers regain permission once the player has control again.
                    MMDungeonGenerator.MMDGIns.ToggleAllTransferActionPermit(true);

                    UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true,gameObject);
                    if(GamePart == PartOfGame.InTutorial){
                         TutorialManager.TutorialMngIns.DealAfterTransportToTheRoom(thisroom);
                    }
                _coroTransportToTPM=null;
                PlayerOnTransport = false;
            }

            #endregion

            #region 传送到指定点相关方式
            /// <summary>
            /// Only one room-position transport runs at a time; later calls during a transport
            /// start nothing.
            /// </summary>
            public void TransportPlayerToARoomPos(DungeonRoom targetRoom, Vector3 targetPos)
            {
                if (_coroTransPlayerToARoomPos == null)
                    _coroTransPlayerToARoomPos = StartCoroutine(TransPlayerToARoomPos(targetRoom, targetPos));
            }
                Coroutine _coroTransPlayerToARoomPos;
            /// <summary>
            /// Same 0.5 / 0.5 / 0.25 second timeline as TransportToTPM, but to any position in a
            /// room. No departure point is recorded, PlayerOnTransport is not set, and no transfer
            /// is marked as arrived.
            /// </summary>
            protected IEnumerator TransPlayerToARoomPos(DungeonRoom targetRoom, Vector3 targetPos)
            {
                
                UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
                ToggleCameraFollow(false, targetRoom.gameObject);
                PlayerSc.TogglePlayerActionPermit(false, targetRoom.gameObject);

                //存储取出点

                SpawnPlayerTransportEffect(PlayerObj.transform.position);
                    AudioManager.AudioMngIns.PlayTransportAwaySE(PlayerObj.transform.position);
                PlayerSc.MoveOutRenderSort();

                yield return new WaitForSeconds(0.5f);
                MainCamControl.ResetCamPos(targetPos);
                //从重生点进入
                yield return new WaitForSeconds(0.5f);
                SpawnPlayerTransportEffect(targetPos);
                        AudioManager.AudioMngIns.PlayTransportArriveSE(targetPos);
                PlayerSc.AssignNewPosition( new Vector3(targetPos.x,targetPos.y, 0));
                targetRoom.OnPlayerEnterRoom();

                yield return new WaitForSeconds(0.25f);
                //设置玩家敌人角色影响关系
                PlayerSc.MoveInRenderSort();
                ToggleCameraFollow(true, targetRoom.gameObject);
                   PlayerSc.TogglePlayerActionPermit(true, targetRoom.gameObject);
                    MMDungeonGenerator.MMDGIns.ToggleAllTransferActionPermit(true);

                    UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true,gameObject);
                    if(GamePart == PartOfGame.InTutorial){
                         TutorialManager.TutorialMngIns.DealAfterTransportToTheRoom(targetRoom);
                    }
                _coroTransPlayerToARoomPos=null;
            }

            /// <summary>
            /// Same timeline within the current area, without notifying any room. The caller must
            /// start it. It has no handle field, so it is not among the coroutines BackToBornPlace
            /// stops.
            /// </summary>
            public IEnumerator PlayerTransportToPosInTheRoom(Vector3 targetPos)
            {
                UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
                ToggleCameraFollow(false,  gameObject);
                PlayerSc.TogglePlayerActionPermit(false,  gameObject);

                //存储取出点

                SpawnPlayerTransportEffect(PlayerObj.transform.position);
                    AudioManager.AudioMngIns.PlayTransportAwaySE(PlayerObj.transform.position);
                PlayerSc.MoveOutRenderSort();

                yield return new WaitForSeconds(0.5f);
                MainCamControl.ResetCamPos(targetPos);
                //从重生点进入
                yield return new WaitForSeconds(0.5f);
                SpawnPlayerTransportEffect(targetPos);
                        AudioManager.AudioMngIns.PlayTransportArriveSE(targetPos);
                PlayerSc.AssignNewPosition( new Vector3(targetPos.x,targetPos.y, 0));

                yield return new WaitForSeconds(0.25f);
                //设置玩家敌人角色影响关系
                PlayerSc.MoveInRenderSort();
                ToggleCameraFollow(true,  gameObject);
                   PlayerSc.TogglePlayerActionPermit(true,  gameObject);

                    UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true,gameObject);
            }
            #endregion
            /// <summary>
            /// Spawns the transport effect from EffectPool at the position. Its sort order is 10
            /// above the value the player's camera gives as EnviCurtainTopRenderSort, e.g. 100
            /// gives 110.
            /// </summary>
            public void SpawnPlayerTransportEffect(Vector3 pos)
                    {
               Transform t = EffectPool.Spawn(DataPreLoad.GenTransportEffect);
                    t.position = pos;
                        t.GetComponent<EffectAnimObj>().AssignSpriteRenderSort( PlayerSc.MyCamera.EnviCurtainTopRenderSort + 10);
                    }
                #endregion
                #region 临时协程方法
                private IEnumerator DelayActiveEnemy(Enemy enemy,float time)
                {
                    yield return new WaitForSeconds(time);

                    enemy.ActiveAndGetReady();
                    enemy.AssignEnemyRelatedRoom( PlayerSc.RelativeDungRoom);
                }
                #endregion
            /// <summary>
            /// Uses weapon index 0. A weapon therefore matches neither slot case below and is not
            /// equipped, while engines, cores and armor equip normally.
            /// </summary>
            public void GetNewEquipment(Player playerSC, GameObject equipment)
            {
                GetNewEquipment(playerSC, equipment, 0);
            }
            #region 压入新装备区块
            /// <summary>
            /// Assigns the player as owner and adds the item to the gear panel. For the matching
            /// slot, it subtracts the old item's Mass from TotalMass and unloads the old item
            /// before equipping the new one. It then refreshes sprites, move speed, weapon
            /// rotation, property UI, scan info and animation events.
            /// </summary>
            public void GetNewEquipment(Player playerSC, GameObject equipment,int weaponIndex){
                
                Equipment equipscript = equipment.GetComponent<Equipment>();
                equipscript.GetMyOwner(playerSC.gameObject);//导入归属

                  MachineLabUI.Instance.EquipGearPanle.AddToEDic( equipscript);

                    switch (equipscript.TypeOfEquipment)    
                    {
                    case Equipment.EquipmentType.Engine:
                            if(playerSC.EngineMode != null){
                                playerSC.TotalMass -= playerSC.EngineMode.Mass;
                                playerSC.EngineMode.OnBeUnloaded(Equipment.TypeOfEquipInstall.ByMechanical);
                            }
                            equipscript.OnBeEquiped(Equipment.TypeOfEquipInstall.ByMechanical);
                        break;
                    case Equipment.EquipmentType.Weapon:
                         Weapon.BasicWeapon bw = equipment.GetComponent<Weapon.BasicWeapon>();
                        // Slots 1 and 2 replace Weapon01 and Weapon02 respectively; any other
                        // index equips nothing.
                        switch (weaponIndex)    
                        {
                            case 1:
                                if(playerSC.Weapon01 != null){
                                    playerSC.TotalMass -= playerSC.Weapon01.Mass;
                                    playerSC.Weapon01.OnBeUnloaded(Equipment.TypeOfEquipInstall.ByMechanical);
                                }
                                bw.BeEquippedByMechanical(weaponIndex);
                                break;
                            case 2:
                            if(playerSC.Weapon02 != null){
                                    playerSC.TotalMass -= playerSC.Weapon02.Mass;
                                    playerSC.Weapon02.OnBeUnloaded(Equipment.TypeOfEquipInstall.ByMechanical);
                                }
                                bw.BeEquippedByMechanical(weaponIndex);
                                break;
                            default:
                                break;
                        }
                                
                        
                        break;
                    case Equipment.EquipmentType.Core:
                            if(playerSC.CoreMode != null){
                                playerSC.TotalMass -= playerSC.CoreMode.Mass;
                                playerSC.CoreMode.OnBeUnloaded(Equipment.TypeOfEquipInstall.ByMechanical);
                            }
                            equipscript.OnBeEquiped(Equipment.TypeOfEquipInstall.ByMechanical);
                        break;
                    case Equipment.EquipmentType.Armor:
                            if(playerSC.ArmorMode != null){
                                playerSC.TotalMass -= playerSC.ArmorMode.Mass;
                                playerSC.ArmorMode.OnBeUnloaded(Equipment.TypeOfEquipInstall.ByMechanical);
                            }
                            equipscript.OnBeEquiped(Equipment.TypeOfEquipInstall.ByMechanical);

                        //判定移去大于当前玩家护盾值
                                if (playerSC.MaxShieldValue <= playerSC.ShieldValue) {
                                    playerSC.UnloadShield(PlayerSc.ShieldValue - PlayerSc.MaxShieldValue);
                                    playerSC.ArmorMode.currentShieldV = playerSC.ShieldValue;
                                }
                        break;
                    default:
                        break;
                    }
                    playerSC.CheckSpriteDisplay();
                    playerSC.CalculateMoveSpeedPunishment();
                    playerSC.CorrectWeaponRotation();  
                
                        //数值刷新
                        MachineLabUI.Instance.UpdateAllPropertyBar();
                        UIManager.UIMInstance.UpdatePropertyScanByMechanical();

                        //刷新组合Info
                        MachineLabUI.Instance.ScanInfoManager.UpdateInfoAfterEquiping();
                        //当组合到新的时候，强制替换到新的追加逻辑,并刷新
                        
                        playerSC.InitAnimEvent();
                }

                /// <summary>
                /// Keeps uninstalling the first active entry until the list is empty. The loop ends
                /// only if UninstallMyPAbFromPlayer removes that entry from ActivedPAbList.
                /// </summary>
                public void RemoveAllPAbFromFixPool(){
                        while (MachineLabUI.Instance.TalentPoolManager.ActivedPAbList.Count!=0)
                        {
                            MachineLabUI.Instance.TalentPoolManager.ActivedPAbList[0].UninstallMyPAbFromPlayer();
                        }
                }
                /// <summary>
                /// Installs the first fixed box whose RelativePAbID matches and stops there. An
                /// unknown id installs nothing, but the property scan is still refreshed.
                /// </summary>
                public void AddTargetPAb(int id){
                    for (int i = 0; i < MachineLabUI.Instance.TalentPoolManager.AllFixPAbBoxList.Count; i++)
                    {
                        if (MachineLabUI.Instance.TalentPoolManager.AllFixPAbBoxList[i].RelativePAbID == id)
                        {
                            MachineLabUI.Instance.TalentPoolManager.AllFixPAbBoxList[i].InstallMyPAbToPlayer();
                            break;
                        }
                    }
                    UIManager.UIMInstance.UpdatePropertyScanByMechanical();

                }
                
                /// <summary>
                /// For trigger and long-term types, a copy is instanced for PlayerSc from the
                /// prefab's BasicPassiveAbility, attached to its owner, and its equip hook run. The
                /// new instance is returned.
                /// </summary>
                public BasicPassiveAbility AddTargetPAbByPrefab(GameObject pabPre){
                    BasicPassiveAbility bpa =  pabPre.GetComponent<BasicPassiveAbility>();
                    BasicPassiveAbility newbpa = null;
                    switch (bpa.PassiveTotalType)
                    {
                        case BasicPassiveAbility.TotalTypeOfPassive.TriggerType:
                            newbpa = bpa.InstanPAb(PlayerSc);
                            break;
                        case BasicPassiveAbility.TotalTypeOfPassive.LongTermWork:
                            newbpa = bpa.InstanPAb(PlayerSc); break;
                        default:
                            break;
                     }
                     newbpa.AttachToOwner(true);
                        newbpa.OnEquipedFunc();
                    return newbpa;
                }

                public void GenerateAndEquipE(int weapon01ID ,int weapon02ID,int armorID,int engineID,int coreID){
                    Debug.LogError("套装生成绝赞废弃中");
                }
                /// <summary>
                /// Replaces the whole fixed set: everything is uninstalled first, then each id is
                /// installed in list order.
                /// </summary>
                public void AddTemplatePAbByID(List<int> idList){
                    RemoveAllPAbFromFixPool();
                        for (int i = 0; i < idList.Count; i++)
                        {
                            AddTargetPAb(idList[i]);
                        }
                }

                /// <summary>
                /// Removes the first inventory container whose stored equipment has this id, then
                /// returns, so duplicates beyond the first stay.
                /// </summary>
                public void GetAndRemoveRelBox(int eID){
                    int temp;
                    for (int i = 0; i < MachineLabUI.Instance.CurContainerList.Count; i++) {
                        temp = MachineLabUI.Instance.CurContainerList[i].StoredEquipment.EquipmentID;
                        if (eID == temp) {
                            MachineLabUI.Instance.RemoveEBoxFromInventory(MachineLabUI.Instance.CurContainerList[i]);
                                return;
                        }
                     }    
                }


            #endregion

            #region 游戏退出相关
            /// <summary>
            /// Unity calls this when the application quits, so state is recorded even without
            /// QuitTheGame.
            /// </summary>
            private void OnApplicationQuit()
            {
                    Quitting();
            }
                    /// <summary>
                    /// 退出游戏的执行函数，用于记录当前状态
                    /// </summary>
                public void QuitTheGame(){
                    // Quitting is hooked to Application.quitting before the quit request is made.
                    Application.quitting += Quitting;
                        Application.Quit();
                }

                    /// <summary>
                    /// Saves only when the game is Ongoing. At the born place nothing is cleared
                    /// before saving; elsewhere the second currency flag is cleared first.
                    /// </summary>
                    protected void Quitting(){
                            if(GameState==GameTotalState.Ongoing){
                                if(GamePart==PartOfGame.AtBornPlace){
                                    CurrencyMng.CurrencyMngIns.ResetCurrencyAfterPlayFail(false, false, false);
                                    MMArchiveManager.ArchiveMngIns.SaveArchive();
                                }else{
                                    CurrencyMng.CurrencyMngIns.ResetCurrencyAfterPlayFail(false, true, false);
                                    MMArchiveManager.ArchiveMngIns.SaveArchive();
                                }
                            }
                    }
            #endregion
    #region  特殊
    /// <summary>
    /// After the final boss, the run can no longer be continued from a midway save, and the archive
    /// is saved with the defeat recorded.
    /// </summary>
    private void HandleOnFinalBossDefeated(){
        AbleToContinue = false ;
        IsFinalBossDefeated = true;
        MMArchiveManager.ArchiveMngIns.SaveArchive();

    }

    
            //EndCGPlayer   
            protected VideoPlayer m_EndCGPlayer;
            /// <summary>
            /// Spawns the end video from EffectPool, paused and hidden, and keeps it in
            /// m_EndCGPlayer. It must run before PlayEndCG, which uses that reference.
            /// </summary>
            public VideoPlayer PreEndCG(int endIndex)    
                {
                    m_EndCGPlayer = EffectPool.Spawn(EndCG).GetComponent<VideoPlayer>();
                        m_EndCGPlayer.Pause();
                        m_EndCGPlayer.gameObject.SetActive(false);
                    return m_EndCGPlayer;
                }
                /// <summary>
                /// Clears enemies, stops camera shake, then shows and plays the video with its
                /// direct audio at the BGM volume rate.
                /// </summary>
                public void PlayEndCG()
                {
                    EnemyPool.DespawnAll();
                    MainCamControl.CancleShake();
                    m_EndCGPlayer.gameObject.SetActive(true);
                    m_EndCGPlayer.SetDirectAudioVolume(0, AudioManager.BGMVolRate);
                    m_EndCGPlayer.Play();
                    // Removing the handler before adding it keeps exactly one subscription,
                    // however many times this method runs.
                    m_EndCGPlayer.loopPointReached -= M_EndCGPlayer_loopPointReached;
                    m_EndCGPlayer.loopPointReached += M_EndCGPlayer_loopPointReached;

                    // Progress rises only when the selected level is at least the passed level.
                    // For example, PassLv 5 with selection 5 goes to 6 and is capped back to 5.
                    if (CurSelectLv >= m_PassLv){
                        m_PassLv ++;
                        m_PassLv = (m_PassLv>5) ? 5:  m_PassLv;
                    }
                }

                /// <summary>
                /// When the video ends, it is despawned and both listed currencies are set to 0. A
                /// midway save follows, the player's completion event fires, and the return to the
                /// born place starts.
                /// </summary>
                private void M_EndCGPlayer_loopPointReached(VideoPlayer source)
                {
                    EffectPool.Despawn(m_EndCGPlayer.transform);
                    CurrencyMng.CurrencyMngIns.DireChangeCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal, 0);
                    CurrencyMng.CurrencyMngIns.DireChangeCurrency(CurrencyMng.TypeOfCurrency.SecrectData, 0);
                    MidwaySaveManager.Instance.Save(true);
                    PlayerSc.TriggerOnPlayerCompleteGame();
                    StartCoroutine(Instance.BackToBornPlace());
                }
                #endregion

        #region 测试
        /// <summary>
        /// Debug routine: a right-axis shake, a two-phase time change of 0.1 for 0.03 s then 1.5
        /// for 0.4 s, and a second shake on all axes.
        /// </summary>
        public void TestTimeScaleCamShake()
        {
            MainCamControl.DoCameraShake(Vector3.right, 50, .2f, 4, .6f);
            StartCoroutine(ControlTimeScale(gameObject, .1f, .03f, 1.5f, .4f));
            MainCamControl.DoCameraShake(Vector3.one, 40, .1f, 4, .4f);
        }
        #endregion
}
    #endregion

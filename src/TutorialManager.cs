/*
 * Drives a staged tutorial as a state machine on TutorialPhase. Named EventCenter events, room
 * callbacks and machine-lab checks each move the phase forward, spawn or despawn pointer tips,
 * open or close doors and update one shared objective tip. The room fields must be filled through
 * the Assign methods before InitTutorial spawns the guide NPC and hands it to every room.
 * PreparationBeforePlayerStage must then cache the player and UI pool, and OnPlayerEnterPreRoom
 * must create the objective tip, before later handlers run. Combat and trap tasks report through
 * CurTaskExeState, and a failure resets that phase's flags and sends the player back to retry.
 * Leaving the tutorial despawns everything spawned here and stops the coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using PlayTextSupport;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using GraphSpace;
using Newtonsoft.Json.Linq;
using TMPro;

/// <summary>
/// Singleton component. Nearly every handler dereferences the rooms, TutorialRob, MyPlayer, UIPool
/// and m_objectiveTip without null checks, so the setup order in the overview must be kept before
/// any event fires.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    #region SingleMode

    /// <summary>
    /// Set in Awake. If several instances exist, the one whose Awake runs last overwrites it.
    /// </summary>
    public static TutorialManager TutorialMngIns;
        
    #endregion
    
    /// <summary>
    /// 这玩意儿存的当前Prefab
    /// </summary>
    [TooltipAttribute("")]
    public GameObject TutorialNPCPrefab;

    /// <summary>
    /// The handlers assign these values in declaration order, from BaseIntro through End. Many
    /// switches below branch on the current value, so a handler run in the wrong phase usually
    /// falls through and does nothing.
    /// </summary>
    public enum PhaseOfTutorial
    {
        NotReady,BaseIntro,LootWeapons,MLab_W,Combat01,MLab_AC,Combat02,MLab_E,Combat03,
        TalentCostGet,TalentInstall,TalentBattle,End
    }
    
    /// <summary>
    /// 当前是教程哪个阶段
    /// </summary>
    public PhaseOfTutorial TutorialPhase;
    
    /// <summary>
    /// PlayerCharacter
    /// </summary>
    [HideInInspector]
    public Player MyPlayer;
    /// <summary>
    /// 主界面的UIPool 常用
    /// </summary>
    private SpawnPool UIPool;

    [HideInInspector]
    public TutorialBookMng TutorBookMng;

    /// <summary>
    /// 现在场景上的核心角色
    /// </summary>
    [HideInInspector]
    public TutorialNPC TutorialRob;

    /// <summary>
    /// 玩家开始的位置
    /// </summary>
    [HideInInspector]
    public Transform PlayerEnterTutoTrans;

    /// <summary>
    /// 我的Room 会直接管理门的开关
    /// </summary>
    private TutorialPreRoom m_myPreRoom;
    
    
    /// <summary>
    /// 我的实验室Room
    /// </summary>
    [HideInInspector]
    public TutorialLabRoom MyLabRoom;
    /// <summary>
    /// 我的武器库Room
    /// </summary>
    [HideInInspector]
    public TutorialWareHouse MyWareHouse;
    /// <summary>
    /// 我的作战Room (Combat01,Combat02,Combat 04)
    /// </summary>
    [HideInInspector]
    public TutorialRangeRoom MyRangeRoom;
    /// <summary>
    /// 我的TrapRoom
    /// </summary>
    private TutorialTrapRoom m_myTrapRoom;

    /// <summary>
    /// 战斗类任务 当前的状态
    /// </summary>
    public enum ExeStateOfCurTask
    {
        Null,Running,Fail,Success
    };

    /// <summary>
    /// Running is set when enemies spawn or the trap starts. PlayerFailInThisPhase acts only while
    /// Running and changes it to Fail. OnClearAllTargetEnemy and TraptutComplete set Success.
    /// TransportToTrapRoom resets it to Null so the trap-room arrival is handled as a first entry.
    /// </summary>
    public ExeStateOfCurTask CurTaskExeState;
    
    /// <summary>
    /// The literal tag indexes passed to ShowTutorBookByIndex match these members' values. For
    /// example, ShowTutorBook_Weapon passes 2, the value of WEAPON, and the armor/core book passes
    /// 4 and 5 for ARMOR and CORE.
    /// </summary>
    public enum TUTORIAL_INDEX
    {
        BASE_INTRO,CARRY_WEIGHT,WEAPON,MAP_TRANSFORM,ARMOR,CORE,ENGINE
    }
    
    
    /// <summary>
    /// Progress flags. ResetProcessData clears all of them. The HasSpawn and HasStarted flags make
    /// book-close triggers one-shot, and PlayerFailInThisPhase clears them again so a retry can
    /// spawn once more.
    /// </summary>
    [HideInInspector]
    public bool HasLootAllWeapons;
    [HideInInspector]
    public bool HasEnterLabFirstTime;
    
    [HideInInspector]
    public bool HasEnterRangeRoomInCombat01P;
    [HideInInspector]
    public bool HasSpawnCombat01Enemy;
    [HideInInspector]
    public bool HasLootAandC;
    
    [HideInInspector]
    public bool HasTransportToLab;
    [HideInInspector]
    public bool HasEnterRangeRoomInCombat02P;
    [HideInInspector]
    public bool HasSpawnCombat02Enemy;
    [HideInInspector]
    public bool HasLootE;

    [HideInInspector]
    public bool HasEnterTrapRoom;
    [HideInInspector]
    public bool HasStartedTrap;
    
    /// <summary>
    /// Prefab spawned from the effect pool by SpawnUnlockMechEffect.
    /// </summary>
    [TooltipAttribute("解锁机制的特效Pre")]
    public GameObject UnlockMechEffectPre;
    
    /// <summary>
    /// 是否完成教程
    /// </summary>
    [HideInInspector]
    public static bool HasCompletedTutorial;
    
    
    
    /// <summary>
    /// Pointer tips spawned from UIPool onto machine-lab slots or the map. Each field is null while
    /// its tip is not shown. Code tests the Transform's Unity truthiness and nulls the field after
    /// Despawn so a later check can spawn it again.
    /// </summary>
    protected Transform m_SpawnedW01;
    protected Transform m_SpawnedW02;
    protected Transform m_SpawnedArmorTip;
    protected Transform m_SpawnedCore;
    protected Transform m_SpawnedEngineTips;
    protected Transform m_SpawnedMapTip;
    
    
    /// <summary>
    /// Prefab for the single objective tip. It is instantiated once in OnPlayerEnterPreRoom.
    /// </summary>
    [SerializeField]
    private GameObject m_objectiveTipPre;

    /// <summary>
    /// Created in OnPlayerEnterPreRoom and despawned and nulled in FuncOnLeaveTutorial. Most phase
    /// methods call SetText or SetActive on it directly, so they must run between those two points.
    /// </summary>
    private TutorialObjectiveTip m_objectiveTip = null;
    
    /// <summary>
    /// 用来专门确认将手动切换的room是否是LargeRoom
    /// </summary>
    public bool CheckArmory = false;
    /// <summary>
    /// Set true when the weapon-install phase starts, and cleared after Combat01 and on leaving. No
    /// method here reads either flag.
    /// </summary>
    public bool CheckMap = false;
    
    
    /// <summary>
    /// 换地方了以后 我的协程
    /// </summary>
    private Coroutine m_checkCoro=null;

    /// <summary>
    /// Secret-data top-up loop from SDRemainCheck. It is started at most once, because the start is
    /// guarded on this being null.
    /// </summary>
    private Coroutine m_sdNumCheck = null;
    
    /// <summary>
    /// 战术面板的 技能样式预制体
    /// </summary>
    private Transform m_spawnedTalentTip = null;

    /// <summary>
    /// 当前安装的技能数量
    /// </summary>
    private int m_installedCount = 0;
    
    
    #region UnityBuiltinMethod

    /// <summary>
    /// Registering here lets other components' Start reach TutorialMngIns for objects loaded with
    /// the scene, since Unity runs those Awakes before any Start.
    /// </summary>
    private void Awake()
    {
        TutorialMngIns = this;
    }
    
    /// <summary>
    /// Each handler runs only when an event is raised under exactly this string.
    /// OnPlayerEnterTutorial is the only one taking a ReceiveValueClass list, because it must
    /// answer the node through ReceiveFromCode.
    /// </summary>
    void Start()
    {
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("PhaseStartTalk_BaseIntro", PhaseStartTalk_BaseIntro);
        EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("OnPlayerEnterTutorial", OnPlayerEnterTutorial);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("AloneShowTutorialBook", AloneShowTutorialBook);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("ShowTutorBook_BaseIntro", ShowTutorBook_BaseIntro);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("LetPlayerGoOn", LetPlayerGoOn);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("ShowTutorBook_Weapon", ShowTutorBook_Weapon);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("DropArmorAndCoreLootBox", DropArmorAndCoreLootBox);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("DropEngineLootBox", DropEngineLootBox);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("ShowTutorBook_Transport", ShowTutorBook_Transport);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("LeaveTutorialLevel", LeaveTutorialLevel);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("TransportToTrapRoom", TransportToTrapRoom);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("ShowTutorBook_Engine", ShowTutorBook_Engine);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("StartTrapRoomTask", StartTrapRoomTask);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("EnterLv4Tut", EnterLv4Tut);	
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("StartLv4Battle", StartLv4Battle);	
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("AfterEquipANCCheck", AfterEquipANCCheck);
        // Cached here, so UIManager.UIMInstance must already exist when this Start runs.
        TutorBookMng = UIManager.UIMInstance.TutorBookMng;
    }
    
    #endregion

    #region GenFuncOfGeneration
    
    /// <summary>
    /// 在进入Tutorial之前做的先前准备
    /// </summary>
    public void BeforeGenerateTutorialLv()
    {
    }

    /// <summary>
    /// 对Tutorial Lv进行初始化 不在这里添加PlayText的监听 而直接在这里调用
    /// Init应该ResetProceedData之后
    /// </summary>
    public void InitTutorial()
    {
        // Reset first, so the phase is NotReady and every progress flag is false before the NPC is
        // placed.
        ResetProcessData();
        // The NPC comes from the interaction pool and stands at the prep room's first stand
        // position, so AssignMyPrepareRoom must have run before this.
        TutorialRob = MainLevelScene.Instance.InteractObjPool
            .Spawn(TutorialNPCPrefab).GetComponent<TutorialNPC>();
        TutorialRob.transform.position = m_myPreRoom.TutoNPCStandPosList[0].position;
        // Interaction stays off until OnPlayerEnterPreRoom turns it back on.
        TutorialRob.ToggleInteractPermit(false, gameObject);
        // All five rooms share the same NPC reference, so every Assign method must have run before
        // InitTutorial.
        m_myPreRoom.TutorialRob = TutorialRob;
        MyWareHouse.TutorialRob = TutorialRob;
        MyLabRoom.TutorialRob = TutorialRob;
        MyRangeRoom.TutorialRob = TutorialRob;
        m_myTrapRoom.TutorialRob = TutorialRob;
    }
    /// <summary>
    /// 重置一些数据和数值
    /// </summary>
    protected void ResetProcessData()
    {
        // CurTaskExeState, HasCompletedTutorial and the spawned tips are not touched here.
        // FuncOnLeaveTutorial despawns the tips separately.
        TutorialPhase = PhaseOfTutorial.NotReady;
        HasLootAllWeapons = false;
        HasEnterLabFirstTime = false;
        HasEnterRangeRoomInCombat01P = false;
        HasSpawnCombat01Enemy = false;
        HasLootAandC = false;

        HasTransportToLab = false;
        HasEnterRangeRoomInCombat02P = false;
        HasSpawnCombat02Enemy = false;
        HasLootE = false;
        
        HasEnterTrapRoom = false;
        HasStartedTrap = false;
    }

    /// <summary>
    /// 来自3个房间的调用
    /// </summary>
    /// <param name="room"></param>
    public void AssignMyPrepareRoom(TutorialPreRoom room)
    {
        m_myPreRoom = room;
        // Also caches the player's entry transform, so the prep room must be assigned before
        // anything reads PlayerEnterTutoTrans.
        PlayerEnterTutoTrans = m_myPreRoom.PlayerEnterTrans;
    }
    /// <summary>
    /// 来自3个房间的调用
    /// </summary>
    /// <param name="room"></param>
    public void AssignMyLabRoom(TutorialLabRoom room)
    {
        MyLabRoom = room;
    }
    /// <summary>
    /// 来自3个房间的调用
    /// </summary>
    /// <param name="room"></param>
    public void AssignMyWareHouse(TutorialWareHouse room)
    {
        MyWareHouse = room;
    }
    /// <summary>
    /// 来自3个房间的调用
    /// </summary>
    /// <param name="room"></param>
    public void AssignMyRangeRoom(TutorialRangeRoom room)
    {
        MyRangeRoom = room;
    }
    public void AssignMyTrapRoom(TutorialTrapRoom room)
    {
        m_myTrapRoom = room;
    }
    /// <summary>
    /// 保证到达那个Player的阶段之前触发
    /// </summary>
    public void PreparationBeforePlayerStage()
    {
        // UIPool is cached only here, and every later tip Spawn and Despawn goes through it, so
        // this must run before any phase handler that shows a tip.
        MyPlayer = MainLevelScene.PlayerSc;
        UIPool = UIManager.UIMInstance.UIPool;
        
        TutorialRob.ActiveNPC();
        
        // Locks every tag and hides the book, so tags become available only as
        // ShowTutorBookByIndex unlocks them phase by phase.
        TutorBookMng.LockAllTag();
        TutorBookMng.ToggleTutorialBookPanel(false);
    }

    /// <summary>
    /// 这个方法供按钮呼出
    /// </summary>
    public void EnterToTutorialLevel()
    {
        // Started on this component, so the entry coroutine belongs to this object's
        // StopAllCoroutines scope.
        StartCoroutine(MainLevelScene.Instance.EnterTutorialLevel());
    }

    /// <summary>
    /// LevelEnter调用
    /// </summary>
    public void OnPlayerEnterPreRoom()
    {
        m_myPreRoom.OnPlayerEnterRoom();
        TutorialRob.AlwaysFaceToPlayer = false;
        TutorialRob.ToggleInteractPermit(true, gameObject);
        
        Debug.Log("Enter ? ");
            
        // Created only on the first entry. Later entries reuse it until FuncOnLeaveTutorial
        // despawns it and nulls the field.
        if(!m_objectiveTip)
        {
            Transform temp = UIManager.UIMInstance.UIPool.Spawn(m_objectiveTipPre,
                TutorBookMng.GetComponent<RectTransform>());
            // First sibling under the tutorial book's RectTransform, so the book's other children
            // draw over it.
            temp.SetAsFirstSibling();
            temp.localScale = Vector3.one;
            temp.localPosition = Vector3.zero;
            m_objectiveTip = temp.GetComponent<TutorialObjectiveTip>();
            m_objectiveTip.SetActive(false);
        }
    }
    #endregion
    
    
    #region Utility

    /// <summary>
    /// The effect is parented first, so offset is a local position. It is scaled uniformly, for
    /// example scaleV 0.5 gives localScale (0.5, 0.5, 0.5).
    /// </summary>
    private void SpawnUnlockMechEffect(Transform parent, Vector3 offset,float scaleV)
    {
        Transform unlockMechEffect = MainLevelScene.EffectPool.Spawn(UnlockMechEffectPre);
        unlockMechEffect.SetParent(parent);
        unlockMechEffect.transform.localScale = Vector3.one * scaleV;
        unlockMechEffect.localPosition = offset;
    }
    
    /// <summary>
    /// indexList must be non-empty because its first entry becomes the chosen tag. Earlier
    /// new-icons are cleared before the listed tags are unlocked. The player stays frozen until
    /// another handler, such as LetPlayerGoOn or StartTrapRoomTask, restores permission.
    /// </summary>
    private void ShowTutorBookByIndex(List<int> indexList)
    {
        TutorBookMng.HideUnlockedTagNewIcon();
        //打开教程面板
        TutorBookMng.UnlockAListOfTagContent(indexList);
        TutorBookMng.ToggleTutorialBookPanel(true);
        //打开Tag
        TutorBookMng.ChooseTagByIndex(indexList[0]);
        //禁止Player动
        MyPlayer.TogglePlayerActionPermit(false,gameObject);
    }
    #endregion
    

    
    

    

    /// <summary>
    /// A null brick is ignored. Otherwise this drives the animator's "Active" bool.
    /// </summary>
    private void ToggleGuideBrickActive(EffectAnimObj theBrick,bool toggle)
    {
        if (theBrick == null)
        {
            return;
        }
        theBrick.MyAnimator.SetBool("Active",toggle);
    }
    

    #region ReceiveFromPlayText

      /// <summary>
      /// 是否进入到了MainLevel 是Enter节点编辑
      /// </summary>
      /// <param name="val"></param>
      public void OnPlayerEnterTutorial(List<ReceiveValueClass> val)
      {
          // Output 1 tells the node the tutorial was already completed, and output 0 tells it this
          // is a first run, so the graph can branch.
          if (HasCompletedTutorial)
          {
              ReceiveFromCode.FinishThisNode(val,1);
          }
          else
          {
              ReceiveFromCode.FinishThisNode(val,0);
          }
      }
    #endregion

    #region SendFeedBackToPlayText

      /// <summary>
      /// 等一帧再开始新的谈话
      /// </summary>
      /// <param name="targetGraph"></param>
      protected void DelyAndStartNewDia(DialogueGraph targetGraph)
      {
          // The dialogue starts in a later frame, after the event handler that called this has
          // returned.
          StartCoroutine(DelayStartNewDialog(targetGraph));
      }

      private IEnumerator DelayStartNewDialog(DialogueGraph targetGraph)
      {
          yield return null;
          DialogManager.StartNPCDialog(targetGraph, TutorialRob, TutorialRob.DialogIcon);
      }
      
      /// <summary>
      /// 开始教程阶段1 新谈话 叙述BaseIntro 显示教程书只有左边那个tip
      /// </summary>
      protected void PhaseStartTalk_BaseIntro(List<EventValueClass> val)
      {
          // The phase is set before the talk so that closing the book afterwards reaches the
          // BaseIntro case of DealOnExitTutorialBook.
          TutorialPhase = PhaseOfTutorial.BaseIntro;
          DelyAndStartNewDia(TutorialRob.PhaseStartTalk_BaseIntro);
      }

      protected void ShowTutorBook_BaseIntro(List<EventValueClass> val)
      {
          // Cleared before tag 0 is chosen, so no earlier tag selection carries over.
          TutorBookMng.CurChosenTagIndex = -1;
          List<int> temp = new List<int>() {0};
          ShowTutorBookByIndex(temp);
      }

      /// <summary>
      /// Called from DealOnExitTutorialBook while in BaseIntro. It starts the closing talk and
      /// points the objective at the next room.
      /// </summary>
      public void PhaseEndTalk_BaseIntro()
      {
          DelyAndStartNewDia(TutorialRob.PhaseEndTalk_BaseIntro);
          
          m_objectiveTip.SetText(UITextManager.TutorialObjective_EnterRightRoom,170808);
      }

      protected void LetPlayerGoOn(List<EventValueClass> val)
      {
          // Undoes the freeze from ShowTutorBookByIndex and the camera lock, returns the NPC to
          // idle talk, lights the first guide brick and opens the prep room.
          MyPlayer.ClearAllActBan();
          MainLevelScene.Instance.RecoverCamAllPermission();
          
          TutorialRob.ConvertToIdleTalkNode();
          ToggleGuideBrickActive(m_myPreRoom.TutorialGuideBrickList[0],true);
          m_myPreRoom.OpenRoomAllDoors();
      }

      /// <summary>
      /// 第一次触发天花板
      /// </summary>
      public IEnumerator OnEnterWarehouseFirstly()
      {
          // A coroutine the caller must start. The NPC is locked and moved into the warehouse and
          // the doors close. Loot appears after 1 s and the talk after another 1 s, 2 s in total.
          m_objectiveTip.SetActive(false);
          
          TutorialRob.CanInteract = false;
          MyWareHouse.CloseRoomAllDoors();
          
          TutorialRob.CanInteract = false;
          TutorialRob.transform.position = MyWareHouse.TutoNPCStandPosList[0].position;
          
          TutorialPhase = PhaseOfTutorial.LootWeapons;
          
          yield return new WaitForSeconds(1.0f);
          //这里有一个動畫表現
          MyWareHouse.SpawnAllGearLoot();
          yield return new WaitForSeconds(1.0f);
          DialogManager.StartNPCDialog(TutorialRob.OnEnterWarehouseFirstly,TutorialRob,
              TutorialRob.DialogIcon);
          TutorialRob.CanInteract = true;
          
          m_objectiveTip.SetText(UITextManager.TutorialObjective_TakeAllGear,170809);
      }

      /// <summary>
      /// The phase becomes MLab_W at once, while the follow-up talk waits 1.25 s in
      /// DelayFuncOnLootAllWeapons.
      /// </summary>
      public void OnLootAllWeapons()
      {
          m_objectiveTip.SetActive(false);
          
          TutorialRob.CanInteract = true;
          HasLootAllWeapons = true;
          StartCoroutine(DelayFuncOnLootAllWeapons());
          TutorialPhase = PhaseOfTutorial.MLab_W;
          
          m_objectiveTip.SetText(UITextManager.TutorialObjective_EnterRightRoom,170808);
      }
      /// <summary>
      /// 延迟一下再开始谈话
      /// </summary>
      /// <returns></returns>
      private IEnumerator DelayFuncOnLootAllWeapons()
      {
          yield return new WaitForSeconds(1.25f);
        
          DialogManager.StartNPCDialog(TutorialRob.DelayFuncOnLootAllWeapons,TutorialRob,
              TutorialRob.DialogIcon);
      }

      protected void ShowTutorBook_Weapon(List<EventValueClass> val)
      {
          // Tag 2 is the weapon page and becomes the chosen tag.
          List<int> temp = new List<int>() {2};
          ShowTutorBookByIndex(temp);
      }
      
      

      /// <summary>
      /// 阶段2开始
      /// </summary>
      public void PhaseStartTalk_MLab()
      {
          // Entering the lab for weapon install closes the lab doors and puts a pointer on each
          // weapon slot. CheckIfEquippedPhaseGears later removes each pointer as its slot fills.
          m_objectiveTip.SetText(UITextManager.TutorialObjective_InstallGear,170810);
          
          
          
          TutorialRob.transform.position = MyLabRoom.TutoNPCStandPosList[0].position;
          TutorialPhase = PhaseOfTutorial.MLab_W;
          MyLabRoom.CloseRoomAllDoors();
          HasEnterLabFirstTime = true;
          
          DialogManager.StartNPCDialog(TutorialRob.PhaseStartTalk_MLab,TutorialRob,TutorialRob.DialogIcon);
          
          //显示指针
          m_SpawnedW01 = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.W01TipPos);
          m_SpawnedW01.localPosition = Vector3.zero;
          m_SpawnedW01.localRotation = Quaternion.Euler(0,0,0);
          m_SpawnedW02 = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.W02TipPos);
          m_SpawnedW02.localPosition = Vector3.zero;
          m_SpawnedW02.localRotation = Quaternion.Euler(0,0,0);
          
          //打开检测
          CheckArmory = true;

      }

      public void OnEnterMLabMachine()
      {
          //在武器安装状态下 禁止动
          if (TutorialPhase == PhaseOfTutorial.MLab_W)
          {
              // Freezes lab interaction only in MLab_W. DealOnExitTempTutorBook releases it once
              // the module book is closed.
              MachineLabUI.Instance.ToggleActPermission(false, gameObject);
          }
      }

      /// <summary>
      /// 这个会在Room变化时触发
      /// </summary>
      private bool CheckIfEquippedPhaseGears()
      {
          // Each lab phase checks only its own gear and marks the other categories true, so the
          // result depends on that phase alone. Any non-lab phase leaves all three flags false, so
          // the result is false.
          bool wp = false, arAndRort = false,eng = false;
          switch (TutorialPhase)
          {
              //要求已安装武器
              case PhaseOfTutorial.MLab_W:
                    // Both weapon slots must be filled, and each slot must hold one of the two
                    // tutorial weapon IDs in either order. For example, Weapon01 =
                    // TutorialWeapon02 and Weapon02 = TutorialWeapon01 sets wp to true.
                    if (MyPlayer.Weapon01 && MyPlayer.Weapon02)
                    {
                        if (MyPlayer.Weapon01.EquipmentID == GearData.TutorialWeapon01  ||
                            MyPlayer.Weapon01.EquipmentID ==GearData.TutorialWeapon02)
                        {
                            if (MyPlayer.Weapon02.EquipmentID == GearData.TutorialWeapon01  ||
                                MyPlayer.Weapon02.EquipmentID ==GearData.TutorialWeapon02)
                            {
                                wp = true;
                            }
                        }
                    }
                  arAndRort = true;
                  eng = true;
                  // Pointers follow the lab panel's slot boxes, not the player's gear. Any item in
                  // a weapon box removes that pointer, and an empty box spawns it again.
                  if (MachineLabUI.Instance.EquipGearPanle.EquippedWpBox01.RelativeE)
                  {
                      if(m_SpawnedW01)
                      {
                          UIPool.Despawn(m_SpawnedW01);
                          m_SpawnedW01 = null;
                      }
                  }
                  else
                  {
                      if (!m_SpawnedW01)
                      {
                          m_SpawnedW01 = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.W01TipPos);
                          m_SpawnedW01.localPosition = Vector3.zero;
                          m_SpawnedW01.localRotation = Quaternion.Euler(0,0,0);
                      }
                  }
                  
                  if (MachineLabUI.Instance.EquipGearPanle.EquippedWpBox02.RelativeE)
                  {
                      if(m_SpawnedW02)
                      {
                          UIPool.Despawn(m_SpawnedW02);
                          m_SpawnedW02 = null;
                      }
                  }
                  else
                  {
                      if (!m_SpawnedW02)
                      {
                          m_SpawnedW02 = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.W02TipPos);
                          m_SpawnedW02.localPosition = Vector3.zero;
                          m_SpawnedW02.localRotation = Quaternion.Euler(0,0,0);
                      }
                  }
                  break;
              case PhaseOfTutorial.MLab_AC:
                  // Armor must match, and the core must be present and match. Weapons and engine
                  // are treated as already done.
                  if (MyPlayer.ArmorMode.EquipmentID == GearData.TutorialArmor &&
                      MyPlayer.CoreMode && MyPlayer.CoreMode.EquipmentID == GearData.TutorialCore)
                  {
                      arAndRort = true;
                  }
                  wp = true;
                  eng = true;
                  
                  // The armor pointer goes away only when its box holds the tutorial armor
                  // specifically, while the core pointer goes once its box holds any core.
                  if (MachineLabUI.Instance.EquipGearPanle.EquippedArBox.RelativeE.EquipmentID == GearData.TutorialArmor)
                  {
                      if(m_SpawnedArmorTip)
                      {
                          UIPool.Despawn(m_SpawnedArmorTip);
                          m_SpawnedArmorTip = null;
                      }
                  }
                  else
                  {
                      if (!m_SpawnedArmorTip)
                      {
                          m_SpawnedArmorTip = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.ArmorTipPos);
                          m_SpawnedArmorTip.localPosition = Vector3.zero;
                          m_SpawnedArmorTip.localRotation = Quaternion.Euler(0,0,0);
                      }
                  }
                  
                  if (MachineLabUI.Instance.EquipGearPanle.EquippedCoreBox.RelativeE)
                  {
                      if(m_SpawnedCore)
                      {
                          UIPool.Despawn(m_SpawnedCore);
                          m_SpawnedCore = null;
                      }
                  }
                  else
                  {
                      if (!m_SpawnedCore)
                      {
                          m_SpawnedCore = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.CoreTipPos);
                          m_SpawnedCore.localPosition = Vector3.zero;
                          m_SpawnedCore.localRotation = Quaternion.Euler(0,0,0);
                      }
                  }
                  
                  break;
              case PhaseOfTutorial.MLab_E:
                  // MLab_E still requires the tutorial armor and core as well as the tutorial
                  // engine, so removing them now blocks progress.
                  if (MyPlayer.ArmorMode.EquipmentID == GearData.TutorialArmor &&
                      MyPlayer.CoreMode && MyPlayer.CoreMode.EquipmentID == GearData.TutorialCore)
                  {
                      arAndRort = true;
                  } 
                  if (MyPlayer.EngineMode.EquipmentID == GearData.TutorialEngine)
                  {
                      eng = true;
                  }
                  wp = true;
                  
                  if (MachineLabUI.Instance.EquipGearPanle.EquippedEngBox.RelativeE.EquipmentID == GearData.TutorialEngine)
                  {
                      if(m_SpawnedEngineTips)
                      {
                          UIPool.Despawn(m_SpawnedEngineTips);
                          m_SpawnedEngineTips = null;
                      }
                  }
                  else
                  {
                      if (!m_SpawnedEngineTips)
                      {
                          m_SpawnedEngineTips = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.EngineTipPos);
                          m_SpawnedEngineTips.localPosition = Vector3.zero;
                          m_SpawnedEngineTips.localRotation = Quaternion.Euler(0,0,0);
                      }
                  }
                  break;
          }

          // True only when all three categories pass, for example wp and eng true but arAndRort
          // false returns false.
          if (wp && arAndRort && eng == true)
          {
              return true;
          }
          return false;
      }
      
      /// <summary>
      /// 在Player退出MLab时调用 检查是否允许退出 
      /// </summary>
      public void CheckIfEquippedWeaponsOnExitMLab()
      {

          // When the gear is incomplete, the NPC reminds the player and the lab stays open. The
          // reminder is skipped while a dialogue is running, so repeated exit presses do not start
          // overlapping talks.
          if (!CheckIfEquippedPhaseGears())
          {
              if (!DialogManager.IsInDialog)
              {
                  DialogManager.StartNPCDialog(TutorialRob.CheckIfEquippedWeaponsOnExitMLab,TutorialRob,
                      TutorialRob.DialogIcon);
              }
          }
          else
          {
              // The objective is reset only when the player is standing in the lab room, and never
              // during TalentInstall.
              if (MainLevelScene.PlayerSc.RelativeDungRoom == MyLabRoom)
              {
                  if (TutorialPhase != PhaseOfTutorial.TalentInstall)
                  {
                      m_objectiveTip.SetText(UITextManager.TutorialObjective_EnterRightRoom, 170808);
                  }

              }

              MachineLabUI.Instance.LeaveMachineLab();
          }
          
      }

      /// <summary>
      /// Called on each install. Once the phase's gear is complete, it cuts the NPC's current talk
      /// and advances. MLab_W opens the lab's right door into Combat01, MLab_AC does the same into
      /// Combat02, and MLab_E starts Combat03.
      /// </summary>
      public void CheckIfEquippedAllGearsWhenInstall()
      {
          if (CheckIfEquippedPhaseGears())
          {
              TutorialRob.StopMyDialogue();
              switch (TutorialPhase)
              {
                  case PhaseOfTutorial.MLab_W:
                      // The weapon state HUD turns on only once both tutorial weapons are
                      // equipped.
                      UIManager.UIMInstance.WeaponStateBoxMng.gameObject.SetActive(true);
                      MyLabRoom.OpenRoomDirectionDoor(Door.DirOfDoor.Right);
                      m_objectiveTip.SetText(UITextManager.TutorialObjective_EnterRightRoom, 170808);
                      PhaseStartTalk_Combat01();
                      break;
                  case PhaseOfTutorial.Combat01:
                  
                      break;
                  case PhaseOfTutorial.MLab_AC:
                      MyLabRoom.OpenRoomDirectionDoor(Door.DirOfDoor.Right);
                      m_objectiveTip.SetText(UITextManager.TutorialObjective_EnterRightRoom, 170808);
                      PhaseStartTalk_Combat02();

                      if (m_SpawnedMapTip)
                      {
                          // The map pointer was parented under the map's origin room position, so
                          // it is moved back under the pool before Despawn.
                          m_SpawnedMapTip.SetParent(UIPool.transform);
                          UIPool.Despawn(m_SpawnedMapTip);
                          m_SpawnedMapTip = null;
                      }
                      
                      break;
                  case PhaseOfTutorial.MLab_E:
                      m_objectiveTip.SetActive(false);
                      PhaseStartTalk_Combat03();
                      break;
              }
          }
      }

      protected void PhaseStartTalk_Combat01()
      {
          // The phase is set before the talk, so later book closes and failures are handled as
          // Combat01.
          TutorialPhase = PhaseOfTutorial.Combat01;
          DialogManager.StartNPCDialog(TutorialRob.PhaseStartTalk_Combat01,TutorialRob,TutorialRob.DialogIcon);
      }
      
      /// <summary>
      /// 刚进入这个房间的时候 不会直接触发
      /// </summary>
      public IEnumerator OnEnterRangeRoomInCombat01P()
      {
          // A coroutine the caller must start. The flag set here is what lets
          // DealOnExitTutorialBook spawn enemies once the book closes. Fight mode turns on 1 s
          // later, together with the talk.
          m_objectiveTip.SetActive(false);
          
          TutorialRob.CanInteract = false;
          HasEnterRangeRoomInCombat01P = true;
          //P1
          MyRangeRoom.CloseRoomAllDoors();
          yield return new WaitForSeconds(1.0f);
          DialogManager.StartNPCDialog(TutorialRob.OnEnterRangeRoomInCombat01P,TutorialRob,TutorialRob.DialogIcon);
          MainLevelScene.Instance.GameActionMode = MainLevelScene.ActionModeOfGame.FightMode;
      }

      private void SpawnCombat01Enemy()
      {
          // Running is set before spawning, so a failure reported during the fight is honored by
          // PlayerFailInThisPhase. The flag blocks a second spawn from another book close.
          CurTaskExeState = ExeStateOfCurTask.Running;
          MyPlayer.RecoverToBestState(false);
          
          HasSpawnCombat01Enemy = true;
          MyRangeRoom.SpawnEnemyForCombat();
      }

      /// <summary>
      /// 内部实现 在清完一批敌人的时候调用
      /// </summary>
      public void OnClearAllTargetEnemy()
      {
          // Success is recorded before branching. Combat01 moves to MLab_AC with armor and core
          // pointers, Combat02 moves to MLab_E with an engine pointer, and TalentBattle finishes
          // the tutorial. Other phases only reset the NPC's talk.
          TutorialRob.CanInteract = true;
          CurTaskExeState = ExeStateOfCurTask.Success;
          switch (TutorialPhase)
          {
              case PhaseOfTutorial.Combat01:
                  // Cleared after Combat01 is won.
                  CheckArmory = false;
                  TutorialPhase = PhaseOfTutorial.MLab_AC;
                  DialogManager.StartNPCDialog(TutorialRob.DropArmorAndCoreLootBox,TutorialRob,TutorialRob.DialogIcon);
                  
                      
                  m_SpawnedArmorTip = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.ArmorTipPos);
                  m_SpawnedArmorTip.localPosition = Vector3.zero;
                  m_SpawnedArmorTip.localRotation = Quaternion.Euler(0,0,0);

                  m_SpawnedCore = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.CoreTipPos);
                  m_SpawnedCore.localPosition = Vector3.zero;
                  m_SpawnedCore.localRotation = Quaternion.Euler(0,0,0); 
                  break;
              case PhaseOfTutorial.Combat02:
                  TutorialPhase = PhaseOfTutorial.MLab_E;
                  DialogManager.StartNPCDialog(TutorialRob.DropEngineLootBox,TutorialRob,TutorialRob.DialogIcon);
                  
                  m_SpawnedEngineTips = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.EngineTipPos);
                  m_SpawnedEngineTips.localPosition = Vector3.zero;
                  m_SpawnedEngineTips.localRotation = Quaternion.Euler(0,0,0);
                  break;
              case PhaseOfTutorial.TalentBattle:
                  FinalEnd();                  
                  break;
          }
          // Runs after every branch, including FinalEnd.
          TutorialRob.ConvertToIdleTalkNode();
      }

      public void DropArmorAndCoreLootBox(List<EventValueClass> val)
      {
          // The IDs are set before the drop, so the box holds the tutorial armor and core that
          // CheckIfEquippedPhaseGears looks for.
          MyRangeRoom.SetLootAromorAndCoreID(GearData.TutorialArmor,GearData.TutorialCore);
          
          MyRangeRoom.DropArmorAndCoreLootBox();

          m_objectiveTip.SetText(UITextManager.TutorialObjective_TakeAllGear,170809);
      }

      protected void ShowTutorBook_Transport(List<EventValueClass> val)
      {
          // Enables the lab's map hint and opens tag 3. The map pointer is spawned without a
          // parent and then placed at the map's origin room position with unit scale.
          MachineLabUI.Instance.ToggleMapTip(true);
          List<int> temp = new List<int>() {3};
          ShowTutorBookByIndex(temp);
          TutorialRob.ConvertToIdleTalkNode();
          
          //为MMap上添加指引
          m_SpawnedMapTip = UIPool.Spawn(MachineLabUI.Instance.MapTipPre);
          m_SpawnedMapTip.SetParent(UIManager.UIMInstance.LMapManager.OriginRoomPos);
          m_SpawnedMapTip.localPosition = Vector3.zero;
          m_SpawnedMapTip.localScale = Vector3.one;
      }

      /// <summary>
      /// 在谈话后失败了 暂时赶脚  立刻转移出去
      /// </summary>
      /// <param name="talkNode"></param>
      /// <returns></returns>
      private IEnumerator DealAfterCombat0102Failed(DialogueGraph talkNode)
      {
          // Reached from DealAfterTransportToTheRoom when the player lands in the lab after a
          // failed Combat01 or Combat02. It restores the player and resets the range room, and
          // opens the range room's left door and the lab's right door so the player can walk back.
          // After 1 s it gives back control and plays the given talk.
          TutorialRob.CanInteract = false;
          MyPlayer.RecoverToBestState(true);
          MyRangeRoom.OnPlayerFailedInCombat();
          MyRangeRoom.OpenRoomDirectionDoor(Door.DirOfDoor.Left);
          MyLabRoom.OpenRoomDirectionDoor(Door.DirOfDoor.Right);

          // Cleared so the next book close after re-entering the range room spawns the enemies
          // again.
          HasSpawnCombat01Enemy = false;
          yield return new WaitForSeconds(1.0f);
          MyPlayer.TogglePlayerActionPermit(true, gameObject);
          DialogManager.StartNPCDialog(talkNode, TutorialRob,TutorialRob.DialogIcon);
          TutorialRob.CanInteract = true;
          
          Debug.Log(" dely fail ");
          
          m_objectiveTip.SetText(UITextManager.TutorialObjective_EnterRightRoom,170808);
      }

     
      private void PhaseStartTalk_Combat02()
      {
          // The objective hides at once, because the next goal comes from the range room entry.
          TutorialPhase = PhaseOfTutorial.Combat02;
          DialogManager.StartNPCDialog(TutorialRob.PhaseStartTalk_Combat02,TutorialRob,TutorialRob.DialogIcon);
          m_objectiveTip.SetActive(false);
      }

      
      /// <summary>
      /// 在两个战斗实验中都可能要的机制 来自EventCallback的监听
      /// </summary>
      /// <returns></returns>
      protected void AfterEquipANCCheck(List<EventValueClass> val)
      {
          // Runs the check as a coroutine because it may need to wait for dialogue and the lab UI
          // to close.
          StartCoroutine(StartDirStartCheck());
      }
      /// <summary>
      /// 确保在出Player进入这个Room的时候开启
      /// </summary>
      /// <returns></returns>
      private IEnumerator StartDirStartCheck()
      {
          // When the player is already in the range room, this polls every frame until no dialogue
          // is running and the machine lab is not the open UI module, then re-runs the room's
          // entry logic. Otherwise it only points the objective at the next room. The loop has no
          // timeout, and StopAllCoroutines on leaving is what ends it.
          if (MainLevelScene.PlayerSc.RelativeDungRoom.gameObject == MyRangeRoom.gameObject)
          {
              while (true)
              {
                  if (!DialogManager.IsInDialog)
                  {
                      if (UIManager.UIMInstance.CurUITotalModule != UIManager.TotalModuleOfUI.MachineLab)
                      {
                          m_objectiveTip.SetActive(false);
                          MyRangeRoom.OnPlayerEnterRoom();
                          break;
                      }
                  }
                  yield return null;
              }
          }
          else
          {
              m_objectiveTip.SetText(UITextManager.TutorialObjective_EnterRightRoom,170808);
          }
          
      }
      
      
      public IEnumerator OnEnterRangeRoomInCombat02P()
      {
          // A coroutine the caller must start. After 1 s it opens the armor and core pages.
          // Closing that book then spawns the Combat02 enemies through DealOnExitTutorialBook,
          // guarded by the flag set here.
          TutorialRob.CanInteract = false;
          HasEnterRangeRoomInCombat02P = true;
          //P1
          MyRangeRoom.CloseRoomAllDoors();
          yield return new WaitForSeconds(1.0f);
          
          ShowTutorBook_ArmorAndCore();
      }
      
      /// <summary>
      /// 供教程A2 掉完装备后谈话调用
      /// </summary>
      private void ShowTutorBook_ArmorAndCore()
      {
          // Tag 4 becomes the chosen tag, and tag 5 is only unlocked.
          List<int> temp = new List<int>() {4,5};
          ShowTutorBookByIndex(temp);
      }

      private void SpawnCombat02Enemy()
      {
          // Same pattern as Combat01: Running before the spawn, and a flag that blocks a double
          // spawn.
          m_objectiveTip.SetActive(false);
          
          CurTaskExeState = ExeStateOfCurTask.Running;
          MyPlayer.RecoverToBestState(false);
          
          HasSpawnCombat02Enemy = true;
          MyRangeRoom.SpawnEnemyForCombat();
      }

      public void DropEngineLootBox(List<EventValueClass> val)
      {
          // The ID is set before the drop, so the box holds the engine that the MLab_E check
          // requires.
          MyRangeRoom.SetLootEngineID(GearData.TutorialEngine);
          MyRangeRoom.DropEngineLootBox();
          
          m_objectiveTip.SetText(UITextManager.TutorialObjective_TakeAllGear,170809);
      }
      /// <summary>
      /// 转移到下一个房间trap
      /// </summary>
      public void PhaseStartTalk_Combat03()
      {
          // Entering Combat03 lets a later arrival in the trap room reach
          // DealAfterTransportToTrapRoom.
          TutorialPhase = PhaseOfTutorial.Combat03;
          DialogManager.StartNPCDialog(TutorialRob.PhaseStartTalk_Combat03,TutorialRob,TutorialRob.DialogIcon);
      }
      
      
      /// <summary>
      /// 人物转移到新的房间
      /// </summary>
      /// <param name="val"></param>
      protected void TransportToTrapRoom(List<EventValueClass> val)
      {
          // Resets the state to Null after starting the transport, so the Combat03 arrival check
          // treats it as a first entry and not as a retry.
          MachineLabUI.Instance.LeaveMachineLab();
          MainLevelScene.Instance.TransportPlayerToARoomPos(m_myTrapRoom,
              m_myTrapRoom.PlayerStartPos.position);

          CurTaskExeState = ExeStateOfCurTask.Null;
          
      }
      /// <summary>
      /// 人物转移到新的房间
      /// </summary>
      private IEnumerator DealAfterTransportToTrapRoom()
      {
          // A coroutine started on arrival in the trap room for a first entry (Null) or a retry
          // (Fail). It closes the map and lab, freezes the player facing right and refills energy
          // by CurElecMaxLim. After 1 s it plays either the retry talk or the entry talk with the
          // escape objective.
          if (CurTaskExeState == ExeStateOfCurTask.Fail)
          {
              MyPlayer.TogglePlayerActionPermit(true, gameObject);
          }
          UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
          MachineLabUI.Instance.LeaveMachineLab();
          
          HasEnterTrapRoom = true;
          
          MyPlayer.TogglePlayerActionPermit(false, gameObject);
          MyPlayer.AssignAvaToward(BasicAvatar.CharacterToward.Right);
          
          
          //回血
          MyPlayer.RecoverElecOnce(MyPlayer.CurElecMaxLim);
          
          yield return new WaitForSeconds(1.0f);
          
          if (CurTaskExeState == ExeStateOfCurTask.Fail)
          {
              DialogManager.StartNPCDialog(TutorialRob.DealAfterTransportToTrapRoomTryAgain,TutorialRob,
                  TutorialRob.DialogIcon);
          }
          else
          {
              DialogManager.StartNPCDialog(TutorialRob.DealAfterTransportToTrapRoomEnter,TutorialRob,
                  TutorialRob.DialogIcon);
              m_objectiveTip.SetText(UITextManager.TutorialObjective_EscapeLaser,170814);
          }
      }

      protected void ShowTutorBook_Engine(List<EventValueClass> val)
      {
          // Tag 6 is the engine page.
          List<int> temp = new List<int>() {6};
          ShowTutorBookByIndex(temp);
      }

      /// <param name="val"></param>
      protected void StartTrapRoomTask(List<EventValueClass> val)
      {
          // Control returns and Running is set before the trap fires, so a hit during the trap
          // counts as a failure.
          HasStartedTrap = true;
          MyPlayer.TogglePlayerActionPermit(true,gameObject);
          CurTaskExeState = ExeStateOfCurTask.Running;
          m_myTrapRoom.StartRayTrap();
          ToggleGuideBrickActive(m_myTrapRoom.TutorialGuideBrickList[0],true);
      }
      
      public void OnPlayerReachFinalInTrapRoom()
      {
          TraptutComplete();
      }

      public void TraptutComplete()
      {
          // Ignored unless the trap was started and is still Running, so reaching the goal twice,
          // or after a failure, does nothing.
          if (!HasStartedTrap)
              return;
          if (CurTaskExeState != ExeStateOfCurTask.Running)
          {
              return;
          }
          
          m_objectiveTip.SetActive(false);
          
          m_myTrapRoom.StopRayTrap();
          // Success is set after stopping the trap, so no further failure can be recorded for this
          // attempt.
          CurTaskExeState = ExeStateOfCurTask.Success;

          DialogManager.StartNPCDialog(TutorialRob.EnterLv4Tut, TutorialRob,
              TutorialRob.DialogIcon);
      }


      /// <summary>
      /// 在完成Trap关卡后的谈话节点 “进入Lv4教程”结束后调用
      /// </summary>
      /// <param name="val"></param>
      protected void EnterLv4Tut(List<EventValueClass> val)
      {
          // Clears the map display limits and moves to TalentCostGet, then sends the player to the
          // warehouse's centre before the polling chain begins.
          UIManager.UIMInstance.LMapManager.CleanLMapShowLimit();
          TutorialPhase = PhaseOfTutorial.TalentCostGet;
          MainLevelScene.Instance.TransportPlayerToARoomPos(MyWareHouse,MyWareHouse.transform.position);
          ShowLv4Into();
      }
      /// <summary>
      /// 在进入到新开启的Lv4教程后的第一次谈话前调用
      /// </summary>
      public void ShowLv4Into()
      {
          // The guard keeps repeated calls from starting a second chain while one is running.
          if(m_checkCoro == null)
            m_checkCoro=StartCoroutine(CheckSD());
      }

      protected IEnumerator CheckSD()
      {
          while (true)
          {
              // Polls each frame until at least one secret-data unit is held, then enables lab tag
              // 1, moves to CheckUIOpen and places a pointer on the talent slot.
              if (CurrencyMng.CurrencyMngIns.SecDataNum>0)
              {
                  m_objectiveTip.SetText(UITextManager.TutorialObjective_InstallAbility,170817);
                  // Nulled before the next step is stored, so the field always names the live
                  // step.
                  m_checkCoro = null;
                  break;
              }

              yield return null;
          }
          MachineLabUI.Instance.ToggleTagInteract(1, true);
          m_checkCoro=StartCoroutine(CheckUIOpen());
          
          m_spawnedTalentTip = UIPool.Spawn(MachineLabUI.Instance.GenTipPre, MachineLabUI.Instance.TalentTipPos);
          m_spawnedTalentTip.localPosition = Vector3.zero;
          m_spawnedTalentTip.localRotation = Quaternion.Euler(0,0,0);
      }

      public IEnumerator CheckUIOpen()
      {
          while (true)
          {
              // Waits for the lab to accept input, then plays the talent tip talk once and moves
              // on.
              if (MachineLabUI.Instance.CanAct)
              {
                  DialogManager.StartNPCDialog(TutorialRob.TalentOpenTip, TutorialRob,
                      TutorialRob.DialogIcon);
                  m_checkCoro = null;
                  break;
              }
              yield return null;
          }
          m_checkCoro=StartCoroutine(CheckIfOpenTalentPanel());
      }

      protected IEnumerator CheckIfOpenTalentPanel()
      {
          while (true)
          {
              // Waits until the lab's chosen tag is the second tag button. The talent pointer is
              // despawned only if the pool still has it spawned.
              if (MachineLabUI.Instance.ModuleTagManager.m_CurChosenTag ==
                  MachineLabUI.Instance.ModuleTagManager.TagButtonList[1])
              {
                  if (UIPool.IsSpawned(m_spawnedTalentTip))
                  {
                      UIPool.Despawn(m_spawnedTalentTip);
                      m_spawnedTalentTip = null;
                  }
                  break;
              }
              yield return null;
          }
          
          m_checkCoro = null;
          m_checkCoro =StartCoroutine(CheckTalentNum());
          // The top-up loop starts only once, even if this step is reached again.
          if(m_sdNumCheck == null)
              m_sdNumCheck = StartCoroutine(SDRemainCheck());
      }

      protected IEnumerator CheckTalentNum()
      {
          while (true)
          {
              // Sums CurPAbLevel over the active abilities each frame. For example, levels 2 and 1
              // give 3, which meets the threshold of 3 and ends the loop.
              m_installedCount = 0;
              for (int i = 0; i < MachineLabUI.Instance.TalentPoolManager.ActivedPAbList.Count; i++)
              {
                  m_installedCount += MachineLabUI.Instance.TalentPoolManager.ActivedPAbList[i].CurPAbLevel;
              }

              if (m_installedCount >= 3)
              {
                  m_checkCoro = null;
                  m_objectiveTip.SetActive(false);
                  break;
              }
              yield return null;
          }
          // Closes the lab, moves to TalentBattle and sends the player to the range room's
          // teleport point. That arrival is handled by the TalentBattle case of
          // DealAfterTransportToTheRoom.
          MachineLabUI.Instance.LeaveMachineLab();
          
          TutorialPhase = PhaseOfTutorial.TalentBattle;
          MainLevelScene.Instance.TransportPlayerToARoomPos(MyRangeRoom,MyRangeRoom.MyTPM.transform.position);
          TutorialRob.CanInteract = false;
      }

      
      
      protected void StartLv4Battle(List<EventValueClass> val)
      {
          // Running is set before spawning, so a defeat reaches PlayerFailInThisPhase. The player
          // is fully restored first.
          CurTaskExeState = ExeStateOfCurTask.Running;
          MyPlayer.RecoverToBestState(true);
          MyRangeRoom.SpawnEnemyForCombat();
          
          m_objectiveTip.SetActive(false);
      }

      protected IEnumerator SDRemainCheck()
      {
          while (true)
          {

              // Ends once FinalEnd sets End. Until then it checks every frame.
              if (TutorialPhase == PhaseOfTutorial.End)
              {
                  break;
              }
              // Below 60, it grants SecDataMaxNum minus the current amount, filling to the
              // maximum. For example, with a maximum of 100 and 40 held, it grants 60.
              if (CurrencyMng.CurrencyMngIns.SecDataNum<60)
              {
                  CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData,CurrencyMng.CurrencyMngIns.SecDataMaxNum-CurrencyMng.CurrencyMngIns.SecDataNum);
              }
              yield return null;
          }
      }

      /// <summary>
      /// 在实验四 知识演示结束后转到战斗场
      /// </summary>
      /// <param name="talkNode"></param>
      /// <returns></returns>
      private IEnumerator DealAftertTalentBattle(DialogueGraph talkNode)
      {
          // Used for both the first entry and the retry. It restores the player and resets the
          // range room, then after 1 s gives back control and plays the given talk.
          MyPlayer.RecoverToBestState(true);
          MyRangeRoom.OnPlayerFailedInCombat();
          yield return new WaitForSeconds(1.0f);
          MyPlayer.TogglePlayerActionPermit(true, gameObject);
          DialogManager.StartNPCDialog(talkNode, TutorialRob,TutorialRob.DialogIcon);
      }
      
      protected void FinalEnd()
      {
          // Setting End also stops SDRemainCheck on its next frame.
          TutorialPhase = PhaseOfTutorial.End;

          DialogManager.StartNPCDialog(TutorialRob.FinalEnd, TutorialRob, TutorialRob.DialogIcon);
          
          //切断任何的immediate record
          UIManager.UIMInstance.LMapManager.CleanLMapShowLimit();
          
          // The static flag is set before SaveArchive, so the save runs after completion is
          // recorded.
          HasCompletedTutorial = true;
          MMArchiveManager.ArchiveMngIns.SaveArchive();
      }
    #endregion

    #region ReceiveFromCode
      
    /// <summary>
    /// 谈话阶段+转移房间完成后
    /// </summary>
    /// <param name="room"></param>
    public void DealAfterTransportToTheRoom(DungeonRoom room)
    {
        // Runs after a transport lands. Combat01 and Combat02 react only to landing in the lab
        // after a Fail. Combat03 reacts to landing in the trap room in the Null or Fail state.
        switch (TutorialPhase)
        {
            case PhaseOfTutorial.Combat01:
                if (room == MyLabRoom && CurTaskExeState == ExeStateOfCurTask.Fail)
                {
                    StartCoroutine(DealAfterCombat0102Failed(TutorialRob.FailBattle1));
                }
                break;
            case PhaseOfTutorial.Combat02:
                if (room == MyLabRoom && CurTaskExeState == ExeStateOfCurTask.Fail)
                {
                    StartCoroutine(DealAfterCombat0102Failed(TutorialRob.FailBattle2));
                }
                break;
            case PhaseOfTutorial.Combat03:
                if (room == m_myTrapRoom)
                {
                    if (CurTaskExeState == ExeStateOfCurTask.Null || CurTaskExeState == ExeStateOfCurTask.Fail)
                    {
                        StartCoroutine(DealAfterTransportToTrapRoom());
                    }
                }
                break;
            case PhaseOfTutorial.TalentBattle:
                // TalentBattle: landing in the range room when not failed starts the battle talk.
                // Landing in the lab after a Fail, which DelayResetOnPlayerFail arranges, plays
                // the retry talk and points the objective back.
                if (room == MyRangeRoom && CurTaskExeState != ExeStateOfCurTask.Fail)
                {
                    StartCoroutine(DealAftertTalentBattle(TutorialRob.StartLv4Battle));
                }else if (room == MyLabRoom && CurTaskExeState == ExeStateOfCurTask.Fail)
                {
                    m_objectiveTip.SetText(UITextManager.TutorialObjective_EnterRightRoom,170808);
                    
                    StartCoroutine(DealAftertTalentBattle(TutorialRob.StartLv4BattleRetry));
                }
                break;
        }
    }

    /// <summary>
    /// 退出TutorialBook的时候调用 
    /// </summary>
    public void DealOnExitTutorialBook()
    {
        // Closing the book is what starts each phase's next step. The flags make every case
        // one-shot until a failure clears them.
        switch (TutorialPhase)
        {
            case PhaseOfTutorial.BaseIntro:
                PhaseEndTalk_BaseIntro();
                break;
            case PhaseOfTutorial.Combat01:
                if (HasEnterRangeRoomInCombat01P && !HasSpawnCombat01Enemy)
                {
                    SpawnCombat01Enemy();
                }
                break;
            case PhaseOfTutorial.Combat02:
                if (HasEnterRangeRoomInCombat02P && !HasSpawnCombat02Enemy)
                {
                    SpawnCombat02Enemy();
                }
                break;
            case PhaseOfTutorial.Combat03:
                if (HasEnterTrapRoom && !HasStartedTrap)
                {
                    DialogManager.StartNPCDialog(TutorialRob.DealAfterTransportToTrapRoomStartMission, TutorialRob,
                        TutorialRob.DialogIcon);
                }
                break;
        }
    }

    public void DealOnExitTempTutorBook()
    {
        //武器安装阶段 阻止在查看完模块书后可以移动
        if (TutorialPhase == PhaseOfTutorial.MLab_W)
        {
            // Releases the freeze set by OnEnterMLabMachine, again only in MLab_W.
            MachineLabUI.Instance.ToggleActPermission(true, gameObject);
        }
    }

    /// <summary>
    /// 在Player试图按按钮退出实验室的时候调用
    /// </summary>
    public void DealOnPressExitInMLab()
    {
        // In MLab_W, exit always goes through the gear check. In MLab_AC and MLab_E it is checked
        // only once the matching loot flag is set, and before that the player may leave freely.
        // Every other phase leaves directly.
        switch (TutorialPhase)
        {
            case PhaseOfTutorial.MLab_W:
                CheckIfEquippedWeaponsOnExitMLab();
                break;
            case PhaseOfTutorial.MLab_AC:
                if (HasLootAandC)
                {
                    CheckIfEquippedWeaponsOnExitMLab();
                }
                else
                {
                    MachineLabUI.Instance.LeaveMachineLab();
                }
                break;
            case PhaseOfTutorial.MLab_E:
                if (HasLootE)
                {
                    CheckIfEquippedWeaponsOnExitMLab();
                }
                else
                {
                    MachineLabUI.Instance.LeaveMachineLab();
                }
                break;
            default:
                MachineLabUI.Instance.LeaveMachineLab();
                break;
        }
    }
    
    
    
    /// <summary>
    /// 来自战斗和强制传送的时候
    /// </summary>
    public void PlayerFailInThisPhase()
    {
        // Only a Running task can fail, so repeated reports from combat death and forced transport
        // act once.
        if (CurTaskExeState != ExeStateOfCurTask.Running)
        {
            return;
        }
        CurTaskExeState = ExeStateOfCurTask.Fail;
        MyPlayer.TogglePlayerActionPermit(false, gameObject);
        // Each case clears the one-shot flag that blocked a retry, and the trap is also stopped.
        MyPlayer.SuspendAllBehaviour();
        
        switch (TutorialPhase)
        {
            case PhaseOfTutorial.Combat01:
                HasSpawnCombat01Enemy = false;
                break;
            case PhaseOfTutorial.Combat02:
                HasSpawnCombat02Enemy = false;
                break;
            case PhaseOfTutorial.Combat03:
                HasStartedTrap = false;
                m_myTrapRoom.StopRayTrap();
                break;
        }

        // The reset runs as a coroutine so the fade can finish before the player is moved.
        StartCoroutine(DelayResetOnPlayerFail());
    }

    protected IEnumerator DelayResetOnPlayerFail()
    {
        // Fades to black over 1.5 s and sorts the player 3 above the curtain's top layer so the
        // character stays visible. After the wait it fades back.
        MyPlayer.MyCamera.OpenEnviCurtainWithFadeBlack(1.5f);
        MyPlayer.MoveOutRenderSort();
        MyPlayer.UpdateSpriteRenderSort(MyPlayer.MyCamera.EnviCurtainTopRenderSort+3);
        yield return new WaitForSeconds(1.5f);
        MyPlayer.MyCamera.CloseEnviCurtainWithFadeBlack(1.5f);
        MyPlayer.MoveInRenderSort();
        // Combat and talent-battle failures stop the enemies and send the player to the lab's
        // teleport point. A Combat03 failure sends the player to the trap room start. Either
        // arrival then reaches DealAfterTransportToTheRoom with Fail set. The lab phases do
        // nothing here.
        switch (TutorialPhase)
        {
            case PhaseOfTutorial.Combat01:
                MyRangeRoom.StopAllEnemyWorking();
                MainLevelScene.Instance.StartTranspotToTPM(MyLabRoom.MyTPM);
                break;
            case PhaseOfTutorial.MLab_AC:
                break;
            case PhaseOfTutorial.Combat02:
                MyRangeRoom.StopAllEnemyWorking();
                MainLevelScene.Instance.StartTranspotToTPM(MyLabRoom.MyTPM);
                break;
            case PhaseOfTutorial.MLab_E:
                break;
            case PhaseOfTutorial.Combat03:
                MainLevelScene.Instance.TransportPlayerToARoomPos(m_myTrapRoom, m_myTrapRoom.PlayerStartPos.position);
                break;
            case PhaseOfTutorial.TalentBattle:
                MyRangeRoom.StopAllEnemyWorking();
                MainLevelScene.Instance.StartTranspotToTPM(MyLabRoom.MyTPM);
                break;
        }
    }
    #endregion

    #region OnUIAreaInteract

    protected void AloneShowTutorialBook(List<EventValueClass> val)
    {
        // Opens the book without unlocking tags or freezing the player.
        TutorBookMng.ToggleTutorialBookPanel(true);
    }
    

    /// <summary>
    /// 目前所有打不通后的强制敌人生成方法  以及Combat01
    /// </summary>
    public void CombatWithTargetEnemyAgain()
    {
        // Forces Combat01 whatever the current phase, then spawns the range room enemies and
        // resets the NPC's talk.
        TutorialPhase = PhaseOfTutorial.Combat01;
        MyRangeRoom.SpawnEnemyForCombat();
        TutorialRob.ConvertToIdleTalkNode();
    }

    public void LeaveTutorialLevel(List<EventValueClass> val)
    {
        // Order: death bookkeeping, then cleanup, then the return home. StopAllCoroutines comes
        // last and ends any polling loop or delayed talk still running on this component.
        MainLevelScene.Instance.IfPlayerDeadThisTime(true,true,false);
        FuncOnLeaveTutorial();
        MainLevelScene.Instance.FuncBackToBornPlace();
        CheckArmory = false;
        CheckMap = false;

        StopAllCoroutines();
    }
    
        #endregion
    
    

    /// <summary>
    /// 在离开Tutorial的时候调用
    /// </summary>
    public void FuncOnLeaveTutorial()
    {
        // Returns to NotReady and closes the book, then despawns every spawned object and nulls
        // its field, so a later run starts by spawning fresh ones.
        UIManager.UIMInstance.LMapManager.CleanLMapShowLimit();
        if (m_sdNumCheck != null)
        {
            StopCoroutine(m_sdNumCheck);
        }
        
        //组件
        TutorialPhase = PhaseOfTutorial.NotReady;
        TutorBookMng.ToggleTutorialBookPanel(false);
        
        //场景上的NPC
        if (TutorialRob && MainLevelScene.Instance.InteractObjPool.IsSpawned(TutorialRob.transform))
        {
            TutorialRob.RecoverOriginTalkStartNode();
            MainLevelScene.Instance.InteractObjPool.Despawn(TutorialRob.transform);
            TutorialRob.transform.position = new Vector3(-50,-50,0);
        }
        //数据
        ResetProcessData();
        //prefab
        if (m_SpawnedW01)
        {
            UIPool.Despawn(m_SpawnedW01);
            m_SpawnedW01 = null;
        }
        if (m_SpawnedW02)
        {
            UIPool.Despawn(m_SpawnedW02);
            m_SpawnedW02 = null;
        }

        if (m_SpawnedArmorTip)
        {
            UIPool.Despawn(m_SpawnedArmorTip);
            m_SpawnedArmorTip = null;
        }

        if (m_SpawnedCore)
        {
            UIPool.Despawn(m_SpawnedCore);
            m_SpawnedCore = null;
        }

        if (m_SpawnedEngineTips)
        {
            UIPool.Despawn(m_SpawnedEngineTips);
            m_SpawnedEngineTips = null;
        }

        if (m_SpawnedMapTip)
        {
            // Moved back under the pool before Despawn because it was parented to the map.
            m_SpawnedMapTip.SetParent(UIPool.transform);
            UIPool.Despawn(m_SpawnedMapTip);
            m_SpawnedMapTip = null;
        }

        if (m_spawnedTalentTip)
        {
            UIPool.Despawn(m_spawnedTalentTip);
            m_spawnedTalentTip = null;
        }
        if(m_checkCoro != null)
        {
            StopCoroutine(m_checkCoro);
            m_checkCoro = null;
        }

        if (m_sdNumCheck != null)
        {
            StopCoroutine(m_sdNumCheck);
            m_sdNumCheck = null;
        }

        if (m_objectiveTip)
        {
            // With the field nulled, the next OnPlayerEnterPreRoom creates a new objective tip.
            UIPool.Despawn(m_objectiveTip.transform);
            m_objectiveTip = null;
        }

    }

    

    #region ForNPCCall
    /// <summary>
    /// These methods only update the objective text and depend on m_objectiveTip existing.
    /// </summary>
    public void AfterGetArmorAndCore()
    {
        m_objectiveTip.SetText(UITextManager.TutorialObjective_OpenMapAndTransport,170813);
    }
    
    public void AfterGetEngine()
    {
        m_objectiveTip.SetText(UITextManager.TutorialObjective_InstallGear,170810);
    }

    public void AfterTransport()
    {
        m_objectiveTip.SetText(UITextManager.TutorialObjective_InstallGear,170810);
    }

    public void BeforeGetCoin()
    {
        m_objectiveTip.SetText(UITextManager.TutorialObjective_GetCoin,170815);
    }
    #endregion
}

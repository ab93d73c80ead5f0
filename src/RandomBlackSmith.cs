/*
 * Runs an NPC that, through dialogue-graph events, lets the player pay currency to generate a gear
 * drop of a chosen type. ActiveNPC subscribes four named events to IntoWork, CheckSpawnNode,
 * AddTalkCount and FinalBuild, and InactiveNPC removes them. CheckSpawnNode rolls which of four
 * gear options gets a higher rate and rewrites the dialogue variables and option texts to show it.
 * IntoWork checks funds and records the chosen option, and SpawnLoot later turns that choice into
 * a loot drop and clears it. A new roll is allowed only after the cleared-room count changes and
 * no build has happened in this spawn.
 */
using BehaviorDesigner.Runtime.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RandomBlackSmith : BasicNPC
{
  /// <summary>
  /// Allows CheckSpawnNode to roll a new high-rate option; ActiveNPC sets it and the roll clears
  /// it.
  /// </summary>
  protected bool m_AbleToRefresh = true;

  /// <summary>
  /// Cleared-room count seen at the last refresh; starting at -1 makes the first ActiveNPC differ
  /// from any non-negative count.
  /// </summary>
  protected int m_LastCheckedClearNum = -1;

  protected string m_LabHighRate = "";

  /// <summary>
  /// Set by StartFinalWork so the final build's HP cost is taken only once.
  /// </summary>
  protected bool m_OnFinalBuild;

  [Header("")]
  [Tooltip("常规对话动画名")]
  public string NormalName = "";

  [Tooltip("略生气对话动画名")]
  public string LittleAngryName = "";

  [Tooltip("生气对话动画名")]
  public string AngryName = "";

  [Tooltip("常规生成行为动画名")]
  public string NormalWorkName = "";

  [Tooltip("爆炸前生成动画动画名")]
  public string FinalWorkName = "";

  /// <summary>
  /// Option chosen in IntoWork, where 0 to 3 map to gear types in SpawnLoot; -1 means none, which
  /// SpawnLoot treats as any type.
  /// </summary>
  protected int m_CurSelectedIndex = -1;

  [Header("")]
  [Tooltip("普通生成需消耗货币类型")]
  public CurrencyMng.TypeOfCurrency CostType;

  [Tooltip("普通生成消耗量")]
  public int Cost;

  [Tooltip("暴怒生成生命值消耗百分比")]
  public float HPCostRate;

  [Header("")]
  [Tooltip("常规生成时使用烟雾特效")]
  public GameObject SmokeEffect;

  [Tooltip("常规烟雾特效生成点位")]
  public Transform EffectPos;

  [Tooltip("")]
  public GameObject FinalSmokeEffect;

  [Tooltip("当前怒气值")]
  public RandomBlackSmith.ANGRY_LEVEL AngryLevel;

  [Tooltip("")]
  public RActSpawnLoot LootAct;

  protected int m_ContinueTalkCount;

  /// <summary>
  /// Option from 0 to 3 that receives the high-rate label and, if the player picks it, the extra
  /// rate in SpawnLoot.
  /// </summary>
  protected int m_HightRateIndex;

  protected bool m_BuildEquip;

  /// <summary>
  /// Set when the language text changes, so the next CheckSpawnNode rebuilds the option texts.
  /// </summary>
  protected bool m_LangChange;

  [Header("")]
  [Tooltip("")]
  public GraphSpace.DialogueGraph MainPartDia;

  [Tooltip("")]
  public GraphSpace.DialogueGraph NotEnoughCash;

  [Tooltip("")]
  public GraphSpace.DialogueGraph BuildComplete;

  [Tooltip("")]
  public GraphSpace.DialogueGraph ReAsk;

  [Tooltip("")]
  public GraphSpace.OptionNode OptionPart;

  /// <summary>
  /// Marks that a build happened in this spawn, which stops ActiveNPC from resetting the dialogue
  /// to MainPartDia.
  /// </summary>
  protected bool m_SpawnThisTime;

  /// <summary>
  /// Dialogue that DelyStart opens.
  /// </summary>
  protected GraphSpace.DialogueGraph m_NextTarget;

  /// <summary>
  /// Start dialogue id 1 is the state SpawnSmoke sets after a build, so an NPC restored in that
  /// state keeps its post-build dialogue instead of being reset on activation.
  /// </summary>
  public override void ResetMidway(MMMobile.SaveDataContainer _container)
  {
    base.ResetMidway(_container);
    if (this.m_StartDialogID != 1)
      return;
    this.m_SpawnThisTime = true;
  }

  protected override void OnSpawned() => base.OnSpawned();

  protected override void OnDespawned()
  {
    base.OnDespawned();
    this.m_SpawnThisTime = false;
  }

  /// <summary>
  /// Fills the high-rate label once, then refreshes it whenever the language changes.
  /// </summary>
  protected override void Start()
  {
    base.Start();
    this.OnLangChange();
    UITextManager.Instance.OnLangChangeEvent += new System.Action(this.OnLangChange);
  }

  protected void OnLangChange()
  {
    this.m_LabHighRate = UITextManager.NPC_RandomBlackSmith_HighRate;
    this.m_LangChange = true;
  }

  public override void ActiveNPC()
  {
    base.ActiveNPC();
    // Resets to the main dialogue and allows a new roll only when rooms have been cleared since
    // the last check and nothing was built in this spawn.
    if (this.m_LastCheckedClearNum != MMDungeonGenerator.MMDGIns.PlayerHasClearedRoomNum && !this.m_SpawnThisTime)
    {
      this.m_AbleToRefresh = true;
      this.RelDialogueGraph = this.MainPartDia;
      this.m_StartDialogID = 0;
      this.m_LastCheckedClearNum = MMDungeonGenerator.MMDGIns.PlayerHasClearedRoomNum;
    }
    PlayTextSupport.SingleClassBase<PlayTextSupport.EventCenter>.GetInstance().AddEventListener<List<EventValueClass>>("IntoWork", new UnityAction<List<EventValueClass>>(this.IntoWork));
    PlayTextSupport.SingleClassBase<PlayTextSupport.EventCenter>.GetInstance().AddEventListener<List<EventValueClass>>("CheckSpawnNode", new UnityAction<List<EventValueClass>>(this.CheckSpawnNode));
    PlayTextSupport.SingleClassBase<PlayTextSupport.EventCenter>.GetInstance().AddEventListener<List<ReceiveValueClass>>("AddTalkCount", new UnityAction<List<ReceiveValueClass>>(this.AddTalkCount));
    PlayTextSupport.SingleClassBase<PlayTextSupport.EventCenter>.GetInstance().AddEventListener<List<EventValueClass>>("FinalBuild", new UnityAction<List<EventValueClass>>(this.FinalBuild));
  }

  public override void InactiveNPC()
  {
    base.InactiveNPC();
    PlayTextSupport.SingleClassBase<PlayTextSupport.EventCenter>.GetInstance().RemoveEventListener<List<EventValueClass>>("IntoWork", new UnityAction<List<EventValueClass>>(this.IntoWork));
    PlayTextSupport.SingleClassBase<PlayTextSupport.EventCenter>.GetInstance().RemoveEventListener<List<EventValueClass>>("CheckSpawnNode", new UnityAction<List<EventValueClass>>(this.CheckSpawnNode));
    PlayTextSupport.SingleClassBase<PlayTextSupport.EventCenter>.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("AddTalkCount", new UnityAction<List<ReceiveValueClass>>(this.AddTalkCount));
    PlayTextSupport.SingleClassBase<PlayTextSupport.EventCenter>.GetInstance().RemoveEventListener<List<EventValueClass>>("FinalBuild", new UnityAction<List<EventValueClass>>(this.FinalBuild));
  }

  protected override void EnterTalkingAnim()
  {
    base.EnterTalkingAnim();
    // Any angry level other than the three listed plays no extra animation here.
    switch (this.AngryLevel)
    {
      case RandomBlackSmith.ANGRY_LEVEL.NORAML:
        this.MyAnimator.Play(this.NormalName, 0);
        break;
      case RandomBlackSmith.ANGRY_LEVEL.LITTLE:
        this.MyAnimator.Play(this.LittleAngryName, 0);
        break;
      case RandomBlackSmith.ANGRY_LEVEL.MAX:
        this.MyAnimator.Play(this.AngryName, 0);
        break;
    }
  }

  protected void CheckSpawnNode(List<EventValueClass> val)
  {
    if (this.m_AbleToRefresh)
    {
      // The integer overload of Range excludes its max, so this picks a value from 0 to 3.
      this.m_HightRateIndex = UnityEngine.Random.Range(0, 4);
      this.UpdateComment();
      this.m_AbleToRefresh = false;
    }
    // A language change rebuilds the texts even when no new roll is allowed.
    if (!this.m_LangChange)
      return;
    this.UpdateComment();
    this.m_LangChange = false;
  }

  protected void UpdateComment()
  {
    string text1 = "";
    string text2 = "";
    string text3 = "";
    string text4 = "";
    // Each case puts the bracketed label into replace variable k, empties the other three, and
    // appends the high-rate text to option k. For example, index 2 marks variable 2 and sets
    // option 2 to EngineBox plus the label. This needs at least four replace variables and five
    // options.
    switch (this.m_HightRateIndex)
    {
      case 0:
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[0].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[0].Value[index] = "<sh=1,1>[" + this.m_LabHighRate + "]</sh>";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[1].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[1].Value[index] = "";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[2].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[2].Value[index] = "";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[3].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[3].Value[index] = "";
        text1 = UITextManager.ArmorBox + UITextManager.NPC_RandomBlackSmith_HighRate;
        text2 = UITextManager.WeaponBox;
        text3 = UITextManager.EngineBox;
        text4 = UITextManager.CoreBox;
        break;
      case 1:
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[0].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[0].Value[index] = "";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[1].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[1].Value[index] = "<sh=1,1>[" + this.m_LabHighRate + "]</sh>";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[2].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[2].Value[index] = "";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[3].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[3].Value[index] = "";
        text1 = UITextManager.ArmorBox;
        text2 = UITextManager.WeaponBox + UITextManager.NPC_RandomBlackSmith_HighRate;
        text3 = UITextManager.EngineBox;
        text4 = UITextManager.CoreBox;
        break;
      case 2:
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[0].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[0].Value[index] = "";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[1].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[1].Value[index] = "";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[2].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[2].Value[index] = "<sh=1,1>[" + this.m_LabHighRate + "]</sh>";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[3].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[3].Value[index] = "";
        text1 = UITextManager.ArmorBox;
        text2 = UITextManager.WeaponBox;
        text3 = UITextManager.EngineBox + UITextManager.NPC_RandomBlackSmith_HighRate;
        text4 = UITextManager.CoreBox;
        break;
      case 3:
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[0].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[0].Value[index] = "";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[1].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[1].Value[index] = "";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[2].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[2].Value[index] = "";
        for (int index = 0; index < this.RelDialogueGraph.GetProfile().ReplaceVariable[3].Value.Count; ++index)
          this.RelDialogueGraph.GetProfile().ReplaceVariable[3].Value[index] = "<sh=1,1>[" + this.m_LabHighRate + "]</sh>";
        text1 = UITextManager.ArmorBox;
        text2 = UITextManager.WeaponBox;
        text3 = UITextManager.EngineBox;
        text4 = UITextManager.CoreBox + UITextManager.NPC_RandomBlackSmith_HighRate;
        break;
    }
    this.OptionPart.GetOptions()[0].Text = text1;
    this.OptionPart.GetOptions()[1].Text = text2;
    this.OptionPart.GetOptions()[2].Text = text3;
    this.OptionPart.GetOptions()[3].Text = text4;
    // The fifth option is always set to the cancel text.
    this.OptionPart.GetOptions()[4].Text = UITextManager.Cancel;
  }

  public void FinalBuild(List<EventValueClass> val)
  {
    // Marks the room linked through URPortal as completed on the minimap.
    LittleMapManager.ChangeMapIcon(this.RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
    this.MyAnimator.Play(this.FinalWorkName, 0);
  }

  protected void IntoWork(List<EventValueClass> val)
  {
    // Only these three currencies are checked; any other CostType goes straight to the build. The
    // currency is deducted later, in StartNormalWork, not here.
    switch (this.CostType)
    {
      case CurrencyMng.TypeOfCurrency.SyntheticMetal:
        if (CurrencyMng.CurrencyMngIns.SynMetalNum < this.Cost)
        {
          // Switches to the not-enough-cash dialogue and returns without recording a selection.
          this.m_NextTarget = this.NotEnoughCash;
          this.StartCoroutine(this.DelyStart());
          return;
        }
        break;
      case CurrencyMng.TypeOfCurrency.SecrectData:
        if (CurrencyMng.CurrencyMngIns.SecDataNum < this.Cost)
        {
          this.m_NextTarget = this.NotEnoughCash;
          this.StartCoroutine(this.DelyStart());
          return;
        }
        break;
      case CurrencyMng.TypeOfCurrency.HammondEmblem:
        if (CurrencyMng.CurrencyMngIns.HammondEmblemNum < this.Cost)
        {
          this.m_NextTarget = this.NotEnoughCash;
          this.StartCoroutine(this.DelyStart());
          return;
        }
        break;
    }
    // The first event value carries the chosen option index.
    this.m_CurSelectedIndex = val[0].intValue;
    this.MyAnimator.Play(this.NormalWorkName, 0);
    this.m_SpawnThisTime = true;
  }

  /// <summary>
  /// Waits one frame, then starts whichever dialogue m_NextTarget holds.
  /// </summary>
  private IEnumerator DelyStart()
  {
    yield return null;
    DialogManager.StartNPCDialog(this.m_NextTarget, (BasicNPC) this, this.DialogIcon);
  }

  /// <summary>
  /// Only completes the dialogue node passed in at index 0; no talk counter changes here.
  /// </summary>
  protected void AddTalkCount(List<ReceiveValueClass> val)
  {
    GraphSpace.ReceiveFromCode.FinishThisNode(val, 0);
  }

  public void SpawnSmoke()
  {
    // Uses a loaded effect with the same name when one exists, otherwise the assigned prefab.
    GameObject effectObj = EffectLoader.GetEffectObj(this.SmokeEffect.name);
    Transform trans = MainLevelScene.EffectPool.Spawn(!effectObj ? this.SmokeEffect : effectObj);
    trans.position = this.EffectPos.position;
    trans.GetComponent<EffectAnimObj>().AssignSpriteRenderSort(480);
    // Switches to the ReAsk dialogue with start id 1, the state ResetMidway looks for.
    this.RelDialogueGraph = this.ReAsk;
    this.m_StartDialogID = 1;
  }

  public void SpawnFinalSmoke()
  {
    GameObject effectObj = EffectLoader.GetEffectObj(this.FinalSmokeEffect.name);
    Transform trans = MainLevelScene.EffectPool.Spawn(!effectObj ? this.FinalSmokeEffect : effectObj);
    trans.position = this.transform.position;
    trans.GetComponent<EffectAnimObj>().AssignSpriteRenderSort(480);
  }

  public void StartNormalWork()
  {
    // Deducts the cost and blocks interaction until NormalWorkComplete re-enables it.
    CurrencyMng.CurrencyMngIns.CostCurrency(this.CostType, this.Cost);
    this.m_BuildEquip = true;
    this.ToggleInteractPermit(false, this.gameObject);
  }

  public void StartFinalWork()
  {
    // Runs once; later calls return early.
    if (this.m_OnFinalBuild)
      return;
    this.m_OnFinalBuild = true;
    // Damage is a share of the combined max shield and structure, rounded down: with 100 shield,
    // 200 structure and an HPCostRate of 0.25, the player takes 75.
    int num = (int) Mathf.Floor((MainLevelScene.PlayerSc.MaxShieldValue + MainLevelScene.PlayerSc.MaxStructValue) * this.HPCostRate);
    MainLevelScene.PlayerSc.DirectHurt(num);
    this.CanInteract = false;
  }

  public void SpawnLoot()
  {
    // Limits the drop to the chosen gear type; -1 or any other value allows any type.
    switch (this.m_CurSelectedIndex)
    {
      case 0:
        this.RelativeDungRoom.RoomLootActList[0].GearDropType = LootManager.LimitTypeOfGearDrop.Armor;
        break;
      case 1:
        this.RelativeDungRoom.RoomLootActList[0].GearDropType = LootManager.LimitTypeOfGearDrop.Weapon;
        break;
      case 2:
        this.RelativeDungRoom.RoomLootActList[0].GearDropType = LootManager.LimitTypeOfGearDrop.Engine;
        break;
      case 3:
        this.RelativeDungRoom.RoomLootActList[0].GearDropType = LootManager.LimitTypeOfGearDrop.Core;
        break;
      default:
        this.RelativeDungRoom.RoomLootActList[0].GearDropType = LootManager.LimitTypeOfGearDrop.AnyType;
        break;
    }
    // Raises the extra rate only when the chosen option is the rolled high-rate one; -1 never
    // matches, since the roll is 0 to 3.
    if (this.m_CurSelectedIndex == this.m_HightRateIndex)
      LootManager.LootMngIns.UpdateExRate(0.2f);
    this.RelativeDungRoom.RoomLootActList[0].DecideTheLoot();
    this.RelativeDungRoom.RoomLootActList[0].SpawnDecidedLoot(0);
    // Restores the loot act's defaults so later drops from it are not limited, and clears the
    // selection.
    this.RelativeDungRoom.RoomLootActList[0].IfAssignLootQuality = false;
    this.RelativeDungRoom.RoomLootActList[0].GearDropType = LootManager.LimitTypeOfGearDrop.AnyType;
    this.m_CurSelectedIndex = -1;
  }

  public void NormalWorkComplete() => this.ToggleInteractPermit(true, this.gameObject);

  /// <summary>
  /// Unlike NormalWorkComplete, this leaves interaction disabled.
  /// </summary>
  public void FinalWorkComplete() => this.ToggleInteractPermit(false, this.gameObject);

  public enum ANGRY_LEVEL
  {
    NORAML,
    LITTLE,
    MAX,
  }
}

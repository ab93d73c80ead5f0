/*
 * Applies an enhancement node's effects to the player and later undoes them. Apply resets the life
 * counter, adds one effect value per ExtraData entry to the player's named extra-data values,
 * spawns one pooled buff per configured buff, and installs the configured passive abilities.
 * Unapply reverses these using the lists recorded during Apply. Effect values come from
 * EnhanceModuleManager, keyed by the tree, level and node indices, so InitEnhanceModuleInfor has
 * to run before Apply. LifeCountDown unapplies everything once the counter runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnhanceModEnhancement : LevelEnhancement
{
  [SerializeField]
  protected List<EnhanceModEnhancement.ExtraData> m_ExDatas;

  /// <summary>
  /// Holds the negated delta written for each ExtraData entry, in the same order, so Unapply can
  /// add it back; for example, a delta of 3 is stored as -3.
  /// </summary>
  protected List<float> m_LastChangedExtraData = new List<float>();

  /// <summary>
  /// Remaining life, reset from m_LifeCount on each Apply and decremented by LifeCountDown.
  /// </summary>
  protected int m_CurLifeCount;

  [SerializeField]
  protected int m_LifeCount = 1;

  [Tooltip("")]
  [SerializeField]
  protected bool m_FailPAbWhenUnapply;

  [Tooltip("")]
  [SerializeField]
  protected bool m_FailBuffWhenUnapply;
  /// <summary>
  /// Set once buffs are spawned; it stops ApplyBuffsToPlayer from spawning them twice and doubles
  /// as the Applyed flag. Unapply clears it.
  /// </summary>
  private bool m_RegisteredPlayerBuff;
  private bool m_RegisteredPlayerPAb;
  [SerializeField]
  [Tooltip("生效值为0的情况下是否添加buff")]
  protected bool m_AddBuffIfEffectValueZero = true;

  /// <summary>
  /// Abilities instantiated by ApplyAbility; Unapply detaches those that are still installed.
  /// </summary>
  private List<BasicPassiveAbility> m_SpawnAbilites = new List<BasicPassiveAbility>();

  /// <summary>
  /// Buffs spawned from the pool during Apply; Unapply ends and recycles them only when
  /// m_FailBuffWhenUnapply is set, and empties the list either way.
  /// </summary>
  private List<Buff> m_SpawnedBuffs = new List<Buff>();

  [SerializeReference]
  public IEnhanceCountModifier m_CountModifier;

  [SerializeField]
  [Tooltip("经过叠加后的实际生效值，置0表示无限制")]
  protected float m_CountModifierLimiter;

  /// <summary>
  /// Lookup keys for EnhanceModuleManager.GetCurNodeEffectValue, set by InitEnhanceModuleInfor.
  /// </summary>
  protected int m_TreeIdx;

  protected int m_LevelIdx;

  protected int m_NodeIdx;

  [field: SerializeField]
  public ENHANCE_MODULE_TRIGGER_TYPE EnhanceModTriggerType { get; protected set; }

  [field: SerializeField]
  public ENHANCE_LIFE_TYPE EnhanceLifeType { get; protected set; }

  /// <summary>
  /// Returns true and unapplies when the counter reaches zero or below. With m_LifeCount 3, the
  /// first two calls after Apply return false and the third returns true.
  /// </summary>
  public bool LifeCountDown()
  {
    --this.m_CurLifeCount;
    if (this.m_CurLifeCount > 0)
      return false;
    this.Unapply();
    return true;
  }

  public bool Applyed => this.m_RegisteredPlayerBuff;

  public void InitEnhanceModuleInfor(int _treeIdx, int _levelIdx, int _nodeIdx)
  {
    this.m_TreeIdx = _treeIdx;
    this.m_LevelIdx = _levelIdx;
    this.m_NodeIdx = _nodeIdx;
  }

  /// <summary>
  /// Extra data is changed on every call, while buffs and abilities are skipped if their registered
  /// flags are already set.
  /// </summary>
  public override void Apply()
  {
    this.m_CurLifeCount = this.m_LifeCount;
    this.ApplyExtraDataChange();
    this.ApplyBuffsToPlayer();
    this.ApplyAbilitiesToPlayer();
  }

  public override void Unapply()
  {
    this.UnapplyExtraDataChange();
    if (this.m_FailBuffWhenUnapply)
    {
      foreach (Buff spawnedBuff in this.m_SpawnedBuffs)
      {
        spawnedBuff.EndTheBuffWork(Buff.TypeOfEnding.NaturalEnding);
        spawnedBuff.RecycleTheBuff();
      }
    }
    this.m_SpawnedBuffs.Clear();
    // Only abilities still installed are handled. Each one found logs a warning, is failed first
    // if m_FailPAbWhenUnapply is set, and is then detached.
    foreach (BasicPassiveAbility pabMorel in this.m_SpawnAbilites.Where<BasicPassiveAbility>(n => n.InstallState == BasicPassiveAbility.StateOfInstall.Installed))
    {
      if (this.m_FailPAbWhenUnapply)
        pabMorel.TotalFailureAbility();
      Debug.LogWarning("[" + this.name + "] @ Unapply 发现未自动卸除的技能");
      pabMorel.DetachFromOwner();
    }
    this.m_RegisteredPlayerBuff = false;
    this.m_RegisteredPlayerPAb = false;
  }

  private void ApplyBuffsToPlayer()
  {
    if (this.m_RegisteredPlayerBuff)
      return;
    // Buff i reads effect value index i; ExtraData entries take the indices after the buffs.
    for (int index = 0; index < this.m_Buffs.Count; ++index)
    {
      float _buffEffectValue = EnhanceModuleManager.GetCurNodeEffectValue(this.m_TreeIdx, this.m_LevelIdx, this.m_NodeIdx, index);
      if (this.m_CountModifier != null)
      {
        _buffEffectValue = this.m_CountModifier.ModifierProperty(_buffEffectValue);
        // Clamps the magnitude while keeping the sign: with a limiter of 5, a modified value of -8
        // becomes -5 and a value of 3 stays 3.
        if (this.m_CountModifierLimiter != 0f && Mathf.Abs(_buffEffectValue) > Mathf.Abs(this.m_CountModifierLimiter))
          _buffEffectValue = (_buffEffectValue > 0f ? 1f : -1f) * Mathf.Abs(this.m_CountModifierLimiter);
      }
      if (!this.m_AddBuffIfEffectValueZero && _buffEffectValue == 0f)
        continue;
      Buff buff = this.SpawnBuff(BuffPrefabBase.GetBuffPre(this.m_Buffs[index]));
      Player playerSc = MainLevelScene.PlayerSc;
      buff.ChangeBuffProperty<EnhanceModEnhancement>(this, _buffEffectValue);
      buff.GetBuffSourceOwner<Player>(playerSc);
      playerSc.CheckBuffAndAdd(buff);
    }
    this.m_RegisteredPlayerBuff = true;
  }

  private void ApplyExtraDataChange()
  {
    this.m_LastChangedExtraData.Clear();
    // ExtraData effect values follow the buff values in the node's list: with 2 buffs, ExtraData 0
    // reads index 2.
    int count = this.m_Buffs.Count;
    for (int index = 0; index < this.m_ExDatas.Count; ++index)
    {
      float _val;
      if (this.m_CountModifier == null)
      {
        _val = EnhanceModuleManager.GetCurNodeEffectValue(this.m_TreeIdx, this.m_LevelIdx, this.m_NodeIdx, index + count);
      }
      else
      {
        _val = this.m_CountModifier.ModifierProperty(EnhanceModuleManager.GetCurNodeEffectValue(this.m_TreeIdx, this.m_LevelIdx, this.m_NodeIdx, index + count));
        if (this.m_CountModifierLimiter != 0f && Mathf.Abs(_val) > Mathf.Abs(this.m_CountModifierLimiter))
          _val = (_val > 0f ? 1f : -1f) * Mathf.Abs(this.m_CountModifierLimiter);
      }
      this.m_LastChangedExtraData.Add(-_val);
      // Adds the delta to the current value; for example, a current value of 10 and a delta of 3
      // gives 13.
      float _val1 = _val + PlayerExtraData.GetValueNode<float>(this.m_ExDatas[index].Name).NodeValue;
      PlayerExtraData.ChangeValue<float>(this.m_ExDatas[index].Name, _val1);
    }
  }

  private void UnapplyExtraDataChange()
  {
    // Adds the stored negated delta to whatever the value is now, so changes made elsewhere since
    // Apply are kept. Expects m_LastChangedExtraData to hold one entry per ExtraData, as Apply
    // fills it.
    for (int index = 0; index < this.m_ExDatas.Count; ++index)
      PlayerExtraData.ChangeValue<float>(this.m_ExDatas[index].Name, this.m_LastChangedExtraData[index] + PlayerExtraData.GetValueNode<float>(this.m_ExDatas[index].Name).NodeValue);
  }

  /// <summary>
  /// Takes a buff prefab, spawns an instance from the level's buff pool, records the prefab as its
  /// source, and tracks the instance for Unapply.
  /// </summary>
  private Buff SpawnBuff(Buff _buff)
  {
    Buff component = MainLevelScene.Instance.BuffPool.Spawn(_buff.gameObject).GetComponent<Buff>();
    component.GetSourceBuffPrefab(_buff.gameObject);
    this.m_SpawnedBuffs.Add(component);
    return component;
  }

  private void ApplyAbilitiesToPlayer()
  {
    if (this.m_RegisteredPlayerPAb)
      return;
    foreach (LevelEnhancement.PassiveAbilityTargetPair passiveAbility in this.m_PassiveAbilities)
      this.ApplyAbility(passiveAbility.PAb, MainLevelScene.PlayerSc);
    this.m_RegisteredPlayerPAb = true;
  }

  /// <summary>
  /// Creates an instance of the ability for the avatar, attaches and equips it, and tracks it so
  /// Unapply can detach it.
  /// </summary>
  private void ApplyAbility(BasicPassiveAbility _pAb, BasicAvatar _ava)
  {
    BasicPassiveAbility basicPassiveAbility = _pAb.InstanPAb(_ava);
    basicPassiveAbility.AttachToOwner(false);
    basicPassiveAbility.OnEquipedFunc();
    this.m_SpawnAbilites.Add(basicPassiveAbility);
  }

  [Serializable]
  protected class ExtraData
  {
    public string Name;
  }
}

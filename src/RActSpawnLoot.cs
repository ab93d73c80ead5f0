/*
 * Decides and then spawns a room's loot box, which holds equipment IDs, passive (PAb) IDs or a
 * currency heap. InitRoomAction must run first. It trims the inspector lists, fixes the decision
 * mode and takes references to LootManager's currency base tables. Under ByLootMngRule,
 * DecideTheLoot fills the ID or currency lists through LootManager. SpawnDecidedLoot then reads
 * those lists and falls back to a currency box when no ID was decided. It spawns the box, hands
 * this action to it and marks the minimap; ChooseLootDropPos can first move LootBoxDropPos near
 * the player.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class RActSpawnLoot : RoomActions.BasicRoomAction
{
	/// <summary>
	/// One currency heap in the box; code in this class sets CurrencyType, CurrencyNum and, in
	/// OverrideCurrencyNum, RandomNum.
	/// </summary>
	[System.Serializable]
	public struct LootCurrencyInfo
	{
		public CurrencyMng.TypeOfCurrency CurrencyType;
		public int CurrencyNum;
		public bool RandomNum;
		public int MinNum;
		public int MaxNum;
	}

	/// <summary>
	/// ByLootMngRule lets DecideTheLoot choose IDs or currency through LootManager; with
	/// ByAssinedValue DecideTheLoot changes nothing, so the lists as configured are spawned.
	/// </summary>
	public enum TypeOfLootDecision
	{
		ByLootMngRule,
		ByAssinedValue
	}

	[Tooltip("是否一定概论完全随机掉落")]
	public bool FullRandomRateEffect = true;

	[SerializeField]
	[Tooltip("是否受额外数据影响掉落数量")]
	protected bool m_EffectByExGainData = true;

	/// <summary>
	/// Set only when the room is Normal; AdjustCurrencyNumAsNormalRoomLoot does nothing while it is
	/// null, and it is passed to CheckIfCanDropGearBox.
	/// </summary>
	protected NormalDungRoom RelativeNRoom;

	[Tooltip("是否跳过房间掉落数量检查")]
	public bool DropWithoutCheck;

	[Tooltip("是否按boss房规则掉落")]
	public bool IsBossType;

	[Tooltip("Loot掉落方式")]
	public TypeOfLootDecision LootDecisionType;

	[Tooltip("战利箱掉落位置")]
	public Transform LootBoxDropPos;
	[Tooltip("")]
	public bool DropNearPlayer;

	[Tooltip("掉落战利品分类(原定)")]
	public LootManager.ClassOfLoot OriginLootClass;

	[HideInInspector]
	public LootManager.ClassOfLoot FinalLootClass;

	[Tooltip("是否手动指定Loot的品质")]
	public bool IfAssignLootQuality;

	[Tooltip("手动指定Loot的品质")]
	public LootManager.LvOfLootQuality ManualQualityLv;

	[Tooltip("装备掉落类型限定")]
	public LootManager.LimitTypeOfGearDrop GearDropType;

	[Header("装备")]
	[Tooltip("决定的装备Loot的ID")]
	public List<int> LootEquipmentIDList = new List<int>();

	[HideInInspector]
	public int EquipmentLootNum = 1;

	[HideInInspector]
	public int MaxEquipmentNum = 1;

	[Header("被动")]
	[Tooltip("决定的被动(芯片)Loot的ID")]
	public List<int> LootPAbIDList = new List<int>();

	[HideInInspector]
	public int PAbLootNum = 1;

	[HideInInspector]
	public int MaxPAbNum = 1;

	[Header("货币")]
	public List<LootCurrencyInfo> LootCurrencyList = new List<LootCurrencyInfo>();

	[HideInInspector]
	public int MaxCurrencyHeapNum = 1;

	protected float NRoomHEDropChance = 0.15f;

	/// <summary>
	/// A roll of 0.5 or less picks SyntheticMetal in AdjustCurrencyNumAsNormalRoomLoot, otherwise
	/// SecrectData.
	/// </summary>
	protected float NRoomSMDropChance = 0.5f;

	/// <summary>
	/// Per-level base ranges indexed by the wave level and clamped to the last entry;
	/// InitRoomAction replaces these with LootManager's lists.
	/// </summary>
	protected List<LootManager.CurrencyLootRange> NRoomSMLootBaseValueList = new List<LootManager.CurrencyLootRange>();

	protected List<LootManager.CurrencyLootRange> NRoomSDLootBaseValueList = new List<LootManager.CurrencyLootRange>();

	protected List<LootManager.CurrencyLootRange> NRoomHELootBaseValueList = new List<LootManager.CurrencyLootRange>();

	/// <summary>
	/// Currency added per kill of a normal or elite enemy in this room, by currency type.
	/// </summary>
	protected float SMBonus_NormalEnemyKill = 5f;

	protected float SMBonus_EliteEnemyKill = 10f;

	protected float SDBonus_NormalEnemyKill = 1f;

	protected float SDBonus_EliteEnemyKill = 3f;

	protected float HEBonus_EliteEnemyKill = 1f;

	/// <summary>
	/// Caps on the kill bonus as a multiple of the rolled base: metal at most 1x, data 0.6x, emblem
	/// 1.4x.
	/// </summary>
	protected float KillBonusSMUpLimRate = 1f;

	protected float KillBonusSDUpLimRate = 0.6f;

	protected float KillBonusHEUpLimRate = 1.4f;

	/// <summary>
	/// Scratch struct shared by OverrideCurrencyNum and AdjustCurrencyNumAsNormalRoomLoot; fields a
	/// call does not set keep their earlier values.
	/// </summary>
	protected LootCurrencyInfo TempCurrencyInfo;

	protected List<Transform> LootSpawnTransList = new List<Transform>();

	protected List<Transform> CanUseSpawnTransList = new List<Transform>();

	[HideInInspector]
	public RoomLootBox SpawnedLootBox;

	/// <summary>
	/// Normalises the inspector setup once the room is known; DecideTheLoot and SpawnDecidedLoot
	/// rely on RelativeNRoom and the base value lists set here.
	/// </summary>
	public override void InitRoomAction(DungeonRoom room)
	{
		base.InitRoomAction(room);
		if (OriginLootClass == LootManager.ClassOfLoot.Null)
		{
			OriginLootClass = LootManager.ClassOfLoot.Currency;
		}
		FinalLootClass = OriginLootClass;
		if (RelativeRoom.RoomClass == DungeonRoom.ClassOfRoom.Normal)
		{
			RelativeNRoom = RelativeRoom.GetComponent<NormalDungRoom>();
		}
		if (EquipmentLootNum > MaxEquipmentNum)
		{
			EquipmentLootNum = MaxEquipmentNum;
		}
		if (PAbLootNum > MaxPAbNum)
		{
			PAbLootNum = MaxPAbNum;
		}
		//equipment now assign only one
		EquipmentLootNum = 1;
		PAbLootNum = 1;
		// Removes from the end until the count equals MaxEquipmentNum, e.g. 3 IDs and a max of 1
		// removes 2; Remove deletes the first entry equal to the last value, so with duplicate IDs
		// an earlier copy goes, though the count still drops by one per pass.
		if (LootEquipmentIDList.Count > MaxEquipmentNum)
		{
			int i = LootEquipmentIDList.Count - MaxEquipmentNum;
			for (int j = 0; j < i; j++)
			{
				LootEquipmentIDList.Remove(LootEquipmentIDList[LootEquipmentIDList.Count - 1]);
			}
		}
		if (LootPAbIDList.Count > MaxPAbNum)
		{
			int i = LootPAbIDList.Count - MaxPAbNum;
			for (int j = 0; j < i; j++)
			{
				LootPAbIDList.Remove(LootPAbIDList[LootPAbIDList.Count - 1]);
			}
		}
		// Same trimming for currency heaps.
		if (LootCurrencyList.Count > MaxCurrencyHeapNum)
		{
			int i = LootCurrencyList.Count - MaxCurrencyHeapNum;
			for (int j = 0; j < i; j++)
			{
				LootCurrencyList.Remove(LootCurrencyList[LootCurrencyList.Count - 1]);
			}
		}
		// Currency loot outside Normal rooms keeps its configured amounts, because
		// AdjustCurrencyNumAsNormalRoomLoot needs a NormalDungRoom.
		if (OriginLootClass == LootManager.ClassOfLoot.Currency && RelativeRoom.RoomClass != DungeonRoom.ClassOfRoom.Normal)
		{
			LootDecisionType = TypeOfLootDecision.ByAssinedValue;
		}
		// Assigns references to LootManager's lists, so both sides see the same list objects.
		NRoomSMLootBaseValueList = LootManager.LootMngIns.NRoomSMLootBaseValueList;
		NRoomSDLootBaseValueList = LootManager.LootMngIns.NRoomSDLootBaseValueList;
		NRoomHELootBaseValueList = LootManager.LootMngIns.NRoomHELootBaseValueList;
	}

	/// <summary>
	/// Replaces every heap with the given type and fixed amount; an empty list stays empty. MinNum
	/// and MaxNum come from whatever TempCurrencyInfo last held.
	/// </summary>
	public void OverrideCurrencyNum(CurrencyMng.TypeOfCurrency type, int num)
	{
		for (int i = 0; i < LootCurrencyList.Count; i++)
		{
			TempCurrencyInfo.CurrencyType = type;
			TempCurrencyInfo.CurrencyNum = num;
			TempCurrencyInfo.RandomNum = false;
			LootCurrencyList[i] = TempCurrencyInfo;
		}
	}

    #region [概述]
        /*对当前房间掉落战利品的
     * 数量（装备，被动，货币）
     * 品质
     * 等级
     * 类型
     * 进行最终决定
     *  */
    #endregion
    public virtual void DecideTheLoot()
    {
        // Drops the reference to any box from an earlier drop.
        SpawnedLootBox = null;
        if (LootDecisionType == TypeOfLootDecision.ByLootMngRule)
        {
            // Sets up LootManager's drop for boss or normal rooms; it runs before the manual
            // quality and the ID choices below.
            LootManager.LootMngIns.PrepareWorkBeforeDropLoot((IsBossType ? LootManager.DROP_QUALITY_TYPE.BOSS_ROOM : LootManager.DROP_QUALITY_TYPE.NORMAL_ROOM), FullRandomRateEffect, false);

            if (IfAssignLootQuality)
            {
                // Replaces the quality level with ManualQualityLv.
                LootManager.LootMngIns.AssignQualityLvByManual(ManualQualityLv);
            }
            #region 决定Loot的类型
            int decidedLootID = 0;
            List<int> tempList = new List<int>();
            switch (OriginLootClass)
            {
                case LootManager.ClassOfLoot.Equipment:
                    // Each request may return 0; zeros are left out below, so the list can end
                    // empty, which SpawnDecidedLoot turns into a currency box.
                    for (int i = 0; i < EquipmentLootNum; i++)
                    {
                        decidedLootID = LootManager.LootMngIns.DecideEquipmentIDFromTheGenre(GearDropType);
                        tempList.Add(decidedLootID);
                    }
                    LootEquipmentIDList.Clear();
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        if (tempList[i] != 0)
                        {
                            LootEquipmentIDList.Add(tempList[i]);
                        }
                    }
                    break;
                case LootManager.ClassOfLoot.PAb:
                case LootManager.ClassOfLoot.RandomChip:
                    for (int i = 0; i < PAbLootNum; i++)
                    {
                        // OriginLootClass is passed through, so PAb and RandomChip differ only
                        // inside LootManager.
                        decidedLootID = LootManager.LootMngIns.DecidePAbIDFromTheGenre(OriginLootClass);
                        tempList.Add(decidedLootID);
                    }
                    LootPAbIDList.Clear();
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        if (tempList[i] != 0)
                        {
                            LootPAbIDList.Add(tempList[i]);
                        }
                    }
                    break;
                case LootManager.ClassOfLoot.Currency:
                    // Currency amount is rolled from the wave level and this room's kill counts.
                    AdjustCurrencyNumAsNormalRoomLoot();
                    break;
                default:
                    break;
            }
            #endregion
        }
    }

    /// <summary>
    /// Same as DecideTheLoot() except that the given quality is always applied and
    /// IfAssignLootQuality is ignored.
    /// </summary>
    public virtual void DecideTheLoot(LootManager.LvOfLootQuality _specifiedQuality)
    {
        SpawnedLootBox = null;
        if (LootDecisionType == TypeOfLootDecision.ByLootMngRule)
        {
            LootManager.LootMngIns.PrepareWorkBeforeDropLoot((IsBossType ? LootManager.DROP_QUALITY_TYPE.BOSS_ROOM : LootManager.DROP_QUALITY_TYPE.NORMAL_ROOM), FullRandomRateEffect, false);

            LootManager.LootMngIns.AssignQualityLvByManual(_specifiedQuality);

            #region 决定Loot的类型
            int decidedLootID = 0;
            List<int> tempList = new List<int>();
            switch (OriginLootClass)
            {
                case LootManager.ClassOfLoot.Equipment:
                    for (int i = 0; i < EquipmentLootNum; i++)
                    {
                        decidedLootID = LootManager.LootMngIns.DecideEquipmentIDFromTheGenre(GearDropType);
                        tempList.Add(decidedLootID);
                    }
                    LootEquipmentIDList.Clear();
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        if (tempList[i] != 0)
                        {
                            LootEquipmentIDList.Add(tempList[i]);
                        }
                    }
                    break;
                case LootManager.ClassOfLoot.PAb:
                case LootManager.ClassOfLoot.RandomChip:
                    for (int i = 0; i < PAbLootNum; i++)
                    {
                        decidedLootID = LootManager.LootMngIns.DecidePAbIDFromTheGenre(OriginLootClass);
                        tempList.Add(decidedLootID);
                    }
                    LootPAbIDList.Clear();
                    for (int i = 0; i < tempList.Count; i++)
                    {
                        if (tempList[i] != 0)
                        {
                            LootPAbIDList.Add(tempList[i]);
                        }
                    }
                    break;
                case LootManager.ClassOfLoot.Currency:
                    AdjustCurrencyNumAsNormalRoomLoot();
                    break;
                default:
                    break;
            }
            #endregion
        }
    }

    /// <summary>
    /// Rolls one currency heap for a Normal room and replaces LootCurrencyList with it; in other
    /// rooms it returns with the list unchanged.
    /// </summary>
    protected void AdjustCurrencyNumAsNormalRoomLoot()
    {
        if (RelativeNRoom == null)
        {
            return;
        }
        int finalCurrencyNum = 0;
        int extraNum = 0;
        // Wave level used as the index into the base value tables.
        int tempLevel = (int)MMDungeonGenerator.MMDGIns.CurEnemyWaveLevel;
        LootManager.CurrencyLootRange tempLootLimitInfo;

        #region 判断Loot货币类型，据此找到房间Level基础值
        // A roll from 0 to 1; with NRoomSMDropChance at 0.5 about half the rolls give
        // SyntheticMetal.
        float Rd = UnityEngine.Random.Range(0f, 1f);
        if (Rd <= NRoomSMDropChance)
        {
            TempCurrencyInfo.CurrencyType = CurrencyMng.TypeOfCurrency.SyntheticMetal;
        }
        else
        {
            TempCurrencyInfo.CurrencyType = CurrencyMng.TypeOfCurrency.SecrectData;
        }

        switch (TempCurrencyInfo.CurrencyType)
        {
            case CurrencyMng.TypeOfCurrency.SyntheticMetal:
                // Levels beyond the table read its last entry, e.g. level 7 with 5 entries reads
                // index 4.
                if (tempLevel >= NRoomSMLootBaseValueList.Count)
                {
                    tempLevel = NRoomSMLootBaseValueList.Count - 1;
                }
                tempLootLimitInfo = NRoomSMLootBaseValueList[tempLevel];
                finalCurrencyNum = UnityEngine.Random.Range(tempLootLimitInfo.LowerLim, tempLootLimitInfo.UpperLim);
                // Example: a base of 40 with 3 normal kills and 1 elite kill gives 3*5 + 1*10 =
                // 25, under the cap of 40*1 = 40, so the total is 65.
                extraNum = Mathf.RoundToInt(RelativeRoom.TotalKilledNorEnemyNum * SMBonus_NormalEnemyKill + RelativeRoom.TotalKilledEliEnemyNum * SMBonus_EliteEnemyKill);
                if (extraNum > finalCurrencyNum * KillBonusSMUpLimRate)
                {
                    extraNum = Mathf.RoundToInt(finalCurrencyNum * KillBonusSMUpLimRate);
                }
                finalCurrencyNum += extraNum;
                break;
            case CurrencyMng.TypeOfCurrency.SecrectData:
                if (tempLevel >= NRoomSDLootBaseValueList.Count)
                {
                    tempLevel = NRoomSDLootBaseValueList.Count - 1;
                }
                tempLootLimitInfo = NRoomSDLootBaseValueList[tempLevel];
                finalCurrencyNum = UnityEngine.Random.Range(tempLootLimitInfo.LowerLim, tempLootLimitInfo.UpperLim);
                extraNum = Mathf.RoundToInt(RelativeRoom.TotalKilledNorEnemyNum * SDBonus_NormalEnemyKill + RelativeRoom.TotalKilledEliEnemyNum * SDBonus_EliteEnemyKill);
                // Example: a base of 20 with 10 normal kills and 2 elite kills gives 10 + 6 = 16,
                // over the cap of 20*0.6 = 12, so the bonus becomes 12 and the total 32.
                if (extraNum > finalCurrencyNum * KillBonusSDUpLimRate)
                {
                    extraNum = Mathf.RoundToInt(finalCurrencyNum * KillBonusSDUpLimRate);
                }
                finalCurrencyNum += extraNum;
                break;
            case CurrencyMng.TypeOfCurrency.HammondEmblem:
                if (tempLevel >= NRoomHELootBaseValueList.Count)
                {
                    tempLevel = NRoomHELootBaseValueList.Count - 1;
                }
                tempLootLimitInfo = NRoomHELootBaseValueList[tempLevel];
                finalCurrencyNum = UnityEngine.Random.Range(tempLootLimitInfo.LowerLim, tempLootLimitInfo.UpperLim);
                // The elite count is halved as an integer before scaling, so 5 elite kills give 2.
                extraNum = Mathf.RoundToInt(RelativeRoom.TotalKilledEliEnemyNum / 2 * HEBonus_EliteEnemyKill);
                if (extraNum > finalCurrencyNum * KillBonusHEUpLimRate)
                {
                    extraNum = Mathf.RoundToInt(finalCurrencyNum * KillBonusHEUpLimRate);
                }
                finalCurrencyNum += extraNum;
                break;
            default:
                break;
        }
        #endregion
        // Only CurrencyType and CurrencyNum are set here; the other fields keep their earlier
        // values.
        TempCurrencyInfo.CurrencyNum = finalCurrencyNum;
        // The list ends with exactly this one heap.
        LootCurrencyList.Clear();
		LootCurrencyList.Add(TempCurrencyInfo);
    }

    #region [概述]
    /* 【对Loot的掉落结果进行实际生成部分】
     * 读当前Room的Loot掉落暂存数据(已记录)进行实际掉落
     *  */
    #endregion

    public virtual void SpawnDecidedLoot(int _curLoopCount = 0)
    {
        // Uses ALL_GEAR as the gear limit.
        SpawnDecidedLoot(LootManager.DROP_GEAR_ACTION_LIM.ALL_GEAR, _curLoopCount);
    }

    public virtual void SpawnDecidedLoot(LootManager.DROP_GEAR_ACTION_LIM _dropType, int _curLoopCount = 0)
    {
        // Relocation must happen before the position is read below.
        if (DropNearPlayer)
        {
            ChooseLootDropPos();
        }
        // Falls back to the world origin, although the final overload then returns without
        // spawning when LootBoxDropPos is missing.
        Vector3 dropPos = LootBoxDropPos ? LootBoxDropPos.position : Vector3.zero;
        if (IsBossType)
        {
            dropPos += new Vector3(UnityEngine.Random.Range(-2, 2), UnityEngine.Random.Range(-2, 2), 0f);
        }
        // For weapon-only and except-weapon drops in a boss room, the position is replaced by the
        // room's extra gear positions plus up to 1 unit of random offset; ALL_GEAR keeps the
        // position above.
        if (IsBossType)
        {
            switch (_dropType)
            {
                case LootManager.DROP_GEAR_ACTION_LIM.ONLY_WEAPON:

                    // The as-cast yields null for rooms that are not BasicBossRoom, which skips
                    // the override.
                    if (RelativeRoom as BasicBossRoom)
                    {
                        dropPos = (RelativeRoom as BasicBossRoom).AdditGearLootPos.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), 0f);
                    }
                    break;
                case LootManager.DROP_GEAR_ACTION_LIM.EXPECT_WEAPON:
                    
                    if (RelativeRoom as BasicBossRoom)
                    {
                        dropPos = (RelativeRoom as BasicBossRoom).AdditExGearLootPos.position + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f);
                    }
                    break;
                default:
                    break;
            }
        }
        SpawnDecidedLoot(_dropType, dropPos, _curLoopCount);
    }

    /// <summary>
    /// Spawns the box at _dropPos; _curLoopCount is how many extra gear boxes may still chain,
    /// since it is passed on reduced by one and 0 ends the chain.
    /// </summary>
    public virtual void SpawnDecidedLoot(LootManager.DROP_GEAR_ACTION_LIM _dropType, Vector3 _dropPos, int _curLoopCount = 0)
    {
        SpawnedLootBox = null;
        // Even with an explicit _dropPos, a missing LootBoxDropPos means nothing is spawned.
        if (LootBoxDropPos == null)
        {
            return;
        }
        // Reset on every call so an earlier fallback to Currency does not carry over.
        FinalLootClass = OriginLootClass;
        bool ifSetCurrencyAsGainObj = false;
        switch (OriginLootClass)
        {
            case LootManager.ClassOfLoot.Equipment:
                // Equipment is cancelled in two cases. The first is when the check is active,
                // _curLoopCount equals LootManager.MaxAdditDropNum and CheckIfCanDropGearBox
                // refuses. The second is whenever the current level is 4 and the player is in a
                // boss room, which ignores DropWithoutCheck.
                if(!DropWithoutCheck && _curLoopCount == LootManager.MaxAdditDropNum && !LootManager.LootMngIns.CheckIfCanDropGearBox(RelativeNRoom, (GearDropType == LootManager.LimitTypeOfGearDrop.ExpectWeapon)) || (MainLevelScene.Instance.CurLevel == 4 && MainLevelScene.PlayerSc.RelativeDungRoom.RoomClass == DungeonRoom.ClassOfRoom.BossRoom))
                {
                    foreach (var item in LootEquipmentIDList)
                    {
                        // Each decided ID is passed to RecoverGearDropPermission before returning
                        // without a box.
                        LootManager.LootMngIns.RecoverGearDropPermission(item);
                    }
                    return;
                }
                // No usable ID was decided, so a currency box is spawned instead.
                if (LootEquipmentIDList.Count == 0)
                {
                    FinalLootClass = LootManager.ClassOfLoot.Currency;
                    ifSetCurrencyAsGainObj = true;
                }
                break;
            case LootManager.ClassOfLoot.PAb:
            case LootManager.ClassOfLoot.RandomChip:
                if (LootPAbIDList.Count == 0)
                {
                    FinalLootClass = LootManager.ClassOfLoot.Currency;
                    ifSetCurrencyAsGainObj = true;
                }
                break;
            default:
                break;
        }
        if (ifSetCurrencyAsGainObj)
        {
            LootCurrencyList.Clear();
            // Fallback heap with an even chance of metal or data: the base range comes from the
            // wave level clamped to the table, times 1.5 and rounded, e.g. a roll of 30 gives 45;
            // no kill bonus applies.
            int tempLevel = (int)MMDungeonGenerator.MMDGIns.CurEnemyWaveLevel;
            LootManager.CurrencyLootRange tempLootLimitInfo;
            LootCurrencyInfo tempLootCurrencyInfo = new LootCurrencyInfo();
            if (Random.value >= 0.5f)
            {
                tempLootLimitInfo = NRoomSMLootBaseValueList[Mathf.Min(tempLevel, NRoomSMLootBaseValueList.Count - 1)];
                tempLootCurrencyInfo.CurrencyNum = Mathf.RoundToInt(Random.Range(tempLootLimitInfo.LowerLim, tempLootLimitInfo.UpperLim) * 1.5f);
                tempLootCurrencyInfo.CurrencyType = CurrencyMng.TypeOfCurrency.SyntheticMetal;
            }
            else
            {
                tempLootLimitInfo = NRoomSDLootBaseValueList[Mathf.Min(tempLevel, NRoomSDLootBaseValueList.Count - 1)];
                tempLootCurrencyInfo.CurrencyNum = Mathf.RoundToInt(Random.Range(tempLootLimitInfo.LowerLim, tempLootLimitInfo.UpperLim) * 1.5f);
                tempLootCurrencyInfo.CurrencyType = CurrencyMng.TypeOfCurrency.SecrectData;
            }
            LootCurrencyList.Add(tempLootCurrencyInfo);
        }

		// The box is initialised with this action, whose lists were prepared above.
		SpawnedLootBox = LootManager.LootMngIns.SpawnLootBox(FinalLootClass, _dropPos, _dropType);
        SpawnedLootBox.InitLootBox(this);

        // An extra gear box may follow. This needs an equipment box, a random value within the
        // ExGearBoxDropRate player value and _curLoopCount above 0; boss rooms pass true as the
        // conversion flag.
        if (SpawnedLootBox.LootBoxClass == LootManager.ClassOfLoot.Equipment
            && (Random.value <= PlayerExtraData.GetValueNode<float>("ExGearBoxDropRate").NodeValue)
            && _curLoopCount > 0)
        {
            bool _ifConvertCompo = RelativeRoom.RoomClass == DungeonRoom.ClassOfRoom.BossRoom ? true : false;
            LootManager.LootMngIns.AdditionGearDrop(_dropType, RelativeRoom, _ifConvertCompo, (_curLoopCount - 1));
        }
        // In an under-room with a linked portal the minimap icon goes on the linked room;
        // otherwise it goes on this room.
        if (RelativeRoom.RoomClass == DungeonRoom.ClassOfRoom.UnderRoom && RelativeRoom.URPortal && RelativeRoom.URPortal.LinkedRoom)
        {
            LittleMapManager.ChangeMapIcon(RelativeRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.LootBox, LittleMapManager.ActionType.Add);
        }
        else
        {
            LittleMapManager.ChangeMapIcon(RelativeRoom, LittleMapManager.RoomIconType.LootBox, LittleMapManager.ActionType.Add);
        }
    }

	private Vector3 m_endPos = Vector3.zero;
	private bool m_loopflag = true;
	private Vector3 m_ori = Vector3.zero;
	/// <summary>
	/// Masks for the ground raycasts (m_WalkableLayer) and for the overlap test (m_ObsLayer,
	/// m_InterLayer).
	/// </summary>
	private LayerMask m_WalkableLayer = (1 << 18);
	private LayerMask m_ObsLayer = (1 << 11);
	private LayerMask m_InterLayer = (1 << 14);
	/// <summary>
	/// Reach along the chosen direction within which candidate spots are placed.
	/// </summary>
	private float MaxDis =3f;
	
	/// <summary>
	/// Moves LootBoxDropPos to a random free spot on the ground of the player's current room,
	/// trying up to 50 times; if no spot passes, the transform stays at the player's position.
	/// </summary>
	protected void ChooseLootDropPos()
	{
		if (!LootBoxDropPos)
		{
			return;
		}
		m_playerPos = MainLevelScene.PlayerSc.transform.position;
		m_endPos = LootBoxDropPos.position;
		// The transform is placed on the player first, so that position is the result when the
		// search fails.
		LootBoxDropPos.position = MainLevelScene.PlayerSc.transform.position;
		bool ifNewArea = true;
		// Clearance radius for the overlap test, half of the player capsule radius plus 0.1; e.g.
		// a radius of 0.5 gives 0.3.
		float curTh = (MainLevelScene.PlayerSc.RigiCollider.GetComponent<CapsuleCollider>().radius + 0.1f) * 0.5f;
		while (m_loopflag && m_searchCount < 50)
		{
			m_searchCount++;
			if (ifNewArea)
			{
				// Draws a new unit direction; the point MaxDis along it must hit ground of the
				// player's room, or another direction is drawn. Rays start at z = -3 and reach 8
				// units forward.
				m_ori = Random.insideUnitCircle.normalized;
				ifNewArea = false;
				curDis = MaxDis;
				Vector3 interPos = m_playerPos + m_ori * curDis ;
				interPos = new Vector3(interPos.x, interPos.y, -3f);
				bool ifReachTheDoor = Physics.Raycast(interPos, Vector3.forward, out m_rayInfor, 8f, m_WalkableLayer);
				if ((ifReachTheDoor && MainLevelScene.PlayerSc.RelativeDungRoom && 
					!MainLevelScene.PlayerSc.RelativeDungRoom.RoomGroundCollList.Contains(m_rayInfor.collider)) || ifReachTheDoor == false)
				{
					ifNewArea = true;
					continue;
				}
			}
			// The candidate lies a random distance up to curDis along the direction, plus up to 5
			// units to either side at right angles to it in the XY plane.
			Vector3 ctrDis = Random.Range(0f, curDis) * m_ori;
			Vector3 oriWide = Random.Range(-5f, 5f) * Vector3.Cross(m_ori, Vector3.forward);
			m_endPos = m_playerPos + ctrDis + oriWide;
			// A spot is accepted only on ground of the player's room with no obstacle or
			// interactable within curTh.
			if (Physics.Raycast(m_endPos + new Vector3(0f, 0f, -3f), Vector3.forward, out m_rayInfor, 8f, m_WalkableLayer) && MainLevelScene.PlayerSc.RelativeDungRoom.RoomGroundCollList.Contains(m_rayInfor.collider) && !Physics.CheckSphere(m_endPos, curTh, m_ObsLayer | m_InterLayer))
			{
				// A spot within 3 units of a linked portal is rejected, but the same direction is
				// kept for the next try.
				if (RelativeRoom.URPortal && RelativeRoom.URPortal.LinkedRoom && Vector2.Distance(m_endPos , RelativeRoom.URPortal.transform.position) <= 3f)
				{//离传送门太近了
					continue;
				}
				LootBoxDropPos.transform.position = m_endPos;
				break;
			}
		}

		// Reset so the next call gets a fresh budget of 50 tries.
		m_searchCount = 0;
	}

	int m_searchCount = 0;
	private Vector3 m_playerPos;
	float curDis;
	RaycastHit m_rayInfor;
}

/*
 * Pays out currency from a room loot box. The box's list of currency kinds and amounts comes
 * either from the spawning loot action, where random amounts are rolled, or from saved midway
 * data. The list is credited to the currency manager when the open animation event calls
 * OnBoxOpened. PackExtraData and EffectExtrData share one flat int layout of type code then
 * amount, so the two must change together. An empty box refuses interaction, and a finished
 * interaction plays the disappear animation instead of the open one.
 */
using System.Collections.Generic;
using UnityEngine;


public class CurrencyLootBox : RoomLootBox
{

    [Header("货币loot箱子")]
    [Tooltip("合成金属 特效")]
    public GameObject SynMetalEffect;
    [Tooltip("机密数据 特效")]
    public GameObject SecDataEffect;
    [Tooltip("哈蒙德徽章 特效")]
    public GameObject HmdEmblemEffect;
    [SerializeField] protected List<RActSpawnLoot.LootCurrencyInfo> CurrencyList = new List<RActSpawnLoot.LootCurrencyInfo>();

    // 按索引获取 掉落的货币信息
    public RActSpawnLoot.LootCurrencyInfo GetCurrencyInfor(int index = 0)
    {
        // Throws when index is outside the list, which includes every index on an empty list.
        return CurrencyList[index];
    }

    /// <summary>
    /// For each of the three handled types this writes a type code (0 emblem, 1 secret data, 2
    /// synthetic metal) and then the amount; for example, 5 emblems and 3 metal give [0,5,2,3].
    /// </summary>
    public override int[] PackExtraData()
    {
        List<int> DataArray = new List<int>();

        for (int i = 0; i < CurrencyList.Count; i++)
        {
            switch (CurrencyList[i].CurrencyType)
            {
                case CurrencyMng.TypeOfCurrency.HammondEmblem:
                    DataArray.Add(0);
                    break;
                case CurrencyMng.TypeOfCurrency.SecrectData:
                    DataArray.Add(1);
                    break;
                case CurrencyMng.TypeOfCurrency.SyntheticMetal:
                    DataArray.Add(2);
                    break;
                // 其它货币暂时不用
                default:
                    break;
            }
            DataArray.Add(CurrencyList[i].CurrencyNum);
        }

        return DataArray.ToArray();
    }
    /// <summary>
    /// Reads the pairs written by PackExtraData, so it expects an array of alternating type codes
    /// and amounts.
    /// </summary>
    public override void EffectExtrData(int[] extrInfor,RoomLootBox.RoomLootBoxSaveData boxData)
    {
        CurrencyList.Clear();
        RActSpawnLoot.LootCurrencyInfo tempCurrencyInfo = new RActSpawnLoot.LootCurrencyInfo();
        for (int i = 0; i <extrInfor.Length; i++)
        {
            switch (extrInfor[i])
            {
                // Each case also points LootAction at the manager's matching loot action, so after
                // the loop the box holds the action for its last entry; the base OnBeInteracted
                // refuses interaction while LootAction is null.
                case 0://添加 哈蒙德徽章 LOOT
                    LootAction = LootManager.LootMngIns.AdditHELootAct;
                    tempCurrencyInfo.CurrencyType = CurrencyMng.TypeOfCurrency.HammondEmblem;
                    break;
                case 1://机密数据
                    LootAction = LootManager.LootMngIns.AdditSDLootAct;
                    tempCurrencyInfo.CurrencyType = CurrencyMng.TypeOfCurrency.SecrectData;
                    break;
                case 2:// 合成金属
                    LootAction = LootManager.LootMngIns.AdditSMLootAct;
                    tempCurrencyInfo.CurrencyType = CurrencyMng.TypeOfCurrency.SyntheticMetal;
                    break;
                // 其它货币暂时不用
                default:
                    break;
            }
            // The pre-increment moves i onto the amount, so the loop's own i++ lands on the next
            // type code. Restored amounts are fixed, which is why RandomNum is cleared.
            tempCurrencyInfo.CurrencyNum = extrInfor[++i];
            tempCurrencyInfo.RandomNum = false;
            CurrencyList.Add(tempCurrencyInfo);
        }
        
    }

    /// <summary>
    /// Copies the action's currency entries and rolls each random one with the int form of
    /// Random.Range, whose maximum is exclusive, so MinNum 1 and MaxNum 4 yield 1, 2 or 3. The
    /// trigger is re-enabled because ActualInteractFunc disabled it.
    /// </summary>
    public override void InitLootBox(RActSpawnLoot lootAct)
    {
        base.InitLootBox(lootAct);

        CurrencyList.Clear();
        RActSpawnLoot.LootCurrencyInfo tempCurrencyInfo;
        for (int i = 0; i < LootAction.LootCurrencyList.Count; i++)
        {
            tempCurrencyInfo = LootAction.LootCurrencyList[i];
            if (tempCurrencyInfo.RandomNum)
            {
                tempCurrencyInfo.CurrencyNum = Random.Range(tempCurrencyInfo.MinNum, tempCurrencyInfo.MaxNum);
            }
            CurrencyList.Add(tempCurrencyInfo);
        }

        MainTrigger.enabled = true;
    }

    public delegate void OnActInterFunHandle();
    /// <summary>
    /// Subscribers run on the next OnBoxOpened and are then all cleared, so each subscription fires
    /// at most once.
    /// </summary>
    public event OnActInterFunHandle OnActInterFunEvent;
    public override void OnBeInteracted()
    {
        // An empty box ignores interaction before the base check on LootAction is reached.
        if (CurrencyList.Count == 0)
        {
            return;
        }
        base.OnBeInteracted();
    }
    /// <summary>
    /// The open sequence finishes right away. The box leaves the player's interact list,
    /// CallBackTheBox restores player control and removes the buffs, and the trigger stays off
    /// until InitLootBox runs again.
    /// </summary>
    public override void ActualInteractFunc()
    {
        base.ActualInteractFunc();
        MainLevelScene.PlayerSc.RemoveInteractObj(this);

        CallBackTheBox();
        MainTrigger.enabled = false;
    }

    protected override void EffectWhenOpenBox()
    {
        if (MainSpAnimator)
        {
            MainSpAnimator.SetBool(DisappearAnimName, true);
        }
    }

    public override void OnBoxOpened()
    {
        base.OnBoxOpened();
        

        // For each entry the amount is credited, and a floating label is placed up to 1 unit to
        // either side and 0.5 to 1 unit above the box. A pickup sound then plays at the box.
        for (int i = 0; i < CurrencyList.Count; i++)
        {
            CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyList[i].CurrencyType, CurrencyList[i].CurrencyNum);
            Vector3 unitSpawn = transform.position + new Vector3(Random.Range(-1f, 1f), Random.Range(0.5f, 1f), 0f);
            
            BattleInfoShowMng.BIMInstance.SpawnCurrencyChangeInfo(CurrencyList[i].CurrencyType, CurrencyList[i].CurrencyNum, unitSpawn);

            AudioManager.AudioMngIns.PlayGetCurrencySE(CurrencyList[i].CurrencyType, transform.position);
        }
   
        if (OnActInterFunEvent != null)
        {
            OnActInterFunEvent.Invoke();
            OnActInterFunEvent = null;
        }

    }

    
}

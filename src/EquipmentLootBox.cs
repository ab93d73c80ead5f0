/*
 * Holds equipment IDs taken from the spawning loot action or from saved data, stored as a plain
 * int array. Opening the box shows them in the loot manager's list UI. If the box is despawned
 * unopened, each ID's gear drop permission is returned to the loot manager.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentLootBox : RoomLootBox 
{

    [Header("装备loot箱子")]
    protected List<int> EIDList = new List<int>();
    
    /// <summary>
    /// Set on open. OnDespawned reads it to decide whether the drop permissions must be given back.
    /// </summary>
    protected bool m_Opend = false;

    public override int[] PackExtraData()
    {
        return EIDList.ToArray();
    }
    public override void EffectExtrData(int[] extrInfor, RoomLootBox.RoomLootBoxSaveData boxData)
    {
        EIDList.Clear();
        foreach (var item in extrInfor)
        {
            EIDList.Add(item);
        }
    }
    public override void InitLootBox(RActSpawnLoot lootAct)
    {
        // Reset before the base init so a box spawned again starts as unopened.
        m_Opend = false;

        base.InitLootBox(lootAct);

        // 添加 id
        EIDList.Clear();
        for (int i = 0; i < LootAction.LootEquipmentIDList.Count; i++)
        {
            EIDList.Add((LootAction.LootEquipmentIDList[i]));
        }
    }
    public override void OnBeInteracted()
    {
        if (EIDList.Count==0)
        {
            return;
        }
        base.OnBeInteracted();
    }
    public override void OnBoxOpened()
    {
        base.OnBoxOpened();

        m_Opend = true;
        LootManager.LootMngIns.OpenELootListUI(EIDList, this);
    }
    protected override void OnDespawned()
    {
        base.OnDespawned();

        //游戏结束前打开Loot掉落种类权限 非爆炸的情况下
        if (!m_Opend)
        {
            foreach (var id in EIDList)
            {
                LootManager.LootMngIns.RecoverGearDropPermission(id);
            }
        }
        

        // Cleared only after the permission loop, because that loop still needs the IDs.
        EIDList.Clear();
        m_Opend = false;
    }

}

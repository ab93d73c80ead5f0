/*
 * A room loot box that holds a list of integer IDs, filled either from the spawning loot action or
 * from saved extra data, and written back out as its extra save data. When opened, it shows these
 * IDs in a list UI.
 */
using System.Collections.Generic;
using UnityEngine;

public class PAbLootBox : RoomLootBox 
{

    [Header("被动loot箱子")]
    protected List<int> PAbIDList = new List<int>();

    public override int[] PackExtraData()
    {
        return PAbIDList.ToArray();
    }
    /// <summary>
    /// Replaces the list with the saved values, the reverse of PackExtraData. An empty array leaves
    /// the box unopenable.
    /// </summary>
    public override void EffectExtrData(int[] extrInfor, RoomLootBox.RoomLootBoxSaveData boxData)
    {
        PAbIDList.Clear();
        foreach (var item in extrInfor)
        {
            PAbIDList.Add(item);
        }
    }

    public override void InitLootBox(RActSpawnLoot lootAct)
    {
        base.InitLootBox(lootAct);

        //添加 id
        PAbIDList.Clear();
        for (int i = 0; i < LootAction.LootPAbIDList.Count; i++)
        {
            PAbIDList.Add((LootAction.LootPAbIDList[i]));
        }
    }
    public override void OnBeInteracted()
    {

        // With no IDs, the base interaction never runs, so the box does nothing when used.
        if (PAbIDList.Count==0)
        {
            return;
        }
        base.OnBeInteracted();
    }

    public override void OnBoxOpened()
    {
        base.OnBoxOpened();
        LootManager.LootMngIns.OpenPAbLootListUI(PAbIDList, this);

    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Empties both the ID list and the shared info box UI on despawn.
        PAbIDList.Clear();
        MachineLabUI.Instance.TalentPoolManager.PAbInfoBox.ClearAllBoxInfo();
    }



}

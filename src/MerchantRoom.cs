/*
 * Links a MerchantNPC to this room and carries its shop state through midway saves. ExtractMidway
 * packs the room's ID, coordinate, position, opened links, cleared and explored flags, and the
 * NPC's remaining gear ID list and first-open flag into a MerchantRoomSaveData. RedoMidway runs
 * the base restore and then writes those NPC values back. Entering and leaving the room activate
 * and deactivate the NPC.
 */
using MMMobile;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 功能：商人房间
/// </summary>
public class MerchantRoom : DungeonRoom {
    [System.Serializable]
    public class MerchantRoomSaveData : DungeonRoomSaveData {
        public List<int> LastRemainGearID;
        public bool IsFirstOpen;

        public MerchantRoomSaveData(MerchantRoom _room) : base(_room) {
            if (_room == null) {
                // A null room fills in none of the fields below, so LastRemainGearID stays null.
                return;
            }
            Id = _room.DungRoomID;
            Coord = _room.Coordinate;
            Pos = _room.transform.position.ToArray();
            OpenDirections = _room.CurOpenedLinkIndex.ToArray();
            IsCleared = _room.IsCleared;
            IsExplored = _room.HasBeenExplored;
            // List assignment stores a reference to the NPC's live list, so later changes to that
            // list show in this save object until it is serialised.
            LastRemainGearID = _room.MyMerchantNPC.LastTimeRemainedEIDList;
            IsFirstOpen = _room.MyMerchantNPC.IsFirstOpen;
        }
    }

    [Header("商店房相关")]
    [Tooltip("商店NPC")]
    public MerchantNPC MyMerchantNPC;

    public override SaveDataContainer ExtractMidway() {
        return new SaveDataContainer(new MerchantRoomSaveData(this));
    }

    public override void RedoMidway(SaveDataContainer _container) {
        base.RedoMidway(_container);
        MerchantRoomSaveData _dataBlock = _container.Unbox<MerchantRoomSaveData>();

        MyMerchantNPC.IsFirstOpen = _dataBlock.IsFirstOpen;
        // An absent or empty saved list leaves the NPC's current list as it is. Otherwise the list
        // is cleared and refilled in saved order, so the NPC keeps its own list instance.
        if (MyMerchantNPC != null && _dataBlock.LastRemainGearID != null && _dataBlock.LastRemainGearID.Count > 0) {
            MyMerchantNPC.LastTimeRemainedEIDList.Clear();
            for (int _i = 0; _i < _dataBlock.LastRemainGearID.Count; _i++) {
                MyMerchantNPC.LastTimeRemainedEIDList.Add(_dataBlock.LastRemainGearID[_i]);
            }
        }
    }

    public override void InitRoomData() {
        base.InitRoomData();
        MyMerchantNPC.InitTheNPC();
        MyMerchantNPC.AssignRelativeRoom(this);
    }

    public override void OnPlayerEnterRoom() {
        base.OnPlayerEnterRoom();
        MyMerchantNPC.ActiveNPC();
    }

    public override void OnExitRoom() {
        base.OnExitRoom();
        MyMerchantNPC.InactiveNPC();
    }
}

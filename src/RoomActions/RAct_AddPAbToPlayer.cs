/*
 * Grants the player passive abilities for a limited number of cleared rooms. AddSpecPAbToPlayer
 * must run after InitRoomAction has bound the room. It instantiates each listed ability on the
 * room's player, raises it to TargetPAbLevel and keeps it in InstalledPAbList. It then registers
 * the ability with the dungeon generator together with the room count after which it is removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RoomActions
{
    public class RAct_AddPAbToPlayer : BasicRoomAction
    {
        [Header("给玩家添加特殊被动（在N个房间后移除）")]
        [Tooltip("要添加给玩家的被动prefab")]
        public List<GameObject> PAbPrefabListToBeAdded;

        [Tooltip("被动目标等级")]
        public int TargetPAbLevel = 1;

        [Tooltip("在清理多少个房间后，被动移除")]
        public int RoomNumBeforeRemovePAb = 1;

        protected List<BasicPassiveAbility> InstalledPAbList = new List<BasicPassiveAbility>();

        //外部调用
        public void AddSpecPAbToPlayer()
        {
            for (int i = 0; i < PAbPrefabListToBeAdded.Count; i++)
            {
                if (PAbPrefabListToBeAdded[i] == null) { continue; }

                // A preloaded prefab with the same name takes precedence; the listed prefab is the
                // fallback when the lookup finds nothing. Each entry, including a duplicate,
                // creates another instance.
                GameObject pfpPre = PAbPreLoader.GetPAbPre(PAbPrefabListToBeAdded[i].name);
                pfpPre = pfpPre ? pfpPre : PAbPrefabListToBeAdded[i];
                BasicPassiveAbility tempPAb = ActiveRelativePAb(pfpPre.GetComponent<BasicPassiveAbility>());

                InstalledPAbList.Add(tempPAb);
                tempPAb.UpdatePAbToLvEffect(TargetPAbLevel);

                MMDungeonGenerator.MMDGIns.RecordNewPAbFromUnderRoom(tempPAb, RoomNumBeforeRemovePAb, TargetPAbLevel);
            }
        }

        /// <summary>
        /// Creates the ability for the room's player, attaches it and runs its equip hook, so the
        /// caller sets the level on an already equipped instance.
        /// </summary>
        protected virtual BasicPassiveAbility ActiveRelativePAb(BasicPassiveAbility thePAb)
        {
            BasicPassiveAbility pabInstance = thePAb.InstanPAb(RelativeRoom.ThePlayer);
            pabInstance.AttachToOwner(true);
            pabInstance.OnEquipedFunc();
            return pabInstance;
        }
    }
}

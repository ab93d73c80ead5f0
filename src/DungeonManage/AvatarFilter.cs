/*
 * Decides whether an avatar falls under a level buff. Players match by their ClassType, enemies
 * match by being an Enemy instance, and null never matches.
 */
using System;

namespace DungeonManage
{
    /// <summary>
    /// 关卡强化的作用对象筛选：玩家或敌人
    /// </summary>
    [Serializable]
    public class AvatarFilter
    {
        public enum BasicAvatarType
        {
            Player,
            Enemy,
        }

        public BasicAvatarType BasicType;

        public bool IsTarget(BehavAvatar ava)
        {
            if (ava == null)
            {
                return false;
            }
            switch (BasicType)
            {
                case BasicAvatarType.Player:
                    return ava.ClassType == BasicAvatar.TypeOfClass.Player;
                case BasicAvatarType.Enemy:
                    return ava is Enemy;
            }
            return false;
        }
    }
}

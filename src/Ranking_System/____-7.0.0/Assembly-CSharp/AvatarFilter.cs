using System;
using System.Collections.Generic;

namespace DungeonManage
{
    /// <summary>
    /// 关卡强化的作用对象筛选：玩家或敌人（敌人可限定ID，空表示全部）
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
        public List<int> EnemyIDList = new List<int>();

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
                    Enemy enemy = ava as Enemy;
                    return enemy != null && (EnemyIDList == null || EnemyIDList.Count == 0 || EnemyIDList.Contains(enemy.EnermyID));
            }
            return false;
        }
    }
}

using System;
using UnityEngine;
/// <summary>
/// 强化模组树 : 用于控制强化模组改涂装对应的物品
/// </summary>
[CreateAssetMenu(menuName = "CustomObject/EnhanceModuleData/EnhanceModuleTree")]
public class EnhanceModuleTree : ScriptableObject
{
    /// <summary>
    /// Serializable lets Unity store each level inside the asset and edit it in the inspector;
    /// unlocked nodes in one level gate the next.
    /// </summary>
    [Serializable]
    public class TreeLevel
    {
        /// <summary>
        /// 树节点，用于记录该子树的节点信息
        /// </summary>
        public EnhanceModuleLeafNode[] TreeNode;
        /// <summary>
        /// 节点解锁量的限制，Eg.这一层解锁一定数量才可以解锁下一层相关点
        /// </summary>
        [Tooltip("启用下一层需要的已解锁数量")]
        public int NumToUnlockNextLv;
        /// <summary>
        /// 当层节点的点对应解锁奖励
        /// </summary>
        public int[] RewardGearID;
    }
    /// <summary>
    /// 强化子树的映射
    /// </summary>
    public TreeLevel[] Levels;

    public void LoadLangData()
    {
        
    }
}

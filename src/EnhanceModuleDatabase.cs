/*
 * Asset that holds the module trees, with index-based lookups that go from a tree down to a level,
 * then to a node or to a level's reward IDs.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "CustomObject/EnhanceModuleData/EnhanceModuleDatabase")]
public class EnhanceModuleDatabase : ScriptableObject
{
    [SerializeField]
    protected EnhanceModuleTree[] m_Tree;

    public EnhanceModuleTree[] Tree
    {
        get { return m_Tree; }
    }
    public EnhanceModuleTree GetTree(int _treeIdx)
    {
        return m_Tree[_treeIdx];
    }
    public EnhanceModuleTree.TreeLevel GetTreeLevel(int _treeIdx, int _level)
    {
        return m_Tree[_treeIdx].Levels[_level];
    }
    public EnhanceModuleLeafNode GetNode(int _treeIdx, int _level, int _nodeIdx)
    {
        // Nothing is bounds-checked, so an index past the end of any of the three arrays throws
        // IndexOutOfRangeException.
        return m_Tree[_treeIdx].Levels[_level].TreeNode[_nodeIdx];
    }
    public int[] GetLevelRewardID(int _treeIdx, int _levelIdx)
    {
        return GetTreeLevel(_treeIdx, _levelIdx).RewardGearID;
    }
}

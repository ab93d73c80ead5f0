/*
 * Plain data holders: one describes an enhancement tree's leaf node with its cost, levels, effect
 * values and linked enhancements, and the other a tree's unlock progress within a level.
 */
using System;

[Serializable]
public class EnhanceModuleLeafNode
{
  public string[] Name;

  public string[] Description;

  public ushort InstallCost;

  public ushort NodeMaxLevel;

  public float[] EffectValue;

  public LevelEnhancement[] RelEnhancement;
}

public class TreeDataInLevel
{
  public ushort CurUnlockedCount;

  public bool HasUnlockedThisLevel;

  protected int m_TreeIdx;

  public int[] TreeUnlockState;
}

/*
 * Asset holding per-skill icon pairs that GetIcon finds by ID with a linear scan.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 被动技能图标库：按技能ID取（选中图标，基础图标）
/// </summary>
[CreateAssetMenu(menuName = "CustomObject/PAbIconDatabase")]
public class PAbIconDatabase : ScriptableObject
{
    [System.Serializable]
    public class PAbIconPair
    {
        public int ID;
        public Sprite ChosenIcon;
        public Sprite BaseIcon;
    }

    public List<PAbIconPair> IconList = new List<PAbIconPair>();

    public (Sprite, Sprite) GetIcon(int _id)
    {
        // The first matching ID wins, so later duplicates are never returned; an unknown ID gives
        // (null, null).
        foreach (PAbIconPair _pair in IconList)
        {
            if (_pair.ID == _id)
            {
                return (_pair.ChosenIcon, _pair.BaseIcon);
            }
        }
        return (null, null);
    }
}

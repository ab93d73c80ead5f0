/*
 * Abstract base for level enhancements: it holds buff and passive-ability entries, each paired
 * with an AvatarFilter, plus an Info record built from a data row and a description row.
 * Subclasses decide in Apply and Unapply how the entries reach avatars.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DungeonManage;
using UnityEngine;
using UnityEngine.AddressableAssets;

public abstract class LevelEnhancement : MonoBehaviour
{
    [Serializable]
    public class BuffTargetPair
    {
        public AssetReferenceGameObject Buff;

        public AvatarFilter Filter;
    }

    [Serializable]
    public class PassiveAbilityTargetPair
    {
        public BasicPassiveAbility PAb;

        public AvatarFilter Filter;
    }

    public class Info
    {
        public readonly int Id;

        public readonly string NameInProject;

        public string Name { get; private set; }

        public string[] BuffDesc { get; private set; }

        public string[] PAbDesc { get; private set; }

        /// <summary>
        /// Reads id and project name from the data row, and display name plus two multi-line
        /// descriptions from the description row. Example: a cell "\"Fast\nStrong\"" is trimmed of
        /// spaces and quotes and splits into ["Fast","Strong"]. int.Parse throws on a non-numeric
        /// id.
        /// </summary>
        public Info(string[] _rawData, string[] _rawDescInfo)
        {
            Id = int.Parse(_rawData[0]);
            Name = _rawDescInfo[1];
            NameInProject = _rawData[1];
            BuffDesc = _rawDescInfo[2].Trim().Trim('"').Split('\n');
            PAbDesc = _rawDescInfo[3].Trim().Trim('"').Split('\n');
        }

        public Info(int id, string nameInProject, string name, string[] buffDesc, string[] pabDesc)
        {
            Id = id;
            Name = name;
            NameInProject = nameInProject;
            BuffDesc = buffDesc;
            PAbDesc = pabDesc;
        }

        /// <summary>
        /// Reloads only the text fields; Id and NameInProject are readonly and stay as built.
        /// </summary>
        public void RefreshDescInfo(string[] _rawDescInfo)
        {
            Name = _rawDescInfo[1];
            BuffDesc = _rawDescInfo[2].Trim().Trim('"').Split('\n');
            PAbDesc = _rawDescInfo[3].Trim().Trim('"').Split('\n');
        }
    }

    /// <summary>
    /// Column indices within the description and data rows; the Info constructors use the same
    /// positions as literals.
    /// </summary>
    public const byte IdInDescFile = 0;

    public const byte NameInDescFile = 1;

    public const byte BuffDecInDescFile = 2;

    public const byte PAbDescInDescFile = 3;

    public const byte IdInDataFile = 0;

    public const byte NameInProjectInDataFile = 1;

    [SerializeField]
    protected List<BuffTargetPair> m_Buffs;

    [SerializeField]
    protected List<PassiveAbilityTargetPair> m_PassiveAbilities;

    public Info Information { get; protected set; }

    public abstract void Apply();

    public abstract void Unapply();

    /// <summary>
    /// Resolves each entry's asset reference to its Buff prefab through BuffPrefabBase.
    /// </summary>
    public List<Buff> GetBuffs()
    {
        return m_Buffs.Select((BuffTargetPair n) => BuffPrefabBase.GetBuffPre(n)).ToList();
    }

    public List<BasicPassiveAbility> GetPassiveAbilities()
    {
        return m_PassiveAbilities.Select((PassiveAbilityTargetPair n) => n.PAb).ToList();
    }
}

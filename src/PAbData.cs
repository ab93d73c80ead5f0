/*
 * Fixed column positions in a '|'-split ability table row, used to index such rows by meaning
 * rather than by bare number.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;


public class PAbData
{

    public const byte  ID_Index = 0;
    //名称
    public const byte NameIndex = 1;
    public const byte  Genre = 2;
    public const byte  Quality = 3;
    public const byte  LvNum = 4;
    /// <summary>
    /// 可选词条装配时质量
    /// </summary>
    public const byte  MassInstall = 5;
    /// <summary>
    /// 可选词条每升级质量增量
    /// </summary>
    public const byte  MassEachLv = 6;

    /// <summary>
    /// TalentData reads column 7 the same way, where a non-empty cell marks an entry as originally
    /// locked.
    /// </summary>
    public const byte  NeedUnlock = 7;
    /// <summary>
    /// 装配
    /// </summary>
    public const byte  PriceInstall = 8;

    public const byte  PriceToUpgradeLv2 = 9;
    public const byte  PriceToUpgradeLv3 = 10;
    public const byte  PriceToUpgradeLv4 = 11;
    public const byte  PriceToUpgradeLv5 = 12;
}

/*
 * Clamps inspector values in Awake before dungeon placement uses them: main path length to 5–12
 * and both UR counts to their hidden limits.
 */
using UnityEngine;

public class PropertyForPlacingRoom : MonoBehaviour
{
    #region Header相关
    [Header("主路径1相关")]
    [Tooltip("主路径1长度")]
    public int MainPath1Length = 5;
    [Tooltip("Path1扭曲程度")]
    [Range(0f, 1f)]
    public float Path1TwistValue = 0.5f;

    [Header("房间个数相关")]
    [Tooltip("普通房总个数")]
    public int NormalRoomTargetNum = 13;

    /// <summary>
    /// 特殊机甲数量限制
    /// </summary>
    [HideInInspector]
    public int LimNumOfLvSpecUR = 3;
    [Tooltip("该关特定的UR数量")]
    public int LvSpecURNum;
    /// <summary>
    /// 通用机甲数量限制
    /// </summary>
    [HideInInspector]
    public int LimNumOfGeneralUR = 6;
    [Tooltip("通用型UR数量")]
    public int GeneralURNum;
    #endregion
    #region 生命周期
    private void Awake()
    {
        CheckProp();
    }
    #endregion

    /// <summary>
    /// 检查参数 - 在外层生成Dg之前进行
    /// </summary>
    public void CheckProp()
    {
        // Example: 15 becomes 12 and 3 becomes 5.
        if (MainPath1Length > 12)
        {
            MainPath1Length = 12;
        }
        else if (MainPath1Length < 5)
        {
            MainPath1Length = 5;
        }

        // Only an upper limit is enforced here; a negative count passes unchanged.
        if (LvSpecURNum > LimNumOfLvSpecUR)
        {
            LvSpecURNum = LimNumOfLvSpecUR;
        }
        if (GeneralURNum > LimNumOfGeneralUR)
        {
            GeneralURNum = LimNumOfGeneralUR;
        }
        InitPlaceSituation();
    }

    protected void InitPlaceSituation()
    {

    }


}

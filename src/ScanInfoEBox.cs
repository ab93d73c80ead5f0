/*
 * A display-only equipment box for the scan view. It turns an equipment ID into a name, a
 * description, an icon resource path and a flat list of strings. AssignRelativeData picks the
 * equip gear panel's UI data dictionary by EType, looks up the ID there, and appends type-specific
 * stats after a type tag. The resulting EInfoList holds name, description, then those entries, so
 * readers rely on position. Subclasses read m_ICONPath after calling the base method.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// 机甲解析界面用的装备框体（大部分用于解析时显示对应装备的状态，
/// 当然这些信息都是静态的，不需要实时更新） 
/// </summary>
public class ScanInfoEBox : BasicSingleButton
{
    #region 相关属性
    [Header("总览信息界面的装备框体")]
    public Equipment.EquipmentType EType;
    protected int EID;
    protected ArmorDataForUI tempAData;
    protected CoreDataForUI tempCData;
    protected EngineDataForUI tempEData;
    protected WeaponDataForUI tempWData;
    /// <summary>
    /// Resource path prefix; the type folder and the ID are appended to it, so Armor 12 gives
    /// "Test/Armor/12".
    /// </summary>
    protected const string ICONRootPath = "Test/";
    /// <summary>
    /// Holds the bare root until a nonzero ID is assigned and is not changed when EID is 0.
    /// </summary>
    protected string m_ICONPath = ICONRootPath;
    /// <summary>
    /// 装备名称
    /// </summary>
    protected string EName;
    /// <summary>
    /// 装备描述
    /// </summary>
    protected string EDescription;
    [HideInInspector]
    public ScanPropInfoManager MyManager;
    /// <summary>
    /// 对应装备的信息 列表 
    /// </summary>
    public List<string> EInfoList = new List<string>();

    #endregion

    protected override void Start()
    {
        base.Start();
        // Taken from MachineLabUI at Start, replacing whatever was assigned earlier.
        MyManager = MachineLabUI.Instance.ScanInfoManager;
    }

    /// <summary>
    /// 根据EID为其赋值
    /// </summary>
    /// <param name="EID"></param>
    public virtual void AssignRelativeData(int EID)
    {
        this.EID = EID;
        List<string> strList = new List<string>();
        // An EID of 0 stands for an empty slot.
        if (EID != 0)
        {
            switch (EType)
            {
                case Equipment.EquipmentType.Armor:
                    m_ICONPath = ICONRootPath + "Armor/" + EID;
                    // Indexing the dictionary throws KeyNotFoundException if the ID is absent for
                    // this type.
                    tempAData = MachineLabUI.Instance.EquipGearPanle.ArmorUIDataDic[EID];
                    EName = tempAData.Name;
                    EDescription = tempAData.Description;
                    // Only armor puts the ID after the type tag; the other types start their stats
                    // straight after the tag.
                    strList.Add("Armor");
                    strList.Add("" + EID);
                    strList.Add("" + tempAData.Mass);
                    strList.Add("" + tempAData.VoidDamageRate);
                    strList.Add("" + tempAData.MaxSieldValue);
                    strList.Add("" + tempAData.MaxStructValue);
                    break;
                case Equipment.EquipmentType.Engine:
                    m_ICONPath = ICONRootPath + "Engine/" + EID;
                    tempEData = MachineLabUI.Instance.EquipGearPanle.EngineUIDataDic[EID];
                    EName = tempEData.Name;
                    EDescription = tempEData.Description;
                    strList.Add("Engine");
                    strList.Add("" + tempEData.Mass);
                    strList.Add("" + tempEData.CarryWeight);
                    strList.Add("" + tempEData.MaxSpeed);
                    strList.Add("" + tempEData.MinSpeed);
                    break;
                case Equipment.EquipmentType.Core:
                    m_ICONPath = ICONRootPath + "Core/" + EID;
                    tempCData = MachineLabUI.Instance.EquipGearPanle.CoreUIDataDic[EID];
                    EName = tempCData.Name;
                    EDescription = tempCData.Description;
                    strList.Add("Core");
                    strList.Add("" + tempCData.Mass);
                    break;
                case Equipment.EquipmentType.Weapon:
                    m_ICONPath = ICONRootPath + "Weapon/" + EID;
                    tempWData = MachineLabUI.Instance.EquipGearPanle.WeaponUIDataDic[EID];
                    EName = tempWData.Name;
                    EDescription = tempWData.Description;
                    strList.Add("Weapon");
                    strList.Add("" + tempWData.Mass);
                    strList.Add("" + tempWData.Dmg);
                    strList.Add("" + tempWData.AtkSpd);
                    strList.Add("" + tempWData.CritChance);
                    strList.Add("" + tempWData.HeatIncr);
                    strList.Add("" + tempWData.HeatTime);
                    strList.Add("" + tempWData.RotateSpeed);
                    break;
                // An EType outside the four cases leaves strList empty and keeps the earlier name,
                // description and icon path.
                default:
                    break;
            }
        }
        else
        {
            // An empty slot gives an empty name and description plus a single "Empty" tag, three
            // entries in all.
            EName = "";
            EDescription = "";
            strList.Add("Empty");
        }
        // Rebuilt on every call, so a core gives [name, description, "Core", mass].
        EInfoList.Clear();
        EInfoList.Add(EName);
        EInfoList.Add(EDescription);
        for (int i = 0; i < strList.Count; i++)
        {
            EInfoList.Add(strList[i]);
        }
    }

    /// <summary>
    /// 空方法 因为不需要点击事件
    /// </summary>
    public override void PointerFunc_ConfirmButtonClick()
    {
        base.PointerFunc_ConfirmButtonClick();
    }
}

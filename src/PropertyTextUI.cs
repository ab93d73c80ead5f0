/*
 * Equipment detail tooltip that fills a name, a description and one of four type-specific detail
 * panels from a list of strings. Awake finds the panels under TextParent by child name and hides
 * them. AssignTextBoxValue reads the list header and shows the matching panel. It then points the
 * inherited TextBoxList at that panel's texts and passes the remaining strings to the base class.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 装备属性描述用框体UI
/// </summary>
public class PropertyTextUI : BasicPureInfoBoxUI
{
    #region 面板组件

    [Header("固定框体相关")]
    /// <summary>
    /// 装备名所用框体
    /// </summary>
    [Tooltip("装备名用框体")]
    public Text EquipName;

    /// <summary>
    /// 描述所用框体
    /// </summary>
    [Tooltip("描述用框体")]
    public Text Descript;

    #endregion
    /// <summary>
    /// 不同装备的文本框父物体
    /// </summary>
    [Tooltip("文本框父物体")]
    public Transform TextParent;
    public EquipmentDetailTextBox ArmorBox;
    public EquipmentDetailTextBox CoreBox;
    public EquipmentDetailTextBox EngineBox;
    public EquipmentDetailTextBox WeaponBox;
    public EquipmentDetailTextBox EmptySlot;
    protected override void Awake()
    {
        base.Start();
        // Find needs these exact child names; if a child is renamed, Find returns null and Awake
        // throws here.
        ArmorBox = TextParent.Find("ArmorDetailPanel").GetComponent<EquipmentDetailTextBox>();
        ArmorBox.gameObject.SetActive(false);
        CoreBox = TextParent.Find("CoreDetailPanel").GetComponent<EquipmentDetailTextBox>();
        CoreBox.gameObject.SetActive(false);
        EngineBox = TextParent.Find("EngineDetailPanel").GetComponent<EquipmentDetailTextBox>();
        EngineBox.gameObject.SetActive(false);
        WeaponBox = TextParent.Find("WeaponDetailPanel").GetComponent<EquipmentDetailTextBox>();
        WeaponBox.gameObject.SetActive(false);
        EmptySlot = TextParent.Find("EmptySlot").GetComponent<EquipmentDetailTextBox>();
        EmptySlot.gameObject.SetActive(false);
    }
    public override void AssignTextBoxValue(List<string> strList)
    {
        // Working on a copy lets entries be removed below without changing the caller's list.
        List<string> strListTemp = new List<string>();
        for (int i = 0; i < strList.Count; i++)
        {
            strListTemp.Add(strList[i]);
        }

        // Expected layout: [0] name, [1] description or null, [2] type, then for Armor a key at
        // [3], then the values for the panel's texts. A list with fewer than three entries throws.
        EquipName.text = strListTemp[0];
        if (strListTemp[1] != null)
            Descript.text = strListTemp[1];
        else
            Descript.text = "   ";
        ArmorBox.gameObject.SetActive(false);
        CoreBox.gameObject.SetActive(false);
        EngineBox.gameObject.SetActive(false);
        WeaponBox.gameObject.SetActive(false);
        EmptySlot.gameObject.SetActive(false);

        // Refresh shows no panel but keeps the TextBoxList from the previous call; an unrecognised
        // type shows only the empty-slot panel and returns before the base fill.
        switch (strList[2])
        {
            case "Refresh":
                break;
            case "Armor":
                List<float> values = new List<float>();
                // The bar gets current over max structure, so 30 of 120 gives 0.25. The key entry
                // is then removed so that the later RemoveRange drops only the three header
                // entries.
                values.Add((float)MachineLabUI.Instance.EquipGearPanle.ArmorUIDataDic[int.Parse(strListTemp[3])].CurrentStructValue / (float)MachineLabUI.Instance.EquipGearPanle.ArmorUIDataDic[int.Parse(strListTemp[3])].MaxStructValue);
                ArmorBox.UpdateBarValue(values);
                TextBoxList = ArmorBox.TextList;
                strListTemp.RemoveAt(3);
                ArmorBox.gameObject.SetActive(true);
                break;
            case "Core":
                TextBoxList = CoreBox.TextList;
                CoreBox.gameObject.SetActive(true);
                break;
            case "Engine":
                TextBoxList = EngineBox.TextList;
                EngineBox.gameObject.SetActive(true);
                break;
            case "Weapon":
                TextBoxList = WeaponBox.TextList;
                WeaponBox.gameObject.SetActive(true);
                break;
            default:
                EmptySlot.gameObject.SetActive(true);
                return;
        }

        strListTemp.RemoveRange(0, 3);
        // Forces a canvas layout update after the panel is activated and before the base class
        // writes the texts.
        Canvas.ForceUpdateCanvases();
        base.AssignTextBoxValue(strListTemp);
    }


}

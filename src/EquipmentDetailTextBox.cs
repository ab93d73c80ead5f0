/*
 * Fills an equipment info box's UI from lists the caller supplies, matching each text slot, bar
 * and compare row by index to the entry at the same position. Empty strings hide their slot.
 * Compare rows are tinted, and given a triangle sprite, by whether their value is stronger, weaker
 * or equal.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentDetailTextBox : BasicPureInfoBoxUI
{
    public enum InfoType
    {
        MachineLabDetailBox = 1,
        MachineLabSimpleBox = 2,
        LootDetailBox       = 3
    }

    /// <summary>
    /// Only UpdateBarValue reads this, to decide whether bars get a percentage label.
    /// </summary>
    public InfoType          BoxInfoType;
    public List<Text>        TextList;
    public List<GameObject>  BarList;


    /// <summary>
    /// FrontBarList sets UpdateBarValue's loop length; BarTextList may be shorter, and bars past
    /// its end get no label.
    /// </summary>
    public List<Image> FrontBarList = new List<Image>();
    public List<Text>  BarTextList  = new List<Text>();


    /// <summary>
    /// The compare lists and triangle array are read in parallel by index, so a shown row needs an
    /// entry at the same position in each.
    /// </summary>
    [Header("属性比较相关")]
    [Tooltip("比较用图片框")]
    public List<Image>   PropCompareIconList ;
    [Tooltip("比较用标签框")]
    public List<Text>    PropCompareLabelList;
    [Tooltip("比较数据用文本框")]
    public List<Text>    PropCompareTextList ;
    [Tooltip("比较变化值三角图片引用")]
    public Image[]       CompareTriangleImg  ;


    // 数据面板提供数据统一语句，对外提供
    public virtual void UpdateDetailData(List<string> data)
    {
        // The loop runs over TextList, so data must hold at least TextList.Count entries; any
        // extra entries are ignored.
        for (var i = 0; i < TextList.Count; i++)
        {
            // An empty entry hides its slot instead of showing a blank line; the slot keeps its
            // old text.
            if (data[i] == "")
            {
                TextList[i].gameObject.SetActive(false);
                continue;
            }
            TextList[i].gameObject.SetActive(true);
            TextList[i].text = data[i];
        }
    }

    public virtual void UpdateBarValue(List<float> rateList)
    {
        for (var i = 0; i < FrontBarList.Count; i++)
        {
            FrontBarList[i].fillAmount = rateList[i];
            // For example, a rate of 0.456 fills 45.6% of the bar and, in a MachineLabDetailBox,
            // is labelled 46%.
            if (i >= BarTextList.Count || BoxInfoType != InfoType.MachineLabDetailBox) continue;
            BarTextList[i].text = (rateList[i] * 100).ToString("F0") + "%";
        }
    }



    public virtual void UpdateCompareData(List<EquipmentDetailPanel.OutputOfCompareV> data)
    {
        // 为每一个属性赋值
        for (var i = 0; i < PropCompareTextList.Count; i++)
        {
            // 先清空文本
            PropCompareTextList[i].text = "";

            // 若数据为空 则隐藏
            if (data[i].Value == "")
            {
                PropCompareTextList[i].gameObject.SetActive(false);
                continue;
            }
            // 否则传值
            PropCompareTextList[i].gameObject.SetActive(true);
            PropCompareTextList[i].text = data[i].Value;


            // Any other result leaves the icon, label and text colours and the triangle as an
            // earlier call set them.
            switch (data[i].Result)
            {
                case EquipmentDetailPanel.ResultOfCompareV.Stronger:
                    PropCompareIconList[i] .color = ColorDef.ColorIns.StrongerStrColor;
                    PropCompareLabelList[i].color = ColorDef.ColorIns.StrongerStrColor;
                    PropCompareTextList[i].color = ColorDef.ColorIns.StrongerStrColor;

                    CompareTriangleImg[i].sprite = IconManager.GetInforTriangle(IconManager.TypeOfTriangle.Stronger);

                    break;

                case EquipmentDetailPanel.ResultOfCompareV.Weaker:
                    PropCompareIconList[i] .color = ColorDef.ColorIns.WeakerStrColor;
                    PropCompareLabelList[i].color = ColorDef.ColorIns.WeakerStrColor;
                    PropCompareTextList[i].color = ColorDef.ColorIns.WeakerStrColor;
                    CompareTriangleImg[i].sprite = IconManager.GetInforTriangle(IconManager.TypeOfTriangle.Weaker);

                    break;

                case EquipmentDetailPanel.ResultOfCompareV.Equal:
                    PropCompareIconList[i] .color = ColorDef.ColorIns.NormalStrColor;
                    PropCompareLabelList[i].color = ColorDef.ColorIns.NormalStrColor;
                    PropCompareTextList[i].color = ColorDef.ColorIns.NormalStrColor;
                    CompareTriangleImg[i].sprite = IconManager.GetInforTriangle(IconManager.TypeOfTriangle.Equal);

                    break;
                default:
                    break;
            }
        }
    }
}

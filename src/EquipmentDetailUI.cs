/*
 * Fills a detail info box's labels and bar graphics from lists that match, by index, the
 * inspector-assigned TextList and BarList. UpdateDetailData hides any label whose string is empty.
 * UpdateBarValue sets bar fills, and also writes a percentage label only when the box type is
 * MachineLabDetailBox.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentDetailUI : BasicPureInfoBoxUI
{
    public enum InfoType
    {
        MachineLabDetailBox = 1,
        MachineLabSimpleBox = 2,
        LootDetailBox       = 3
    }

    public InfoType          BoxInfoType;
    public List<Text>        TextList;
    public List<GameObject>  BarList;


    // 数据面板提供数据统一语句，对外提供
    public virtual void UpdateDetailData(List<string> data)
    {
        for (var i = 0; i < TextList.Count; i++)
        {
            // An empty string hides the label instead of showing a blank one; data needs at least
            // TextList.Count entries or indexing throws.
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
        for (var i = 0; i < BarList.Count; i++)
        {
            // Each bar object needs a child named "FrontBar" with an Image; the rate is used
            // directly as its fill amount.
            BarList[i].transform.Find("FrontBar").GetComponent<Image>().fillAmount = rateList[i];
            if (BoxInfoType == InfoType.MachineLabDetailBox)
            {
                // The label is rounded to whole percent, e.g. a rate of 0.456 becomes "46%".
                BarList[i].transform.Find("Text").GetComponent<Text>().text = (rateList[i] * 100).ToString("F0") + "%";
            }
        }
    }
}

/*
 * Copies strings, in order, into the inspector-assigned text labels of a simple equipment data
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentSimpleData : BasicUI
{
    public List<Text> TextList;
    public List<GameObject> BarList;

    public void UpdateSimpleData(List<string> data)
    {
        for (int i = 0; i < TextList.Count; i++)
        {
            // Unlike UpdateDetailData, empty strings are written as-is rather than hiding the
            // label.
            TextList[i].text = data[i];
        }
    }
}

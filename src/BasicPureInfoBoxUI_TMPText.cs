using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// TMP_Text version of the indexed text filler. A null list is logged and ignored; otherwise each
/// string goes to the box at the same index, which must exist. Boxes past the end keep their old
/// text.
/// </summary>
public class BasicPureInfoBoxUI_TMPText : BasicUI_TMPText
{
    [Tooltip("文本list")]
    public List<TMP_Text> TextBoxList;

    /// <summary>
    /// 填填存在的文本框数
    /// </summary>
    /// <param name="strList"></param>
    public virtual void AssignTextBoxValue(List<string> strList)
    {
        if(strList == null)
        {
            Debug.Log("null !");
            return;
        }
        for (int i = 0; i < strList.Count; i++)
        {
            TextBoxList[i].text = strList[i];
        }
    }
}

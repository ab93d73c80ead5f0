using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Resizes the text box list to match the number of strings, then lets the base class fill the
/// boxes in order. New boxes are spawned under TextParent from the main scene's UI pool, and
/// surplus boxes are despawned from the end of the list.
/// </summary>
public class AutoAddPureInforBoxUI : BasicPureInfoBoxUI
{
    [Tooltip("文本框父物体")]
    public RectTransform TextParent;
    [Tooltip("自增长用文本框预组件")]
    public GameObject TextPre;
    /// <summary>
    /// 自适应填填存在的文本框数
    /// </summary>
    /// <param name="strList"></param>
    public override void AssignTextBoxValue(List<string> strList)
    {
        if (TextBoxList.Count < strList.Count)
        {
            // Example: 2 boxes and 5 strings spawn 3 more.
            var num = strList.Count - TextBoxList.Count;
            for (int i = 0; i < num; i++)
            {
                var spawnText = MainLevelScene.Instance.UIPool.Spawn(TextPre);
                var rect = spawnText.GetComponent<RectTransform>();
                rect.SetParent(TextParent);
                // SetParent keeps the world transform by default, which can change local scale, so
                // the scale is reset to 1.
                rect.localScale = Vector3.one;
                TextBoxList.Add(spawnText.GetComponent<UnityEngine.UI.Text>());
            }
        }
        else
        {
            // Example: 5 boxes and 2 strings despawn the last 3, so the list ends with exactly
            // strList.Count entries.
            for (int i = TextBoxList.Count - strList.Count; i > 0; i--)
            {
                MainLevelScene.Instance.UIPool.Despawn(TextBoxList[TextBoxList.Count - 1].transform);
                TextBoxList.RemoveAt(TextBoxList.Count - 1);
            }
        }
        base.AssignTextBoxValue(strList);
    }
}

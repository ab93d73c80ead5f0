/*
 * A BasicUI panel holding the description Text components of one tutorial image-and-text page.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialContentPanel : BasicUI
{
    #region 参数
    #region UI参数
    [Header("教程图文内容面板")]

    [Tooltip("各描述文本")]
    public List<Text> DescTextList;
    #endregion
    #endregion
}

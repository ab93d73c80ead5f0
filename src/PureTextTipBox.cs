using UnityEngine;
using UnityEngine.UI;

public class PureTextTipBox : BasicComplexBoxUI
{
    public Text InfoText;

    /// <summary>
    /// 更新内容的函数组
    /// </summary>
    /// <param name="infoStr"> TIP的内容 </param>
    public virtual void UpdateInfoText(string infoStr)
    {
        InfoText.text = infoStr;
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对存有图像与文本的框体将要进行赋值的类
/// </summary>
public class ImageTextBox : MonoBehaviour
{
    /// <summary>
    /// 存储用于显示图像的Image组件
    /// </summary>
    [SerializeField]
    protected Image m_RelImg;

    /// <summary>
    /// 存储用于显示文本的Text组件
    /// </summary>
    [SerializeField]
    protected Text m_RelText;

    /// <summary>
    /// 将内容以仅文本的方式继续赋值的方法
    /// </summary>
    /// <param name="text"></param>
    public void SetContent(string text)
    {
        m_RelImg.gameObject.SetActive(false);
        m_RelText.text = text;
    }

    /// <summary>
    /// 将内容以图文方式继续赋值的方法
    /// </summary>
    /// <param name="img"></param>
    /// <param name="text"></param>
    public void SetContent(Sprite img , string text)
    {
        m_RelImg.gameObject.SetActive(true);
        m_RelImg.sprite = img;
        m_RelText.text = text;
    }
}

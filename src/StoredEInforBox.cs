/*
 * Extends the scan equipment box with an image loaded from Resources at the icon path the base
 * builds; the image is disabled when no sprite is found.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoredEInforBox : ScanInfoEBox
{
    #region 相关UI
    /// <summary>
    /// 装备名称文本
    /// </summary>
    public Text ENameBox;
    /// <summary>
    /// 装备图片
    /// </summary>
    public Image EImage;
    #endregion
    #region 方法
    public override void AssignRelativeData(int EID)
    {
        Debug.Log("assign data");
        base.AssignRelativeData(EID);
        // Must follow the base call, which sets m_ICONPath for this EID.
        Sprite image = Resources.Load<Sprite>(m_ICONPath);
        if (image)
        {
            Debug.Log(m_ICONPath);
            EImage.enabled = true;
            EImage.sprite = image;
        }
        else
        {
            EImage.enabled = false;
        }
    }
    #endregion
}

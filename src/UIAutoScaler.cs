/*
 * Scales this object once on start by screen size over a 1920x1080 base, each axis separately;
 * e.g. 1280x720 gives 0.667 on x and y, while z is set to 0.
 */
using UnityEngine;
public class UIAutoScaler : MonoBehaviour
{
    [Tooltip("基础宽度")]
    public float BaseWidth = 1920;
    [Tooltip("基础高度")]
    public float BaseHeight = 1080;

    [Tooltip("顶部高度重定义")]
    public bool ResizeTop;
    [Tooltip("右侧距离重定义")]
    public bool ResizeRight;
    [Tooltip("")]
    public RectTransform Rect;
    void Start()
    {
        transform.localScale = new Vector3((float)Screen.width / BaseWidth, (float)Screen.height / BaseHeight, 0);
    }
}

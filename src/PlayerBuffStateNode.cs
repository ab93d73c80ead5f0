/*
 * One node of the player's buff/state display: two stacked icons that share one sprite, plus an
 * optional text. InitNode reparents the node, resets its scale and fills the top icon completely.
 * ChangeIconFillAmount then shows progress on the top icon alone over the full back icon, and
 * ChangeText replaces the text with a short pulse of both icons when the value differs.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

using DG.Tweening;

/// <summary>
/// 玩家Buff/状态UI的单个节点
/// </summary>
public class PlayerBuffStateNode : MonoBehaviour
{
    #region 节点组件

    /// <summary>
    /// 底部图标Image(用于保证图标可见性)
    /// </summary>
    [Tooltip("")]
    public Image BackIcon;

    /// <summary>
    /// 上部图标Image
    /// </summary>
    public Image FrontIcon;

    /// <summary>
    /// 节点用Text
    /// </summary>
    [Tooltip("")]
    public Text RelText;
    #endregion

    #region 参数变量

    /// <summary>
    /// 自己的RectTransform
    /// </summary>
    [HideInInspector]
    public RectTransform RectTrans;
    #endregion

    #region 回收机制

    protected virtual void OnSpawned()
    {
        // RectTrans is looked up on the first spawn and reused on later spawns.
        if (!RectTrans)
            RectTrans = GetComponent<RectTransform>();
    }

    protected virtual void OnDespawned()
    {
    }
    #endregion

    /// <summary>
    /// 初始化节点的方法
    /// </summary>
    public void InitNode(Transform parentNode , string defValue , Sprite icon)
    {
        // SetParent keeps the world position here, while the icon-only overload also zeroes
        // localPosition and hides the text.
        transform.SetParent(parentNode);
        transform.localScale = Vector3.one;
        FrontIcon.fillAmount = 1;

        RelText.enabled = true;
        RelText.text = defValue;
        BackIcon.sprite = icon;
        FrontIcon.sprite = icon;
    }

    public void InitNode(Transform parentNode ,  Sprite icon)
    {
        transform.SetParent(parentNode);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        FrontIcon.fillAmount = 1;

        RelText.enabled = false;
        BackIcon.sprite = icon;
        FrontIcon.sprite = icon;
    }

    /// <summary>
    /// 改变文本的方法
    /// </summary>
    /// <param name="targetText"></param>
    public void ChangeText(string targetText)
    {
        RelText.enabled = true;
        // The pulse plays only when the text changes: each icon grows to 1.3 over 0.5 s, then
        // returns to 1 over 0.1 s. Passing the same text only re-enables it.
        if (targetText != RelText.text)
        {
            BackIcon.transform.DOScale(1.3f , 0.5f).OnComplete(() => {
                BackIcon.transform.DOScale(1f , 0.1f);
            });

            FrontIcon.transform.DOScale(1.3f , 0.5f).OnComplete(() => {
                FrontIcon.transform.DOScale(1f , 0.1f);
            });
        }
        RelText.text = targetText;
    }

    /// <summary>
    /// 改变图片伸展状态的方法
    /// <para/> 仅改变上层的FrontIcon伸展状况
    /// </summary>
    /// <param name="targetValue"></param>
    public void ChangeIconFillAmount(float targetValue)
    {
        FrontIcon.fillAmount = targetValue;
    }
}

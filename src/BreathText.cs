/*
 * Makes a UI Text pulse without end by fading its alpha back and forth between Alpha02 and
 * Alpha01. Start fades toward Alpha02 first, and each finished fade starts the opposite one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BreathText : MonoBehaviour
{
    #region 参数
    #region 交互参数
    [Tooltip("")]
    public Text TheText;

    [Tooltip("")]
    public float Alpha01 = .85f;

    [Tooltip("")]
    public float Alpha02 = .3f;

    public float FadeTime = .8f;
    #endregion
    #endregion

    #region 变量
    protected Tweener tw01;
    protected Tweener tw02;
    #endregion
    // Start is called before the first frame update
    void Start()
    {
        Tween01();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    protected void Tween01()
    {
        // DOFade starts from the current alpha, so the first fade begins at whatever alpha the
        // Text already has. Each later fade runs between the two targets over FadeTime seconds.
        tw01 = TheText.DOFade(Alpha02, FadeTime).OnComplete(() => { Tween02(); });
    }

    protected void Tween02()
    {
        tw02 = TheText.DOFade(Alpha01, FadeTime).OnComplete(() => { Tween01(); });
    }
}

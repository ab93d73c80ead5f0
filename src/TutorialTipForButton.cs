/*
 * A pooled, blinking tutorial hint for a button. Start begins an endless fade of MainImage's
 * alpha. Despawning pauses that fade and puts the object back under UIPool at local zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TutorialTipForButton : BasicUI
{
    #region 参数
    #region UI参数
    [Header("按钮UI 教程提示")]
    [Tooltip("")]
    public Image MainImage;
    #endregion

    #region 交互参数
    [Tooltip("")]

    public float TwinkleTime = .65f;

    [Tooltip("")]

    public float TwinkleAlpha = .3f;
    #endregion
    #endregion

    #region 变量
    private Tweener tw;
    #endregion

    public override void OnDespawned()
    {
        base.OnDespawned();
        tw.Pause();
        transform.SetParent(UIPool.transform);
        transform.localPosition = Vector3.zero;
    }


    protected override void Start()
    {
        base.Start();
        // A loop count of -1 with Yoyo fades to TwinkleAlpha and back forever, and each leg takes
        // TwinkleTime seconds (0.65 by default).
        tw = MainImage.DOFade(TwinkleAlpha, TwinkleTime)
            .SetEase(Ease.OutCubic)
            .SetLoops(-1, LoopType.Yoyo);
    }
}

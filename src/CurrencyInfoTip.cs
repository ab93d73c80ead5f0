/*
 * Shows a floating currency change. StartLife activates the icon and text colour for the currency
 * type and writes a signed amount. The tip then grows and moves up in world space, while text and
 * icon fade out over the second half. When the move finishes, its callback returns the tip to
 * UIPool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CurrencyInfoTip : BasicBattleInfoUI {
    [Tooltip("合成金属图标")]
    public Image SynMetalSprite;
    [Tooltip("机密数据图标")]
    public Image SecDataSprite;
    [Tooltip("哈蒙德徽章图标")]
    public Image HESprite;

    [Tooltip("")]
    public Text MyText;
    [Tooltip("合成金属文本颜色")]
    public Color SyMetalColor;
    [Tooltip("机密数据文本颜色")]
    public Color SecDataColor;
    [Tooltip("哈蒙德徽章文本颜色")]
    public Color HEColor;

    /// <summary>
    /// Opaque white, restored on the active icon each life because the previous life faded it to 0.
    /// </summary>
    protected Color m_DefSpriteColor = new Color32 (255, 255, 255, 255);

    [Tooltip("目标缩放倍数")]
    public float TargetScaleTimes = 1.5f;
    [Tooltip("缩放时间")]
    public float ScaleTime = 0.8f;
    [Tooltip("在Y轴移动距离")]
    public float DisOnYAxis = 0.5f;
    [Tooltip("位移时间")]
    public float MoveTime = 1f;

    /// <summary>
    /// The icon shown in this life; DelayFade fades it together with the text.
    /// </summary>
    protected Image m_CurImg;

    /// <summary>
    /// The scale the transform had when StartLife was called; the grow target is this value times
    /// TargetScaleTimes.
    /// </summary>
    protected Vector3 m_DefScale;

    /// <summary>
    /// Each listed type activates one icon and deactivates the other two. Positive amounts get a
    /// plus sign and all others a minus with the absolute value: 12 gives "+12", -7 gives "-7" and
    /// 0 gives "-0". Durations are raised to at least 0.8 s before the animations start, so this
    /// life already uses the raised values.
    /// </summary>
    public void StartLife(CurrencyMng.TypeOfCurrency type, int value) {
        m_DefScale = this.transform.localScale;
        MyText.rectTransform.localPosition = Vector3.zero;
        MyText.rectTransform.localScale = Vector3.one;

        switch (type) {
            case CurrencyMng.TypeOfCurrency.SyntheticMetal:
                MyText.color = SyMetalColor;
                SynMetalSprite.gameObject.SetActive(true);
                m_CurImg = SynMetalSprite;
                SecDataSprite.gameObject.SetActive(false);
                HESprite.gameObject.SetActive(false);

                break;
            case CurrencyMng.TypeOfCurrency.SecrectData:
                MyText.color = SecDataColor;
                SynMetalSprite.gameObject.SetActive(false);
                SecDataSprite.gameObject.SetActive(true);
                m_CurImg = SecDataSprite;
                HESprite.gameObject.SetActive(false);

                break;
            case CurrencyMng.TypeOfCurrency.HammondEmblem:
                MyText.color = HEColor;
                SynMetalSprite.gameObject.SetActive(false);
                SecDataSprite.gameObject.SetActive(false);
                HESprite.gameObject.SetActive(true);
                m_CurImg = HESprite;
                break;
        }

        m_CurImg.color = m_DefSpriteColor;

        if (value > 0) {
            MyText.text = "+" + value.ToString();
        } else {
            MyText.text = "-" + Mathf.Abs(value).ToString();
        }

        if (MoveTime < 0.8f) {
            MoveTime = 0.8f;
        }
        if (ScaleTime < 0.8f) {
            ScaleTime = 0.8f;
        }

        SelfScale();
        SelfFloating();
    }

    /// <summary>
    /// Grows linearly from the current scale to m_DefScale * TargetScaleTimes, which with the
    /// defaults is 1.5 times over 0.8 s.
    /// </summary>
    public void SelfScale() {
        StartCoroutine(TweenAnim.DoScale(this.transform, m_DefScale * TargetScaleTimes, ScaleTime, Ease.Linear));
    }

    /// <summary>
    /// Moves up by DisOnYAxis in world units from the current position over MoveTime, then recycles
    /// through the completion callback.
    /// </summary>
    public void SelfFloating() {
        StartCoroutine(DelayFade());
        StartCoroutine(TweenAnim.DoMoveY(this.transform, this.transform.position.y + DisOnYAxis, MoveTime, Ease.Linear, RecycleTheInfoText));
    }

    /// <summary>
    /// Waits half of MoveTime, then fades both text and icon to 0 over the other half, so they
    /// vanish as the move ends.
    /// </summary>
    IEnumerator DelayFade() {
        yield return new WaitForSeconds(MoveTime * 0.5f);
        StartCoroutine(TweenAnim.DoFade(MyText, 0f, MoveTime * 0.5f, Ease.Linear, null, true));
        StartCoroutine(TweenAnim.DoFade(m_CurImg, 0f, MoveTime * 0.5f, Ease.Linear, null, true));
    }

    /// <summary>
    /// Stops this component's coroutines before despawning, so this life's scale, move and fade
    /// coroutines don't carry into the next one.
    /// </summary>
    public void RecycleTheInfoText() {
        StopAllCoroutines();
        UIPool.Despawn(this.transform);
    }

}

/*
 * Shows one floating battle number or string. StartLife resets a pooled instance, styles the text
 * by info type through ChangeTextColor, and then starts a scale coroutine and a float coroutine.
 * When the float finishes, its callback returns the object to UIPool. A delayed fade runs over the
 * second half of the same MoveTime, so the two animations end together.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 伤害浮动信息
/// </summary>
public class BattleInfoText : BasicBattleInfoUI {
    [Tooltip("")]
    public Text MyText;

    public Font NormalFont;
    public Font CritFont;

    protected BattleInfoShowMng m_Mng;

    protected Vector3 OriLocPos;

    public int NormalFontSize;
    public int CritFontSize;

    [Tooltip("目标缩放倍数")]
    public float TargetScaleTimes = 1.5f;
    [Tooltip("缩放时间")]
    public float ScaleTime = 0.8f;
    [Tooltip("在Y轴移动距离")]
    public float DisOnYAxis = 50f;
    [Tooltip("位移时间")]
    public float MoveTime = 1f;

    protected Tweener ScaleTw;
    protected Tweener FloatTw;

    /// <summary>
    /// Numeric overload. Every visual property is reset first because pooled instances keep the
    /// previous life's position, scale and colour. The String type is rejected here, so strings
    /// must use the other overload.
    /// </summary>
    public void StartLife(Vector3 locPos, BattleInfoShowMng.TypeOfDmgInfo infoType, int value) {
        OriLocPos = locPos;
        this.transform.localPosition = locPos;
        MyText.rectTransform.localPosition = Vector3.zero;
        MyText.rectTransform.localScale = Vector3.one;
        MyText.color = ColorDef.ColorIns.NormalDmg;

        ChangeTextColor(infoType);
        MyText.text = value.ToString();

        // Critical hits get the elastic pop. Heals get a leading plus sign, so 25 becomes "+25".
        // Normal damage keeps the bare number.
        switch (infoType) {
            case BattleInfoShowMng.TypeOfDmgInfo.CriticDamage:
                MyText.text = value.ToString();
                SelfScale(true);
                break;
            case BattleInfoShowMng.TypeOfDmgInfo.NormalHeal:
                MyText.color = ColorDef.ColorIns.Heal;
                MyText.text = "+" + value.ToString();
                SelfScale(false);
                break;
            case BattleInfoShowMng.TypeOfDmgInfo.NormalDamage:
                MyText.text = value.ToString();
                SelfScale(false);
                break;
            case BattleInfoShowMng.TypeOfDmgInfo.String:
                throw new System.Exception("using wrong type");
        }

        SelfFloating();
    }

    /// <summary>
    /// String overload: the text is shown as given, with the plain scale. The clamps at the end run
    /// after both animations have started, so they only raise MoveTime and ScaleTime for later
    /// lives of this pooled instance.
    /// </summary>
    public void StartLife(Vector3 locPos, BattleInfoShowMng.TypeOfDmgInfo inforType, string str, bool setScale) {
        OriLocPos = locPos;
        this.transform.localPosition = locPos;
        MyText.rectTransform.localPosition = Vector3.zero;
        MyText.rectTransform.localScale = Vector3.one;

        MyText.color = ColorDef.ColorIns.NormalDmg;
        ChangeTextColor(inforType);
        MyText.text = str;

        SelfScale(false);
        
        SelfFloating();

        if (MoveTime < 0.8f) {
            MoveTime = 0.8f;
        }
        if (ScaleTime < 0.8f) {
            ScaleTime = 0.8f;
        }
    }

    /// <summary>
    /// Picks the font, colour and size for each type. NormalHeal and String leave fontSize
    /// untouched, so they keep whatever size the instance last had.
    /// </summary>
    public void ChangeTextColor(BattleInfoShowMng.TypeOfDmgInfo infoType) {
        switch (infoType) {
            case BattleInfoShowMng.TypeOfDmgInfo.NormalDamage:
                MyText.font = NormalFont;
                MyText.color = Color.white;
                MyText.fontSize = NormalFontSize;
                break;
            case BattleInfoShowMng.TypeOfDmgInfo.NormalHeal:
                MyText.font = NormalFont;
                MyText.color = ColorDef.ColorIns.Heal;
                break;
            case BattleInfoShowMng.TypeOfDmgInfo.CriticDamage:
                MyText.font = CritFont;
                MyText.color = ColorDef.ColorIns.CritDmg;
                MyText.fontSize = CritFontSize;
                break;
            case BattleInfoShowMng.TypeOfDmgInfo.String:
                MyText.font = NormalFont;
                MyText.color = ColorDef.ColorIns.NormalDmg;
                break;
        }
    }

    /// <summary>
    /// Crit: grows to TargetScaleTimes * 3 in 0.2 s with an InElastic ease, then settles to 1.8 in
    /// another 0.2 s. With the default 1.5 that is 4.5, then 1.8. Otherwise the text grows linearly
    /// to TargetScaleTimes over ScaleTime.
    /// </summary>
    public void SelfScale(bool critType) {
        if (critType) {
            StartCoroutine(TweenAnim.DoScale(MyText.transform, Vector3.one * TargetScaleTimes * 3f, 0.2f, Ease.InElastic, 
                    () => {
                        StartCoroutine(TweenAnim.DoScale(MyText.transform, Vector3.one * 1.8f, 0.2f, Ease.Linear));
                    }));
        } else {
            StartCoroutine(TweenAnim.DoScale(MyText.transform, Vector3.one * TargetScaleTimes, ScaleTime, Ease.Linear));
        }
    }

    /// <summary>
    /// Starts the local Y move of the text, with value 2 and duration MoveTime. Its completion
    /// callback recycles the instance, which also stops any coroutine still running.
    /// </summary>
    public void SelfFloating() {
        StartCoroutine(DelayFade());
        StartCoroutine(TweenAnim.DoLocalMoveY(MyText.transform, 2, MoveTime, Ease.Linear, () => {
            RecycleTheInfoText();
        }));
    }

    /// <summary>
    /// Waits half of MoveTime, then fades alpha to 0 over the other half. With MoveTime 1 the text
    /// stays opaque until 0.5 s and is gone at 1 s.
    /// </summary>
    IEnumerator DelayFade() {
        yield return new WaitForSeconds(MoveTime * 0.5f);
        MyText.DOFade(0f, MoveTime * 0.5f);
    }

    /// <summary>
    /// Stops this component's coroutines before handing the transform back to UIPool, so this
    /// life's scale and fade coroutines don't carry into the next one.
    /// </summary>
    public void RecycleTheInfoText() {
        StopAllCoroutines();
        UIPool.Despawn(this.transform);
    }

}

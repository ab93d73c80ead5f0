/*
 * Shows one weapon's heat bar on the HUD. SetOriginState sets the box up as the primary weapon
 * (opaque, full size, drawn on top) or as the backup (translucent, shrunk, drawn behind). BoxFade
 * and BoxRecover tween between those looks when weapons swap, and m_ShowUp records which look is
 * current. AssignHeatBarProcess and its animated twin fill the bar from a 0–1 heat rate and
 * recolor it in bands, and heat colors, the blink and the mark only appear while m_ShowUp is true.
 * EnterSuperHeat fills the bar and starts a coroutine that drains OverHeatTimer over the overheat
 * time, and ResetBox stops that coroutine.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Pixeye.Unity;

public class WeaponStateBox: BasicUI
{
    [Tooltip("")]
    public float TargetAlpha = 0.45f;
    [Tooltip("")]
    public float AnimTime = 0.3f;


    #region Fade相关
    [Tooltip("")]
    public Image HeatBarImage;
    [Tooltip("")]
    public Image BackImage;
    [Tooltip("")]
    public Vector3 InBackScaleChange = 0.76f * Vector3.one;

    protected Vector3 HeatIconDeltaPos;
    protected float HeatIconShakeDisRate = 0.03f;
    protected float HeatIconShakeTime = 0.2f;
    protected int HeatIconShakeNum = 6;

    [Tooltip("")]
    public Color AlphaColor;
    [Tooltip("")]
    public Color DefColor;
    [Tooltip("过热段颜色")]
    public Color OverheatColor;
    [Tooltip("超热颜色")]
    public Color SuperHeatColor;

    [Tooltip("过热标记")]
    public GameObject OverheatMark;

    [Header("过热时长提示")]
    [Tooltip("")]
    public Image OverHeatTimer;

    public GameObject EnterOHAnim;

    private Tweener TwFade_HB;
    private Tweener TwFade_BI;
    private Tweener TwScale;
    /// <summary>
    /// The looping blink that FadeNearOverHeat creates, or null when no blink exists. BoxFade
    /// pauses it and BoxRecover resumes it, and only KillFadeNearSuperHeat destroys and clears it.
    /// </summary>
    private Tweener m_twOnSuperHeatHalf;

    /// <summary>
    /// Heat colors, the blink and the mark appear only while this is true, so a backed box always
    /// falls through to DefColor with no mark.
    /// </summary>
    protected bool m_ShowUp;

    private Tween _twFill;

    //子弹条计数
    protected Coroutine m_CoroHeatCount;
    #endregion

    #region 武武器状态说明动画
    public void SetOriginState(int stateIndex)
    {
        switch (stateIndex)
        {
            //玩家正在使用的主武器
            case 0:
                // Alpha 255 gives full opacity. The backup value of 114 is 114/255 ≈ 0.45, close
                // to the default TargetAlpha.
                HeatBarImage.color = new Color32(255, 255, 255, 255);
                BackImage.color = new Color32(255, 255, 255, 255);

                transform.localScale = Vector3.one;
                // Later siblings are drawn over earlier ones in Unity UI, so index 1 puts the
                // primary box over the backup at index 0.
                transform.SetSiblingIndex(1);

                m_ShowUp = true;
                break;

            //备用武器
            case 1:
                HeatBarImage.color = new Color32(255, 255, 255, 114);
                BackImage.color = new Color32(255, 255, 255, 114);

                transform.localScale = InBackScaleChange;
                transform.SetSiblingIndex(0);
                m_ShowUp = false;
                break;
        }
        // Runs after m_ShowUp is set, and empties the bar, sets DefColor, hides the mark and kills
        // any blink. Any stateIndex other than 0 or 1 skips the switch but still clears the bar
        // this way.
        AssignHeatBarProcess(0);
    }

    public void BoxFade()
    {
        if (TwScale != null)
        {
            // The running scale tween is paused so it can't fight the new one. The blink is paused
            // rather than killed so BoxRecover can resume it.
            TwScale.Pause();
        }

        if (m_twOnSuperHeatHalf != null)
        {
            m_twOnSuperHeatHalf.Pause();
        }

        TwFade_HB = HeatBarImage.DOFade(TargetAlpha, AnimTime);
        TwFade_BI = BackImage.DOFade(TargetAlpha, AnimTime);

        TwScale = transform.DOScale(InBackScaleChange, AnimTime);

        m_ShowUp = false;
        // The countdown timer and the overheat entry animation stay hidden while the box is in the
        // back.
        OverHeatTimer.enabled = false;
        EnterOHAnim.SetActive(false);
    }

    public void BoxRecover()
    {
        if (TwFade_HB != null)
        {
            // Killing the fades from BoxFade keeps them from overriding the quick 0.1 s return to
            // full alpha below.
            TwFade_HB.Kill();
        }

        if (TwFade_BI != null)
        {
            TwFade_BI.Kill();
        }

        if (TwScale != null)
        {
            TwScale.Pause();
        }

        if (m_twOnSuperHeatHalf != null)
        {
            m_twOnSuperHeatHalf.Play();
        }

        TwFade_HB = HeatBarImage.DOFade(1, 0.1f);
        TwFade_BI = BackImage.DOFade(1, 0.1f);

        TwScale = transform.DOScale(Vector3.one, AnimTime);

        m_ShowUp = true;

        // The timer reappears only if an overheat countdown was started and ResetBox has not
        // cleared it.
        if (m_CoroHeatCount != null)
        {
            OverHeatTimer.enabled = true;
        }
    }

    /// <summary>
    /// Below 0.5 the bar uses DefColor. From 0.5 to 0.7 it blends toward OverheatColor, so 0.6
    /// gives t = 0.1/0.2 = 0.5, halfway. From 0.7 up it blends toward SuperHeatColor, so 0.85 gives
    /// t = 0.15/0.3 = 0.5, and it also blinks and shows the mark. Color32.Lerp clamps t, so rates
    /// above 1 stay at SuperHeatColor.
    /// </summary>
    public void AssignHeatBarProcess(float rate)
    {
        HeatBarImage.fillAmount = rate;

        if(0.7f > rate && rate >=0.5f && m_ShowUp)
        {
            HeatBarImage.color = Color32.Lerp(DefColor, OverheatColor, (rate - 0.5f) / 0.2f);
            OverheatMark.SetActive(false);    
        }
        else if(rate >= 0.7f && m_ShowUp)
        {
            FadeNearOverHeat();


            HeatBarImage.color = Color32.Lerp(OverheatColor, SuperHeatColor, (rate - 0.7f) / 0.3f);
            OverheatMark.SetActive(true);

            // Places the mark at the fill edge, offset from the bar centre. With width 200 and
            // rate 0.8, x = -100 + 160 = 60.
            HeatIconDeltaPos = new Vector3( - HeatBarImage.rectTransform.sizeDelta.x/2 + HeatBarImage.rectTransform.sizeDelta.x*rate,0,0);
            OverheatMark.transform.localPosition = Vector3.zero;
            OverheatMark.transform.localPosition += HeatIconDeltaPos;
        }
        else
        {
            // Reached by rates below 0.5 and by any rate while the box is backed. It stops the
            // blink and restores the default look.
            KillFadeNearSuperHeat();

            HeatBarImage.color = DefColor;
            OverheatMark.SetActive(false); 
        }
    }

    /// <summary>
    /// Kills the previous fill tween so that only one tween drives fillAmount. Ease.OutBack briefly
    /// overshoots the target before settling.
    /// </summary>
    public void AssginHeatBarProcessWithAnim(float rate)
    {
        if(_twFill!=null)
        {
            _twFill.Kill();
        }
        _twFill = HeatBarImage.DOFillAmount(rate, 0.1f).SetEase(Ease.OutBack);

        if (0.5f <= rate && rate < 0.7f && m_ShowUp)
        {
            HeatBarImage.color = Color32.Lerp(DefColor, OverheatColor,(rate - 0.5f)/0.2f ) ;
            OverheatMark.SetActive(false);
        }
        else if(rate>=0.7f && m_ShowUp)
        {
            FadeNearOverHeat();

            HeatBarImage.color = Color32.Lerp(OverheatColor, SuperHeatColor,(rate - 0.7f)/0.3f);
            OverheatMark.SetActive(true);

            // fillAmount still holds the value from before the tween here, so OnUpdate below moves
            // the mark each frame as the fill animates.
            HeatIconDeltaPos = new Vector3(-HeatBarImage.rectTransform.sizeDelta.x / 2 + HeatBarImage.rectTransform.sizeDelta.x * HeatBarImage.fillAmount, 0, 0);
            OverheatMark.transform.localPosition = Vector3.zero;
            OverheatMark.transform.localPosition += HeatIconDeltaPos;

            _twFill.OnUpdate(() => 
            {
                UpdateMarkPos();

            }
            );
        }
        else
        {
            KillFadeNearSuperHeat();

            HeatBarImage.color = DefColor;
            OverheatMark.SetActive(false);
        }
    }

    void UpdateMarkPos()
    {
        HeatIconDeltaPos = new Vector3(-HeatBarImage.rectTransform.sizeDelta.x / 2 + HeatBarImage.rectTransform.sizeDelta.x * HeatBarImage.fillAmount, 0, 0);
        OverheatMark.transform.localPosition = Vector3.zero;
        OverheatMark.transform.localPosition += HeatIconDeltaPos;
    }

    /// <summary>
    /// The countdown starts at once, but the timer image stays hidden until OverHeatAnimComplete
    /// enables it after the entry animation.
    /// </summary>
    public void EnterSuperHeat(float overHeatTime)
    {
        KillFadeNearSuperHeat();
        HeatBarImage.fillAmount = 1;
        OverHeatTimer.enabled = false;
        m_CoroHeatCount = StartCoroutine(UpdateOverHeat(overHeatTime));
        EnterOHAnim.SetActive(true);

        OverheatMark.SetActive(false);

        HeatBarImage.color = SuperHeatColor;
    }

    public void RecoverFromOH(float animTime)
    {
        // Drains the bar to empty over animTime. Colors are left as they are until the next heat
        // update recolors the bar.
        HeatBarImage.DOFillAmount(0, animTime);
    }

    void FadeNearOverHeat()
    {
        if(m_twOnSuperHeatHalf == null)
        {
            // Fades to 0.3 alpha over 0.2 s and back, looping forever (-1). The null check means
            // it is created only once until KillFadeNearSuperHeat clears it.
            m_twOnSuperHeatHalf = HeatBarImage.DOFade(0.3f, 0.2f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    void KillFadeNearSuperHeat()
    {
        if(m_twOnSuperHeatHalf != null)
        {
            m_twOnSuperHeatHalf.Kill();
            m_twOnSuperHeatHalf = null;
        }
    }

    protected IEnumerator UpdateOverHeat(float overHeatTime)
    {
        // The fill is 1 - passed/total, so with 4 s total and 1 s passed it shows 0.75. It yields
        // before each update. If overHeatTime is 0 or less, the loop never runs and the timer is
        // disabled at once.
        for (float passedTime = 0; passedTime < overHeatTime; passedTime += Time.deltaTime)
        {
            yield return null;
            OverHeatTimer.fillAmount = 1 - passedTime / overHeatTime;
        }
        OverHeatTimer.enabled = false;
    }

    /// <summary>
    /// Hides the overheat entry animation and shows the countdown timer.
    /// </summary>
    public void OverHeatAnimComplete()
    {
        EnterOHAnim.SetActive(false);
        OverHeatTimer.enabled = true;
    }

    /// <summary>
    /// Hides the overheat visuals and stops the countdown. Clearing m_CoroHeatCount stops a later
    /// BoxRecover from showing the timer again.
    /// </summary>
    public void ResetBox()
    {
        EnterOHAnim.SetActive(false);
        OverHeatTimer.enabled = false;

        if(m_CoroHeatCount!=null)
        {
            StopCoroutine(m_CoroHeatCount);
            m_CoroHeatCount = null;
        }
    }
    #endregion
}

/*
 * Drives a SpriteRenderer's color through several overlapping effects: a timed hit flash and
 * toggled shutdown, unstoppable, pure-color and outline effects. Each start or toggle call sets
 * its flag and calls BeginEffect, which snapshots the renderer's color only when no effect is
 * already running. While any effect is active, Update re-blends the color every frame from that
 * snapshot. EndEffect writes the snapshot back once every flag is off and the hit timer has
 * expired. Z_AssignFakeImageProp changes the base color itself, writing into the snapshot when
 * effects are running.
 */
using UnityEngine;

/// <summary>
/// 图片的自定义渲染效果：受击闪色、瘫痪闪烁、霸体描边闪烁、纯色闪烁、描边、残影色。
/// 效果期间按时间改写SpriteRenderer的颜色，全部效果结束后恢复原色。
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteCustomRender : MonoBehaviour
{
    [Tooltip("受击闪色")]
    public Color HittedColor = new Color(1f, 0.3f, 0.3f, 1f);
    [Tooltip("受击闪色时长")]
    public float HittedFlashTime = 0.1f;
    [Tooltip("瘫痪闪烁色")]
    public Color ShutDownColor = new Color(0.4f, 0.6f, 1f, 1f);
    [Tooltip("霸体描边色")]
    public Color UnstoppableColor = new Color(1f, 0.85f, 0.2f, 1f);
    [Tooltip("描边色")]
    public Color OutlineColor = Color.white;
    [Tooltip("闪烁频率(次/秒)")]
    public float FlashFrequency = 4f;

    protected SpriteRenderer m_SR;
    /// <summary>
    /// Base color that every blend starts from; it is written back when the last effect ends.
    /// </summary>
    protected Color m_OriColor = Color.white;
    protected float m_HittedTimer;
    protected bool m_ShutDown, m_Unstoppable, m_PureFlash, m_Outline;
    protected Color m_PureColor;
    /// <summary>
    /// True from the first BeginEffect until an EndEffect finds no effect left; only then may the
    /// color be snapshotted again.
    /// </summary>
    protected bool m_Working;

    protected void Awake()
    {
        m_SR = GetComponent<SpriteRenderer>();
    }

    protected bool AnyEffect
    {
        get { return m_HittedTimer > 0 || m_ShutDown || m_Unstoppable || m_PureFlash || m_Outline; }
    }

    //开始一个效果前记下原色
    protected void BeginEffect()
    {
        // Only the first concurrent effect records the color; a later one would otherwise capture
        // an already tinted color as the base.
        if (!m_Working && m_SR)
        {
            m_OriColor = m_SR.color;
        }
        m_Working = true;
        ApplyColor();
    }

    protected void EndEffect()
    {
        // Ending one effect while others remain does nothing here; Update keeps blending the
        // remaining effects.
        if (m_Working && !AnyEffect)
        {
            m_Working = false;
            if (m_SR)
            {
                m_SR.color = m_OriColor;
            }
        }
    }

    protected void ApplyColor()
    {
        if (!m_SR)
        {
            return;
        }
        // wave runs from 0 to 1 and back FlashFrequency times per second; with frequency 4 at
        // Time.time 0.0625 the angle is π/2, so sin is 1 and wave is 1.
        float wave = (Mathf.Sin(Time.time * FlashFrequency * 2f * Mathf.PI) + 1f) * 0.5f;
        Color c = m_OriColor;
        // Layers apply in a fixed order: outline, then unstoppable at up to half strength, then
        // shutdown, then pure color, each lerping from the previous result.
        if (m_Outline)
        {
            c = Color.Lerp(c, OutlineColor, 0.5f);
        }
        if (m_Unstoppable)
        {
            c = Color.Lerp(c, UnstoppableColor, wave * 0.5f);
        }
        if (m_ShutDown)
        {
            c = Color.Lerp(c, ShutDownColor, wave);
        }
        if (m_PureFlash)
        {
            c = Color.Lerp(c, m_PureColor, wave);
        }
        // While the hit timer runs, the hit color replaces every other blend.
        if (m_HittedTimer > 0)
        {
            c = HittedColor;
        }
        // Alpha always comes from the snapshot, so no effect changes transparency.
        c.a = m_OriColor.a;
        m_SR.color = c;
    }

    protected void Update()
    {
        if (!m_Working)
        {
            return;
        }
        if (m_HittedTimer > 0)
        {
            // With HittedFlashTime 0.1 the hit color shows for the frames covering about 0.1
            // seconds, after which AnyEffect may turn false.
            m_HittedTimer -= Time.deltaTime;
        }
        if (AnyEffect)
        {
            ApplyColor();
        }
        else
        {
            // Reached when the last effect has lapsed on its own, for example when the hit timer
            // runs out with no flag set.
            EndEffect();
        }
    }

    protected void OnDisable()
    {
        // All flags are cleared first so EndEffect sees no active effect and restores the base
        // color when the object is disabled.
        m_HittedTimer = 0;
        m_ShutDown = m_Unstoppable = m_PureFlash = m_Outline = false;
        EndEffect();
    }

    public void Z_StartFlashColorByHitted()
    {
        m_HittedTimer = HittedFlashTime;
        BeginEffect();
    }

    public void Z_StopFlashHittedColor()
    {
        m_HittedTimer = 0;
        EndEffect();
    }

    public void Z_StartContinueShutDownFlash()
    {
        m_ShutDown = true;
        BeginEffect();
    }

    public void Z_StopShutDownFlash()
    {
        m_ShutDown = false;
        EndEffect();
    }

    public void Z_StartUnstoppableOLFlash()
    {
        m_Unstoppable = true;
        BeginEffect();
    }

    public void Z_StopUnstoppableOLFlash()
    {
        m_Unstoppable = false;
        EndEffect();
    }

    public void Z_StartKeepPureColorFlashing(Color c)
    {
        m_PureColor = c;
        m_PureFlash = true;
        BeginEffect();
    }

    public void Z_StopPureColorFlashing()
    {
        m_PureFlash = false;
        EndEffect();
    }

    public void Z_ToggleOutlineOnce(bool toggle)
    {
        m_Outline = toggle;
        if (toggle)
        {
            BeginEffect();
        }
        else
        {
            EndEffect();
        }
    }

    //残影：以指定颜色显示，保留当前透明度
    public void Z_AssignFakeImageProp(Color c)
    {
        if (!m_SR)
        {
            m_SR = GetComponent<SpriteRenderer>();
        }
        // While effects run, the renderer holds a tinted color, so the alpha is taken from the
        // snapshot instead.
        Color cur = m_Working ? m_OriColor : m_SR.color;
        Color set = new Color(c.r, c.g, c.b, cur.a);
        if (m_Working)
        {
            // The new color becomes the blend base and is also the color restored when the effects
            // end.
            m_OriColor = set;
            ApplyColor();
        }
        else
        {
            m_SR.color = set;
        }
    }
}

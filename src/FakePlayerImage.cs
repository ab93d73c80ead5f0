/*
 * Shows a translucent, pool-spawned copy of the player's current armor and engine sprites that
 * removes itself after a set time. OnSpawned resets the state from the inspector defaults, copies
 * the player's sprites and facing, and applies the base alpha. Callers may then override alpha,
 * lifetime and fade mode through AssignNormalProp or AssignPureColorProp. These calls must come
 * after spawning, because OnSpawned overwrites the same fields. Update then either starts one
 * DOTween fade whose completion hands the object to the player's DespawnFakeImage, or counts
 * elapsed time and despawns once the lifetime is reached.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

public class FakePlayerImage : MonoBehaviour
{
    protected Player m_player;

    [Tooltip("")]
    public SpriteRenderer ArmorSpR;
    public SpriteCustomRender ArmorCR;
    [Tooltip("")]
    public SpriteRenderer EngineSpR;
    public SpriteCustomRender EngineCR;

    [Tooltip("默认持续时间")]
    public float DefaultLastTime = 0.65f;
    [Tooltip("默认初始ALpha")]
    public byte DefaultOriginAlpha = 100;

    protected float m_LastTime;
    protected byte m_OriginAlpha;
    /// <summary>
    /// True selects the tweened fade in Update; false keeps the image fully visible until the timer
    /// runs out.
    /// </summary>
    protected bool IfFade = true;

    /// <summary>
    /// Guards FadeSelf so the fade is started only once per spawn.
    /// </summary>
    protected bool m_hasDofade = false;

    protected DG.Tweening.Tweener tw1;
    protected DG.Tweening.Tweener tw2;

    /// <summary>
    /// Advances only in non-fade mode and is reset to 0 only when the lifetime is reached.
    /// </summary>
    protected float m_passedTime = 0;
    protected bool m_TimeOver = false;

    protected void OnSpawned()
    {
        IfFade = true;
        m_hasDofade = false;
        m_TimeOver = false;
        m_LastTime = DefaultLastTime;
        m_OriginAlpha = DefaultOriginAlpha;

        GetPlayerCurImage();
    }

    protected void OnDespawned()
    {
        IfFade = true;
        m_hasDofade = false;
    }

    protected void GetPlayerCurImage()
    {
        m_player = MainLevelScene.PlayerSc;

        ArmorSpR.sprite = m_player.ArmorMode.MySpriteRender.sprite;
        EngineSpR.sprite = m_player.EngineMode.MySpriteRender.sprite;

        //确定朝向
        switch (m_player.CharaToward)
        {
            case BasicAvatar.CharacterToward.Right:
                FlipSelf(1);
                break;
            case BasicAvatar.CharacterToward.Left:
                FlipSelf(2);
                break;
        }

        //基础Alpha
        ArmorSpR.color = new Color32(255, 255, 255, DefaultOriginAlpha);
        EngineSpR.color = new Color32(255, 255, 255, DefaultOriginAlpha);
    }

    //是否单独指定参数
    //指定其淡出的方式
    //指定持续时间
    public void AssignNormalProp(byte originAlpha, float lastTime, bool iffade)
    {
        m_OriginAlpha = originAlpha;
        m_LastTime = lastTime;
        IfFade = iffade;
        // Clamps very short lifetimes, so 0 or a negative value becomes 0.05 seconds.
        if(m_LastTime < 0.05f)
        {
            m_LastTime = 0.05f;
        }

        //基础Alpha
        ArmorSpR.color = new Color32(255, 255, 255, m_OriginAlpha);
        EngineSpR.color = new Color32(255, 255, 255, m_OriginAlpha);
    }

    public void AssignPureColorProp(Color overrideColor, byte originAlpha, float lastTime, bool iffade)
    {
        m_OriginAlpha = originAlpha;
        m_LastTime = lastTime;
        IfFade = iffade;
        if (m_LastTime < 0.05f)
        {
            m_LastTime = 0.05f;
        }

        //基础Alpha
        ArmorSpR.color = new Color32(255, 255, 255, m_OriginAlpha);
        EngineSpR.color = new Color32(255, 255, 255, m_OriginAlpha);

        //读取指定的色彩
        ArmorCR.Z_AssignFakeImageProp(overrideColor);
        EngineCR.Z_AssignFakeImageProp(overrideColor);
    }

    /// <summary>
    /// 1 restores the normal scale, 2 mirrors the image on x, and any other index does nothing.
    /// </summary>
    protected void FlipSelf(int flipIndex)
    {
        switch (flipIndex)
        {
            case 1:
                transform.localScale = new Vector3(1, 1, 1);
                break;
            case 2:
                transform.localScale = new Vector3(-1, 1, 1);
                break;
        }
    }

    #region 消失属性
    protected void FadeSelf()
    {
        tw1.Pause();
        tw2.Pause();
        tw1 = ArmorSpR.DOFade(0, m_LastTime);
        // Only the engine tween gets the completion callback; both tweens have the same duration,
        // so the despawn happens as both reach zero alpha.
        tw2 = EngineSpR.DOFade(0, m_LastTime).OnComplete(() => 
        {
            m_player.DespawnFakeImage(transform);
            m_TimeOver = true;
        });
    }

    #endregion

    private void Update()
    {
        //淡出的类型
        if (IfFade)
        {
            if (!m_hasDofade)
            {
                m_hasDofade = true;
                FadeSelf();
            }
        }
        //持续存在后自动消失
        else
        {
            if(!m_TimeOver)
            {
                // With the default 0.65 seconds at 60 frames per second, this despawns after about
                // 39 frames.
                m_passedTime += Time.deltaTime;
                if(m_passedTime >= m_LastTime)
                {
                    // Set before despawning so that later Updates skip this branch and do not
                    // despawn the object a second time.
                    m_TimeOver = true;
                    m_passedTime = 0;
                    m_player.DespawnFakeImage(transform);
                }
            }
        }
    }
}

/*
 * Shows or hides one visual state made of groups of sprites, animators and particle systems, with
 * an optional sound when it opens. EnterState cancels any pending close, switches everything on
 * and restarts the animations and particles. ExitState hides everything at once, or after
 * DelyClose seconds through a coroutine. m_Actived makes repeated exits do nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PlayerSpecialStateEffect : MonoBehaviour
{
    [Tooltip("纯图像表现组")]
    public SpriteRenderer[] SpriteGroup;

    [Tooltip("表现相关动画组")]
    public Animator[] AnimGroup;

    [Tooltip("表现相关粒子组")]
    public ParticleSystem[] PartGroup;

    [Tooltip("延迟关闭动画组")]
    public float DelyClose;
    
    protected bool m_Actived;

    [Tooltip("进入状态音效")][SerializeField]
    protected GameObject m_OpenSE;

    protected Coroutine m_CoroDelyCheck = null;
    
    protected void OnDeSpawn()
    {
        // Hides every visual at once, with no delay.
        CloseVFX();
    }

    /// <summary>
    /// 进入状态
    /// </summary>
    public void EnterState()
    {
        // A quick re-entry cancels a pending delayed close, so the state is not hidden just after
        // it reappears.
        if (m_CoroDelyCheck != null)
        {
            StopCoroutine(m_CoroDelyCheck);
            m_CoroDelyCheck = null;
        }
        foreach (SpriteRenderer item in SpriteGroup)
        {
            item.gameObject.SetActive(true);
        }
        foreach (Animator item in AnimGroup)
        {
            item.gameObject.SetActive(true);
            //INFO:Rebind
            item.Rebind();
        }
        foreach (ParticleSystem item in PartGroup)
        {
            item.gameObject.SetActive(true);
            var emission = item.emission;
            emission.enabled = true;
            item.Play();
        }

        m_Actived = true;

        if (m_OpenSE)
        {
            AudioManager.PlaySoundEffectWithOverride(m_OpenSE);
        }
    }

    /// <summary>
    /// 退出状态
    /// </summary>
    public void ExitState()
    {
        if (!m_Actived)
        {
            return;
        }

        m_Actived = false;
        // With no delay, everything closes now. Otherwise the visuals stay as they are until
        // DelyCloseVFX runs.
        if (DelyClose == 0)
        {
            CloseVFX();
        }
        else
        {
            // If a close is already pending, animators are hidden and particle emission stops at
            // once, and the wait starts over.
            if (m_CoroDelyCheck != null)
            {
                foreach (Animator item in AnimGroup)
                {
                    item.gameObject.SetActive(false);
                }
                foreach (ParticleSystem item in PartGroup)
                {
                    var emission = item.emission;
                    emission.enabled = false;
                }                
                StopCoroutine(m_CoroDelyCheck);
            }
            m_CoroDelyCheck = StartCoroutine(DelyCloseVFX());
        }
    }

    protected IEnumerator DelyCloseVFX()
    {
        yield return new WaitForSeconds(DelyClose);
        CloseVFX();
        m_CoroDelyCheck = null;
    }

    protected void CloseVFX()
    {
        foreach (SpriteRenderer item in SpriteGroup)
        {
            item.gameObject.SetActive(false);
        }
        foreach (Animator item in AnimGroup)
        {
            item.gameObject.SetActive(false);
        }
        foreach (ParticleSystem item in PartGroup)
        {
            var emission = item.emission;
            // Emission is switched off as well as the object, and EnterState switches it back on
            // before playing.
            emission.enabled = false;
            item.gameObject.SetActive(false);
        }
    }

}

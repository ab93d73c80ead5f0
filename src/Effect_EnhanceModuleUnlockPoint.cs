/*
 * Plays the unlock effect for a key target point. On spawn it resets the animator and hides the
 * unlock part. PlayActiveAnim shows the part, plays "Enter" and queues PlayIdle to switch to
 * "Idle". DireActive shows the part with no animation.
 */
using System.Collections.Generic;
using UnityEngine;

//关键目标点 解锁 特效
public class Effect_EnhanceModuleUnlockPoint : MonoBehaviour
{
    #region 组件
    [SerializeField]
    [Tooltip("")]
    protected GameObject m_UnlockPart;

    [SerializeField]
    [Tooltip("效果动画组件")]
    protected Animator m_Anim;

    [SerializeField]
    protected CommonAnimEvent m_CommonAnimEvet;

    #endregion

    #region 游戏脚本

    private void OnSpawned()
    {
        m_Anim.Rebind();

        m_UnlockPart.SetActive(false);
    }

    void PlayIdle()
    {
        // PlayIdle removes itself first, so it runs once for each PlayActiveAnim call.
        m_CommonAnimEvet.StandbyActionGroup.Remove(PlayIdle);

        m_Anim.Play("Idle");
    }

    /// <summary>
    /// 播放激活动画
    /// </summary>
    public void PlayActiveAnim()
    {
        m_UnlockPart.SetActive(true);

        m_Anim.Play("Enter");
        m_CommonAnimEvet.StandbyActionGroup.Add(PlayIdle);
    }

    /// <summary>
    /// 直接赋予激活效果
    /// </summary>
    public void DireActive()
    {
        m_UnlockPart.SetActive(true);
    }
    #endregion
}

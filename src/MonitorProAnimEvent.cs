/*
 * Drives a missile sub-animation on a monitor projectile. ResetLayer hides the missile and its
 * flame, lowers the sprite order and resets speed. CallMissile shows them, raises the order, plays
 * the launch sound and starts a coroutine that moves both downward with growing speed.
 * OnProjAnimEnd ends the projectile naturally.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 挂在监控器追踪子弹动画上的事件类
/// </summary>
public class MonitorProAnimEvent : ProjectileAnimEvent
{
    [Tooltip("")]
    public GameObject Missile;  //关联的追踪弹
    [Tooltip("")]
    public GameObject MissileParticle;//关联的追踪弹残留火焰
    [Tooltip("")]
    public GameObject MissileSFXPre; //发射音效
    [Tooltip("")]
    public float MissileMaxSpd;
    [Tooltip("")]
    public float MissielAcc; //追踪弹加速度
    protected float m_MissileTempSpd;
    [Tooltip("")]
    public Vector3 MissileLocalPos;

    //重置子弹
    public void ResetLayer()
    {
        Missile.SetActive(false);
        MissileParticle.SetActive(false);
        RelativeProjectile.MySpriteRenderer.sortingOrder = -6;
        // The start speed must be nonzero, because the speed grows in proportion to itself and
        // stays at 0 if it starts there.
        m_MissileTempSpd = 0.1f;
        MissileParticle.transform.localPosition = new Vector3(0, 11.35f, 0);

    }
    //抬起导弹发射器
    public void CallMissile()
    {
        Missile.SetActive(true);
        MissileParticle.SetActive(true);
        StartCoroutine(MissilemFly());
        RelativeProjectile.MySpriteRenderer.sortingOrder = 100;
        AudioManager.PlaySoundEffectWithOverride(MissileSFXPre, transform.position);
    }

    protected IEnumerator MissilemFly()
    {
        while (true)
        {
            float deltaTime = Time.deltaTime;
            // Speed grows by its own fraction each frame: 0.1 with acceleration 10 over 0.02 s
            // becomes 0.1 + 0.02*10*0.1 = 0.12. On the frame after it reaches or passes
            // MissileMaxSpd, it is set to that cap.
            m_MissileTempSpd = m_MissileTempSpd >= MissileMaxSpd ? MissileMaxSpd : m_MissileTempSpd + deltaTime * MissielAcc * m_MissileTempSpd;
            Missile.transform.position -= Vector3.up * m_MissileTempSpd * deltaTime;
            MissileParticle.transform.localPosition -= Vector3.up * m_MissileTempSpd * deltaTime;
            // The loop stops when either object's local y reaches 0. Only the missile's arrival
            // calls MissileOnPosition, which hides it and restores MissileLocalPos.
            if (Missile.transform.localPosition.y <= 0)
            {
                MissileOnPosition();
                break;
            }
            else if (MissileParticle.transform.localPosition.y <= 0)
            {
                break;
            }
            yield return null;
        }
    }

    //导弹发射器抵达终点
    public void MissileOnPosition()
    {
        Missile.SetActive(false);
        StopAllCoroutines();
        Missile.transform.localPosition = MissileLocalPos;
    }
    //整个动画播放完毕
    public void OnProjAnimEnd()
    {
        RelativeProjectile.EnterTheEndOfPro(Projectile.BasicProjectile.TypeOfProEndLife.Naturally);
    }
}

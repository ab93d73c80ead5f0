/*
 * Animation events for an orbital strike marker that trigger the OrbitalAttackArea explosion and
 * start or stop a single aim sound.
 */
using UnityEngine;
using Projectile;
/// <summary>
/// 轨道武器保留的指示图标动画的动画事件
/// </summary>
public class OrbitalMarkProAnimEvent : ProjectileAnimEvent
{
    [Tooltip("")]
    public GameObject AimSE; //引导时提示音效
    protected SoundEffectObj m_SpawnedAimSE;

    //执行白色区域爆炸
    public void ExecuteExplosion()
    {
        (RelativeProjectile as OrbitalAttackArea).ExecuteExplode();
    }

    //播放提示音
    public void PlayAimSE()
    {
        // Only one aim sound is kept, so repeated play events are ignored until StopAnimSE
        // despawns it and clears the reference.
        if(!m_SpawnedAimSE)
        {
            m_SpawnedAimSE =AudioManager.PlaySoundEffectWithOverride(AimSE, transform.position);
        }
    }

    //终结提示音
    public void StopAnimSE()
    {
        if(m_SpawnedAimSE)
        {
            m_SpawnedAimSE.StopAndDespawnSFX();
            m_SpawnedAimSE = null;
        }
    }
}

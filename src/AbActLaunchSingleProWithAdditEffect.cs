/*
 * After the base launch runs, optionally spawns an extra effect from the effect pool. It places
 * the effect with zero rotation at the custom point if one is assigned, or otherwise at the launch
 * position.
 */
using UnityEngine;

public class AbActLaunchSingleProWithAdditEffect : AbActEnemyLaunchPro
{
    [Tooltip("发射发射物时生成的额外特效")]
    public GameObject AdditEffect;
    [HideInInspector]
    public Transform SpawnedAdditEffect;
    [Tooltip("额外指定特效生成点")]
    public Transform CustomEffectPos;
    private Transform m_effectPos;
    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        if (AdditEffect)
        {
            // SpawnedAdditEffect is overwritten on every execute and holds only the newest spawned
            // effect.
            SpawnedAdditEffect = MainLevelScene.EffectPool.Spawn(AdditEffect);
            //1.生成位置
            if (CustomEffectPos)
            {
                m_effectPos = CustomEffectPos;
            }
            //生成与launchPos同位置！
            else
            {
                // Without a custom point the effect sits at LaunchPos, the same spot the
                // projectile launches from.
                m_effectPos = LaunchPos;
            }
            //2.设置位置
            SpawnedAdditEffect.SetPositionAndRotation(m_effectPos.position, Quaternion.Euler(Vector3.zero));
        }
    }
}

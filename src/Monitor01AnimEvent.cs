/*
 * Runs an alter skill from animation hooks and manages two pooled warning effects attached to the
 * owner. SpawnEffect takes both effects from the pool, parents them to the owner at set local
 * positions and links the first effect back to this object. RecycleAllEffect returns both effects
 * and fails action 1. EndAlter starts action 0, fails action 1 and then recycles.
 */
using UnityEngine;
public class Monitor01AnimEvent : EnemyAnimEvent
{
    [Tooltip("")]
    public EnemyAbility.EnemyAbility_AlterOther AlterSkill;

    [Tooltip("上半部分警示特效")]
    public GameObject AlterEffect01;
    [Tooltip("下半部分警示特效")]
    public GameObject AlterEffect02;

    protected Transform m_SpawnedEffect01;
    protected Transform m_SpawnedEffect02;

    [Tooltip("上半部分警示特效局部位置")]
    public Vector3 AE01Pos;
    [Tooltip("下半部分警示特效局部位置")]
    public Vector3 AE02Pos;


    public void OnAlter()
    {
        AlterSkill.ExecuteAlter();
    }

    public void EndAlter()
    {
        AlterSkill.EnemyAbActionList[0].ReadyToExeAction();
        AlterSkill.EnemyAbActionList[1].FailureAction();

        RecycleAllEffect();
    }

    public void RecycleAllEffect()
    {
        // Only the first effect is checked. When it is missing or no longer spawned by the pool,
        // the method returns, so a second call does nothing.
        if (!m_SpawnedEffect01 || !MainLevelScene.EffectPool.IsSpawned(m_SpawnedEffect01.transform))
        {
            return;
        }
        MainLevelScene.EffectPool.Despawn(m_SpawnedEffect01.transform);
        MainLevelScene.EffectPool.Despawn(m_SpawnedEffect02.transform);
        AlterSkill.EnemyAbActionList[1].FailureAction();
    }

    public void SpawnEffect()
    {
        m_SpawnedEffect01 = MainLevelScene.EffectPool.Spawn(AlterEffect01.transform);
        m_SpawnedEffect01.GetComponent<MonitorAlterEffect>().RelativeAnimEvent = this;
        m_SpawnedEffect01.SetParent(Owner.transform);
        m_SpawnedEffect01.localPosition = AE01Pos;

        m_SpawnedEffect02 = MainLevelScene.EffectPool.Spawn(AlterEffect02.transform);
        m_SpawnedEffect02.SetParent(Owner.transform);
        m_SpawnedEffect02.localPosition = AE02Pos;
    }
}

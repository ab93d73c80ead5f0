/*
 * Adds an extra condition to the player's engine extra ability while the action runs.
 * ExecuteAction adds a lazily created child AbActCondition to ExtraCondition, and FailureAction or
 * despawning removes it again. The execute check refuses while that condition is already in the
 * list, so it is present at most once at a time.
 */
using AbActCondt;
using UnityEngine;

public class AbActBanCommonEngineDash: BasicAbAction
{
    AbActCondition m_SpawnedCondition;

    AbActCondition GetSpanwedCondition()
    {
        // The condition object is created once and reused, so the Add, Remove and Exists calls all
        // refer to the same instance.
        if(m_SpawnedCondition == null){
            GameObject obj = new GameObject("FailureCondition", typeof(AbActCondition));
            m_SpawnedCondition = obj.GetComponent<AbActCondition>();
            m_SpawnedCondition.transform.SetParent(transform);
        }
        return m_SpawnedCondition;
    }

    void RemoveCondition()
    {
        if(m_SpawnedCondition != null){
            // Null-conditional access lets removal run even when the player, engine mode or extra
            // ability is gone.
            MyPlayer?.EngineMode?.ExtraAbility?.ExtraCondition.Remove(m_SpawnedCondition);
        }
    }

    public override void CheckExeCondition()
    {
        base.CheckExeCondition();

        ConditionOfExe &= MyPlayer.EngineMode.ExtraAbility != null && !MyPlayer.EngineMode.ExtraAbility.ExtraCondition.Exists(n => n == m_SpawnedCondition);
    }

    public override void FailureAction()
    {
        base.FailureAction();
        RemoveCondition();
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        RemoveCondition();
    }

    protected override void ExecuteAction()
    {
        MyPlayer.EngineMode.ExtraAbility.ExtraCondition.Add(GetSpanwedCondition());
    }
}

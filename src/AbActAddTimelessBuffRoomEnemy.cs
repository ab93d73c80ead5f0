/*
 * Gives each living enemy in the owner's current, uncleared room a timeless property buff. Every
 * accepted instance is kept so all of them can be removed together on failure, or on suspend when
 * configured. m_TargetAvatars holds the enemies that have been buffed. With m_IsSingleton, an
 * enemy already in that list is skipped, and handlers registered on death and on buff recycle take
 * it out again.
 */
using System.Collections.Generic;
using UnityEngine;

public class AbActAddTimelessBuffRoomEnemy : BasicAbAction
{
    [SerializeField]
    private GameObject m_BuffPrefab = default;
    [SerializeField]
    private float m_PropertyEffectRate = default;
    [SerializeField]
    private bool m_IfRemoveBuffOnSuspend = default;
    [SerializeField]
    private bool m_IsSingleton = default;
    /// <summary>
    /// Holds only buffs the enemies actually accepted; DespawnAllBuffs empties this list, while
    /// m_TargetAvatars changes only through the registered handlers.
    /// </summary>
    private List<Buff> m_SpawnedBuffs = new List<Buff>();
    private List<BasicAvatar> m_TargetAvatars = new List<BasicAvatar>();

    public override void SuspendAction()
    {
        base.SuspendAction();
        if (m_IfRemoveBuffOnSuspend)
        {
            DespawnAllBuffs();
        }
    }

    public override void FailureAction()
    {
        base.FailureAction();
        DespawnAllBuffs();
    }

    protected override bool CheckSpecificExtraCond()
    {
        if (MyAvaOwner.RelativeDungRoom == null || m_BuffPrefab == null)
        {
            return false;
        }

        if (!MyAvaOwner.RelativeDungRoom.IsCleared && MyAvaOwner.RelativeDungRoom.CurRoomAliveEnemyList.Count > 0)
        {
            return true;
        }
        return false;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        foreach (var _enemy in MyAvaOwner.RelativeDungRoom.CurRoomAliveEnemyList)
        {
            // Without m_IsSingleton, every run adds another buff to every living enemy.
            if (!m_IsSingleton || !m_TargetAvatars.Contains(_enemy))
            {
                Buff _buff = _enemy.SpawnAndAssignBuff<AbActAddTimelessBuffRoomEnemy>(m_BuffPrefab, this, m_PropertyEffectRate);
                _enemy.CheckBuffAndAdd(_buff);
                if (_enemy.AddedBuffThisTime != null)
                {
                    m_TargetAvatars.Add(_enemy);
                    m_SpawnedBuffs.Add(_buff);
                    // Both handlers are registered anew each time an enemy accepts a buff.
                    _enemy.OnDeathDelEvent += (_ava) => { m_TargetAvatars.Remove((BasicAvatar)_ava); };
                    _enemy.AddedBuffThisTime.OnBuffRecycle += (ava) =>
                    {
                        if (m_TargetAvatars.Contains(ava))
                        {
                            m_TargetAvatars.Remove(ava);
                        }
                    };
                }
            }
        }
    }

    protected void DespawnAllBuffs()
    {
        foreach (var _buff in m_SpawnedBuffs)
        {
            _buff.RemoveSelfFromTargetAva();
        }
        m_SpawnedBuffs.Clear();
    }
}

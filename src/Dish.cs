/*
 * Engine that, while installed, runs a coroutine that waits a random interval and then, with
 * probability EffectChance, puts a slow-down buff on the player. Unload stops the coroutine and
 * removes the last buff it spawned.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PathologicalGames;
using Pixeye.Unity;

public class Dish : BasicEngine
{
    [Foldout("特殊被动相关", true)]
    [Tooltip("")]
    public GameObject SlowDownBuffPre;
    [Tooltip("")]
    public float EffectLastTime;
    [Tooltip("")]
    public float EffectValue;
    [Tooltip("")]
    public float EffectChance;
    [Tooltip("")]
    public float MinCheckBreak;
    [Foldout("特殊被动相关", false)]
    [Tooltip("")]
    public float MaxCheckBreak;
    protected Buff m_SpawnedBuff;
    protected Coroutine m_CheckCoro;
    protected WaitForSeconds m_CurCheckBreak;

    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
        // The handle is kept so SpecialUnloadAction can stop this loop.
        m_CheckCoro = StartCoroutine(SlowDownCheck());
    }

    public override void SpecialUnloadAction()
    {
        base.SpecialUnloadAction();
        StopCoroutine(m_CheckCoro);
        m_CheckCoro = null;
        if (m_SpawnedBuff)
        {
            RelativePlayer.RemoveBuffByIns(m_SpawnedBuff, Buff.TypeOfEnding.NaturalEnding);
            m_SpawnedBuff = null;
        }
    }

    //随机间隔检测，按概率给玩家施加减速buff
    public IEnumerator SlowDownCheck()
    {
        while (true)
        {
            // The float form of Random.Range includes both ends, so 2 and 5 give a wait anywhere
            // from 2 to 5 seconds, drawn again on each pass.
            m_CurCheckBreak = new WaitForSeconds(UnityEngine.Random.Range(MinCheckBreak, MaxCheckBreak));
            yield return m_CurCheckBreak;
            // Random.value lies in 0..1, so an EffectChance of 0.3 passes about 30% of checks, 0
            // never passes, and a value above 1 always does.
            if (UnityEngine.Random.value < EffectChance)
            {
                // m_SpawnedBuff holds only the most recent buff, and that is the one unload
                // removes.
                m_SpawnedBuff = RelativePlayer.SpawnAndAssignBuff<Player>(SlowDownBuffPre, RelativePlayer, EffectValue, EffectLastTime);
                RelativePlayer.CheckBuffAndAdd(m_SpawnedBuff);
            }
        }
    }
}

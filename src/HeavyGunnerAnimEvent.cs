/*
 * Drives a boss's small death explosions and switches its looping sounds between walking and
 * idling. Each explosion is spawned from the effect pool at a random offset and drawn four sorting
 * orders above the owner's sprite. The walk and idle loops exclude each other: starting one stops
 * and despawns the other. Each start is skipped while its own loop is still alive, so repeated
 * events do not stack sounds.
 */
using System;
using UnityEngine;

public class HeavyGunnerAnimEvent : BossAnimEvent
{
    [Tooltip("大爆炸前的小爆炸")]
    public GameObject ExtraDeadEffect;
    [Tooltip("")]
    public float ExtraEffectXOffset;
    [Tooltip("")]
    public float ExtraEffectYOffset;

    [Tooltip("移动音效")]
    public GameObject MoveSE;

    protected SoundEffectObj m_SpawnedMoveSE;


    [Tooltip("待机音效")]
    public GameObject IdleSE;

    protected SoundEffectObj m_SpawnedIdleSE;

    private Vector3 _exBloomPos;

    private EffectAnimObj _ea;


    public void TriggerSmallExplosion()
    {
        _exBloomPos = new Vector3(UnityEngine.Random.Range(-ExtraEffectXOffset, ExtraEffectXOffset),
            UnityEngine.Random.Range(-ExtraEffectYOffset, ExtraEffectYOffset));

        var effectObj = EffectLoader.GetEffectObj(ExtraDeadEffect.name);
        // If the loader finds nothing under the prefab's name, the prefab itself is spawned
        // instead.
        _ea = MainLevelScene.EffectPool.Spawn(effectObj ? effectObj : ExtraDeadEffect).GetComponent<EffectAnimObj>();

        _ea.AssignSpriteRenderSort(Owner.BaseSprite.sortingOrder + 4);
        _ea.transform.position = transform.position + _exBloomPos;
    }

    public void StartWalk()
    {
        if (m_SpawnedIdleSE)
        {
            m_SpawnedIdleSE.StopAndDespawnSFX();
            m_SpawnedIdleSE = null;
        }

        if (!m_SpawnedMoveSE)
        {
            m_SpawnedMoveSE = AudioManager.PlaySoundEffectWithOverride(MoveSE);
            // Parenting the sound at local zero keeps the loop attached to the gunner as it moves.
            m_SpawnedMoveSE.transform.SetParent(transform);
            m_SpawnedMoveSE.transform.localPosition = Vector3.zero;
        }
    }
    public void StartIdle()
    {
        if (m_SpawnedMoveSE)
        {
            m_SpawnedMoveSE.StopAndDespawnSFX();
            m_SpawnedMoveSE = null;
        }
        if (!m_SpawnedIdleSE)
        {
            m_SpawnedIdleSE = AudioManager.PlaySoundEffectWithOverride(IdleSE);
            m_SpawnedIdleSE.transform.SetParent(transform);
            m_SpawnedIdleSE.transform.localPosition = Vector3.zero;
        }
    }
}

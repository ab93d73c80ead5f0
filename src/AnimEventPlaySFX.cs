/*
 * Plays a sound-effect prefab picked by index at this object's position and passes the spawned
 * sound object to any OnSpawnSFX listeners. ClearAllEvent drops every listener at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AnimEventPlaySFX : MonoBehaviour
{
    [SerializeField] protected GameObject[] m_SFXGroup;
    protected List<SoundEffectObj> m_SpawnedSFXList = new List<SoundEffectObj>();
    public Action<SoundEffectObj> OnSpawnSFX;

    public void PlaySFX(int _idx)
    {
        var go = AudioManager.PlaySoundEffectWithOverride(m_SFXGroup[_idx],transform.position);
        OnSpawnSFX?.Invoke(go);
    }

    public void ClearAllEvent()
    {
        OnSpawnSFX = null;
    }
}

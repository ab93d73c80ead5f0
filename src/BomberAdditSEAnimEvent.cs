/*
 * Keeps at most one rotor loop and one bomb-drop sound alive for this object, and parents each
 * spawned sound to it so the sound follows the bomber. A start method does nothing while its sound
 * is still alive. An end method stops and despawns its sound and clears the field, so a later
 * start spawns a fresh one.
 */
using UnityEngine;
public class BomberAdditSEAnimEvent : MonoBehaviour
{
    protected SoundEffectObj m_SpawnedRotorSE;
    protected SoundEffectObj m_SpawnedBombDrop;
    public void StartRotorSE()
    {
        if (!m_SpawnedRotorSE)
        {
            m_SpawnedRotorSE = AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.BomberRotor);
            m_SpawnedRotorSE.transform.SetParent(transform);
            m_SpawnedRotorSE.transform.localPosition = Vector3.zero;
        }
    }
    public void EndRotorSE()
    {
        if (m_SpawnedRotorSE)
        {
            m_SpawnedRotorSE.StopAndDespawnSFX();
            m_SpawnedRotorSE = null;
        }
    }

    public void StartDropBomb()
    {
        if (!m_SpawnedBombDrop)
        {
            m_SpawnedBombDrop = AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.BomberDropBomb);
            m_SpawnedBombDrop.transform.SetParent(transform);
            m_SpawnedBombDrop.transform.localPosition = Vector3.zero;
        }
    }
    public void EndDropBomb()
    {
        if (m_SpawnedBombDrop)
        {
            m_SpawnedBombDrop.StopAndDespawnSFX();
            m_SpawnedBombDrop = null;
        }
    }

    protected void OnDespawn()
    {
        // Does the same cleanup as OnDisable. Clearing the field lets StartRotorSE spawn a new
        // loop when this object is used again.
        if (m_SpawnedRotorSE)
        {
            m_SpawnedRotorSE.StopAndDespawnSFX();
            m_SpawnedRotorSE = null;
        }
    }

    protected void OnDisable()
    {
        if (m_SpawnedRotorSE)
        {
            m_SpawnedRotorSE.StopAndDespawnSFX();
            m_SpawnedRotorSE = null;
        }
    }
}

/*
 * Plays a charge sound parented to this object and stops and despawns it on request. OnDespawn
 * only drops the reference.
 */
using UnityEngine;
public class DominatorSEAnimEvent : MonoBehaviour
{
    [Tooltip("")]
    public GameObject M2ChargeSE;

    protected SoundEffectObj m_SpawnedM2ChargeSE;

    public void OnDespawn()
    {
        if (m_SpawnedM2ChargeSE)
        {
            m_SpawnedM2ChargeSE = null;
        }
    }

    public void StartM2ChargeSE()
    {
        // Each call spawns a new sound and overwrites the field, so after two starts only the
        // latest sound is reachable from EndM2ChargeSE.
        m_SpawnedM2ChargeSE = AudioManager.PlaySoundEffectWithOverride(M2ChargeSE, transform.position);
        m_SpawnedM2ChargeSE.transform.SetParent(transform);
        m_SpawnedM2ChargeSE.transform.localPosition = Vector3.zero;
    }

    public void EndM2ChargeSE()
    {
        if (m_SpawnedM2ChargeSE)
        {
            m_SpawnedM2ChargeSE.StopAndDespawnSFX();
            m_SpawnedM2ChargeSE = null;
        }
    }
}

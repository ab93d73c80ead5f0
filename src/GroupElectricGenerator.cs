/*
 * Links ElectricGenerators into a group. Awake marks each listed one as a sub-generator pointing
 * back here. When one reaches its final break, TriggerBreakDown breaks every other member after
 * its own random 0.1 to 0.5 s delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GroupElectricGenerator : MonoBehaviour
{
    [Tooltip("")]public List<ElectricGenerator> GenList = new List<ElectricGenerator>();
    [HideInInspector] public List<Collider> CollidersInList = new List<Collider>();
    
    /// <summary>
    /// Keeps the chain to a single run, even if members broken here call TriggerBreakDown again.
    /// </summary>
    protected bool m_CalledBreak;
    private void Awake()
    {
        foreach (var gen in GenList)
        {
            gen.isSubElectricGen = true;
            gen.GroupManager = this;
        }
    }

    public void TriggerBreakDown(ElectricGenerator sourceGen)
    {
        if (m_CalledBreak)
        {
            return;
        }

        m_CalledBreak = true;
        for (int i = 0; i < GenList.Count; i++)
        {
            if (sourceGen != GenList[i])
            {
                StartCoroutine(ActuBreak(GenList[i]));
            }
        }

        // After clearing, later current raycasts no longer skip group colliders.
        CollidersInList.Clear();
    }

    protected IEnumerator ActuBreak(ElectricGenerator targetEG)
    {
        yield return new WaitForSeconds(Random.Range(0.1f,0.5f));
        if (targetEG.BreakState!= BreakAbleGizmos.StateOfBreak.Destroyed)
        {
            ((IBreakableObj)targetEG).BreakActionByDmg(3);
        }
    }
}

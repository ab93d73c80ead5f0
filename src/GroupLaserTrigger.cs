/*
 * Forwards this object's trigger enter and exit to every StepOnLaserTrigger in LaserTriggers, so
 * one collider can drive several pads, each applying its own active-state and avatar checks.
 */
using UnityEngine;

public class GroupLaserTrigger : MonoBehaviour
{
    [Tooltip("触发型射线组")]public StepOnLaserTrigger[] LaserTriggers;

    protected Collider m_CurCollider;
    protected void OnTriggerEnter(Collider other)
    {
        m_CurCollider = other;
        
        for (int i = 0; i < LaserTriggers.Length; i++)
        {
            LaserTriggers[i].OnTriggerEnter(m_CurCollider);    
        }
    }

    protected void OnTriggerExit(Collider other)
    {
        m_CurCollider = other;
        
        for (int i = 0; i < LaserTriggers.Length; i++)
        {
            LaserTriggers[i].OnTriggerExit(m_CurCollider); 
        }
    }
}

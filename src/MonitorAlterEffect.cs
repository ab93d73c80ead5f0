/*
 * Passes DoAlter and RecycleEffects on to the assigned Monitor01AnimEvent's OnAlter and EndAlter.
 */
using UnityEngine;

public class MonitorAlterEffect : MonoBehaviour
{
    [HideInInspector]
    public Monitor01AnimEvent RelativeAnimEvent;


    public void DoAlter()
    {
        RelativeAnimEvent.OnAlter();
    }

    public void RecycleEffects()
    {
        RelativeAnimEvent.EndAlter();
    }
}

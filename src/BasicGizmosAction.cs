/*
 * Base for gizmo-side behaviours that keep a reference to the gizmo they are initialized with.
 */
using UnityEngine;

public class BasicGizmosAction : MonoBehaviour
{
    public BasicGizmos RelativeGizmos;

    public virtual void InitGizAction(BasicGizmos giz)
    {
        RelativeGizmos = giz;
    }
}

/*
 * On Start, moves this object under TargetParent, or moves every child under it instead when
 * AddType is ChildrenObject.
 */
using UnityEngine;

public class AutoAddGroup : MonoBehaviour
{
    public enum EAddType
    {
        SingleObject,
        ChildrenObject,
    }

    [Tooltip("TargetParent")]
    public Transform TargetParent;

    [Tooltip("Add Function")]
    public EAddType AddType;

    void Start()
    {
        if (AddType == EAddType.ChildrenObject)
        {
            // Always takes child 0 because each reparent shrinks childCount; loops until none
            // remain.
            while(transform.childCount != 0)
            {
                transform.GetChild(0).parent = TargetParent;
            }
        }
        else
        {
            transform.parent = TargetParent;
        }
    }
}

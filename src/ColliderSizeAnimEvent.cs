/*
 * Resizes a collider from animation events, taking an integer index into a list of target sizes.
 * The enum decides which collider type TargetCollider is cast to, and a cast that does not match
 * leaves the collider untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColliderSizeAnimEvent:MonoBehaviour
{
    public enum ECOLLIDER_TYPE
    {
        Sphere=0,
        Box = 1,
        Capsule = 2
    }
    //Collider SIzeAnim时通用
    [Tooltip("")]
    public Collider TargetCollider;
    [Tooltip("")]
    public ECOLLIDER_TYPE ColliderType;
    [Tooltip("")]
    public List<Vector3> NewColliderScale;

    /// <summary>
    /// These hold the result of the last cast and are overwritten on every call.
    /// </summary>
    protected BoxCollider m_BoxCollider;
    protected CapsuleCollider m_CapsuleCollider;
    protected SphereCollider m_SphereCollider;
   
    /// <summary>
    /// A negative component keeps the current value: for a box, entry (2, -1, 0.5) sets size x to 2
    /// and z to 0.5, and y stays unchanged. The index must be below NewColliderScale.Count, or the
    /// list indexer throws.
    /// </summary>
    public void ChangeColliderScale(int index)
    {
        switch (ColliderType)
        {
            case ECOLLIDER_TYPE.Box:
                m_BoxCollider = TargetCollider as BoxCollider;
                if(m_BoxCollider==null)
                {
                    return;
                }
                m_BoxCollider.size = new Vector3(NewColliderScale[index].x < 0 ? m_BoxCollider.size.x : NewColliderScale[index].x,
                    NewColliderScale[index].y < 0 ? m_BoxCollider.size.y : NewColliderScale[index].y,
                    NewColliderScale[index].z < 0 ? m_BoxCollider.size.z : NewColliderScale[index].z);
                break;
            case ECOLLIDER_TYPE.Capsule:
                m_CapsuleCollider = TargetCollider as CapsuleCollider;
                if (m_CapsuleCollider == null)
                {
                    return;
                }
                // A capsule uses x as radius and y as height, and z is ignored.
                m_CapsuleCollider.radius = NewColliderScale[index].x < 0 ? m_CapsuleCollider.radius : NewColliderScale[index].x;
                m_CapsuleCollider.height = NewColliderScale[index].y < 0 ? m_CapsuleCollider.height : NewColliderScale[index].y;
                break;
            case ECOLLIDER_TYPE.Sphere:
                m_SphereCollider = TargetCollider as SphereCollider;
                if (m_SphereCollider == null)
                {
                    return;
                }
                // A sphere reads only x, as its radius.
                m_SphereCollider.radius = NewColliderScale[index].x < 0 ? m_SphereCollider.radius : NewColliderScale[index].x;
                break;
            default:
                return;

        }
    }
}

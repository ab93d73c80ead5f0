/*
 * At animation end, sets the target transform's scale to zero.
 */
using UnityEngine;

public class UI_RoomCompleteTip_AnimEvent : MonoBehaviour
{
    public Transform TargetTransform;

    public void AnimEnd()
    {
        TargetTransform.localScale = Vector3.zero;
    }

}

/*
 * Lets animation events scale the target shadow to a preset size by index, and back to the scale
 * recorded in Start.
 */
using UnityEngine;

public class ShadowSizeAdjust : MonoBehaviour
{
    [Tooltip("")]public Vector3[] SizeList;
    [Tooltip("")]public Transform TargetShadow;
    
    protected Vector3 DefaultScale;
    protected Vector3 DefaultPos;

    protected void Start()
    {
        DefaultPos = TargetShadow.localPosition;
        DefaultScale = TargetShadow.localScale;
    }

    public void ChangeShadowSize(int index)
    {
        // Only the scale changes; the shadow's position stays as it is.
        TargetShadow.localScale = SizeList[index];
    }

    public void ResetShadowSize()
    {
        TargetShadow.localScale = DefaultScale;
    }

}

/*
 * Holds inspector references to a grid layout and a parent rect only.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutAdjust : MonoBehaviour
{
    [Tooltip("")]
    public GridLayoutGroup TargetLayout;

    [Tooltip("")]
    public RectTransform ParentRect;
}

/*
 * Subclass of Unity's ContentSizeFitter that adds no members or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ContentSizeFitterInt : ContentSizeFitter
{

}

/*
 * A component holding the list of passive abilities tied to one style.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StyleButton : MonoBehaviour
{
    /// <summary>
    /// 选中该风格后会触发的  词条集量
    /// </summary>
    [Tooltip("")]
    public List<BasicPassiveAbility> ActionList = new List<BasicPassiveAbility>();
}

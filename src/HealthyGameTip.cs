/*
 * Shows or hides the tip by switching one serialized root object on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthyGameTip : MonoBehaviour
{
    
    [SerializeField] protected GameObject m_TogglePartRoot;
    public void OpenTip()
    {
        m_TogglePartRoot.SetActive(true);
    }

    public void CloseTip()
    {
        m_TogglePartRoot.SetActive(false);
    }
}

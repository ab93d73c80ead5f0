/*
 * Shows up and down scroll arrows from a scroll bar's value. Start subscribes
 * OnScrollBarValueChange to the Unity Scrollbar or, if none is set, to the custom bar. OnEnable
 * refreshes from the Unity bar and OnDisable hides the arrows. An assigned SingleButton replaces
 * the arrow logic by simply being shown.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 滚动箭头显示逻辑
/// </summary>
public class ScrollTriangle : MonoBehaviour
{
    [Tooltip("关联滚动条")]public Scrollbar RelScrollbar;
    [Tooltip("")]public CustomScrollBar CusScrollBar;
    [Tooltip("上指向三角")]public Animator UpTriangle;
    [Tooltip("")]public GameObject UpTriangle_Disable;
    [Tooltip("下指向三角")]public Animator DownTriangle;
    [Tooltip("")]public GameObject DownTriangle_Disable;
    [Tooltip("")]public bool AutoSetScrollValueWhenClose = true;
    [Tooltip("")]public GameObject SingleButton;
    
    protected void Start()
    {
        // Because of the early return, the custom bar is never subscribed when a Unity Scrollbar
        // is assigned.
        if (RelScrollbar)
        {
            RelScrollbar.onValueChanged.AddListener(OnScrollBarValueChange);
            return;
        }

        if (CusScrollBar)
        {
            CusScrollBar.OnValueChange += OnScrollBarValueChange;
        }
    }

    private void OnDisable()
    {
        // A value of 1 makes the next OnEnable refresh show only the down arrow.
        if (AutoSetScrollValueWhenClose  && RelScrollbar)
        {
            RelScrollbar.value = 1;
        }

        if (SingleButton)
        {
            SingleButton.SetActive(false);
            return;
        }
        
        ChangeUpStats(false);
        ChangeDownStats(false);
    }

    void OnEnable()
    {
        if (RelScrollbar)
        {
            OnScrollBarValueChange(RelScrollbar.value);
        }
    }

    public void OnScrollBarValueChange(float value)
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        if (SingleButton)
        {
            SingleButton.SetActive(true);
            return;
        }
        // Example: 0.995 shows only the down arrow, 0.5 shows both, and 0.01 or less shows only
        // the up arrow.
        if (value > .99f)
        {
            ChangeUpStats(false);
            ChangeDownStats(true);
            return;
        }
        if (value > .01f)
        {
            ChangeUpStats(true);
            ChangeDownStats(true);
            return;
        }
        ChangeUpStats(true);
        ChangeDownStats(false);
    }
    
    protected void ChangeUpStats(bool enable)
    {
        // Scaling to zero hides an arrow while its object stays active; the enabled and disabled
        // variants are always set opposite.
        UpTriangle.transform.localScale = enable ? Vector3.one : Vector3.zero;
        UpTriangle_Disable.transform.localScale = enable ? Vector3.zero : Vector3.one;
    }

    protected void ChangeDownStats(bool enable)
    {
        DownTriangle.transform.localScale = enable ? Vector3.one : Vector3.zero;
        DownTriangle_Disable.transform.localScale = enable ? Vector3.zero : Vector3.one;
    }
}

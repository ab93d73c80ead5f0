/*
 * A confirm box with a message and two buttons. It switches between a warning style and a tip
 * style by recolouring the message and the left button's labels, and by showing one of two
 * backgrounds.
 */
using UnityEngine;
using UnityEngine.UI;
public class UIConfirmBox : Selectable
{
    [Tooltip("")]
    public Text TipText;
    [Tooltip("")]
    public EventSingleButton LeftButton;
    [Tooltip("")]
    public EventSingleButton RightButton;
    [SerializeField]
    [Tooltip("")]
    protected GameObject m_Warningbak;
    [SerializeField]
    [Tooltip("")]
    protected GameObject m_TipBak;
    [SerializeField]
    [Tooltip("")]
    protected Color m_WarnBoxColor;
    [SerializeField]
    [Tooltip("")]
    protected Color m_TipBoxColor;
    /// <summary>
    /// Both left-button labels are recoloured, so the colour holds whether or not the pointer is
    /// over it.
    /// </summary>
    public void ChangeToWarnBox()
    {
        TipText.color = m_WarnBoxColor;
        LeftButton.RelText.color = m_WarnBoxColor;
        LeftButton.RelTextOnPEnter.color = m_WarnBoxColor;
        m_Warningbak.SetActive(true);
        m_TipBak.SetActive(false);
    }
    public void ChangeToTipBox()
    {
        TipText.color = m_TipBoxColor;
        LeftButton.RelText.color = m_TipBoxColor;
        LeftButton.RelTextOnPEnter.color = m_TipBoxColor;
        m_Warningbak.SetActive(false);
        m_TipBak.SetActive(true);
    }
    /// <summary>
    /// Calls ClearEvent on each button that is assigned.
    /// </summary>
    public void ClearAllEvent()
    {
        LeftButton?.ClearEvent();
        RightButton?.ClearEvent();
    }
}

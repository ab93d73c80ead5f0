/*
 * Triangle button that swaps between an enabled child object and a disabled child object and keeps
 * its clickability in step with them.
 */
using UnityEngine;

public class EnhanceModTriangleBtn : CustomButton_TMPText
{
     [SerializeField]
     protected GameObject m_UnableInteractivePart;
     [SerializeField]
     protected GameObject m_AbleInteractivePart;
     public void ToggleInteractive(bool _toggle)
     {
        interactable = _toggle;
        // Exactly one of the two child parts is active at any time, and the active one always
        // matches the value of interactable.
        m_AbleInteractivePart.SetActive(_toggle);
        m_UnableInteractivePart.SetActive(!_toggle);
        //若取消按钮能用，则将按钮的状态设置为Normal （主要是用于清除禁用按钮时可能遗留图片的问题）
        if (!_toggle)
        {
            ChangeButtonState(TARGET_STATE.ON_ENTER, false);
            ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);//同时将其摁下的状态取消（需加参数判断是因为该函数用于表达摁下后的行为，而任意时刻松开按钮的情况下， true情况会导致播放摁下的音效）
        }
    }
}

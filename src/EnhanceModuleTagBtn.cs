/*
 * Tab-style button whose selected look is switched through the base button's chosen state.
 */
using UnityEngine;

public class EnhanceModuleTagBtn : CustomButton_TMPText
{
    #region Field

    #region SerializeField
    //标签序号
    [Tooltip("标签序号")]
    [SerializeField]protected int m_TagIdx;

    #endregion

    #endregion


    public void SetSelectedState(bool _flag)
    {
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, _flag);
    }
}

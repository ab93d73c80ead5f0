/*
 * Displays one reward entry. Init sets the icon from an equipment icon ID, and ActiveToggle
 * switches the icon tint and frame sprite between the manager's unlocked and locked styles. Items
 * start in the locked style unless Init is told otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnhanceModuleRewardItem : MonoBehaviour
{
    #region Field

    #region SerializeField

    [SerializeField, Tooltip("图标")] protected Image m_Icon;

    [SerializeField, Tooltip("边框")] protected Image m_ImgBoundary;

    #endregion

    #endregion

    public void Init(int _iconID, bool _active = false)
    {
        m_Icon.sprite = IconManager.GetEquipIcon(_iconID);

        ActiveToggle(_active);
    }

    public void ActiveToggle(bool _active)
    {
        if (_active == true)
        {
            m_Icon.color = EnhanceModuleManager.ActiveIconColor;
            m_ImgBoundary.sprite = EnhanceModuleManager.UnlockedRewardBoundray;
        }
        else
        {
            m_Icon.color = EnhanceModuleManager.InactiveIconColor;
            m_ImgBoundary.sprite = EnhanceModuleManager.LockedRewardBoundray;
        }
    }
}

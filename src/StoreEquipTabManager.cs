/*
 * Switches the store's equipment tabs. Each index from 0 to 3 maps to one of four lists of
 * equipment boxes held by MachineLabUI's ScanInfoManager. The list shown before is hidden and the
 * new one is shown, and the matching tab button takes the selected visual state. RefreshPage
 * applies the stored index again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StoreEquipTabManager : MonoBehaviour
{
    [Tooltip("关联tab按钮列表")]
    public List<BasicSingleButton> RelativeButtonList = new List<BasicSingleButton>();

    /// <summary>
    /// The tab index, used both by the switch in SelectPage and as a position in
    /// RelativeButtonList; it starts at 0, the armor tab.
    /// </summary>
    protected int m_CurrentSelectedBtnIndex = 0;

    /// <summary>
    /// The list shown last, kept so that the next SelectPage can hide its boxes first.
    /// </summary>
    protected List<StoredEInforBox> m_CurTabList = new List<StoredEInforBox>();

    public void SetDefaultPage()
    {
        SelectPage(0);
    }

    public void RefreshPage()
    {
        SelectPage(m_CurrentSelectedBtnIndex);
    }

    public void SelectPage(int index)
    {
        //关闭其他box
        for (int i = 0; i < m_CurTabList.Count; i++)
        {
            m_CurTabList[i].gameObject.SetActive(false);
        }

        //indicate cur tab list
        switch (index)
        {
            case 0:
                {
                    //armor;
                    m_CurTabList = MachineLabUI.Instance.ScanInfoManager.WorkedSAromrList;
                }
                break;
            case 1:
                {
                    //core
                    m_CurTabList = MachineLabUI.Instance.ScanInfoManager.WorkedSCoreList;
                }
                break;
            case 2:
                {
                    //engine
                    m_CurTabList = MachineLabUI.Instance.ScanInfoManager.WorkedSEngineList;
                }
                break;
            case 3:
                {
                    //weap
                    m_CurTabList = MachineLabUI.Instance.ScanInfoManager.WorkedSWeaponList;
                }
                break;
        }

        //打开选中box
        for (int i = 0; i < m_CurTabList.Count; i++)
        {
            m_CurTabList[i].gameObject.SetActive(true);
        }

        //as selected visual sign
        RelativeButtonList[m_CurrentSelectedBtnIndex].ChangeButtonActionState(2, false);
        m_CurrentSelectedBtnIndex = index;
        RelativeButtonList[m_CurrentSelectedBtnIndex].ChangeButtonActionState(2, true);
    }
}

/*
 * Gives the parent for grid slot _idx: the matching m_GridPos entry, or this transform itself when
 * m_AutoLayout lets a layout component place children.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using static TutorialManager;

public class EnhanceModuleLevelPanelGridRoot : MonoBehaviour
{
    [SerializeField]
    protected Transform[] m_GridPos;

    [SerializeField]
    [Tooltip("是否为自动布局组件")]
    protected bool m_AutoLayout;

    public Transform GetPos(int _idx)
    {
        if (!m_AutoLayout)
        {
            return m_GridPos[_idx];
        }else
        {
            return transform;
        }
    }
}

/*
 * Asset of sprites, prefabs, colours and sound prefabs used by the enhance-module UI, created from
 * the asset menu and edited in the inspector. GetLevelPanel spawns a level panel from the scene's
 * UI pool and sets its backgrounds for the given level. GetNodeIcon looks up a node's pair of
 * icons.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "CustomObject/EnhanceModuleData/UIResources")]
public class EnhanceModuleUIResources : SerializedScriptableObject
{
    #region Field
    #region SerializeField

    [SerializeField, Tooltip("层级面板背景")] protected Sprite[] m_LevelPanelBakImgGroup;

    [SerializeField, Tooltip("层级面板背景")] protected Sprite[] m_LevelPanelBakImgGroup_Locked;

    [field: SerializeField] public GameObject NodeBtnPre { get; protected set; }

    [Header("")]
    [Header("")]
    public Dictionary<string, (Sprite, Sprite)> m_IDToIcon;

    [Header("")]
    [SerializeField] protected GameObject m_LevelPanelPre;

    [field: SerializeField, Tooltip("层级面板解锁特效")] public GameObject LevelPanelUnlockEffect { get; protected set; }

    [SerializeField, Tooltip("")] public GameObject m_UnlockPoint;

    [SerializeField] protected GameObject m_RewardItem;

    public GameObject RewardLineItem;

    [Header("")]
    public Color ActiveItem_IconColor;
    public Color InactiveItem_IconColor;

    [Header("")]
    public Color ActiveItem_TitleColor;
    public Color InactiveItem_TitleColor;

    [Header("")]
    public Sprite LockedRewardBoundray;
    public Sprite UnlockedRewardBoundary;

    #endregion


    #region Property Attribute
    public GameObject UnlockPoint { get => m_UnlockPoint; }
    public GameObject RewardItem { get => m_RewardItem; }
    #endregion

    #endregion

    #region SFX Path
    [field:SerializeField]public GameObject LevelPanelUnlockSFX { get; protected set; }
    [field: SerializeField] public GameObject NodeInstallSFX { get; protected set; }
    #endregion

    #region Func
    public EnhanceModuleLevelPanel GetLevelPanel(int _levelIdx)
    {
        EnhanceModuleLevelPanel levelPanel = MainLevelScene.Instance.UIPool.Spawn(m_LevelPanelPre).GetComponent<EnhanceModuleLevelPanel>();
        // Every level, including level 0, uses its own entry from the unlocked backgrounds.
        levelPanel.BakImg.sprite = m_LevelPanelBakImgGroup[_levelIdx];

        // The locked array has no entry for level 0, so level n uses locked entry n - 1 (level 1
        // reads index 0), and level 0 hides the locked overlay.
        if(_levelIdx > 0)
        {
            levelPanel.BakImg_Locked.sprite = m_LevelPanelBakImgGroup_Locked[_levelIdx - 1];
            levelPanel.BakImg_Locked.gameObject.SetActive(true);
        }
        else
        {
            levelPanel.BakImg_Locked.gameObject.SetActive(false);
        }

        return levelPanel;
    }

    public (Sprite, Sprite) GetNodeIcon(int _treeIdx,int _levelIdx,int _nodeIdx)
    {
        // Tree 1, level 2, node 3 gives the key "123"; a key not in the dictionary throws
        // KeyNotFoundException.
        return m_IDToIcon[_treeIdx.ToString() + _levelIdx.ToString() + _nodeIdx.ToString()];
    }

    #endregion
}

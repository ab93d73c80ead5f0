/*
 * Fills one row of the enhance-module overview with the row's level number and one pooled reward
 * item per gear ID in that level's data. SetLineData returns the old items to the UI pool before
 * spawning new ones, so a row can be refilled. UpdateData recolours the label and toggles the
 * existing items without spawning again.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

//增幅模块总览面板中使用的 物件组
public class EnhanceModuleTotalRewardPanelItem : MonoBehaviour
{
    #region 组件

    [SerializeField]
    [Tooltip("层级显示序号文本")]
    protected TMP_Text m_Lab_Idx;
    [SerializeField]
    protected Transform m_ItemRoot;

    protected List<EnhanceModuleRewardItem> m_SpawnedItem = new List<EnhanceModuleRewardItem>();

    public void SetLineData(int _treeIdx,int _levelIdx,bool _active=false)
    {
        foreach(var t in m_SpawnedItem)
        {
            t.transform.SetParent(MainLevelScene.Instance.UIPool.transform);
            MainLevelScene.Instance.UIPool.Despawn(t.transform);
        }
        // The list is cleared after the despawn loop, so a later call won't despawn the same items
        // twice.
        m_SpawnedItem.Clear();


        // Level indices start at zero, so a _levelIdx of 0 shows "1".
        m_Lab_Idx.text = (_levelIdx+1).ToString();
        m_Lab_Idx.color = _active ? EnhanceModuleManager.ActiveTitleColor : EnhanceModuleManager.InactiveTitleColor;

        var levelData = EnhanceModuleManager.GetLevel(_treeIdx, _levelIdx);
        foreach (var t in levelData.RewardGearID)
        {
            var script = MainLevelScene.Instance.UIPool.Spawn(EnhanceModuleManager.RewardItem).GetComponent<EnhanceModuleRewardItem>();
            script.transform.SetParent(m_ItemRoot);

            // SetParent keeps the world position by default, so local position and scale are reset
            // to place the item at m_ItemRoot's origin.
            script.transform.localPosition = Vector3.zero;
            script.transform.localScale = Vector3.one;

            script.Init(t,_active);

            m_SpawnedItem.Add(script);
        }
    }

    /// <summary>
    /// Only changes the state of items spawned by the last SetLineData call. Before any such call,
    /// only the label colour changes.
    /// </summary>
    public void UpdateData(bool _unlock)
    {
        m_Lab_Idx.color = _unlock ? EnhanceModuleManager.ActiveTitleColor : EnhanceModuleManager.InactiveTitleColor;
        foreach(var t in m_SpawnedItem)
            t.ActiveToggle(_unlock);
    }
    #endregion
}

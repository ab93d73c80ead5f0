/*
 * Fills a vertical scroll list with one pooled reward row for each level of a tree that has reward
 * gear, then resets the list to the top. Rows are kept by level index so UpdateUnlockState can
 * mark a single level unlocked later. While the reward panel is open, CheckScrollMove runs each
 * tick and scrolls by m_ScrollSpd per unscaled second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnhanceModuleTotalUnlockRewardPanel : MonoBehaviour
{
    [SerializeField]
    [Tooltip("")]
    protected RectTransform m_ItemSpawnRoot;
    [SerializeField]
    protected ScrollRect m_ContentScroll;
    [SerializeField]
    protected float m_ScrollSpd;

    /// <summary>
    /// Keyed by level index; levels without rewards have no entry.
    /// </summary>
    protected Dictionary<int, EnhanceModuleTotalRewardPanelItem> m_SpawnedItemList = new();

    /// <summary>
    /// Earlier rows return to the pool first. With four levels where only levels 1 and 3 have
    /// rewards, the keys are 1 and 3.
    /// </summary>
    public void InitData(int _treeIdx)
    {
        foreach (var item in m_SpawnedItemList)
        {
            MainLevelScene.Instance.UIPool.Despawn(item.Value.transform);
        }
        m_SpawnedItemList.Clear();

        var curPanelGroup = EnhanceModuleManager.GetTree(_treeIdx)
            .Levels;
        for (int i = 0; i < curPanelGroup.Length; i++)
        {
            if (curPanelGroup[i].RewardGearID.Length != 0)
            {
                var curPanelInstance = MainLevelScene.Instance.UIPool.Spawn(EnhanceModuleManager.TotalPanelRewardLineItem).GetComponent<EnhanceModuleTotalRewardPanelItem>();
                curPanelInstance.transform.SetParent(m_ItemSpawnRoot);
                curPanelInstance.transform.localPosition = Vector3.zero;
                curPanelInstance.transform.localScale = Vector3.one;

                curPanelInstance.transform.SetAsLastSibling();

                curPanelInstance.SetLineData(_treeIdx, i, EnhanceModuleManager.IsLevelUnlocked(_treeIdx, i));
                m_SpawnedItemList.Add(i, curPanelInstance);
            }
        }
        
        DelyUdpateNormalizedPos();
    }

    /// <summary>
    /// An inactive object cannot run a coroutine, so the position is set directly there; active
    /// ones wait a frame.
    /// </summary>
    protected void DelyUdpateNormalizedPos()
    {
        if (gameObject.activeInHierarchy == false)
        {
            m_ContentScroll.verticalNormalizedPosition = 1;
            return;
        }

        if (m_CoroDelyUpdateNormalizedPos != null)
        {
            StopCoroutine(m_CoroDelyUpdateNormalizedPos);
        }
        m_CoroDelyUpdateNormalizedPos = StartCoroutine(CoroDelyUpdateNormalizedPos());
    }
    protected Coroutine m_CoroDelyUpdateNormalizedPos;
    IEnumerator CoroDelyUpdateNormalizedPos()
    {
        /*
         * 延迟一帧执行，原因是ContentSizeFilter刷新一帧才会重新计算Bounds，根据这个Bounds去取的垂直可滚动距离也滞后一帧更新
         * 
         */
        yield return null;
        m_ContentScroll.verticalNormalizedPosition = 1;
        m_CoroDelyUpdateNormalizedPos = null;
    }

    /// <summary>
    /// Levels without a reward row are ignored, so this is safe for any index.
    /// </summary>
    public void UpdateUnlockState(int _levelIdx)
    {
        if (m_SpawnedItemList.ContainsKey(_levelIdx) == false) return;
        m_SpawnedItemList[_levelIdx].UpdateData(true);
    }

    /// <summary>
    /// Up is tested first, so up input wins when both directions are held; axes count only past
    /// ±0.1.
    /// </summary>
    public void CheckScrollMove()
    {
        if (InputManager.GetButton("DPadUp") || InputManager.GetAxis("MouseScrollWheel") >= 0.1 || InputManager.GetAxis("Vertical") >= 0.1f)
        {
            KeepScrollUp();
        }
        else if (InputManager.GetButton("DPadDown") || InputManager.GetAxis("MouseScrollWheel") <= -0.1 || InputManager.GetAxis("Vertical") <= -0.1f)
        {
            KeepScrollDown();
        }
    }

    /// <summary>
    /// Unscaled time keeps scrolling when the time scale is zero: a speed of 0.5 held for one
    /// second moves half the vertical range.
    /// </summary>
    protected void KeepScrollUp()
    {
        if (m_ContentScroll == null)
        {
            return;
        }

        m_ContentScroll.normalizedPosition += new Vector2(0, m_ScrollSpd) * Time.unscaledDeltaTime;
    }

    protected void KeepScrollDown()
    {
        if (m_ContentScroll == null)
        {
            return;
        }

        m_ContentScroll.normalizedPosition += new Vector2(0, -m_ScrollSpd) * Time.unscaledDeltaTime;
    }
}

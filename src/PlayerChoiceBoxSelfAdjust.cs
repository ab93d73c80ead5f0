/*
 * Resizes a choice box's container and content panels to fit the number of choices, two frames
 * after the component is enabled. SetChoiceNumThisTime stores the count, and DelyCheck reads it
 * only after that wait, so the count can be set in the same frame the object is enabled. Disabling
 * the component cancels a pending check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerChoiceBoxSelfAdjust : MonoBehaviour
{
    [Tooltip("")]
    public int CellHeight = 48;
    [Tooltip("")]
    public int Space = 20;
    [Tooltip("")]
    public int MinsParam = 20;
    [Tooltip("")]
    public int TopParam = 40;
    [Tooltip("")]
    public int BottmomParam = 40;
    [Header("")]
    [Tooltip("")]
    public int ContainerFixedHeight = 300;
    [Tooltip("")]
    public int ContentFixedHegiht = 280;
    [Tooltip("")]
    public RectTransform PlayerContainer;
    [Tooltip("")]
    public RectTransform ContentPanel;

    protected Coroutine m_CheckCoro = null;
    /// <summary>
    /// Read by DelyCheck after its two-frame wait; if it has not been set by then, the previous
    /// count is used.
    /// </summary>
    protected int m_ChoiceNumThisTime;

    protected void OnEnable()
    {
        m_CheckCoro = StartCoroutine(DelyCheck());
    }
    protected void OnDisable()
    {
        // A box hidden within two frames of being shown keeps its old size; the next OnEnable
        // starts a fresh check.
        if (m_CheckCoro!= null)
        {
            StopCoroutine(m_CheckCoro);
            m_CheckCoro = null;
        }
    }

    public void SetChoiceNumThisTime(int choiceNum)
    {
        m_ChoiceNumThisTime = choiceNum;
    }

    protected IEnumerator DelyCheck()
    {
        yield return null;
        yield return null;
        // With the default values and 5 choices, the content height is 48*5 + 20*5 + 40 + 40 = 420
        // and the container height is 420 + 20 = 440. Three or fewer choices use the fixed heights
        // 300 and 280 instead.
        int realFixedHeight = m_ChoiceNumThisTime;
        if (m_ChoiceNumThisTime > 3)
        {
            realFixedHeight = CellHeight * m_ChoiceNumThisTime + Space * m_ChoiceNumThisTime + TopParam + BottmomParam;
            PlayerContainer.sizeDelta = new Vector2(PlayerContainer.sizeDelta.x, realFixedHeight+MinsParam);
            ContentPanel.sizeDelta = new Vector2(ContentPanel.sizeDelta.x, realFixedHeight);
        }
        else
        {
            PlayerContainer.sizeDelta = new Vector2(PlayerContainer.sizeDelta.x, ContainerFixedHeight);
            ContentPanel.sizeDelta = new Vector2(ContentPanel.sizeDelta.x, ContentFixedHegiht);
        }

        // Both panels are rebuilt in this frame, content first, so the new heights take effect
        // without waiting for the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate(ContentPanel);
        LayoutRebuilder.ForceRebuildLayoutImmediate(PlayerContainer);
        m_CheckCoro = null;
    }
}

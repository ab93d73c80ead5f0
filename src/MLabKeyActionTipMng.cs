/*
 * Shows the machine lab's key-hint groups and keeps their layout in step with the current
 * language. Group 1 belongs to the Transform module and group 2 to the TalentPool module.
 * SwitchKeyTipForLabMoudle shows one group and turns on the shared background and complete-key
 * tips. A language change marks both groups as stale, but only group 1 is rebuilt at once. Group 2
 * is rebuilt later, the first time its module is shown, through the same one-frame coroutine.
 * CloseAllKeyTip hides everything and stops any rebuild that is still pending.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MLabKeyActionTipMng : MonoBehaviour
{
    [Tooltip("组1")]
    public RectTransform KeyTipGroup01;
    [Tooltip("")]
    public RectTransform G1RebuildRootNode;
    [Tooltip("")]
    public RectTransform G1RebuildMoveNode;
    /// <summary>
    /// Set on every language change and cleared only when DelyUpdateText finishes for group 1, so
    /// later switches to Transform skip the rebuild while it is false.
    /// </summary>
    private bool m_needUpdateTransformTip = false; 
    [Tooltip("组2")]
    public RectTransform KeyTipGroup02;
    [Tooltip("")]
    public RectTransform G2RebuildRootNode;
    [Tooltip("")]
    public RectTransform G2RebuildMoveNode;
    /// <summary>
    /// Stays true after a language change until the TalentPool module is shown, because
    /// UpdateUIText starts the rebuild only for group 1.
    /// </summary>
    private bool m_needUpdateTalentTip = false;

    [Tooltip("换装模式时的所有 完成按键提示")]
    public List<RectTransform> AllCompleteKeyTip;
    [Tooltip("切换武器详细框的按键提示")]
    public RectTransform SwitchWDetailKeyTip;
    [Tooltip("教学时的显示教程按键")]
    public GameObject TutorialBookKeyTip;
    [Tooltip("背景")]
    public GameObject GenBackground;
    protected Vector3 m_TempVec;

    [Header("交互事件用按钮引用")]
    [Tooltip("")]
    public List<EventSingleButton> Btn_QuitList = new List<EventSingleButton>();
    [Tooltip("")]
    public List<EventSingleButton> Btn_OverviewList = new List<EventSingleButton>();
    [Tooltip("")]
    public EventSingleButton Btn_SwitchWeapon;
    [Tooltip("")]
    public EventSingleButton Btn_TutorialBook;

    private void Start()
    {
        UpdateUIText();
        // The handler runs once here for the starting language, then again on each later language
        // change.
        UITextManager.Instance.OnLangChangeEvent += UpdateUIText;
    }

    protected void UpdateUIText()
    {
        m_needUpdateTransformTip = true;
        m_needUpdateTalentTip = true;
        // Group 2 is not rebuilt here; it keeps its flag set and is rebuilt by
        // SwitchKeyTipForLabMoudle when TalentPool is chosen.
        StartCoroutine(DelyUpdateText(G1RebuildRootNode, G1RebuildMoveNode));
    }

    /// <summary>
    /// Marks the root for a layout rebuild and waits one frame so the layout pass can run. It then
    /// resets the move node to local position (0, 1, 0) and clears the flag of the group that owns
    /// the root. A root matching neither group clears no flag.
    /// </summary>
    IEnumerator DelyUpdateText(RectTransform rebuildTarget, RectTransform moveTarget)
    {
        LayoutRebuilder.MarkLayoutForRebuild(rebuildTarget);
        yield return null;
        moveTarget.localPosition = new Vector3(0, 1.0f);

        if (rebuildTarget == G1RebuildRootNode)
        {
            m_needUpdateTransformTip = false;
        }
        else if (rebuildTarget == G2RebuildRootNode)
        {
            m_needUpdateTalentTip = false;
        }
    }

    public void CloseAllKeyTip()
    {
        KeyTipGroup01.gameObject.SetActive(false);
        KeyTipGroup02.gameObject.SetActive(false);
        SwitchWDetailKeyTip.gameObject.SetActive(false);
        GenBackground.gameObject.SetActive(false);
        // Stopping a DelyUpdateText before its frame has passed leaves that group's flag set, so
        // the next module switch runs the rebuild again.
        StopAllCoroutines();
    }

    public void ToggleSwitchWeaponDetailTip(bool toggle)
    {
        SwitchWDetailKeyTip.gameObject.SetActive(toggle);
    }

    /// <summary>
    /// Transform and TalentPool each show exactly one group and rebuild it only if its flag is
    /// still set. Any other module value leaves both groups as they were but still shows the
    /// background and the complete-key tips.
    /// </summary>
    public void SwitchKeyTipForLabMoudle(MachineLabUI.ModuleOfMachineLab module)
    {
        GenBackground.gameObject.SetActive(true);
        switch (module)
        {
            case MachineLabUI.ModuleOfMachineLab.Transform:
                KeyTipGroup01.gameObject.SetActive(true);
                KeyTipGroup02.gameObject.SetActive(false);
                if(m_needUpdateTransformTip)
                {
                    StartCoroutine(DelyUpdateText(G1RebuildRootNode, G1RebuildMoveNode));
                }
                break;
            case MachineLabUI.ModuleOfMachineLab.TalentPool:
                KeyTipGroup01.gameObject.SetActive(false);
                KeyTipGroup02.gameObject.SetActive(true);
                if(m_needUpdateTalentTip)
                {
                    StartCoroutine(DelyUpdateText(G2RebuildRootNode, G2RebuildMoveNode));
                }
                break;
        }
        ToggleCompleteKeyTip(true);
    }

    /// <summary>
    /// Every entry gets the same state; an empty list does nothing.
    /// </summary>
    public void ToggleCompleteKeyTip(bool toggle)
    {
        for (int i = 0; i < AllCompleteKeyTip.Count; i++)
        {
            AllCompleteKeyTip[i].gameObject.SetActive(toggle);
        }
    }
}

/*
 * Shows the rewards tied to an enhance-module tree level as pooled item icons, then waits for a
 * button or mouse press to close. OpenCurLevelRewardPanel returns the previous items to the pool,
 * spawns one item per reward gear ID, stores the close callback and registers the panel with the
 * UI manager as the current module. Entering the module subscribes InputCheck to the manager's
 * per-module action after a half-second delay. A qualifying press runs the stored callback once,
 * leaves the module and hides the panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class EnhanceModuleCurLevelRewardPanel : MonoBehaviour, IUIModuleSwitcher
{
    #region Field

    #region SerializeField

    [SerializeField, Tooltip("标题文本")] protected TMP_Text m_Lab_Title;

    [SerializeField, Tooltip("生成节点")] protected Transform m_ItemSpawnRoot;

    /// <summary>
    /// Items spawned by the last open, kept so the next open can return them to the pool.
    /// </summary>
    protected List<Transform> m_SpanwedRewardItemList = new List<Transform>();

    [SerializeField] protected GameObject[] m_KnMTips;
    [SerializeField] protected GameObject[] m_JSTips;

    #endregion

    #endregion
    protected event Action m_AfterClosePanel;
    public void OpenCurLevelRewardPanel(int _treeIdx, int _levelIdx, Action _afterClosePanel)
    {
        //清空面板
        foreach (Transform t in m_SpanwedRewardItemList)
        {
            // Only items the pool still reports as spawned are despawned; one already returned
            // elsewhere is skipped.
            if(MainLevelScene.Instance.UIPool.IsSpawned(t))
            {
                MainLevelScene.Instance.UIPool.Despawn(t);
            }
        }
        m_SpanwedRewardItemList.Clear();

        //获取奖励
        int[] rewards = EnhanceModuleManager.GetLevel(_treeIdx, _levelIdx).RewardGearID;

        //无奖励
        if (rewards.Length == 0)
        {
            // With no rewards the panel never opens and the callback runs at once, so the caller's
            // continuation still happens.
            _afterClosePanel();
            return;
        }

        //生成奖励节点
        foreach (int g in rewards)
        {
            Transform t = MainLevelScene.Instance.UIPool.Spawn(EnhanceModuleManager.RewardItem);
            t.SetParent(m_ItemSpawnRoot);

            t.localPosition = Vector3.zero;
            t.localScale = Vector3.one;

            EnhanceModuleRewardItem item = t.GetComponent<EnhanceModuleRewardItem>();
            item.Init(g, true);

            m_SpanwedRewardItemList.Add(t);
        }

        //打开奖励展示面板
        m_AfterClosePanel += _afterClosePanel;
        gameObject.SetActive(true);
        UIManager.UIMInstance.EnterNewModule(this);
    }

    protected void CloseCurLevelRewardPanel()
    {
        UIManager.UIMInstance.LeaveCurModule();

        gameObject.SetActive(false);
    }

    #region Module Func
    public void ChangeToControllerMode(bool activeModule)
    {
        ToggleTips(m_KnMTips, false);
        ToggleTips(m_JSTips, true);

        VirtualCursorManager.ToggleCursorVisible(false);
    }

    public void ChangeToKeyboradNMouseMode(bool activeModule)
    {
        ToggleTips(m_KnMTips, true);
        ToggleTips(m_JSTips, false);
        VirtualCursorManager.ToggleCursorVisible(true);
    }

    public string GetName()
    {
        return gameObject.name;
    }

    public void OnEnterThisModule()
    {
        StartCoroutine(DelyAddInputCheck());
    }

    public void OnLeaveThisModule()
    {
        UIManager.UIMInstance.ModuleAction -= InputCheck;
    }

    protected IEnumerator DelyAddInputCheck()
    {
        // No input is checked during the first half second after entering, so a press in that
        // window does not close the panel.
        yield return new WaitForSeconds(.5f);

        UIManager.UIMInstance.ModuleAction += InputCheck;
    }

    private void InputCheck()
    {
        if (InputManager.GetButtonDown("Start") || InputManager.GetButtonDown("Select") ||
            InputManager.GetButtonDown("Cancel") || Input.GetKeyDown(KeyCode.Mouse0) || Input.GetKeyDown(KeyCode.Mouse1))
        {
            m_AfterClosePanel?.Invoke();
            // Cleared right after the call so the callback runs only once per open.
            m_AfterClosePanel = null;
            CloseCurLevelRewardPanel();
        }
    }
    #endregion

    #region Other Func
    protected void ToggleTips(GameObject[] tips, bool _toggle)
    {
        foreach (GameObject g in tips)
        {
            g.SetActive(_toggle);
        }
    }

    #endregion
}

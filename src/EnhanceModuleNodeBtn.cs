/*
 * Drives one node of the enhance-module tree. It shows the node's icons, cost and unlock count,
 * and unlocks one more level when the player can pay and holds the button for m_InstallTimeToHold
 * seconds. InitNodeData fills the UI from EnhanceModuleManager and hooks pointer and submit
 * events. Hold events feed OnHoldSumit, which builds up time while its checks pass, and release
 * events call SubmitUp to reset the progress. After each unlock a coroutine blocks progress for
 * about half a second, and a button still held after that starts a fresh hold. OnDespawned resets
 * the hold state and handlers before the pooled button is reused.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EnhanceModuleNodeBtn : CustomButton_TMPText
{
    #region Field

    #region SerializeField
    [Tooltip("激活状态icon")]
    [SerializeField] protected Image m_Img_BaseIcon;

    [Tooltip("非激活状态icon")]
    [SerializeField] protected Image m_Img_GrayIcon;

    [Tooltip("解锁进度条")]
    [SerializeField] protected Image m_ImgProcess;

    [Tooltip("")]
    [SerializeField] protected float m_InstallTimeToHold;

    [Tooltip("开销文本")]
    [SerializeField] protected TMP_Text m_Lab_Cost;

    [Tooltip("解锁情况")]
    [SerializeField] protected TMP_Text m_Lab_UnlockCount;

    #endregion

    /// <summary>
    /// Tree, level and node indices packed as x, y and z; this value is the key for every manager
    /// lookup here.
    /// </summary>
    protected Vector3Int m_TreeData;
    public Vector3Int TreeData { get => m_TreeData; }
    protected int m_InstallCost;
    private event Action<Vector3Int, RectTransform> m_onSelectThisNode;

    protected bool m_IsFullInstalled;

    protected RectTransform m_Rect;

    #region 状态标志f

    /// <summary>
    /// True from an unlock until the cooldown coroutine ends; OnHoldSumit ignores holds meanwhile.
    /// </summary>
    protected bool m_InWaitProcess;
    protected float m_PassedHoldTime;
    /// <summary>
    /// Keeps the install sound to one instance per hold cycle.
    /// </summary>
    protected bool m_HadSpawnInstallSFX;
    protected SoundEffectObj m_SpawnedInstallSFX;
    #endregion

    #region Other Attribute

    protected Coroutine m_CoroDelyHold;

    #endregion

    #endregion

    protected void OnDespawned()
    {
        // Cancels any hold in progress so the progress bar, timer, cooldown and sound do not carry
        // over to the button's next use.
        SubmitUp();

        m_onSelectThisNode = null;
        ClearPointerEnterEvent();
        ClearPointerExitEvent();
        ClearPointerDownEvent();
        ClearSubmitHoldEvent();
        ClearSubmitUpEvent();
        ClearPointerUpEvent();
        //刷新按钮状态
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
        ChangeButtonState(TARGET_STATE.ON_ENTER, false);
    }

    public void InitNodeData(int _treeIdx, int _levelIdx, int _nodeIdx,
        Action<Vector3Int, RectTransform> _onSelectNode,
        Action _onDeSelectNode)
    {
        m_Rect = GetComponent<RectTransform>();
        m_TreeData = new Vector3Int(_treeIdx, _levelIdx, _nodeIdx);

        #region UI数据初始化
        //初始化图标
        (Sprite, Sprite) sprites = EnhanceModuleManager.GetNodeIcon(m_TreeData);
        m_Img_BaseIcon.sprite = sprites.Item1;
        m_Img_GrayIcon.sprite = sprites.Item2;

        //初始化解锁计数
        int unlockCount = EnhanceModuleManager.GetNodeUnlockCount(m_TreeData);
        UpdateUnlockTip(unlockCount);
        //解锁数大于0 —— 初始化基础图标激活
        m_Img_BaseIcon.gameObject.SetActive(unlockCount != 0);


        //初始化开销
        m_InstallCost = EnhanceModuleManager.GetCost(m_TreeData);
        m_Lab_Cost.text = m_InstallCost.ToString();

        //初始化进度条
        m_ImgProcess.fillAmount = 0;
        #endregion

        #region 事件初始化
        m_onSelectThisNode += _onSelectNode;

        // Pointer enter reports this node's TreeData and rect through the select callback; pointer
        // exit goes straight to the deselect callback.
        OnPointerEnterEvent_Confirm += OnSelectThisNode;
        OnPointerExitEvent_Confirm += _onDeSelectNode;
        OnPointerHoldEvent_Confirm += OnHoldSumit;
        OnSubmitHoldEvent += OnHoldSumit;
        OnSubmitUpEvent += SubmitUp;
        OnPointerUpEvent_Confirm += SubmitUp;
        #endregion
    }

    protected void OnSelectThisNode()
    {
        m_onSelectThisNode?.Invoke(m_TreeData, m_Rect);
    }

    #region Process Func
    protected void OnHoldSumit()
    {
        //等待间隔中不可解锁
        if (m_InWaitProcess) return;

        //层级未解锁不可解锁
        if (m_TreeData.y != 0 && !EnhanceModuleManager.IsLevelUnlocked(m_TreeData.x, m_TreeData.y)) return;

        //货币不足以解锁
        if (!CurrencyMng.CurrencyMngIns.CheckHasEnoughCurreny(CurrencyMng.TypeOfCurrency.HammondEmblem, m_InstallCost))
        {
            // The tip is shown only if none is already up, so holding without enough currency does
            // not stack tips; the hold is cancelled either way.
            if (!UIManager.UIMInstance.IsTipsShowing)
            {
                EnhanceModulePanel.Instance.LeaveByTips = true;
                UIManager.UIMInstance.ShowCustomTip(UITextManager.NoEnoughCash);
            }

            SubmitUp();
            return;
        }


        //已满级
        if (m_IsFullInstalled)
        {
            //终止此次按压并返回
            SubmitUp();
            return;
        }

        if (!m_HadSpawnInstallSFX)
        {
            m_HadSpawnInstallSFX = true;
            m_SpawnedInstallSFX = AudioManager.PlaySoundEffectWithOverride(EnhanceModuleManager.NodeInstallSFX);
            m_SpawnedInstallSFX.OnSFXDeSpawned += () =>
            {
                m_SpawnedInstallSFX = null;
            };
        }

        //解锁条件检测
        if (m_PassedHoldTime < m_InstallTimeToHold)
        {
            m_PassedHoldTime += Time.deltaTime;
            float fill = m_PassedHoldTime / m_InstallTimeToHold;
            m_ImgProcess.fillAmount = fill >= 0 ? fill : 0;
            return;
        }

        if (m_SpawnedInstallSFX)
        {
            m_SpawnedInstallSFX.StopAndDespawnSFX();
        }

        m_SpawnedInstallSFX = null;
        m_HadSpawnInstallSFX = false;

        //———————以下为已通过解锁条件的代码———————
        //扣费
        CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.HammondEmblem, m_InstallCost);
        //解锁此结点并刷新图标和解锁数UI
        EnhanceModuleManager.UnlockNode(m_TreeData);
        UpdateUnlockTip(EnhanceModuleManager.GetNodeUnlockCount(m_TreeData));
        m_Img_BaseIcon.gameObject.SetActive(true);
        m_ImgProcess.fillAmount = 0;
        m_PassedHoldTime = 0;
        m_InWaitProcess = true;

        // Only one cooldown runs at a time; SubmitUp stops it and clears the handle.
        if (m_CoroDelyHold == null)
        {
            m_CoroDelyHold = StartCoroutine(DelyReableHold());
        }
    }

    protected IEnumerator DelyReableHold()
    {
        m_InWaitProcess = true;
        // Waits one frame, then about 0.5 s of accumulated frame time, before a new hold can start
        // from zero.
        yield return null;

        float passedTime = 0;
        while (passedTime < .5f)
        {
            passedTime += Time.deltaTime;
            yield return null;
        }

        m_CoroDelyHold = null;

        m_InWaitProcess = false;
        m_PassedHoldTime = 0;

    }


    protected void SubmitUp()
    {
        m_ImgProcess.fillAmount = 0;
        m_PassedHoldTime = 0;
        m_InWaitProcess = false;
        if (m_CoroDelyHold != null)
        {
            StopCoroutine(m_CoroDelyHold);
            m_CoroDelyHold = null;
        }

        if (m_SpawnedInstallSFX)
        {
            m_SpawnedInstallSFX.StopAndDespawnSFX();
            m_SpawnedInstallSFX = null;
        }

        m_HadSpawnInstallSFX = false;
    }


    protected void UpdateUnlockTip(int _count)
    {
        // For example, two unlocked levels out of five show as "2/5".
        m_Lab_UnlockCount.text = _count + "/" + EnhanceModuleManager.GetNode(m_TreeData).NodeMaxLevel;

        // Marks the node full once its unlock count reaches NodeMaxLevel; OnHoldSumit then cancels
        // every hold before any charge.
        m_IsFullInstalled = EnhanceModuleManager.GetNodeUnlockCount(m_TreeData) >= EnhanceModuleManager.GetNode(m_TreeData).NodeMaxLevel;
    }

    #endregion
}

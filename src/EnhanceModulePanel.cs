/*
 * Runs the enhancement screen: one tab per tree and, for the selected tab, a horizontal row of
 * pooled level panels with node buttons, a node detail popup and two reward panels. OnPressTagBtn
 * tears down and rebuilds the level panels and links their left/right controller navigation. The
 * static OpenPanel and ClosePanel reach the component through the Instance set in Awake.
 * OnEnterThisModule and OnLeaveThisModule attach and detach InputCheck on UIManager's
 * ModuleAction, and that handler switches tabs, levels and popups. m_CurSelectIdx, LeaveByTips and
 * m_RewardPanelOpened are shared by these paths and reset or consumed on close and re-entry.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class EnhanceModulePanel : MonoBehaviour, IUIModuleSwitcher
{
    [Header("背景图像")]
    [Tooltip("背景动画")]
    [SerializeField] protected Image m_BakImg;
    [Tooltip("")]
    [SerializeField] protected Sprite[] m_BakImgGroup;
    [Header("左右交互按键")]
    [Tooltip("左侧箭头")]
    [SerializeField] protected EnhanceModTriangleBtn m_Btn_LeftArrow;
    [Tooltip("右侧箭头")]
    [SerializeField] protected EnhanceModTriangleBtn m_Btn_RightArrow;
    [Header("操作提示")]
    [Tooltip("")]
    [SerializeField] protected List<GameObject> m_TipList_JS;
    [Tooltip("")]
    [SerializeField] protected List<GameObject> m_TipList_KnM;
    [Header("")]
    [Tooltip("总解锁奖励面板")]
    [SerializeField] protected EnhanceModuleTotalUnlockRewardPanel m_TotalRewardPanel;
    [SerializeField]
    [Tooltip("当前层级解锁完成奖励显示面板")]
    protected EnhanceModuleCurLevelRewardPanel m_CurRewardPanel;
    [Header("")]
    [Tooltip("")]
    [SerializeField] protected List<EnhanceModuleTagBtn> m_TagBtnList = new List<EnhanceModuleTagBtn>();
    /// <summary>
    /// -1 means no tab has been built yet, so the first OnPressTagBtn call skips the teardown of a
    /// previous tab.
    /// </summary>
    protected int m_LastTagIdx = -1;
    [SerializeField] protected ScrollRect m_ContainerScrollPart;
    [Tooltip("节点详细信息面板")]
    [SerializeField] protected EnhanceModuleNodeDetailPanel m_NodeDetailPanel;
    [Tooltip("层级面板生成根节点")]
    [SerializeField] protected RectTransform m_LevelPanelRoot;
    /// <summary>
    /// Filled in level order, so list index equals level index of the current tree;
    /// AddUnlockedPoint, OnSelectNode, InputCheck and the reward callback all index it that way.
    /// </summary>
    protected List<EnhanceModuleLevelPanel> m_SpawnedLevelPanelList = new List<EnhanceModuleLevelPanel>();
    /// <summary>
    /// Flipped by the DetailPanel button in controller mode; while false, selecting a node hides
    /// the detail popup instead of opening it.
    /// </summary>
    protected bool m_OpenNodeInfor = true;

    [Header("")]
    [SerializeField] protected GameObject m_TogglePart;

    /// <summary>
    /// Assigned in Awake; OpenPanel and ClosePanel are static and go through it, so this component
    /// must have woken before either is called.
    /// </summary>
    public static EnhanceModulePanel Instance;


    /// <summary>
    /// True from OnEnterThisModule until OnLeaveThisModule; read by the level unlock callback in
    /// OpenCurLevelRewardPanel.
    /// </summary>
    protected bool m_WorkingOnThisModule = false;
   
    #region 文本变化
    [Header("")]
    [SerializeField]
    [Tooltip("")]
    protected GameObject m_CommonTips;
    [SerializeField]
    [Tooltip("")]
    protected GameObject m_CloseOnlyTip;
    [Header("")]
    [SerializeField]
    [Tooltip("")]
    protected List<TMP_Text> m_CloseText;
    [SerializeField]
    [Tooltip("")]
    protected List<TMP_Text> m_DetailInforText;
    [SerializeField]
    [Tooltip("")]
    protected List<TMP_Text> m_UnlockPreviewText;
    [SerializeField]
    [Tooltip("")]
    protected List<TMP_Text> m_PressUnlockText;
    [SerializeField]
    [Tooltip("")]
    protected List<TMP_Text> m_UnlockedText;
    [Header("")]
    [SerializeField]
    [Tooltip("")]
    protected List<TMP_Text> m_Title_WarfareSystem;
    [SerializeField]
    [Tooltip("")]
    protected List<TMP_Text> m_Title_RoomSystem;
    [SerializeField]
    [Tooltip("")]
    protected List<TMP_Text> m_Title_ResetSystem;
    /// <summary>
    /// Writes the current UITextManager string into every registered text; SetPanelDefState runs it
    /// once and subscribes it to the language change event.
    /// </summary>
    protected void OnLangChange()
    {
        foreach (var text in m_CloseText)
        {
            text.text = UITextManager.UITip_Close;
        }
        foreach (var text in m_DetailInforText)
        {
            text.text = UITextManager.DetailInfor;
        }
        foreach (var text in m_UnlockPreviewText)
        {
            text.text = UITextManager.UnlockPreview;
        }
        foreach (var text in m_PressUnlockText)
        {
            text.text = UITextManager.PressUnlockText;
        }
        foreach (var text in m_UnlockedText)
        {
            text.text = UITextManager.Unlocked;
        }
        foreach (var text in m_Title_WarfareSystem)
        {
            text.text = UITextManager.WarfareSystem;
        }
        foreach (var text in m_Title_RoomSystem)
        {
            text.text = UITextManager.RoomSystem;
        }
        foreach (var text in m_Title_ResetSystem)
        {
            text.text = UITextManager.ResetSystem;
        }
    }
    #endregion
    /// <summary>
    /// Keeps the toggle part and both reward panels hidden until OpenPanel or the reward logic
    /// shows them.
    /// </summary>
    private void Awake()
    {
        m_TogglePart.SetActive(false);
        m_TotalRewardPanel.gameObject.SetActive(false);
        m_CurRewardPanel.gameObject.SetActive(false);

        Instance = this;
        // The arrow buttons follow the scroll position through OnScrollRectValChange.
        m_ContainerScrollPart.onValueChanged.AddListener(OnScrollRectValChange);
    }

    /// <summary>
    /// Because m_LastTagIdx starts at -1, the first call builds tab 0 fully; if tab 0 is already
    /// shown, OnPressTagBtn only reselects its first level button.
    /// </summary>
    public void SetPanelDefState()
    {
        m_NodeDetailPanel.gameObject.SetActive(false);

        foreach (var menuBtn in m_TagBtnList)
        {
            menuBtn.SetSelectedState(false);
        }
        OnPressTagBtn(0);

        OnLangChange();
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;
    }

    /// <summary>
    /// Setting LeaveByTips makes the next OnEnterThisModule keep the current tab instead of
    /// rebuilding tab 0. The reward popup opens for the tab currently shown, with _levelIdx as the
    /// 0-based level index.
    /// </summary>
    public void UnlockLevel(int _levelIdx)
    {
        //道具使用的时候传进来的索引是0~N，跟存储数据对应一致
        StandardInputModule.ClearCurSelectObj();
        // Clears the selection in both the input module and the EventSystem so no node button
        // keeps focus behind the popup.
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);

        LeaveByTips = true;
        OpenCurLevelRewardPanel(m_LastTagIdx, _levelIdx);
        m_TotalRewardPanel.UpdateUnlockState(_levelIdx);
    }

    /// <summary>
    /// Works only because m_SpawnedLevelPanelList index equals level index.
    /// </summary>
    public void AddUnlockedPoint(int _levelIdx)
    {
        //道具使用的时候传进来的索引是0~N，跟存储数据对应一致
        m_SpawnedLevelPanelList[_levelIdx].AddUnlockPoint(false);
    }

    /// <summary>
    /// Handle of the running entry sequence; null when none runs, so callers can stop it before
    /// starting another.
    /// </summary>
    protected Coroutine m_CoroEnterOneByOne;
    /// <summary>
    /// Starts each level panel's entry animation 0.1 s after the previous one in scaled time: with
    /// four panels, the last starts about 0.4 s after the coroutine begins. It clears its own
    /// handle on finishing.
    /// </summary>
    protected IEnumerator OneByOneEnter()
    {
        for (int i = 0; i < m_SpawnedLevelPanelList.Count; i++)
        {
            yield return new WaitForSeconds(0.1f);
            if (i < 0 || i > m_SpawnedLevelPanelList.Count)
            {
                Debug.LogError("???" + " : " + i + " | " + m_SpawnedLevelPanelList.Count);
                break;
            }
            m_SpawnedLevelPanelList[i].StartEnterAnim();
        }
        m_CoroEnterOneByOne = null;
    }

    public void OnPressTagBtn(int _idx)
    {
        // A new tab tears down and rebuilds everything; pressing the tab already shown only
        // reselects the first level's default button.
        if (_idx != m_LastTagIdx)
        {
            int nearLevelIdx;
            //上次刷新过按键，更新显示（首次按钮刷新就不用重复管理按键状态了）
            if (m_LastTagIdx != -1)
            {
                m_TagBtnList[m_LastTagIdx].SetSelectedState(false);

                if (m_CoroEnterOneByOne != null)
                {
                    StopCoroutine(m_CoroEnterOneByOne);
                }
                m_CoroEnterOneByOne = null;

                // Only transforms the pool still reports as spawned are despawned, and they are
                // moved back under the pool so they leave m_LevelPanelRoot.
                foreach (var levelPanel in m_SpawnedLevelPanelList)
                {
                    if (MainLevelScene.Instance.UIPool.IsSpawned(levelPanel.transform))
                    {
                        MainLevelScene.Instance.UIPool.Despawn(levelPanel.transform);
                        levelPanel.transform.SetParent(MainLevelScene.Instance.UIPool.transform);
                    }
                }
                m_SpawnedLevelPanelList.Clear();
            }

            m_LastTagIdx = _idx;
            m_TagBtnList[m_LastTagIdx].SetSelectedState(true);
            m_BakImg.sprite = m_BakImgGroup[m_LastTagIdx];

            //生成用于显示的操作、强化面板
            var curLevelTreeSo = EnhanceModuleManager.GetTree(_idx);
            // One pooled panel per level of the tree, given this tab and level index plus
            // OnSelectNode and OnDeselectNode as callbacks.
            for (int i = 0; i < curLevelTreeSo.Levels.Length; i++)
            {
                var curLevelPanelInstance = EnhanceModuleManager.GetLevelPanel(i);
                curLevelPanelInstance.InitPanelNode(_idx, i, m_LevelPanelRoot, OnSelectNode, OnDeselectNode);
                m_SpawnedLevelPanelList.Add(curLevelPanelInstance);
            }

            //生成完互相左右关联按键的UI上下交互流向
            for (int i = 0; i < m_SpawnedLevelPanelList.Count; i++)
            {
                //左侧的关联，用此面板的左侧group来指向上一级
                nearLevelIdx = i - 1;
                // Left-edge buttons of panel i point left to panel i-1's default button, and
                // right-edge buttons point right to panel i+1's. With three panels, panel 0 gets
                // only a right link and panel 2 only a left link.
                if (nearLevelIdx >= 0)
                {
                    var leftSideBtnList = m_SpawnedLevelPanelList[i].LeftSideBtnList;
                    foreach (var leftSideBtn in leftSideBtnList)
                    {
                        // Navigation is a struct, so the copy is edited and then assigned back;
                        // editing it in place would change nothing.
                        var navigation = leftSideBtn.navigation;
                        navigation.selectOnLeft = m_SpawnedLevelPanelList[nearLevelIdx].DefSelectBtn;
                        leftSideBtn.navigation = navigation;
                    }
                }

                //右侧的关联，用此面板的右侧group来指向下一级
                nearLevelIdx = i + 1;
                if (nearLevelIdx < m_SpawnedLevelPanelList.Count)
                {
                    var rightSideBtnList = m_SpawnedLevelPanelList[i].RightBtnList;
                    foreach (var rightSideBtn in rightSideBtnList)
                    {
                        var navigation = rightSideBtn.navigation;
                        navigation.selectOnRight = m_SpawnedLevelPanelList[nearLevelIdx].DefSelectBtn;
                        rightSideBtn.navigation = navigation;
                    }
                }
            }

            // The entry animation starts here only when this panel is the newest entry in the
            // working module list; OnEnterThisModule starts it otherwise.
            if (UIManager.UIMInstance.WorkingModuleList.Last != null
                && UIManager.UIMInstance.WorkingModuleList.Last.Value == this)
            {
                if (m_CoroEnterOneByOne != null)
                {
                    StopCoroutine(m_CoroEnterOneByOne);
                }
                m_CoroEnterOneByOne = StartCoroutine(OneByOneEnter());
            }

            // Keeps the detail popup last among its siblings so it draws above anything added to
            // the same parent.
            m_NodeDetailPanel.transform.SetAsLastSibling();
            //奖励面板重新初始化数据
            m_TotalRewardPanel.InitData(_idx);


            //滚动重置
            m_ContainerScrollPart.horizontalNormalizedPosition = 0f;
            //刷新了按键，那么拉出来的节点详细说明面板需要卷起来
            m_NodeDetailPanel.gameObject.SetActive(false);

            // Only controller mode gets an automatic selection, and it needs the tree to have at
            // least one level.
            if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
            {
                //默认选中当前层级下第一个节点
                m_SpawnedLevelPanelList[0].DefSelectBtn.Select();
            }
        } else
        {
            m_SpawnedLevelPanelList[0].DefSelectBtn.Select();
        }
    }

    /// <summary>
    /// y is the level panel index and z the node button index within that panel; ClosePanel resets
    /// it to zero.
    /// </summary>
    protected Vector3Int m_CurSelectIdx = Vector3Int.zero;
    protected EnhanceModuleNodeBtn m_CurSelectNodeBtn;
    /// <summary>
    /// Kept so the DetailPanel toggle in InputCheck can re-run OnSelectNode for the same node.
    /// </summary>
    protected RectTransform m_CurSelectNodeRect;
    protected void OnSelectNode(Vector3Int _idx, RectTransform _rect)
    {
        // The range check skips unhighlighting when a stale index from a tab with more levels
        // points past the current list.
        if (m_CurSelectIdx.y < m_SpawnedLevelPanelList.Count)
        {
            m_SpawnedLevelPanelList[m_CurSelectIdx.y].ToggleSelectState(false);
        }
        //记录当前选中的节点的索引
        m_CurSelectIdx = _idx;
        m_CurSelectNodeRect = _rect;
        m_SpawnedLevelPanelList[_idx.y].ToggleSelectState(true);

        //选中节点时，触发触发详细面板自动向此节点处的查看

        if (InputManager.Ins.InputEquipmentType
            == InputManager.TypeOfInputEquipment.Controller)
        {
            // In controller mode the container scrolls horizontally to bring the selected level
            // panel into view.
            ControllerScrollMove.OnInveItemChange_Hor(m_SpawnedLevelPanelList[m_CurSelectIdx.y].GetComponent<RectTransform>(), m_ContainerScrollPart, -870, 0f, false);

            
            if (m_OpenNodeInfor == false)
            {
                m_NodeDetailPanel.gameObject.SetActive(false);
                return;
            }
        }


        m_NodeDetailPanel.gameObject.SetActive(true);
        // A zero y scale hides the popup while its content resizes; DelySetInforBoxPos restores
        // full scale after positioning it, with towardIndex 0 and a 24 unit gap.
        m_NodeDetailPanel.transform.localScale = new Vector3(1, 0, 1);
        m_NodeDetailPanel.UpdateContent(_idx);
        //不故意制造间隔的话，根据UI实时调整的宽度不会改变
        StartCoroutine(DelySetInforBoxPos(
            m_NodeDetailPanel.BaseCaclTran, m_NodeDetailPanel.RectTran, 
            m_NodeDetailPanel.RectTranPos, _rect, 
            0, _rect.localPosition.y, 
            24));
    }

    /// <summary>
    /// Waits two frames so the layout has recomputed the popup's size, then places it beside the
    /// node and makes it visible.
    /// </summary>
    protected IEnumerator DelySetInforBoxPos(RectTransform _baseCalcTran, RectTransform panelTrans, RectTransform _posCalcRect, RectTransform baseBox, int towardIndex, float baseYPos, float offsetX)
    {
        #region Force_ChekResult
        {
            yield return null;
            yield return null;
        }
        #endregion
        //需要两个有效帧才能正确刷新UI的长宽

        SetDetailPanelPosBesideAnBox(_baseCalcTran, panelTrans, _posCalcRect, baseBox, towardIndex, baseYPos, offsetX);

        m_NodeDetailPanel.transform.localScale = Vector3.one;
    }
    private void SetDetailPanelPosBesideAnBox(RectTransform _baseCalcTran, RectTransform panelTrans, RectTransform _posCalcRect, RectTransform baseBox, int towardIndex, float baseYPos, float offsetX)
    {
        // First snaps the popup to the node's world x, then sets its local y to baseYPos.
        panelTrans.localPosition = Vector3.zero;
        float incPosX
            = baseBox.position.x - panelTrans.position.x;
        panelTrans.position += new Vector3(incPosX, 0f);
        panelTrans.localPosition += new Vector3(0, baseYPos);

        //将x放到另一侧，按键宽度+面板宽度的一半
        float xIncCalc = Mathf.Abs(baseBox.sizeDelta.x / 2) + Mathf.Abs(_posCalcRect.sizeDelta.x / 2);
        xIncCalc += offsetX;
        Vector3 posInc = Vector3.zero;
        // xIncCalc is half the node width plus half the popup width plus offsetX. With a 100-wide
        // node, a 300-wide popup and offset 24 it is 50+150+24=224. For towardIndex 0, a popup at
        // local x 400 gives a right edge of 400+224+150=774, below 846, so it opens to the right;
        // at 500 the edge is 874 and it opens to the left.
        if (towardIndex == 0)
        {
            float recalc = _baseCalcTran.InverseTransformPoint(panelTrans.position).x + xIncCalc + Mathf.Abs(_posCalcRect.sizeDelta.x / 2);
            Debug.Log("boardX : " + 846);
            if (recalc < 846)
            {
                posInc += new Vector3(xIncCalc, 0);
            }
            else
            {
                posInc -= new Vector3(xIncCalc, 0);
            }
        }
        else
        {
            //向左计算会碰到左侧的时候，自动重定向向右开
            if (Mathf.Abs(_baseCalcTran.InverseTransformPoint(panelTrans.position).x - xIncCalc - Mathf.Abs(_posCalcRect.sizeDelta.x / 2)) < 960)
            {
                // Any other towardIndex prefers the left side and opens to the right only when the
                // popup's left edge, taken as an absolute x in _baseCalcTran space, reaches 960.
                posInc -= new Vector3(xIncCalc, 0);
            }
            else
            {
                posInc += new Vector3(xIncCalc, 0);
            }
        }
        panelTrans.localPosition += posInc;
    }
    /// <summary>
    /// Deselect callback given to each level panel; it only hides the detail popup.
    /// </summary>
    protected void OnDeselectNode()
    {
        m_NodeDetailPanel.gameObject.SetActive(false);
    }

    // --切换控制方式（图标和提示文字）
    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        ChangeToControllerMod(activeModule);
    }
    /// <summary>
    /// Focus goes to the default button of the last selected level, or to level 0 when that index
    /// is out of range, so at least one level panel must exist.
    /// </summary>
    private void ChangeToControllerMod(bool _activeModule = true)
    {
        ToggleTips(m_TipList_JS, true);
        ToggleTips(m_TipList_KnM, false);

        VirtualCursorManager.ToggleCursorVisible(false);

        ClearSelectState();

        //如果记录的上次按键索引&节点索引还在目前层级面板范围内
        //恢复按键的选中状态
        if (m_CurSelectIdx.y < m_SpawnedLevelPanelList.Count)
        {
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(m_SpawnedLevelPanelList[m_CurSelectIdx.y].DefSelectBtn.gameObject);
        }
        else
        {
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(m_SpawnedLevelPanelList[0].DefSelectBtn.gameObject);
        }

        //控制推动的时候光是保持滚动频率不足，需要额外补点助力
        m_ContainerScrollPart.inertia = false;
        // Controller scrolling runs without inertia and clamped at the ends; ChangeToKnMMod
        // restores inertia and elastic bounce.
        m_ContainerScrollPart.movementType = ScrollRect.MovementType.Clamped;
    }
    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        ChangeToKnMMod(activeModule);
    }
    private void ChangeToKnMMod(bool _activeModule = true)
    {
        ToggleTips(m_TipList_JS, false);
        ToggleTips(m_TipList_KnM, true);

        ClearSelectState();
        VirtualCursorManager.ToggleCursorVisible(true);

        m_ContainerScrollPart.inertia = true;
        m_ContainerScrollPart.movementType = ScrollRect.MovementType.Elastic;
    }
    // --名字
    string IUIModuleSwitcher.GetName()
    {
        return this.gameObject.name;
    }
    // --被唤起事件
    void IUIModuleSwitcher.OnEnterThisModule()
    {
        // Applies tips, cursor and selection for whichever input device is current.
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                ChangeToKnMMod(true);
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                ChangeToControllerMod(true);
                break;
        }

        m_WorkingOnThisModule = true;
        // OnLeaveThisModule removes this handler, so enter and leave calls must pair up or
        // InputCheck runs more than once per tick.
        UIManager.UIMInstance.ModuleAction += InputCheck;
        m_CommonTips.SetActive(true);
        m_CloseOnlyTip.SetActive(false);

        #region 被通知关闭摧毁再次打开的话 自动刷新这个界面而不是被摧毁 更符合逻辑的行为处理
        // LeaveByTips is consumed once: re-entering after an unlock popup keeps the current tab,
        // level panels and scroll.
        if (LeaveByTips == true)
        {
            LeaveByTips = false;
            return;
        }
        #endregion


        // Rebuilds tab 0 and resets scrolling. Any entry sequence OnPressTagBtn may have started
        // is stopped and restarted here, so it also replays when tab 0 was already shown.
        OnPressTagBtn(0);
        m_ContainerScrollPart.horizontalNormalizedPosition = 0f;

        if (m_CoroEnterOneByOne != null)
        {
            StopCoroutine(m_CoroEnterOneByOne);
        }
        m_CoroEnterOneByOne = StartCoroutine(OneByOneEnter());
    }
    // --离开本模块事件
    void IUIModuleSwitcher.OnLeaveThisModule()
    {
        m_WorkingOnThisModule = false;


        UIManager.UIMInstance.ModuleAction -= InputCheck;
        ClearSelectState();
    }

    /// <summary>
    /// Buttons are checked in priority order, and only the first match acts per call.
    /// </summary>
    protected void InputCheck()
    {
        if (InputManager.GetButtonDown("Start")
            || InputManager.GetButtonDown("Cancel"))
        {
            // With the reward panel open, the first Start or Cancel press closes only that panel;
            // the next one closes the whole screen.
            if (m_RewardPanelOpened)
            {
                ToggleRewardPanel(false);
                return;
            }

            ClosePanel();
            return;
        }
        else if (InputManager.GetButtonDown("PropertyPanel"))
        {
            if (m_RewardPanelOpened)
            {
                ToggleRewardPanel(false);
            }
            else
            {
                ToggleRewardPanel(true);
            }

            return;
        }

        if (InputManager.GetButtonDown("R1"))
        {
            // Tabs step by one and stop at either end without wrapping.
            var nextTagIdx = m_LastTagIdx + 1;
            if (m_TagBtnList.Count > nextTagIdx)
            {
                OnPressTagBtn(nextTagIdx);
            }
        }
        else if (InputManager.GetButtonDown("L1"))
        {
            var nextTagIdx = m_LastTagIdx - 1;
            if (0 <= nextTagIdx)
            {
                OnPressTagBtn(nextTagIdx);
            }
        }
        else if (InputManager.GetButtonDown("R2"))
        {
            // R2 and L2 step from the last selected node's level and land on the neighbouring
            // level's default button.
            var nextNodeLevelIdx = m_CurSelectIdx.y + 1;
            if (m_SpawnedLevelPanelList.Count > nextNodeLevelIdx)
            {
                m_SpawnedLevelPanelList[nextNodeLevelIdx].DefSelectBtn.Select();
            }
        }
        else if (InputManager.GetButtonDown("L2"))
        {
            var nextNodeLevelIdx = m_CurSelectIdx.y - 1;
            if (0 <= nextNodeLevelIdx)
            {
                m_SpawnedLevelPanelList[nextNodeLevelIdx].DefSelectBtn.Select();
            }
        }
        else if (InputManager.GetButtonDown("DetailPanel"))
        {
            // Re-running OnSelectNode with the stored index and rect applies the new detail
            // setting at once.
            if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
            {
                m_OpenNodeInfor = !m_OpenNodeInfor;
                OnSelectNode(m_CurSelectIdx, m_CurSelectNodeRect);
            }
        }
    }

    /// <summary>
    /// Clears the chosen and hover states of the recorded node button, when its indices are in
    /// range, and then every input selection.
    /// </summary>
    protected void ClearSelectState()
    {
        //强制自上移除按键选中状态
        if (m_CurSelectIdx.y < m_SpawnedLevelPanelList.Count
            && m_CurSelectIdx.z < m_SpawnedLevelPanelList[m_CurSelectIdx.y].SpawnedNodeBtnList.Count)
        {
            var curDelBtn = m_SpawnedLevelPanelList[m_CurSelectIdx.y].SpawnedNodeBtnList[m_CurSelectIdx.z];
            curDelBtn.ChangeButtonState(CustomButton_TMPText.TARGET_STATE.ON_CHOOSEN, false);
            curDelBtn.ChangeButtonState(CustomButton_TMPText.TARGET_STATE.ON_ENTER, false);
        }

        StandardInputModule.ClearCurPEnterObj();
        StandardInputModule.ClearCurSelectObj();
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Shows the screen, marks the TalentUnlock module as current, blocks player actions and enters
    /// this panel as a module.
    /// </summary>
    public static void OpenPanel()
    {
        Instance.m_TogglePart.SetActive(true);
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.TalentUnlock);
        MainLevelScene.PlayerSc.TogglePlayerActionPermit(false, Instance.gameObject);
        UIManager.UIMInstance.EnterNewModule(Instance);
    }

    /// <summary>
    /// Set by UnlockLevel, consumed by OnEnterThisModule and read by the level unlock callback.
    /// </summary>
    [HideInInspector]
    public bool LeaveByTips = false;
    /// <summary>
    /// Stops the entry sequence, stops each level panel's animation and clears selection before
    /// leaving the module, so a later open starts from the first level without leftover highlight
    /// or focus.
    /// </summary>
    public static void ClosePanel()
    {
        //结束入场缓动协程
        if (Instance.m_CoroEnterOneByOne != null)
        {
            Instance.StopCoroutine(Instance.m_CoroEnterOneByOne);
            Instance.m_CoroEnterOneByOne = null;
        }
        //让每个生成的节点列表停止动画
        foreach (var levelPanel in Instance.m_SpawnedLevelPanelList)
        {
            levelPanel.DirClosed();
        }
        //消除选中状态以规避再次打开的时候还是上次窗口残留的状态 1 键盘鼠标的选中标签勾勾 2 控制器虽然执行了重新选中，但是会由于指向字面内存地址以及保留下来的"上一次被选中"状态而使得无效化
        Instance.ClearSelectState();
        Instance.m_CurSelectIdx = Vector3Int.zero;

        UIManager.UIMInstance.LeaveCurModule();
        Instance.m_TogglePart.SetActive(false);
        Instance.m_NodeDetailPanel.gameObject.SetActive(false);
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        MainLevelScene.PlayerSc.TogglePlayerActionPermit(true, Instance.gameObject);
    }

    /// <summary>
    /// Mirrors whether the total reward panel is shown; InputCheck routes Start, Cancel and
    /// PropertyPanel by it.
    /// </summary>
    protected bool m_RewardPanelOpened = false;
    /// <summary>
    /// Opening gives focus to the reward panel and hooks its CheckScrollMove into ModuleAction for
    /// scrolling. Closing reapplies the input mode to restore tips and node focus, then unhooks the
    /// scroll handler.
    /// </summary>
    protected void ToggleRewardPanel(bool _flag)
    {
        m_RewardPanelOpened
            = _flag;
        m_TotalRewardPanel.gameObject
            .SetActive(_flag);

        m_CommonTips.gameObject
            .SetActive(!_flag);
        m_CloseOnlyTip.SetActive(_flag);

        if (_flag)
        {
            TotalMMManager.WorkingEventSystem.SetSelectedGameObject(m_TotalRewardPanel.gameObject);

            UIManager.UIMInstance.ModuleAction += m_TotalRewardPanel.CheckScrollMove;

            return;
        }

        #region 避免再次开启时沿用缓存下来的面板显示状态
        ClearSelectState();
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                ChangeToKnMMod(true);
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                ChangeToControllerMod(true);
                break;
        }
        #endregion

        UIManager.UIMInstance.ModuleAction -= m_TotalRewardPanel.CheckScrollMove;
    }

    /// <summary>
    /// Whenever m_CurRewardPanel runs the callback, it unlocks that level panel. The flag is true
    /// only when the module is inactive and LeaveByTips is false; after UnlockLevel has set
    /// LeaveByTips, it is false.
    /// </summary>
    protected void OpenCurLevelRewardPanel(int _treeIdx, int _levelIdx)
    {
        m_CurRewardPanel.OpenCurLevelRewardPanel(_treeIdx, _levelIdx, () =>
        {
            var curNewState = !m_WorkingOnThisModule
                && !LeaveByTips;
            m_SpawnedLevelPanelList[_levelIdx].UnlockThisPanel(curNewState);
        });

        m_CommonTips.SetActive(false);
    }

    private void ToggleTips(List<GameObject> _tips, bool _flag)
    {
        foreach (var tip in _tips)
        {
            tip.SetActive(_flag);
        }
    }

    /// <summary>
    /// Turns each arrow off near its end: at x 0.97 only the left arrow works, at 0.02 only the
    /// right, and at 0.5 both.
    /// </summary>
    protected void OnScrollRectValChange(Vector2 _normalPos)
    {
        if (_normalPos.x >= 0.95f)
        {
            m_Btn_RightArrow.ToggleInteractive(false);
            m_Btn_LeftArrow.ToggleInteractive(true);
        }
        else if (_normalPos.x < 0.05f)
        {
            m_Btn_LeftArrow.ToggleInteractive(false);
            m_Btn_RightArrow.ToggleInteractive(true);
        }
        else
        {
            m_Btn_LeftArrow.ToggleInteractive(true);
            m_Btn_RightArrow.ToggleInteractive(true);
        }
    }
}

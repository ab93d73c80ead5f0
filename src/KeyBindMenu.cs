/*
 * Builds a rebinding page for keyboard and mouse bindings of Rewired player 0. On first enable it
 * creates one label and one button per listed action in the "Default" category, with two rows for
 * each axis, and RedrawUI shows each current binding and wires the button to OnInputFieldClicked.
 * A click records the binding to replace, waits briefly, then runs a keyboard InputMapper and a
 * mouse InputMapper side by side while the "UI" category maps are off. The first capture goes to
 * OnInputMapped, which stops both mappers, updates InputManager's ActionMap, saves and redraws.
 * Conflicts go to OnFindInputConflict, and OnStopped restores UI input and the buttons.
 */
using DG.Tweening;
using Rewired;
using Rewired.Integration.UnityUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class KeyBindMenu : BasicSettingPage
{
    /// <summary>
    /// Category whose actions InitializeUI enumerates to decide which rows exist.
    /// </summary>
    private const string _category = "Default";

    private const string _layout = "Default";

    /// <summary>
    /// Maps in this category are disabled while a mapper listens, so the captured input is not also
    /// read by the UI maps, and they are re-enabled in OnStopped.
    /// </summary>
    private const string _uiCategory = "UI";

    /// <summary>
    /// Both mappers run at once on the same row, so either a key or a mouse button can be captured;
    /// each one listens only on its own controller map.
    /// </summary>
    private InputMapper _inputMapperKeyboard = new InputMapper();

    private InputMapper _inputMapperMouse = new InputMapper();

    /// <summary>
    /// One entry per on-screen row, in creation order; button handlers capture an index into this
    /// list.
    /// </summary>
    private List<Row> _rows = new List<Row>();

    public GameObject ButtonPrefab;

    public GameObject TextPrefab;

    public RectTransform FieldGroupTransform;

    public RectTransform ActionGroupTransform;

    /// <summary>
    /// Written on each field click and read in OnInputMapped to delete the old binding when the new
    /// one lands on the other device's map.
    /// </summary>
    private TargetMapping _replaceTargetMapping;

    // Rewire的NormalInputModule和平时用的是同一个，为了方便调用StandModule替代一下，但实际还是使用NormalInputModule
    public GameObject RewiredInputModule;

    public GameObject StandModule;

    public GameObject WaitInputTip;

    public CustomButton Btn_ConflictTip;

    public Text LabNewInputTip;

    public CustomButton Btn_Reset;

    public ScrollRect ScrollPart;

    private bool _initComplete = false;

    /// <summary>
    /// Only actions whose descriptive name is listed here get rows, and RedrawUI checks it again
    /// before showing a binding; row order follows ActionsInCategory, not this list.
    /// </summary>
    private List<string> _targetBinderGroup = new List<string>()
    {
        "Vertical",
        "Horizontal",
        "Fire",
        "ActiveCool",
        "Interact",
        "BodySkill",
        "EngineSkill",
        "Map",
        "SwitchWeapon",
        "Armory"
    };

    /// <summary>
    /// Existing actions whose conflict may be accepted, but only when the conflict list holds
    /// exactly one entry.
    /// </summary>
    private List<string> _ignoreConflict = new List<string>()
    {
        "InstallEquipment", "DestoryEquipment", "Unload", "SwitchWeaponInfor", "ShowTutorBookInMLab", "DetailPanel"
    };

    /// <summary>
    /// False from a field click until HideWaitTip runs; returned by AbleToQuitThisPage.
    /// </summary>
    private bool _ableToQuit = true;

    /// <summary>
    /// Non-null while a listen is pending or running, so further clicks only update
    /// _replaceTargetMapping instead of starting a second listen; HideWaitTip clears it.
    /// </summary>
    private Coroutine _CoroListening;

    /// <summary>
    /// Timer shared by DelyCloseConflictTip and StartListeningDelayed; each resets it before and
    /// after its wait, and OnDisable zeroes it.
    /// </summary>
    private float _passedTime;

    protected Coroutine _coroDelyHide;

    /// <summary>
    /// Looked up on every access rather than cached.
    /// </summary>
    private Rewired.Player player => ReInput.players.GetPlayer(0);

    /// <summary>
    /// Links one action direction to its name label and its button; LabNormal, LabEnter and
    /// LabSelect are the button's texts for its normal, pointer-over and chosen states, and all
    /// three get the same binding name.
    /// </summary>
    public class Row
    {
        public Text Lab_ActName;

        public InputAction Action;

        /// <summary>
        /// Positive for button actions; for axes, the half of the axis this row binds.
        /// </summary>
        public AxisRange ActionRange;

        public CustomButton CButton;

        public Text LabNormal;

        public Text LabEnter;

        public Text LabSelect;
    }

    /// <summary>
    /// Returns before anything is set up while Rewired is not ready, leaving the page unbuilt until
    /// a later enable. Because OnDisable removes all mapper listeners, subscribing again here on
    /// every enable keeps one subscription per handler.
    /// </summary>
    private void OnEnable()
    {
        if (!ReInput.isReady) return;

        // A listen with no input ends after 5 seconds, and the resulting stop hides the wait tip
        // through OnStopped.
        _inputMapperKeyboard.options.timeout = 5f;
        _inputMapperMouse.options.timeout = 5f;
        // 忽略鼠标测滚轮导致的错误映射
        _inputMapperMouse.options.ignoreMouseXAxis = true;
        _inputMapperMouse.options.ignoreMouseYAxis = true;
        // 禁止鼠标和键盘分开映射轴功能
        _inputMapperKeyboard.options.allowButtonsOnFullAxisAssignment = false;
        _inputMapperMouse.options.allowButtonsOnFullAxisAssignment = false;

        _inputMapperKeyboard.InputMappedEvent += OnInputMapped;
        _inputMapperKeyboard.StoppedEvent += OnStopped;
        _inputMapperMouse.InputMappedEvent += OnInputMapped;
        _inputMapperMouse.StoppedEvent += OnStopped;

        // 冲突检测反馈
        _inputMapperKeyboard.ConflictFoundEvent += OnFindInputConflict;
        _inputMapperMouse.ConflictFoundEvent += OnFindInputConflict;

        // Falls back to the modules held by TotalMMManager when the inspector fields are empty.
        if (!StandModule)
        {
            StandModule = TotalMMManager.TotalMMMng.NormalInputModule;
        }
        if (!RewiredInputModule)
        {
            RewiredInputModule = TotalMMManager.TotalMMMng.RewiredInputModule;
        }

        if (!_initComplete)
        {
            InitializeUI();
        }

        // The Rewired module drives UI input while this page is enabled; OnDisable swaps back.
        RewiredInputModule.SetActive(true);
        StandModule.SetActive(false);
    }

    // 冲突自动处理
    private void OnFindInputConflict(InputMapper.ConflictFoundEventData conflictData)
    {
        // 冲突为空直接返回
        if (conflictData == null) return;

        // 会触发冲突的目标
        foreach (var conflict in conflictData.conflicts)
        {
            // 如果是可忽略冲突则再次确认
            if (_ignoreConflict.Contains(conflict.action.descriptiveName))
            {
                // 这些是可直接绕开的冲突，仅在只有一个冲突时保留两者
                if (conflictData.conflicts.Count == 1)
                {
                    // Add keeps both the existing binding and the new one. For example, if the
                    // chosen key is bound only to "Unload", both actions keep it; if it also
                    // clashes with "Fire", Count is 2 and the code falls through to Cancel.
                    conflictData.responseCallback(InputMapper.ConflictResponse.Add);
                    return;
                }
            }
        }

        // 非忽略冲突
        _inputMapperKeyboard.Stop();
        // Both mappers stop before the Cancel answer, which leaves the existing binding unchanged;
        // the tip button then stays visible until CloseConflictTip.
        _inputMapperMouse.Stop();

        // 不进行按键替换
        conflictData.responseCallback(InputMapper.ConflictResponse.Cancel);

        Btn_ConflictTip.gameObject.SetActive(true);
    }

    private void OnDisable()
    {
        // Stops the mappers and every coroutine, including a pending listen or tip close, then
        // HideWaitTip re-enables the buttons and clears _CoroListening so the next enable starts
        // clean.
        _inputMapperKeyboard.Stop();
        _inputMapperMouse.Stop();
        StopAllCoroutines();
        _passedTime = 0f;
        HideWaitTip();
        // Drops the handlers added in OnEnable, which re-adds them.
        _inputMapperKeyboard.RemoveAllEventListeners();
        _inputMapperMouse.RemoveAllEventListeners();

        _inputMapperKeyboard.ConflictFoundEvent -= OnFindInputConflict;
        _inputMapperMouse.ConflictFoundEvent -= OnFindInputConflict;

        RewiredInputModule.SetActive(false);
        StandModule.SetActive(true);
    }

    private void OnDestroy()
    {
        UITextManager.Instance.OnLangChangeEvent -= OnLangChange;
    }

    private void Start()
    {
        // The language handler lives from Start until OnDestroy, so labels keep updating while the
        // page is disabled.
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;

        Btn_Reset.OnPointerClickEvent_Confirm += ResetDefValue;
        Btn_Reset.OnSubmitDownEvent += ResetDefValue;

        Btn_ConflictTip.OnPointerClickEvent_Confirm += CloseConflictTip;
        Btn_ConflictTip.OnSubmitDownEvent += CloseConflictTip;

    }

    private void Update()
    {
        // Only the sign of the wheel value matters, not its size.
        float scroll = InputManager.GetAxis("MouseScrollWheel");
        if (scroll > 0f)
        {
            ScrollMyPanel(1);
        }
        else if (scroll < 0f)
        {
            ScrollMyPanel(-1);
        }
    }

    private void ScrollMyPanel(int towardIndex)
    {
        if (ScrollPart == null) return;

        // Any value other than 1 is treated as -1.
        towardIndex = towardIndex == 1 ? 1 : -1;
        // Each frame with wheel input moves the vertical position by 20 × frame time; at 60 fps
        // that is about 0.33 of the range, and positive wheel moves toward 1, the top.
        ScrollPart.normalizedPosition += new Vector2(0, 20 * towardIndex * Time.unscaledDeltaTime);
    }

    #region Process
    protected void CloseConflictTip()
    {
        StartCoroutine(DelyCloseConflictTip());
    }

    /// <summary>
    /// Hides the conflict tip after about 0.05 s of unscaled time, so the wait also passes while
    /// Time.timeScale is 0.
    /// </summary>
    protected IEnumerator DelyCloseConflictTip()
    {
        _passedTime = 0f;
        while (_passedTime < 0.05f)
        {
            yield return null;
            _passedTime += Time.unscaledDeltaTime;
        }
        _passedTime = 0f;
        Btn_ConflictTip.gameObject.SetActive(false);
    }

    protected void OnLangChange()
    {
        LabNewInputTip.text = UITextManager.PM_Sec_KeySetting_WaitInput;
        Btn_ConflictTip.RelText.text = UITextManager.PM_Sec_KeySetting_Conflict;
        Btn_Reset.RelText.text = Btn_Reset.RelTextOnPEnter.text = Btn_Reset.RelTextOnChoose.text = UITextManager.PM_Sec_UseDefValue;

        // Rows whose action name matches no case keep the label set in CreateUIRow.
        for (int i = 0; i < _rows.Count; i++)
        {
            switch (_rows[i].Action.descriptiveName)
            {
                case "Fire":
                    _rows[i].Lab_ActName.text = UITextManager.PM_Sec_KeySetting_Fire;
                    break;
                case "Interact":
                    _rows[i].Lab_ActName.text = UITextManager.PM_Sec_KeySetting_Interact;
                    break;
                case "BodySkill":
                    _rows[i].Lab_ActName.text = UITextManager.PM_Sec_KeySetting_BodySkill;
                    break;
                case "EngineSkill":
                    _rows[i].Lab_ActName.text = UITextManager.PM_Sec_KeySetting_EngineSkill;
                    break;
                case "SwitchWeapon":
                    _rows[i].Lab_ActName.text = UITextManager.PM_Sec_KeySetting_SwitchWeapon;
                    break;
                case "Map":
                    _rows[i].Lab_ActName.text = UITextManager.PM_Sec_KeySetting_Map;
                    break;
                case "Armory":
                    _rows[i].Lab_ActName.text = UITextManager.Armory;
                    break;
                case "ActiveCool":
                    _rows[i].Lab_ActName.text = UITextManager.PM_Sec_KeySetting_ActiveCool;
                    break;
                case "Vertical":
                    // Vertical tests Positive for the forward text, while Horizontal tests
                    // Negative for the left text; any other range falls to the second text.
                    _rows[i].Lab_ActName.text = _rows[i].ActionRange == AxisRange.Positive ? UITextManager.PM_Sec_KeySetting_VerFor : UITextManager.PM_Sec_KeySetting_VerBack;
                    break;
                case "Horizontal":
                    _rows[i].Lab_ActName.text = _rows[i].ActionRange == AxisRange.Negative ? UITextManager.PM_Sec_KeySetting_HorLeft : UITextManager.PM_Sec_KeySetting_HorRight;
                    break;
                case "PropertyPanel":
                    _rows[i].Lab_ActName.text = UITextManager.PM_Sec_KeySetting_PropPanel;
                    break;
            }
        }
    }

    // 重置为默认
    private void ResetDefValue()
    {
        // Reloads the default keyboard and mouse maps, then redraws so each row's click handler
        // captures element map ids from the reloaded maps, refreshes InputManager's action
        // dictionary and saves.
        InputManager.Ins.PlayerInput.controllers.maps.LoadDefaultMaps(ControllerType.Keyboard);
        InputManager.Ins.PlayerInput.controllers.maps.LoadDefaultMaps(ControllerType.Mouse);

        RedrawUI();

        InputManager.Ins.UpdateActionDic();
        InputManager.TriggerOnSubTypeChange();

        ReInput.userDataStore.Save();
    }
    #endregion

    // 重新绘制所有按键
    private void RedrawUI()
    {
        // For each row, takes the first element map bound to the row's action that ShowInField
        // accepts for the row's range, searching the keyboard map before the mouse map; with no
        // match the label stays empty and the id stays -1.
        for (int i = 0; i < _rows.Count; i++)
        {
            Row r1 = _rows[i]; // Rewired的按键标签
            InputAction r2 = _rows[i].Action;
            string actionElementMapLabel = string.Empty;  // Rewired的输入显示
            int actionElementMapId = -1;

            // 先在键盘映射中查找，找不到再查找鼠标映射
            for (int j = 0; j < 2; j++)
            {
                ControllerType controllerType = j == 0 ? ControllerType.Keyboard : ControllerType.Mouse;
                // Looks up controller 0's map with category "Default" and layout "Default".
                ControllerMap controllerMap = player.controllers.maps.GetMap(controllerType, 0, "Default", "Default");
                foreach (ActionElementMap actionElementMap in controllerMap.ElementMapsWithAction(r2.id))
                {
                    bool AbleToAssign = _targetBinderGroup.Contains(r2.descriptiveName);
                    if (AbleToAssign && actionElementMap.ShowInField(r1.ActionRange))
                    {
                        actionElementMapLabel = actionElementMap.elementIdentifierName;
                        actionElementMapId = actionElementMap.id;
                        break;
                    }
                }

                // The id becomes non-negative only after a match, so a keyboard binding stops the
                // search before the mouse map.
                if (actionElementMapId >= 0)
                {
                    break;
                }
            }

            if (r1.LabNormal != null)
            {
                r1.LabNormal.text = r1.LabEnter.text = r1.LabSelect.text = actionElementMapLabel;
            }

            // Clearing first keeps repeated redraws from stacking handlers on the same button.
            r1.CButton.onClick.RemoveAllListeners();
            // The copy gives each lambda its own index; the element map id is also fixed now,
            // which is why every binding change is followed by a redraw.
            int tmpI = i;
            r1.CButton.onClick.AddListener(() => OnInputFieldClicked(tmpI, actionElementMapId));
        }

        InputManager.TriggerOnSubTypeChange();
    }

    private void ClearUI()
    {
        for (int i = 0; i < _rows.Count; i++)
        {
            _rows[i].LabNormal.text = _rows[i].LabEnter.text = _rows[i].LabSelect.text = string.Empty;
        }
    }

    #region 初始化面板样式
    private void InitializeUI()
    {
        // Set first so the build runs once per component lifetime.
        _initComplete = true;
        _rows.Clear();
        // Removes any existing children of both groups before rows are built.
        foreach (Transform item in ActionGroupTransform)
        {
            Destroy(item.gameObject);
        }

        foreach (Transform item in FieldGroupTransform)
        {
            Destroy(item.gameObject);
        }

        // 根据给定的属性过滤出需要的操作
        foreach (var action in ReInput.mapping.ActionsInCategory(_category))
        {
            if (_targetBinderGroup.Contains(action.descriptiveName))
            {
                // 轴（正负方向各需要一行）
                if (action.type == InputActionType.Axis)
                {
                    // Axis rows come in order Positive then Negative; without a direction name the
                    // label falls back, for example "Horizontal +" and "Horizontal -", until
                    // OnLangChange replaces it.
                    CreateUIRow(action, AxisRange.Positive, 
                        !string.IsNullOrEmpty(action.positiveDescriptiveName) ? action.positiveDescriptiveName : action.descriptiveName + " +");
                    CreateUIRow(action, AxisRange.Negative, 
                        !string.IsNullOrEmpty(action.negativeDescriptiveName) ? action.negativeDescriptiveName : action.descriptiveName + " -");
                }
                // 按键
                else if (action.type == InputActionType.Button)
                {
                    // Button actions get a single Positive row.
                    CreateUIRow(action, AxisRange.Positive, action.descriptiveName);
                }
            }
        }

        // Bindings are drawn before labels are localized; both need _rows filled.
        RedrawUI();
        OnLangChange();
    }

    private void CreateUIRow(InputAction action, AxisRange actionRange, string label)
    {
        // 创建动作文本
        GameObject textGO = Instantiate(TextPrefab);
        // Labels and buttons go under separate parents in the same order, so the nth label and the
        // nth button belong to the same row.
        textGO.transform.SetParent(ActionGroupTransform);
        // SetParent keeps world space by default, so local scale and position are reset after it.
        textGO.transform.localScale = Vector3.one;
        textGO.transform.localPosition = Vector3.zero;
        textGO.transform.SetAsLastSibling();
        textGO.GetComponent<Text>().text = label;

        // 创建输入按钮
        GameObject buttonGO = Instantiate(ButtonPrefab);
        buttonGO.transform.SetParent(FieldGroupTransform);
        buttonGO.transform.localScale = Vector3.one;
        buttonGO.transform.localPosition = Vector3.zero;
        buttonGO.transform.SetAsLastSibling();

        CustomButton btn = buttonGO.GetComponent<CustomButton>();

        _rows.Add(new Row()
        {
            Lab_ActName = textGO.GetComponent<Text>(),
            Action = action,
            ActionRange = actionRange,
            CButton = btn,
            LabNormal = btn.RelText,
            LabEnter = btn.RelTextOnPEnter,
            LabSelect = btn.RelTextOnChoose,
        });
    }
    #endregion

    #region 按键映射
    private void OnInputFieldClicked(int index, int actionElementMapToReplaceId)
    {
        // Indexes outside _rows are ignored.
        if (index < 0 || index >= _rows.Count) return;

        // Keyboard ; Mouse
        ControllerMap keyboardMap = player.controllers.maps.GetMap(ControllerType.Keyboard, 0, "Default", "Default");
        ControllerMap mouseMap = player.controllers.maps.GetMap(ControllerType.Mouse, 0, "Default", "Default");

        // Picks whichever map holds the element being replaced; it stays null when the id is -1 or
        // found in neither map.
        var controllerMap = keyboardMap.ContainsElementMap(actionElementMapToReplaceId) ? keyboardMap : mouseMap.ContainsElementMap(actionElementMapToReplaceId) ? mouseMap : null;

        // 记录当前index所属的Element
        _replaceTargetMapping = new TargetMapping()
        {
            actionElementMapId = actionElementMapToReplaceId,
            controllerMap = controllerMap
        };
        
        // A second click while a listen is pending only replaces _replaceTargetMapping.
        if (_CoroListening == null)
        {
            WaitInputTip.SetActive(true);
            _CoroListening = StartCoroutine(StartListeningDelayed(index, keyboardMap, mouseMap, actionElementMapToReplaceId));
        }

        // Set on every valid click, even when no new listen starts.
        _ableToQuit = false;
    }

    private IEnumerator StartListeningDelayed(int index, ControllerMap keyboardMap, ControllerMap mouseMap, int actionElementMapToReplaceId)
    {
        WaitInputTip.SetActive(true);
        // All buttons stay non-interactable until HideWaitTip.
        foreach (Row r in _rows) { r.CButton.interactable = false; }
        // Waits 0.1 s of unscaled time before listening.
        while (_passedTime < 0.1f)
        {
            yield return null;
            _passedTime += Time.unscaledDeltaTime;
        }
        _passedTime = 0f;

        // Each context takes the row's action and range, and looks up the element to replace in
        // its own map.
        _inputMapperKeyboard.Start(new InputMapper.Context()
        {
            actionId = _rows[index].Action.id,
            controllerMap = keyboardMap,
            actionRange = _rows[index].ActionRange,
            actionElementMapToReplace = keyboardMap.GetElementMap(actionElementMapToReplaceId)
        });
        _inputMapperMouse.Start(new InputMapper.Context()
        {
            actionId = _rows[index].Action.id,
            controllerMap = mouseMap,
            actionRange = _rows[index].ActionRange,
            actionElementMapToReplace = mouseMap.GetElementMap(actionElementMapToReplaceId)
        });

        // Turns off UI category maps for the length of the listen.
        player.controllers.maps.SetMapsEnabled(false, _uiCategory);
    }

    private void OnInputMapped(InputMapper.InputMappedEventData data)
    {
        // 停止监听
        _inputMapperKeyboard.Stop();
        _inputMapperMouse.Stop();
        // 映射继承
        if (_replaceTargetMapping.controllerMap != null && data.actionElementMap.controllerMap != _replaceTargetMapping.controllerMap)
        {
            _replaceTargetMapping.controllerMap.DeleteElementMap(_replaceTargetMapping.actionElementMapId);
        }

        // 记录修改的动作，后续用来切换显示
        string identifierName = "";
        // Takes the first element map with a non-negative id bound to the mapped action on the map
        // that received the input.
        foreach (ActionElementMap actionElementMap in data.actionElementMap.controllerMap.ElementMapsWithAction(data.actionElementMap.actionId))
        {
            // 跳过无效的映射(id为负)
            if (actionElementMap.id >= 0)
            {
                identifierName = actionElementMap.elementIdentifierName;
                break;
            }
        }
        // 关键对应
        if (InputManager.Ins.ActionMap.ContainsKey(data.actionElementMap.actionDescriptiveName))
        {
            InputManager.Ins.ActionMap[data.actionElementMap.actionDescriptiveName] = identifierName;
        }
        else
        {
            InputManager.Ins.ActionMap.Add(data.actionElementMap.actionDescriptiveName, identifierName);
        }

        // 更新存储
        ReInput.userDataStore.Save();
        // 更新输入表格
        RedrawUI();
    }

    private void OnStopped(InputMapper.StoppedEventData data)
    {
        // Both mappers are stopped after each listen, so this can run more than once; the null
        // check starts one hide coroutine, and isActiveAndEnabled keeps StartCoroutine off an
        // inactive object.
        if (_coroDelyHide == null && isActiveAndEnabled)
        {
            _coroDelyHide = StartCoroutine(DelyHideTip());
        }
        
        // Re-enables the UI maps whether or not the tip is hidden.
        player.controllers.maps.SetMapsEnabled(true, _uiCategory);

    }

    private IEnumerator DelyHideTip()
    {
        // Hides the tip one frame after the stop.
        yield return null;
        HideWaitTip();
    }

    /// <summary>
    /// Clears all listen state: tip, quit flag, listen and hide handles, and button interactivity.
    /// </summary>
    private void HideWaitTip()
    {
        WaitInputTip.SetActive(false);
        _ableToQuit = true;
        _CoroListening = null;
        foreach (Row r in _rows) { r.CButton.interactable = true; }
        _coroDelyHide = null;
    }
    #endregion
    #region 接口实施
    /// <summary>
    /// Bindings are saved as soon as they change, so leaving is always allowed, and the confirm,
    /// give-up and default hooks do nothing here.
    /// </summary>
    public override bool CheckCanDireQuit(bool isExitCheck)
    {
        return true;
    }

    public override void ConfirmChange()
    { }

    public override void GiveUpChange()
    { }

    public override void UseDefValue()
    { }

    public void CloseCurThirdPage()
    { }

    /// <summary>
    /// False while a listen is pending or running.
    /// </summary>
    public override bool AbleToQuitThisPage()
    {
        return _ableToQuit;
    }
    #endregion


    /// <summary>
    /// Which map held the binding being replaced and that binding's element map id; controllerMap
    /// is null when the id was found in neither map.
    /// </summary>
    private struct TargetMapping
    {
        public ControllerMap controllerMap;
        public int actionElementMapId;
    }
}

/*
 * A singleton panel asking whether to resume a level, hidden by scaling its RectTransform to zero
 * rather than deactivating it. Awake sets Ins and wires click and submit on both buttons, so
 * ShowContinueMenu can only be used after Awake has run. Showing scales the panel up and enters it
 * as a UI module; the interface methods then stop camera follow on entry, restore it on leave, and
 * set focus for keyboard-and-mouse or controller. Confirm starts the level, while reject marks the
 * run as not continuable, resets currency and opens the difficulty selection.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class ContinueMenu : MonoBehaviour,IUIModuleSwitcher {

    public CustomButton BtnConfirm;
    public CustomButton BtnReject;
    public Text LabTitle;
    protected RectTransform m_Rect;
    public static ContinueMenu Ins;
    protected void OnLanuChange()
    {
        LabTitle.text=UITextManager.MidSave_ResumeProcess;
        // Chained assignment gives the normal, hover and chosen labels the same text.
        BtnConfirm.RelText.text=BtnConfirm.RelTextOnPEnter.text=BtnConfirm.RelTextOnChoose.text=UITextManager.Confirm;
        BtnReject.RelText.text=BtnReject.RelTextOnPEnter.text=BtnReject.RelTextOnChoose.text=UITextManager.Cancel;
    }
    protected void Awake()
    {
        Ins=this;
        BtnConfirm.OnPointerClickEvent_Confirm+=OnConfirmContinue;
        BtnConfirm.OnSubmitDownEvent+=OnConfirmContinue;
        BtnReject.OnPointerClickEvent_Confirm+=OnRejectContinue;
        BtnReject.OnSubmitDownEvent+=OnRejectContinue;
        m_Rect=GetComponent<RectTransform>();
        // Scaling to zero hides the panel while keeping the GameObject active, so Start still runs
        // and subscribes to language changes.
        m_Rect.localScale=Vector3.zero;
        // Sets the labels once now, before any language-change event arrives.
        OnLanuChange();
    }
    protected void Start()
    {
        UITextManager.Instance.OnLangChangeEvent += OnLanuChange;
    }
    public static void ShowContinueMenu()
    {
        Ins.m_Rect.localScale=Vector3.one;
        UIManager.UIMInstance.EnterNewModule(Ins);
    }
    protected void OnConfirmContinue()
    {
        MainLevelScene.Instance.StartLevel();
        ClosePanel();
    }
    protected void OnRejectContinue()
    {
        // The panel is left first, then the level is marked unable to continue and failed before
        // currency reset and the select panel.
        ClosePanel();
        MainLevelScene.Instance.AbleToContinue = false;
        MainLevelScene.Instance.PlayerDeadThisTime = true;
        CurrencyMng.CurrencyMngIns.ResetCurrencyAfterPlayFail(true,true,false);
        HardLevelSelect.Ins_Selector.ShowSelectPanel();
    }
    protected void ClosePanel()
    {
        UIManager.UIMInstance.LeaveCurModule();
        m_Rect.localScale=Vector3.zero;
    }

    string IUIModuleSwitcher.GetName() => name;
    void IUIModuleSwitcher.OnLeaveThisModule()
    {
        MainLevelScene.Instance.ToggleCameraFollow(true,gameObject);
    }

    void IUIModuleSwitcher.OnEnterThisModule()
    {
        MainLevelScene.Instance.ToggleCameraFollow(false, Ins.gameObject);
        switch(InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                SelectAsKM();
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                SelectAsController();
                break;
        }
    }
    /// <summary>
    /// The activeModule flag is ignored; focus is reset for the controller either way.
    /// </summary>
    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
        SelectAsController();
    }
    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
        SelectAsKM();
    }
    protected void SelectAsKM()
    {
        // Mouse mode clears any selection and shows the virtual cursor.
        StandardInputModule.ClearCurSelectObj();
        VirtualCursorManager.ToggleCursorVisible(true);
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(null);
    }
    protected void SelectAsController()
    {
        StandardInputModule.ClearCurPEnterObj(-1);
        VirtualCursorManager.ToggleCursorVisible(false);
        // Controller mode hides the cursor and focuses the confirm button so directional input has
        // a starting point.
        TotalMMManager.WorkingEventSystem.SetSelectedGameObject(BtnConfirm.gameObject);
    }
}

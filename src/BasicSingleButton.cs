/*
 * Button behaviour built on a Button and a UIEventListener on the same object. InitButton runs in
 * Awake: it hides the hover and chosen overlays and routes each listener event to an ExePFunc_
 * method. Those methods check the Button's interactable flag, then call the matching virtual
 * PointerFunc_ hook. ChangeButtonActionState draws hover (state 1) and chosen (state 2) and keeps
 * IfPointerHasEnter and IfHasBeenChosen in step. Returning the button to the pool clears both
 * states.
 */
using System.Linq.Expressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasicSingleButton : BasicUI
{
    protected Image m_ButtonImage;
    [Header("单个按钮UI")]
    [HideInInspector]
    public Button MyButtonComp;
    [HideInInspector]
    public UIEventListener MyEventListener;
    
    [HideInInspector]
    public bool IfPointerHasEnter;

    [Tooltip("是否可成为光标悬停状态")]
    public bool CanBePEnterState = true;
    [Tooltip("是否可成为被选中状态")]
    public bool CanBeChosenState;
    [HideInInspector]
    public bool IfHasBeenChosen;

    [Tooltip("光标悬停时的Image")]
    public Image ImageOnPEnter;
    [Tooltip("选中时的Image")]
    public Image ImageOnChosen;

    [Tooltip("常规状态下显示的文本")]
    public Text RelText;
    [Tooltip("鼠标进入状态下显示的文本")]
    public Text RelTextOnPEnter;
    [Tooltip("选中状态下显示的文本")]
    public Text RelTextOnChoose;


    [Tooltip("关联的弹出信息框")]
    public BasicPureInfoBoxUI MyPureInfoBox;
    [Tooltip("信息框出现的位置")]
    public RectTransform InfoBoxShowTrans;


    public override void OnSpawned(PathologicalGames.SpawnPool pool)
    {
        base.OnSpawned(pool);
    }
    public override void OnDespawned()
    {
        base.OnDespawned();
        // Clears hover and chosen so a pooled button reappears without stale overlays.
        ClearAllSelectState();
    }

    protected override void Awake()
    {
        base.Awake();
        InitButton();
    }

    public void InitButton()
    {
        // The ExePFunc_ gates read MyButtonComp, so an object with a UIEventListener also needs a
        // Button here.
        MyButtonComp = GetComponent<Button>();
        MyEventListener = GetComponent<UIEventListener>();

        UIType = TypeOfUI.SingleButton;
        m_ButtonImage = GetComponent<Image>();

        if (ImageOnPEnter)
        {
            ImageOnPEnter.gameObject.SetActive(false);
        }

        if (ImageOnChosen)
        {
            ImageOnChosen.gameObject.SetActive(false);
        }

        // Each call subscribes again, so calling InitButton a second time makes every event run
        // its handler twice.
        if (MyEventListener)
        {
            MyEventListener.OnPConfirmButtonClick += ExePFunc_ConfirmButtonClick;
            MyEventListener.OnPCancelButtonClick += ExePFunc_CancelButtonClick;
            MyEventListener.OnPEnter += ExePFunc_PointerEnter;
            MyEventListener.OnPExit += ExePFunc_PointerExit;
            MyEventListener.OnPConfirmButtonDown += ExePFunc_ConfirmButtonDown;
            MyEventListener.OnPConfirmButtonUp += ExePFunc_ConfirmButtonUp;
            MyEventListener.OnPCancelButtonDown += ExePFunc_CancelButtonDown;
            MyEventListener.OnPCancelButtonUp += ExePFunc_CancelButtonUp;
        }
    }

    #region 指针功能修建执行
    //也可调用，但一切高危行为均有
    public virtual void ExePFunc_ConfirmButtonClick()
    {
        if (!MyButtonComp.interactable)
        {
            return;
        }
        PointerFunc_ConfirmButtonClick();
    }
    public virtual void ExePFunc_CancelButtonClick()
    {
        if (!MyButtonComp.interactable)
        {
            return;
        }
        PointerFunc_CancelButtonClick();
    }
    public virtual void ExePFunc_PointerEnter()
    {
        if (!MyButtonComp.interactable)
        {
            return;
        }
        PointerFunc_PEnter();
    }
    public virtual void ExePFunc_PointerExit()
    {
        if (!MyButtonComp.interactable)
        {
            return;
        }
        PointerFunc_PExit();
        //保险起见  点击还原
        ExePFunc_ConfirmButtonUp();
        ExePFunc_CancelButtonUp();
    }
    public virtual void ExePFunc_ConfirmButtonDown()
    {
        if (!MyButtonComp.interactable)
        {
            return;
        }
        PointerFunc_ConfirmButtonDown();
    }
    /// <summary>
    /// Release skips the interactable check, so a press started before the button was disabled
    /// still gets its release.
    /// </summary>
    public virtual void ExePFunc_ConfirmButtonUp()
    {
        PointerFunc_ConfirmButtonUp();
    }
    public virtual void ExePFunc_CancelButtonDown()
    {
        if (!MyButtonComp.interactable)
        {
            return;
        }
        PointerFunc_CancelButtonDown();
    }
    public virtual void ExePFunc_CancelButtonUp()
    {
        PointerFunc_CancelButtonUp();
    }


    //指针 实际操作区          4个确认*4个取消=8
    public virtual void PointerFunc_ConfirmButtonClick()
    {
        // A click clears the hover look, so the button returns to its normal state after being
        // pressed.
        if (CanBePEnterState)
        {
            ChangeButtonActionState(1, false);
        }
    }
    public virtual void PointerFunc_CancelButtonClick()
    {
        if (CanBePEnterState)
        {
            ChangeButtonActionState(1, false);
        }
    }

    public virtual void PointerFunc_PEnter()
    {
        if (CanBePEnterState)
        {
            ChangeButtonActionState(1, true);
        }
    }

    public virtual void PointerFunc_PExit()
    {
        if (CanBePEnterState)
        {
            ChangeButtonActionState(1, false);
        }
    }
    public virtual void PointerFunc_ConfirmButtonDown()
    {

    }
    public virtual void PointerFunc_ConfirmButtonUp()
    {

    }
    public virtual void PointerFunc_CancelButtonDown()
    {

    }
    public virtual void PointerFunc_CancelButtonUp()
    {

    }
    #endregion

    /// <summary>
    /// actionIndex 1 is hover and 2 is chosen; any other value does nothing. A state is drawn only
    /// when its CanBe flag allows it; otherwise the call changes nothing, not even the state flag.
    /// </summary>
    public virtual void ChangeButtonActionState(int actionIndex, bool toggle)
    {
        switch (actionIndex)
        {
            case 1:     //光标选择
                if (CanBePEnterState)
                {
                    if (ImageOnPEnter)
                    {
                        ImageOnPEnter.gameObject.SetActive(toggle);
                    }

                    if (RelTextOnPEnter)
                    {
                        RelTextOnPEnter.gameObject.SetActive(toggle);
                    }

                    IfPointerHasEnter = toggle;
                    break;
                }
                else
                {
                    break;
                }
            case 2:     //选中
                if (CanBeChosenState)
                {
                    if (ImageOnChosen)
                    {
                        ImageOnChosen.gameObject.SetActive(toggle);
                    }

                    if (RelTextOnChoose)
                    {
                        RelTextOnChoose.gameObject.SetActive(toggle);
                    }

                    IfHasBeenChosen = toggle;
                }
                else
                {
                    break;
                }
                break;
            default:
                break;
        }
    }


    /// <summary>
    /// Copies the anchored position value of InfoBoxShowTrans onto the info box, so the two need
    /// the same parent space for the box to land on that marker.
    /// </summary>
    public virtual void ShowRelativeInfoBox()
    {
        MyPureInfoBox.gameObject.SetActive(true);
        MyPureInfoBox.GetComponent<RectTransform>().anchoredPosition = InfoBoxShowTrans.anchoredPosition;
    }
    public virtual void HideRelativeInfoBox()
    {
        MyPureInfoBox.gameObject.SetActive(false);
    }

    /// <summary>
    /// Virtual hook; this base version always returns true.
    /// </summary>
    public virtual bool CheckIfPassClickCondition()
    {
        return true;
    }

    /// <summary>
    /// Turns off both the Button and the listener's click permit, and clears the hover look when
    /// disabling. Without a Button component nothing changes, including the listener.
    /// </summary>
    public virtual void ToggleInteractPermit(bool toggle)
    {
        if (MyButtonComp == null)
        {
            return;
        }
        MyButtonComp.interactable = toggle;
        if (MyEventListener)
        {
            MyEventListener.ClickPermit = toggle;
            if (!toggle)
            {
                ChangeButtonActionState(1, false);
            }
        }
    }

    /// <summary>
    /// 取消只是不执行点击逻辑
    /// </summary>
    /// <param name="toggle"></param>
    public virtual void ToggleClickPermission(bool toggle)
    {
        // Unlike ToggleInteractPermit, this leaves the Button's interactable flag alone, so the
        // hover and press gates in the ExePFunc_ methods still pass.
        if (MyEventListener)
        {
            MyEventListener.ClickPermit = toggle;
            if (!toggle)
            {
                ChangeButtonActionState(1, false);
            }
        }
    }

    public virtual void ClearAllSelectState()
    {
        ChangeButtonActionState(1, false);
        ChangeButtonActionState(2, false);
    }

    public virtual void ChangeButtonImageFromResource(string spritePath)
    {
        // Resources.Load returns null for a missing path, which leaves the image with no sprite.
        Sprite sprite = Resources.Load<Sprite>(spritePath);
        m_ButtonImage.sprite = sprite;
    }
}

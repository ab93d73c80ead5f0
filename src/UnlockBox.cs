/*
 * A button that unlocks an item when confirm is held down. A press starts a coroutine that waits
 * HoldTriggerTime and then calls PointerFunc_ConfirmButtonDown every frame. That method adds
 * unscaled time toward HoldKeyTimeForUnlock and reports the fraction to the IUnlockFunction
 * manager. At full time it spends HammondEmblem currency and marks the box Unlocked. Releasing
 * runs PointerFunc_ConfirmButtonUp, which stops the coroutine and resets progress. m_ClickFromHere
 * gates progress, and m_IsInTimeBreak blocks progress for m_TimeBreak seconds after an unlock.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UnlockBox : CustomButton, ICancelHandler
{
    public enum StateOfUnlock {
        Locked,
        Unlocked
    }

    #region 参数
    /// <summary>
    /// Progress starts only after this delay, so a full unlock takes HoldTriggerTime plus
    /// HoldKeyTimeForUnlock, which is 0.25 + 0.5 = 0.75 s by default.
    /// </summary>
    [Tooltip("按下多久后判定进入长按状态")]
    public float HoldTriggerTime = .25f;

    #region UI参数
    [Tooltip("关联ID")]
    public int RelID;
    [Tooltip("基础显示图片（不会被进行显隐操作）")]
    public Image BaseImage;
    [Tooltip("锁定状态图片")]
    public Image LockedImage;
    [Tooltip("按键交互是否受解锁状况影响")]
    public bool InterEffectByLockState = true;
    #endregion

    #region 交互参数
    [Tooltip("解锁动画")]
    public BoxUIAnimEvent UnlockingAnim;
    [HideInInspector]
    public int UnlockCost = 10;

    [Tooltip("长按解锁时长")]
    public float HoldKeyTimeForUnlock = .5f;

    /// <summary>
    /// Seconds that TimeBreak keeps m_IsInTimeBreak set after an unlock, which blocks new progress
    /// while the key is still held.
    /// </summary>
    protected float m_TimeBreak = .5f;
    #endregion
    #endregion

    #region 变量
    protected Coroutine m_SubmitHoldCoro;
    protected Coroutine m_CancelHoldCoro;
    protected Coroutine m_CurTimer;
    protected bool m_IsHold;
    protected IUnlockFunction m_UnlockManager;

    public StateOfUnlock UnlockState = StateOfUnlock.Locked;
    /// <summary>
    /// Unscaled seconds of progress added by PointerFunc_ConfirmButtonDown. It is clamped at
    /// HoldKeyTimeForUnlock and reset to 0 by either button-up method and by OnDisable.
    /// </summary>
    protected float m_HoldActionPassedTime = 0f;
    /// <summary>
    /// Set by a click on this box and cleared by PointerFunc_PExit or OnDisable. Progress needs
    /// this flag, so a press that did not click this box makes no progress here.
    /// </summary>
    protected bool m_ClickFromHere = false;
    protected bool m_IsInTimeBreak = false;

    protected Coroutine m_TimeBreakCoro;
    protected SoundEffectObj m_UnlockSE;
    private float _passedHoldTime;
    #endregion

    public void OnDespawned()
    {
        UnlockingAnim.gameObject.SetActive(false);

        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
    }

    /// <summary> 初始化解锁盒 </summary>
    public void InitBox(int boxID, Sprite baseImg, IUnlockFunction unlockManager, int unlockCost) {
        RelID = boxID;
        BaseImage.sprite = baseImg;
        m_UnlockManager = unlockManager;
        UnlockCost = unlockCost;
    }

    /// <summary> 设置显示解锁状态图片 </summary>
    public void SetLockState(StateOfUnlock state) {
        UnlockState = state;
        switch (state) {
            case StateOfUnlock.Locked:
                if (LockedImage) {
                    LockedImage.gameObject.SetActive(true);
                }
                break;
            case StateOfUnlock.Unlocked:
                if (LockedImage) {
                    LockedImage.gameObject.SetActive(false);
                }
                break;
        }
    }

    protected virtual void UnlockIt()
    {
        // Currency is spent and the state set before the manager is told.
        // PointerFunc_ConfirmButtonUp at the end stops the hold coroutine, resets progress to 0
        // and stops the hold sound.
        CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.HammondEmblem, UnlockCost);
        SetLockState(StateOfUnlock.Unlocked);
        UnlockingAnim.gameObject.SetActive(true);
        UnlockingAnim.OnRecycleEvent += () => {
            UnlockingAnim.gameObject.SetActive(false);
            UnlockingAnim.ClearRecycleEvent();
        };
        m_UnlockManager.UnlockIt(this);
        PointerFunc_ConfirmButtonUp();
    }

    #region 交互相关
    #region 鼠标交互
    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);

        // -1 and -2 are Unity's left and right mouse pointer ids. Left starts the confirm hold and
        // right starts the cancel hold; any other id only logs an error. The null checks stop a
        // second press from starting a duplicate coroutine.
        if (eventData.pointerId == -1) {
            if (m_SubmitHoldCoro == null) {
                m_SubmitHoldCoro = StartCoroutine(SubmitStart());
            }
        }
        else if (eventData.pointerId == -2) {
            if (m_CancelHoldCoro == null) {
                m_CancelHoldCoro = StartCoroutine(CancelStart());
            }
        }
        else {

            Debug.LogError(" FIND UNDEFIND POINTER INPUT ");
        }
    }

    public override void OnSubmit(BaseEventData eventData) {
        base.OnSubmit(eventData);
        if (m_SubmitHoldCoro == null) {
            m_SubmitHoldCoro = StartCoroutine(SubmitStart());
        }
    }

    void ICancelHandler.OnCancel(BaseEventData eventData)
    {
        // With keyboard and mouse, a cancel hold starts only from the right button in
        // OnPointerDown.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse) {
            return;
        }
        if (m_CancelHoldCoro == null)
        {
            m_CancelHoldCoro = StartCoroutine(CancelStart());
        }
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        // Any release that is not the left button ends the cancel hold.
        if (eventData.pointerId == -1) {
            PointerFunc_ConfirmButtonUp();
        }
        else {

            PointerFunc_CancelButtonUp();
        }
    }

    public override void Select()
    {
        // With keyboard and mouse, navigation selection is ignored, and hover goes through
        // OnPointerEnter and OnPointerExit instead.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse) {
            return;
        }
        base.Select();
        PointerFunc_PEnter();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse) {
            return;
        }
        base.OnSelect(eventData);
        PointerFunc_PEnter();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.KeyboardAndMouse) {
            return;
        }
        base.OnDeselect(eventData);
        PointerFunc_PExit();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);
        PointerFunc_PEnter();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);
        PointerFunc_PExit();
    }
    #endregion

    /// <summary>
    /// Marks the click, waits HoldTriggerTime of unscaled time, and then calls
    /// PointerFunc_ConfirmButtonDown once per frame until a controller Submit release.
    /// </summary>
    protected virtual IEnumerator SubmitStart()
    {
        PointerFunc_ConfirmButtonClick();

        _passedHoldTime = 0f;
        while (_passedHoldTime < HoldTriggerTime) {


            if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller
                && InputManager.GetButtonUp("Submit"))
            {
                PointerFunc_ConfirmButtonUp();
                break;
            }

            _passedHoldTime += Time.unscaledDeltaTime;
            yield return null;
        }

        // The progress sound plays only when a hold can progress. On a shortage,
        // CheckIfEnoughCurrency(true) shows a tip and calls PointerFunc_ConfirmButtonUp, which
        // stops this coroutine.
        if (!m_IsInTimeBreak && m_ClickFromHere && InterEffectByLockState && UnlockState == StateOfUnlock.Locked
            && CheckIfEnoughCurrency(true)) {

            m_UnlockSE = AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.UIProcessBar);
        }

        // With keyboard and mouse this condition never ends the loop, so it runs until
        // PointerFunc_ConfirmButtonUp or OnDisable stops the coroutine.
        do
        {
            yield return null;
            PointerFunc_ConfirmButtonDown();
        } while (InputManager.Ins.InputEquipmentType != InputManager.TypeOfInputEquipment.Controller
               || !InputManager.GetButtonUp("Submit"));
        
        PointerFunc_ConfirmButtonUp();
        m_SubmitHoldCoro = null;
    }

    /// <summary>
    /// Mirrors SubmitStart for Cancel. PointerFunc_CancelButtonDown has an empty body here, so
    /// after the delay this only waits for release.
    /// </summary>
    protected virtual IEnumerator CancelStart()
    {
        PointerFunc_CancelButtonClick();

        _passedHoldTime = 0f;
        while (_passedHoldTime < HoldTriggerTime)
        {


            if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller
                && InputManager.GetButtonUp("Cancel"))
            {
                PointerFunc_CancelButtonUp();
                break;
            }

            _passedHoldTime += Time.unscaledDeltaTime;
            yield return null;
        }

        do
        {
            yield return null;
            PointerFunc_CancelButtonDown();
        } while (InputManager.Ins.InputEquipmentType != InputManager.TypeOfInputEquipment.Controller
            || !InputManager.GetButtonUp("Cancel"));

        PointerFunc_CancelButtonUp();
        m_CancelHoldCoro = null;
    }

    #region 外部调用控制
    public virtual void PointerFunc_ConfirmButtonClick()
    {
        m_ClickFromHere = true;
    }

    public virtual void PointerFunc_CancelButtonClick()
    {
        m_ClickFromHere = true;
    }

    /// <summary>
    /// Each guard returns with no progress in one of these cases: during the post-unlock break,
    /// without a click here, on a gated unlocked box, once progress is full, or when currency is
    /// short.
    /// </summary>
    public virtual void PointerFunc_ConfirmButtonDown()
    {
        if (m_IsInTimeBreak) return;
        if (!m_ClickFromHere) return;
        if (InterEffectByLockState && UnlockState == StateOfUnlock.Unlocked) return;
        if (m_HoldActionPassedTime >= HoldKeyTimeForUnlock) return;
        if(!CheckIfEnoughCurrency(true)) return;
        
        // Switching the input device is blocked while a hold makes progress, and
        // PointerFunc_ConfirmButtonUp turns it back on.
        InputManager.AbleToChangeInputGearType = false;

        m_HoldActionPassedTime += Time.unscaledDeltaTime;
        // Worked example with HoldKeyTimeForUnlock at 0.5 and 60 fps: each call adds about 0.0167
        // s, so 0.5 is reported after 15 frames and the unlock fires on the 30th.
        m_UnlockManager.UpdateUnlockProcess(m_HoldActionPassedTime / HoldKeyTimeForUnlock);

        if (m_HoldActionPassedTime >= HoldKeyTimeForUnlock) {
            m_HoldActionPassedTime = HoldKeyTimeForUnlock;
            UnlockIt();

            // TimeBreak starts after UnlockIt, so the m_IsInTimeBreak it sets survives the reset
            // done inside UnlockIt's call to PointerFunc_ConfirmButtonUp.
            if (m_TimeBreakCoro == null) {
                m_TimeBreakCoro = StartCoroutine(TimeBreak());
            }
        }
    }

    public virtual void PointerFunc_ConfirmButtonUp()
    {
        if (m_SubmitHoldCoro != null) {
            StopCoroutine(m_SubmitHoldCoro);
            m_SubmitHoldCoro = null;
        }
        m_HoldActionPassedTime = 0f;
        m_UnlockManager.UpdateUnlockProcess(0f);
        m_IsInTimeBreak = false;

        if (m_UnlockSE) {
            m_UnlockSE.StopAndDespawnSFX();
            m_UnlockSE = null;
        }
        InputManager.AbleToChangeInputGearType = true;
    }

    public virtual void PointerFunc_CancelButtonUp()
    {
        if (m_CancelHoldCoro != null)
        {
            StopCoroutine(m_CancelHoldCoro);
            m_CancelHoldCoro = null;
        }

        m_HoldActionPassedTime = 0f;
        m_UnlockManager.UpdateUnlockProcess(0f);
        m_IsInTimeBreak = false;
    }

    public virtual void PointerFunc_CancelButtonDown()
    {
    }

    public virtual void PointerFunc_PEnter()
    {
        m_UnlockManager.OnPEnter(this);
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, true);
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
    }

    /// <summary>
    /// Clears both manager progress values and m_ClickFromHere. Without that flag,
    /// PointerFunc_ConfirmButtonDown makes no further progress until the box is clicked again.
    /// </summary>
    public virtual void PointerFunc_PExit()
    {
        m_UnlockManager.OnPExit(this);
        m_UnlockManager.UpdateLockProcess(0f);
        m_UnlockManager.UpdateUnlockProcess(0f);
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
        m_ClickFromHere = false;
    }
    #endregion
    #endregion


    #region 内部工具
    /// <summary>
    /// With displayTip set, a shortage shows the NoEnoughCash tip and ends the current press
    /// through PointerFunc_ConfirmButtonUp before returning false.
    /// </summary>
    protected bool CheckIfEnoughCurrency(bool displayTip)
    {
        bool judge = CurrencyMng.CurrencyMngIns.CheckHasEnoughCurreny(CurrencyMng.TypeOfCurrency.HammondEmblem, UnlockCost);

        if (displayTip && !judge) {
            UIManager.UIMInstance.ShowCustomTip(UITextManager.NoEnoughCash);
            PointerFunc_ConfirmButtonUp();
        }

        return judge;
    }

    protected IEnumerator TimeBreak() {
        m_IsInTimeBreak = true;
        // WaitForSeconds uses scaled time, unlike the hold timers, which use unscaled time.
        yield return new WaitForSeconds(m_TimeBreak);
        m_IsInTimeBreak = false;
        m_TimeBreakCoro = null;
    }
    #endregion

    /// <summary>
    /// Stops every coroutine and clears the flags and progress, so a re-enabled box starts with no
    /// hold, break or pending click.
    /// </summary>
    protected override void OnDisable()
    {
        m_ClickFromHere = false;
        m_IsInTimeBreak = false;

        if (m_TimeBreakCoro != null) {
            StopCoroutine(m_TimeBreakCoro);
            m_TimeBreakCoro = null;
        }
        UnlockingAnim.gameObject.SetActive(false);
        if (m_SubmitHoldCoro != null)
        {
            StopCoroutine(m_SubmitHoldCoro);
            m_SubmitHoldCoro = null;
        }

        if (m_CancelHoldCoro != null)
        {
            StopCoroutine(m_CancelHoldCoro);
            m_CancelHoldCoro = null;
        }

        m_HoldActionPassedTime = 0f;
    }
}

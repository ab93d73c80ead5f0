/*
 * A style cell for an unlock panel: holding confirm on a locked cell fills an unlock timer and,
 * once HoldKeyTimeForUnlock is reached with enough HammondEmblem, spends UnlockCost and reports
 * the unlock to the IStyleUnlock manager, while confirming an unlocked cell asks that manager to
 * make it the working style. A left mouse press and Submit both start SubmitStart, which calls the
 * click hook, waits HoldTriggerTime, then calls the down hook every frame. Pointer up or a
 * controller Submit release calls the up hook, which stops that coroutine and resets progress,
 * sound and the manager's bar. InitBox must run first, since most handlers call the manager it
 * sets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class BtnStyleUpgrade : CustomButton_TMPText, ICancelHandler
{
    public enum StateOfUnlock
    {
        Locked,
        Unlocked
    }

    [Tooltip("关联ID")] public int RelID;
    [HideInInspector] public string StrID;
    [Tooltip("风格图标")] public Image Img_Icon;
    [Tooltip("锁定状态图片")] public GameObject Img_Locked;
    [Tooltip("生效图标")] public GameObject WorkingEffect;
    /// <summary>
    /// Seconds of unscaled time SubmitStart waits after the click before per-frame hold handling
    /// begins; HoldKeyTimeForUnlock below is the further hold needed to fill the unlock bar.
    /// </summary>
    [Tooltip("按下多久后判定进入长按状态")] public float HoldTriggerTime = 0.25f;
    [Tooltip("长按解锁时长")] public float HoldKeyTimeForUnlock = 0.5f;

    /// <summary>
    /// Overwritten by InitBox; compared with and then spent from the HammondEmblem balance.
    /// </summary>
    [HideInInspector] public int UnlockCost = 10;

    public GamePlayEnhancement RelLevelEnhacement { get; protected set; }
    protected Coroutine m_SubmitHoldCoro;
    protected Coroutine m_CancelHoldCoro;
    protected Coroutine m_CurTimer;
    protected bool m_IsHold;
    /// <summary>
    /// Length in seconds of the TimeBreak pause after an unlock, during which ConfirmButtonDown
    /// ignores the held key.
    /// </summary>
    protected float m_TimeBreak = 0.5f;
    protected IStyleUnlock m_UnlockManager;
    public StateOfUnlock UnlockState;
    /// <summary>
    /// Unscaled seconds accumulated toward HoldKeyTimeForUnlock; zeroed on every release and on
    /// disable.
    /// </summary>
    protected float HoldActionPassedTime;
    /// <summary>
    /// Set only by a click on this cell and cleared when the pointer or selection leaves, so a hold
    /// begun elsewhere cannot unlock this cell.
    /// </summary>
    protected bool m_ClickFromHere;
    protected bool m_IsInTimeBreak;
    protected Coroutine m_TimeBreakCoro;

    protected bool m_UnlockComplete;
    public bool UnlockComplete { get { return m_UnlockComplete; } }

    public bool WorkingType;

    protected SoundEffectObj m_SpawnedUnlockSE;

    private float _passedHoldTime;

    protected override void Awake()
    {
        base.Awake();
        // The cell starts with neither the chosen nor the hover look shown.
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
        ChangeButtonState(TARGET_STATE.ON_ENTER, false);
    }

    public void OnDespawned()
    {
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
    }

    public void InitBox(string _strID, IStyleUnlock _unlockManager, int _unlockCost, Sprite _icon)
    {
        // int.Parse throws a FormatException for a non-numeric ID; StrID keeps the text form used
        // for the resource path and the icon lookup.
        RelID = int.Parse(_strID);
        StrID = _strID.ToString();
        m_UnlockManager = _unlockManager;
        UnlockCost = _unlockCost;

        Img_Icon.sprite = _icon;
        WorkingEffect.SetActive(false);
        Img_Locked.SetActive(true);

        // RelLevelEnhacement stays null until this asynchronous load completes, so it can still be
        // null shortly after InitBox returns.
        var hold = Resources.LoadAsync<GameObject>(TechUpgradeManager.TechUpgradeManagerIns.CommonLEPath + StrID);
        hold.completed += delegate (AsyncOperation param)
        {
            RelLevelEnhacement = (hold.asset as GameObject).GetComponent<GamePlayEnhancement>();
        };
    }

    public void SetLockState(StateOfUnlock state)
    {
        UnlockState = state;
        switch (state)
        {
            case StateOfUnlock.Locked:
                if (Img_Locked)
                    Img_Locked.gameObject.SetActive(true);
                break;
            case StateOfUnlock.Unlocked:
                if (Img_Locked)
                    Img_Locked.gameObject.SetActive(false);
                break;
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        // In Unity's pointer events -1 is the left mouse button and -2 the right; a left press
        // starts the hold coroutine unless one is already running, a right press goes to the
        // cancel hooks, and any other pointer only logs an error.
        if (eventData.pointerId == -1)
        {
            if(m_SubmitHoldCoro == null)
            {
                m_SubmitHoldCoro = StartCoroutine(SubmitStart());
            }
        }
        else if (eventData.pointerId == -2)
        {
            PointerFunc_CancelButtonClick();
            PointerFunc_CancelButtonDown();
        }
        else
        {
            Debug.LogError(" FIND UNDEFIND POINTER INPUT ");
        }
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);
        if (m_SubmitHoldCoro == null)
        {
            m_SubmitHoldCoro = StartCoroutine(SubmitStart());
        }
    }

    void ICancelHandler.OnCancel(BaseEventData eventData)
    {
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        // A left release ends the confirm hold; any other pointer release ends the cancel path,
        // which also resets progress and tells the manager CancelBtnUp.
        if (eventData.pointerId == -1)
        {
            PointerFunc_ConfirmButtonUp();
        }
        else
        {
            PointerFunc_CancelButtonUp();
        }

    }

    public override void Select()
    {
        // Selection events are ignored while no input equipment type is active; pointer enter and
        // exit below have no such check.
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.None)
            return;
        base.Select();
        PointerFunc_PEnter();
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.None)
            return;
        base.OnSelect(eventData);
        PointerFunc_PEnter();
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.None)
            return;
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

    protected IEnumerator SubmitStart()
    {
        // Locked cells wait 0.1 s of scaled time before the click hook; unlocked cells run it at
        // once, so a click switches the working style immediately.
        if(UnlockState == StateOfUnlock.Locked)
        {
            yield return new WaitForSeconds(0.1f);
        }
        PointerFunc_ConfirmButtonClick();
        _passedHoldTime = 0;
        // Trigger phase: with a controller, releasing Submit within HoldTriggerTime (0.25 s by
        // default) ends the press as a plain click through ConfirmButtonUp; a mouse release is
        // handled by OnPointerUp instead.
        while (_passedHoldTime < HoldTriggerTime)
        {
            if(InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
            {
                if (InputManager.GetButtonUp("Submit"))
                {
                    PointerFunc_ConfirmButtonUp();
                    break;
                }
            }
            _passedHoldTime += Time.unscaledDeltaTime;
            yield return null;
        }
        // Hold phase, once per frame: a locked cell spawns the unlock sound once and keeps it so
        // ConfirmButtonUp can stop it, an unlocked cell requests the ActiveStyle sound, and
        // ConfirmButtonDown advances the timer. With a mouse the loop condition never ends it;
        // only StopCoroutine from ConfirmButtonUp or OnDisable does.
        do
        {
            yield return null;
            if (UnlockState == StateOfUnlock.Locked)
            {
                if (!m_SpawnedUnlockSE)
                    m_SpawnedUnlockSE = AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.InstallTechUp);
            }
            else
            {
                AudioManager.PlaySoundEffectWithoutSameParam(AudioManager.AudioData.ActiveStyle);
            }
            PointerFunc_ConfirmButtonDown();
        } while (InputManager.Ins.InputEquipmentType != InputManager.TypeOfInputEquipment.Controller || !InputManager.GetButtonUp("Submit"));
        PointerFunc_ConfirmButtonUp();
    }

    /// <summary>
    /// Same two phases as SubmitStart for the Cancel button, without sounds; its hold phase calls
    /// CancelButtonDown, which does nothing in this class.
    /// </summary>
    protected IEnumerator CancelStart()
    {
        PointerFunc_CancelButtonClick();
        _passedHoldTime = 0;
        while (_passedHoldTime < HoldTriggerTime)
        {
            if (InputManager.Ins.InputEquipmentType == InputManager.TypeOfInputEquipment.Controller)
            {
                if (InputManager.GetButtonUp("Cancel"))
                {
                    PointerFunc_CancelButtonUp();
                    break;
                }
            }
            _passedHoldTime += Time.unscaledDeltaTime;
            yield return null;
        }
        do
        {
            yield return null;
            PointerFunc_CancelButtonDown();
        } while (InputManager.Ins.InputEquipmentType != InputManager.TypeOfInputEquipment.Controller || !InputManager.GetButtonUp("Cancel"));
        PointerFunc_CancelButtonUp();
    }

    public virtual void PointerFunc_ConfirmButtonClick()
    {
        // Marks this cell as the origin of the press; a completed, unlocked cell is made the
        // working style here, so unlocked cells act on click rather than on hold.
        m_ClickFromHere = true;
        if (UnlockComplete && UnlockState != StateOfUnlock.Locked)
        {
            m_UnlockManager.ChangeWorkingStyle(this);
        }
    }

    public virtual void PointerFunc_CancelButtonClick()
    {
        m_ClickFromHere = true;
    }


    public virtual void PointerFunc_ConfirmButtonDown()
    {
        // No progress during the post-unlock pause, for presses that did not start here, for cells
        // already unlocked, or once the timer is full.
        if (m_IsInTimeBreak)
            return;
        if (!m_ClickFromHere)
            return;
        if (UnlockComplete && UnlockState != StateOfUnlock.Locked)
            return;

        if (HoldActionPassedTime >= HoldKeyTimeForUnlock)
        {
            return;
        }

        // With too little currency this shows a tip and calls ConfirmButtonUp, so progress drops
        // back to zero instead of pausing.
        if (!CheckIfEnoughCurrency(true))
            return;

        // Example: HoldKeyTimeForUnlock 0.5 at 60 fps adds about 0.0167 s per frame, so the
        // manager receives 0.5 after 15 frames and the unlock fires near frame 30; unscaled time
        // keeps it running while game time is paused.
        HoldActionPassedTime += Time.unscaledDeltaTime;
        if (UnlockState == StateOfUnlock.Locked)
        {
            m_UnlockManager.UpdateUnlockProcess(HoldActionPassedTime / HoldKeyTimeForUnlock);
        }

        if (HoldActionPassedTime >= HoldKeyTimeForUnlock)
        {
            // Clamped so the ratio never exceeds 1; TimeBreak is started after Unlock because
            // Unlock calls ConfirmButtonUp, which clears m_IsInTimeBreak.
            HoldActionPassedTime = HoldKeyTimeForUnlock;
            Unlock();
            if (m_TimeBreakCoro == null)
            {
                m_TimeBreakCoro = StartCoroutine(TimeBreak());
            }
        }
    }

    public virtual void PointerFunc_ConfirmButtonUp()
    {
        // Stops the hold coroutine first so it cannot call ConfirmButtonDown again for this press,
        // then zeroes progress on this cell and on the manager's bar.
        if (m_SubmitHoldCoro != null)
        {
            StopCoroutine(m_SubmitHoldCoro);
            m_SubmitHoldCoro = null;
        }
        HoldActionPassedTime = 0;
        m_UnlockManager.UpdateUnlockProcess(0);
        m_UnlockManager.ConfirmBtnUp();
        m_IsInTimeBreak = false;
        if (m_SpawnedUnlockSE != null)
        {
            m_SpawnedUnlockSE.StopAndDespawnSFX();
            m_SpawnedUnlockSE = null;
        }
    }


    public virtual void PointerFunc_CancelButtonUp()
    {
        if (m_CancelHoldCoro != null)
        {
            StopCoroutine(m_CancelHoldCoro);
            m_CancelHoldCoro = null;
        }
        HoldActionPassedTime = 0;
        m_UnlockManager.UpdateUnlockProcess(0);
        m_UnlockManager.CancelBtnUp();
        m_IsInTimeBreak = false;
        if (m_SpawnedUnlockSE != null)
        {
            m_SpawnedUnlockSE.StopAndDespawnSFX();
            m_SpawnedUnlockSE = null;
        }

    }

    public virtual void PointerFunc_CancelButtonDown() { }

    public virtual void PointerFunc_PEnter()
    {
        m_UnlockManager.OnPEnter(this);
        AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonUIEnter);
    }

    public virtual void PointerFunc_PExit()
    {
        m_UnlockManager.OnPExit(this);
        // Leaving drops the chosen look and the press origin, so a held key stops adding progress
        // once the pointer or selection moves off.
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
        m_ClickFromHere = false;
    }

    protected bool CheckIfEnoughCurrency(bool displayTip)
    {
        bool canUnlock = CurrencyMng.CurrencyMngIns.CheckHasEnoughCurreny(CurrencyMng.TypeOfCurrency.HammondEmblem, UnlockCost);
        // With displayTip true a shortfall shows the tip and resets the press; with false the
        // check only reports.
        if (displayTip)
        {
            if (!canUnlock)
            {
                UIManager.UIMInstance.ShowCustomTip(UITextManager.NoEnoughCash);
                PointerFunc_ConfirmButtonUp(); //不计入计时
            }
        }
        return canUnlock;
    }

    protected IEnumerator TimeBreak()
    {
        // Blocks ConfirmButtonDown for m_TimeBreak seconds of scaled time; clearing
        // m_TimeBreakCoro at the end lets the next unlock start a new pause.
        m_IsInTimeBreak = true;
        yield return new WaitForSeconds(m_TimeBreak);
        m_IsInTimeBreak = false;
        m_TimeBreakCoro = null;
    }

    protected override void OnDisable()
    {
        // Drops press state and stops all three coroutines so a cell disabled in the middle of a
        // hold starts its next press from zero.
        m_ClickFromHere = false;
        m_IsInTimeBreak = false;
        if (m_TimeBreakCoro != null)
        {
            StopCoroutine(m_TimeBreakCoro);
            m_TimeBreakCoro = null;
        }
        if(m_SubmitHoldCoro != null)
        {
            StopCoroutine(m_SubmitHoldCoro);
            m_SubmitHoldCoro = null;
        }
        if (m_CancelHoldCoro != null)
        {
            StopCoroutine(m_CancelHoldCoro);
            m_CancelHoldCoro = null;
        }
        HoldActionPassedTime = 0;
    }

    public void CancelWorking()
    {
        WorkingEffect.SetActive(false);
    }

    public void EnterWorking()
    { 
        WorkingEffect.SetActive(true);
    }

    protected void Unlock()
    {
        // Spends the cost, reports the unlock, resets the press, then switches to the unlocked
        // icon and state; the balance was checked in ConfirmButtonDown on the same frame.
        CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.HammondEmblem, UnlockCost);
        m_UnlockManager.UnlockIt(this);
        PointerFunc_ConfirmButtonUp();
        OnUnlockComplete();
    }


    /// <summary>
    /// Unlocks through the manager without spending currency or touching press state.
    /// </summary>
    public void DirectUnlock()
    {
        m_UnlockManager.UnlockIt(this);
        OnUnlockComplete();
    }

    public void OnUnlockComplete()
    {
        m_UnlockComplete = true;
        // Replaces the icon with the one IconManager returns for StrID and hides the lock overlay;
        // nothing here clears UnlockComplete once it is set.
        Img_Icon.sprite = IconManager.GetStyleIcon(StrID, false);
        SetLockState(StateOfUnlock.Unlocked);
    }
}

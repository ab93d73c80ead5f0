/*
 * Hides the owning avatar and later shows it again, with optional enter and exit effects and
 * sounds. ExecuteAction starts hiding over TimeForEnterHide, raises OnHideCompleteEvent after that
 * delay and cancels the owner's other actions. FailureAction reveals over TimeForExitHide and
 * raises OnShowCompleteEvent afterwards, while SuspendAction reveals at once and raises it
 * immediately. Each completion event is set to null after it fires, and ExecuteAction subscribes
 * the handlers again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 设计示例行为，隐身
/// </summary>
public class AbActAvaHideSelf : BasicAbAction
{ // WARNING 该行为需要配合PropertyConfig相应行为使用，否则`隐身`时间一过将重新显示
    [Header("隐身")] [Tooltip("进入隐身时的特效（若需要）")]
    public GameObject EnterHideEffectPre;

    [Tooltip("进入隐身时音效（若有）")]
    public GameObject EnterHideSFXPre;

    [Tooltip("进入所需 时长")]
    public float TimeForEnterHide;

    [Tooltip("离开隐身时的特效（若需要）")]
    public GameObject ExitHideEffectPre;

    [Tooltip("离开隐身时音效（若有）")]
    public GameObject ExitHideSFXPre;

    [Tooltip("离开所需 时长")]
    public float TimeForExitHide;

    public event OnHideCompleteDelegate OnHideCompleteEvent;
    public event OnShowCompleteDelegate OnShowCompleteEvent;


    protected override void ExecuteAction()
    {
        if (MyEnemy)
        {
            // Stops any hit flash on an enemy owner before hiding begins.
            MyEnemy.CancleColorFlashOnHited();
        }
        // Re-added on each run because the wait coroutines set these events to null after invoking
        // them.
        OnHideCompleteEvent += OnHideComplete;
        OnShowCompleteEvent += OnShowComplete;
        if (EnterHideEffectPre)
        {
            SpawnEffectAtSpecPos(EnterHideEffectPre, MyAvaOwner.transform.position,
                TypeOfEffectRenderSort.CoverOwner);
        }

        if (EnterHideSFXPre)
        {
            AudioManager.PlaySoundEffectWithOverride(EnterHideSFXPre, MyAvaOwner.transform.position);
        }

        MyAvaOwner.HideCharacter(TimeForEnterHide);
        // Waits the same TimeForEnterHide that was passed to HideCharacter, so the event fires
        // when the hide transition ends.
        StartCoroutine(WaitForHideComplete());


        // 其他联动处理
        MyAvaOwner.FailAllActKeepRelateWithMe(); // 取消自身所有行为
    }

    public override void FailureAction()
    {
        if (ExitHideEffectPre)
        {
            SpawnEffectAtSpecPos(ExitHideEffectPre, MyAvaOwner.transform.position,
                TypeOfEffectRenderSort.CoverOwner);
        }

        if (ExitHideSFXPre)
        {
            AudioManager.PlaySoundEffectWithOverride(ExitHideSFXPre, MyAvaOwner.transform.position);
        }
        MyAvaOwner.ShowCharacter(TimeForExitHide);
        StartCoroutine(WaitForShowComplete());
    }


    public override void SuspendAction()
    {
        if (ExitHideEffectPre)
        {
            SpawnEffectAtSpecPos(ExitHideEffectPre, MyAvaOwner.transform.position,
                TypeOfEffectRenderSort.CoverOwner);
        }

        if (ExitHideSFXPre)
        {
            AudioManager.PlaySoundEffectWithOverride(ExitHideSFXPre, MyAvaOwner.transform.position);
        }

        // A zero duration makes the owner visible at once, which is why the show event is raised
        // here without a wait.
        MyAvaOwner.ShowCharacter(0f);
        if (OnShowCompleteEvent != null)
        {
            OnShowCompleteEvent.Invoke();
            OnShowCompleteEvent = null;
        }
    }


    protected virtual IEnumerator WaitForHideComplete()
    {
        yield return new WaitForSeconds(TimeForEnterHide);
        if (OnHideCompleteEvent != null)
        {
            OnHideCompleteEvent.Invoke();
            OnHideCompleteEvent = null;
        }
    }


    protected virtual IEnumerator WaitForShowComplete()
    {
        yield return new WaitForSeconds(TimeForExitHide);
        if (OnShowCompleteEvent != null)
        {
            OnShowCompleteEvent.Invoke();
            OnShowCompleteEvent = null;
        }
    }


    protected void OnHideComplete()
    {
    }


    protected void OnShowComplete()
    {
    }


    public delegate void OnHideCompleteDelegate();


    public delegate void OnShowCompleteDelegate();
}

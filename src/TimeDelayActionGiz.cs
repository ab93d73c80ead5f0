/*
 * A breakable gizmo that, once spawned, binds its passive ability to its owner and after DelayTime
 * either sets an animator bool or fires the ability and breaks itself; in the animator path the
 * ability fires from SpecialAnimAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 延迟一段时间后执行技能,起始使用即可执行
/// </summary>
public class TimeDelayActionGiz : BreakAbleGizmos
{
    /// <summary>
    /// 延迟时间
    /// </summary>
    [Header("延迟一段时间做出行动的gizmos")]
    [Tooltip("延迟时间")]
    public float DelayTime = 3;

    /// <summary>
    /// 为假则暂停计时 <br></br>
    /// 默认生成后开始计时
    /// </summary>
    protected bool startTimingFlag = true;

    private Coroutine delayActCoroutine;

    /// <summary>
    /// 判断是否通过动画
    /// </summary>
    [Tooltip("是否通过动画来做出行动")]
    public bool IfActByAnim;

    /// <summary>
    /// 相关动画转换名
    /// </summary>
    [Tooltip("对应的动画转换名")]
    public string ActAnimBoolName;

    /// <summary>
    /// 相关技能
    /// </summary>
    [Tooltip("要执行的功能")]
    public BasicPassiveAbility ThePAb;

    protected override void InitialGizOnSpawned()
    {
        base.InitialGizOnSpawned();
        ThePAb.InitAsLocPAbByPrefab<BasicAvatar>(MyOwner);
        // With timing paused via startTimingFlag, no delayed action is scheduled on spawn.
        if(startTimingFlag)
            delayActCoroutine = StartCoroutine(DelayAct());
    }

    protected virtual IEnumerator DelayAct()
    {
        yield return new WaitForSeconds(DelayTime);
        // The animator path needs the flag, a non-empty bool name and an animator; otherwise the
        // ability fires at once and the gizmo breaks.
        if(IfActByAnim && ActAnimBoolName!="" && IfHasAnim)
        {
            GizAnimator.SetBool(ActAnimBoolName, true);
        }
        else
        {
        ThePAb.PAbReadyToWork();
        OnBreakDown();
        }
    }

    protected override void OnBreakDown()
    {
        base.OnBreakDown();
        // Stops a pending delay when broken early, so the ability does not fire after the break.
        if (delayActCoroutine != null) StopCoroutine(delayActCoroutine);
    }

    public override void SpecialAnimAction()
    {
        base.SpecialAnimAction();
        // Fires the ability when the animation action is raised, completing the animator path.
        ThePAb.PAbReadyToWork();
    }
}

/*
 * Turns the area search into damage. When the first non-empty target list arrives, the action
 * either hits every target once or starts a repeating attack. Update runs that repeating attack
 * every AtkBreakTime seconds until FailureAction clears the flag. Each hit calls
 * GetHittedJudgement on the target's Enemy component with DmgValueType and DmgPerHit.
 */
using UnityEngine;

public class AbActP2PAtkEnermyInArea : AbActAutoEffectObjInArea
{
    public enum TypeOfAtk
    {
        ContinueBreakAtk,
        OnceAtk
    }

    [Tooltip("单次伤害")] public int DmgPerHit;

    [Tooltip("攻击方式")] public TypeOfAtk AtkType;

    [Tooltip("伤害类型")] public BasicAvatar.TypeOfDmgOrHeal DmgValueType;

    [Tooltip("持续性攻击的间隔时间")] public float AtkBreakTime;

    protected float m_AtkPassedTime;

    protected bool ContinueAtkFlag;

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        // Declares owner-damages-avatar as the trigger this action directly causes.
        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
    }

    public override void FailureAction()
    {
        base.FailureAction();
        switch (AtkType)
        {
            case TypeOfAtk.ContinueBreakAtk:
                ContinueAtkFlag = false;
                break;
        }
    }

    protected override void WhenFirstTimeGetTargetList()
    {
        base.WhenFirstTimeGetTargetList();
        switch (AtkType)
        {
            case TypeOfAtk.ContinueBreakAtk:
                ContinueAtkFlag = true;
                // Starting the timer at the interval makes the first Update attack at once instead
                // of after a wait.
                m_AtkPassedTime = AtkBreakTime;
                break;
            case TypeOfAtk.OnceAtk:
                EffectElementOfTargetList();
                break;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (AtkType == TypeOfAtk.ContinueBreakAtk && ContinueAtkFlag)
        {
            // The timer counts up by deltaTime, and at the interval it resets to 0 and attacks.
            // Each cycle therefore lasts AtkBreakTime plus the attacking frame; for example,
            // AtkBreakTime 0.5 gives a hit on the first frame, then about every half second.
            if (m_AtkPassedTime < AtkBreakTime)
            {
                m_AtkPassedTime += Time.deltaTime;
            }
            else
            {
                m_AtkPassedTime = 0;
                EffectElementOfTargetList();
            }
        }
    }

    protected override void EffectElementOfTargetList()
    {
        if (TargetObjList.Count == 0)
        {
            return;
        }

        for (var i = 0; i < TargetObjList.Count; i++)
        {
            // Every target in the current list is hit at its own position with the owner as the
            // source.
            TargetObjList[i]
                .GetComponent<Enemy>()
                .GetHittedJudgement(MyAvaOwner,
                    DmgValueType, DmgPerHit, TargetObjList[i].transform.position);
        }
    }
}

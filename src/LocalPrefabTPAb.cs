/*
 * Sets up a trigger-type passive from values on its own prefab. After binding the owner, it copies
 * the cooldown, trigger chance, break interval and duration into the base fields, clamping some of
 * them, and then initializes its main and additional actions. Passives of other types are only
 * bound to the owner.
 */
using UnityEngine;

/// <summary>
/// 该类为本地预制体TPAb
/// </summary>
public class LocalPrefabTPAb : BasicPassiveAbility
{
    [Header("本地预制体TPAb")]
    [Tooltip("本地被动CD时长")]
    public float TriggerCDTimeValue;
    [Tooltip("本地被动触发概率")]
    public float TriggerChanceValue;

    [Tooltip("本地被动间隔型被动间隔时长")]
    public float BreakTimeValue;
    [Tooltip("本地被动持续型持续时长")]
    public float ContinueWorkTimeValue;

    public virtual void InitLocalPreTPAb(BasicAvatar ownerAva)
    {
        AssignRelativeObj(ownerAva);
        if(PassiveTotalType == TotalTypeOfPassive.TriggerType)
        {
            //CD初始化
            OriCDTime = TriggerCDTimeValue;
            CurCDTime = OriCDTime;
            //触发概率初始化
            MainActTriggerChance = TriggerChanceValue;
            //循环间隔型初始化
            if (WorkStyleType == TypeOfWorkStyle.BreakWork)
            {
                // The break interval is clamped to 0.2–5 s: 0.1 becomes 0.2 and 8 becomes 5.
                BreakWorkTime = BreakTimeValue < 0.2f ? 0.2f : BreakTimeValue;
                BreakWorkTime = BreakWorkTime > 5f ? 5f : BreakWorkTime;
            }
            //持续型初始化
            if (WorkStyleType == TypeOfWorkStyle.PositiveToggleWork || WorkStyleType == TypeOfWorkStyle.NegativeToggleWork || WorkStyleType == TypeOfWorkStyle.BreakWork)
            {
                if (ContinueWorkEndType == TypeOfContinueWorkEnd.ByTime)
                {
                    // Timed continuous work lasts at least 0.5 s, so 0.3 becomes 0.5.
                    ContinueWorkPAbTime = ContinueWorkTimeValue >= 0.5f ? ContinueWorkTimeValue : 0.5f;
                }
            }

            //PAb内置的行为进行初始化
            MainAction.IsMainAction = true;
            // Each action is flagged as main or additional before TotalInitAbAction runs, so
            // initialization already sees its flag.
            MainAction.TotalInitAbAction(this);
            for (int i = 0; i < AddiActionList.Count; i++)
            {
                AddiActionList[i].IsMainAction = false;
                AddiActionList[i].TotalInitAbAction(this);
            }
        }
    }



}

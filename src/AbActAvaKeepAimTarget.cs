/*
 * Keeps an enemy or automata owner turned toward its current target on every frame while the
 * action runs, and can also turn extra aim-center transforms. CheckSpecificExtraCond picks the
 * owner and passes only when that owner has a current target. ExecuteAction marks the action
 * Running and may swap in a custom aim speed. Update does the per-frame aiming. FailureAction and
 * SuspendAction both end through StopAimFunc, which restores the aim speed under the same flag
 * that changed it. MyBehavAva is only assigned by the condition check, so ExecuteAction and Update
 * depend on that check having run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class AbActAvaKeepAimTarget : BasicAbAction
{
    protected BasicAvatar.TypeOfClass OwnerClassType;

    [Header("保持瞄准Owner的目标")]
    [Tooltip("跟随修正方式")]
    public AIM_TYPE AimType = AIM_TYPE.NORMAL;
    /// <summary>
    /// NORMAL turns the owner and the aim centers toward the target through CheckDirection.
    /// HORIZONTAL_SIDE leaves the owner alone and only flips each aim center left or right by
    /// comparing x with the target. VERTICAL_SIDE flips each aim center up or down by comparing y
    /// with the owner's own position, not the target's.
    /// </summary>
    public enum AIM_TYPE
    {
        NORMAL, //常规自正常方式修正瞄准方向，追me对象
        HORIZONTAL_SIDE, //水平方向定向视线， 垂直方向跟随指向 (向左为left，右则right)
        VERTICAL_SIDE // 垂直方向不跟随
    };

    [Tooltip("是否同步修改新中心位置")]
    public bool SetAimCenter;
    public List<Transform> AimCenterList = new List<Transform>();
    [Tooltip("新中心点位置")]
    public Transform AimCenter;

    [Tooltip("是否使用Owner默认的Aim速度")]
    public bool IfUseOwnerDefaultAimSpd = true;
    [Tooltip("指定的瞄准速度(弧度)")]
    public float AssignedAimSpd = 7f;
    /// <summary>
    /// Stays null until CheckSpecificExtraCond assigns it.
    /// </summary>
    protected BehavAvatar MyBehavAva;

    protected bool CanAimTargetFlag = true;

    protected override bool CheckSpecificExtraCond()
    {
        bool ExtraCondPassFlag = false;

        if (MyEnemy)
        {
            MyBehavAva = MyEnemy;
        }

        // Checked after MyEnemy, so when both are set the automata becomes the owner.
        if (MyAutomata)
        {
            MyBehavAva = MyAutomata;
        }

        if (MyBehavAva && MyBehavAva.CurrentTarget)
        {
            ExtraCondPassFlag = true;
        }

        return ExtraCondPassFlag;
    }

    protected override void ExecuteAction()
    {
        AbActionState = StateOfAbAction.Running;
        // The same flag gates RecoverOriAimSpd in StopAimFunc, so every speed override is paired
        // with exactly one restore.
        if (!IfUseOwnerDefaultAimSpd)
        {
            MyBehavAva.AssignNewAimSpd(AssignedAimSpd);
        }
    }

    protected override void Update()
    {
        if (AbActionState == StateOfAbAction.Running)
        {
            if (!MyBehavAva.CurrentTarget)
            {
                // FailureAction sets the state to ReadyOrFinished, so later frames skip this block
                // until the action is executed again.
                FailureAction();
                return;
            }

            // Reset on every frame, so a target that becomes visible again is aimed at again. A
            // target with no TargetAvatar always counts as aimable.
            CanAimTargetFlag = true;
            if (MyBehavAva.TargetAvatar)
            {
                if (MyBehavAva.TargetAvatar.IsInvisible)
                {
                    CanAimTargetFlag = false;
                }
                else
                {
                    CanAimTargetFlag = true;
                }
            }

            if (CanAimTargetFlag)
            {
                switch (AimType)
                {
                    case (AIM_TYPE.NORMAL):
                        MyBehavAva.CheckDirection(MyBehavAva.CurrentTarget.transform.position);

                        if (SetAimCenter)
                        {
                            if (AimCenter)
                            {
                                // AimCenter and the list are handled separately, so a transform
                                // placed in both gets turned twice per frame.
                                MyBehavAva.CheckDirection(AimCenter, MyBehavAva.CurrentTarget.transform.position);
                            }

                            for (int bb = 0; bb < AimCenterList.Count; bb++)
                            {
                                MyBehavAva.CheckDirection(AimCenterList[bb], MyBehavAva.CurrentTarget.transform.position);
                            }
                        }
                        break;

                    case (AIM_TYPE.HORIZONTAL_SIDE):
                        if (SetAimCenter)
                        {
                            if (AimCenter)
                            {
                                // Sets the local x axis to face the target's side. For example,
                                // center x = 2 and target x = 5 gives right = (1,0,0). Equal x
                                // values give -1, which faces left.
                                AimCenter.right = new Vector3((AimCenter.position.x < MyBehavAva.CurrentTarget.transform.position.x) ? 1 : -1, 0, 0);
                            }

                            for (int c = 0; c < AimCenterList.Count; c++)
                            {
                                AimCenterList[c].right = new Vector3((AimCenterList[c].position.x < MyBehavAva.CurrentTarget.transform.position.x) ? 1 : -1, 0, 0);
                            }
                        }
                        
                        break;

                    case (AIM_TYPE.VERTICAL_SIDE):
                        if (SetAimCenter)
                        {
                            if (AimCenter)
                            {
                                // For example, center y = 1 and owner y = 3 gives right = (0,1,0),
                                // so the center's x axis points up. Equal y values give -1.
                                AimCenter.right = new Vector3(0, (AimCenter.position.y < MyBehavAva.transform.position.y) ? 1 : -1, 0);
                            }

                            for (int b = 0; b < AimCenterList.Count; b++)
                            {
                                AimCenterList[b].right = new Vector3(0, (AimCenterList[b].position.y < MyBehavAva.transform.position.y) ? 1 : -1, 0);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }


        }
    }

    public override void FailureAction()
    {
        StopAimFunc();
    }

    public override void SuspendAction()
    {
        StopAimFunc();
    }

    protected void StopAimFunc()
    {
        AbActionState = StateOfAbAction.ReadyOrFinished;
        // When the default speed was kept, nothing was overridden, so there is nothing to restore.
        if (!IfUseOwnerDefaultAimSpd)
        {
            MyBehavAva.RecoverOriAimSpd();
        }
    }
}

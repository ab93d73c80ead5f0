/*
 * Spins a transform about its Z axis every frame while the act is Running, at a fixed speed and
 * direction. InitAbActionProperty stores the starting direction and local rotation. ExecuteAction
 * sets Running and picks the direction from the avatar owner's facing. FailureAction or
 * SuspendAction drop back to ReadyOrFinished and can restore the stored rotation.
 */
using UnityEngine;
using Pixeye.Unity;

//持续旋转 一个transform
//包含多个物体时 该物体应为共同父亲目标
public class AbActRotateATrans : BasicAbAction
{
    public enum TowardOfClock
    {
        ClockWise,
        NegClockWise
    }

    [Header("按Z轴持续旋转一个transform")]
    [Tooltip("目标物体")]
    public Transform TargetTrans;

    [Tooltip("旋转速度")]
    public float RotateSpd;

    [Tooltip("顺逆时针")]
    public TowardOfClock ClockToward;

    [Tooltip("Fail或中断时 是否恢复到初始旋转")]
    public bool IfRecoverOriRotationOnFail=true;

    protected TowardOfClock OriClockToward;

    [Tooltip("若有ava主人，面向改变后是否改变顺逆时针")]
    public bool IfChangeClockTowardByAvaFace = true;

    protected Quaternion OriginLocRotQuat;

    /// <summary>
    /// TargetTrans must be assigned before this runs, because its local rotation is read here.
    /// </summary>
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        OriClockToward = ClockToward;
        OriginLocRotQuat = TargetTrans.localRotation;
    }

    protected override bool CheckSpecificExtraCond()
    {
        bool basicCondMet = false;

        if(TargetTrans)
        {
            basicCondMet = true;
        }

        return basicCondMet;
    }

    protected override void ExecuteAction()
    {
        AbActionState = StateOfAbAction.Running;
        CheckClockToward();
    }

    /// <summary>
    /// Facing right restores the stored direction. Facing left reverses it only while it still
    /// equals the stored one, so repeated calls never flip it back. The direction is chosen once
    /// per execution, not every frame.
    /// </summary>
    protected void CheckClockToward()
    {
        if(MyAvaOwner && IfChangeClockTowardByAvaFace)
        {
            switch (MyAvaOwner.CharaToward)
            {
                case BasicAvatar.CharacterToward.Right:
                    ClockToward = OriClockToward;
                    break;
                case BasicAvatar.CharacterToward.Left:
                    if (ClockToward == OriClockToward)
                    {
                        switch (OriClockToward)
                        {
                            case TowardOfClock.ClockWise:
                                ClockToward = TowardOfClock.NegClockWise;
                                break;
                            case TowardOfClock.NegClockWise:
                                ClockToward = TowardOfClock.ClockWise;
                                break;
                        }
                    }
                    break;
            }
        }
       
    }

    protected void RotateTargetTrans()
    {
        int RotateCoe = 1;
        switch (ClockToward)
        {
            case TowardOfClock.ClockWise:
                break;
            case TowardOfClock.NegClockWise:
                RotateCoe = -1;
                break;
        }

        // The turn per frame is speed times frame time: RotateSpd 90 at 0.02 seconds turns 1.8
        // degrees, or -1.8 for NegClockWise.
        TargetTrans.Rotate(new Vector3(0, 0, RotateSpd * RotateCoe * Time.deltaTime));
    }

    protected override void Update()
    {
        base.Update();
        if (AbActionState == StateOfAbAction.Running)
        {
            RotateTargetTrans();
        }
    }

    protected void RecoverOriginRotaion()
    {
        TargetTrans.localRotation = OriginLocRotQuat;
    }

    public override void FailureAction()
    {
        // Leaving Running stops the per-frame rotation in Update.
        AbActionState = StateOfAbAction.ReadyOrFinished;
        if(IfRecoverOriRotationOnFail)
        {
            RecoverOriginRotaion();
        }
    }

    public override void SuspendAction()
    {
        AbActionState = StateOfAbAction.ReadyOrFinished;

        if (IfRecoverOriRotationOnFail)
        {
            RecoverOriginRotaion();
        }
    }
}

/*
 * Turns MainPartObj, a sub-part of a body equipment, within a cone around the character's facing
 * direction. Each Update, unless the owning equipment is Locked, it steers CurTowardVec toward the
 * player's aim or by the engine's vertical input, rotates MainPartObj to match, and then
 * CheckTowardVec reclassifies the vector and sets the limit flags. The flags are read on the next
 * frame to stop further rotation into the limit. ReadyToWork, OnFlipBody and SetLockedState set or
 * mirror CurTowardVec when the part starts, the character turns, or the equipment locks.
 */
using UnityEngine;
using DG.Tweening;

public class IndeWeaponLikePart : IndependentPartComp
{
    [Tooltip("旋转操作类型")]
    public TypeOfRotateAction RotateActionType;
    /// <summary>
    /// Degrees per second; ReadyToWork converts it to radians for RotateTowards (90 gives about
    /// 1.571), and the 2.5 default applies until then.
    /// </summary>
    [Tooltip("瞄准方向旋转角速度")]
    public float AimRotateAngleSpd = 90f;
    protected float AimRotateRadianSpd = 2.5f;
    /// <summary>
    /// Signed degrees per second for input-driven rotation; the sign picks the turning direction.
    /// </summary>
    protected float CurRotateSpd;
    protected Vector3 InputVec;

    /// <summary>
    /// Set only when the vertical input is nonzero, so it keeps the last direction while the input
    /// is zero.
    /// </summary>
    [HideInInspector]
    public TypeOfRotate RotateType;
    [HideInInspector]
    public float UpperLimAngle = 45f;
    [HideInInspector]
    public int UpperLimQuadrant = 1;
    [HideInInspector]
    public float LowerLimAngle = 45f;
    [HideInInspector]
    public int LowerLimQuadrant = 4;
    /// <summary>
    /// Half-angle of the allowed cone, measured from world right when facing right and from world
    /// left when facing left. With 45 and facing left, angle_right must stay between 135 and 180.
    /// </summary>
    [Tooltip("与正右方向最大夹角限制(当人物朝向为右)")]
    public float MaxAngleLimWithRightV = 45f;

    /// <summary>
    /// Written each call by CheckTowardVec; upper or lower is chosen by the sign of the vertical
    /// dot product.
    /// </summary>
    protected bool HasEnterUpperLimArea = false;
    protected bool HasEnterLowerLimArea = false;

    protected bool HasEnterLimArea = false;

    protected float dotResult_h;
    protected float dotResult_v;
    protected float angle_up;
    protected float angle_down;
    protected float angle_right;

    /// <summary>
    /// Quadrant of CurTowardVec against transform.right and up, numbered 1 to 4 counterclockwise; a
    /// zero dot counts as the positive side.
    /// </summary>
    public int quadrant = 1;


    public enum TypeOfRotate
    {
        Clockwise,
        AntiClockwise,
    }

    public enum TypeOfRotateAction
    {
        ByAimDir,
        ByEngineInput,
    }

    public override void TheOriginalInit(BodyEquipment be)
    {
        base.TheOriginalInit(be);
        // Clears any leftover rotation on the part.
        MainPartObj.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    public override void ReadyToWork()
    {
        base.ReadyToWork();
        // Degrees to radians: 90 / 180 × π is about 1.571.
        AimRotateRadianSpd = AimRotateAngleSpd / 180 * Mathf.PI;
        switch (RelativeP.CharaToward)
        {
            case BasicAvatar.CharacterToward.Right:
                CurTowardVec = transform.right;
                break;

            case BasicAvatar.CharacterToward.Left:
                CurTowardVec = -transform.right;
                break;
        }
    }
    /// <summary>
    /// Points CurTowardVec and InputVec to world left, then tweens MainPartObj over 0.5 s to z 180
    /// when facing right or 0 when facing left. Update returns early while Locked, so the tween
    /// isn't overwritten.
    /// </summary>
    public override void SetLockedState()
    {
        base.SetLockedState();
        CurTowardVec = Vector3.left;
        InputVec = Vector3.left;
        Vector3 rotateEuler = new Vector3(0, 0, 0);
        switch (RelativeP.CharaToward)
        {
            case BasicAvatar.CharacterToward.Right:
                rotateEuler = new Vector3(0, 0, 180);
                break;
            case BasicAvatar.CharacterToward.Left:
                rotateEuler = new Vector3(0, 0, 0);
                break;
        }
        MainPartObj.transform.DORotate(rotateEuler, 0.5f);
    }

    protected override void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Mirrors only the x sign and keeps y: (0.7, 0.7) becomes (-0.7, 0.7) on turning left. Any z
    /// component is dropped.
    /// </summary>
    public override void OnFlipBody(BasicAvatar.CharacterToward toward)
    {
        base.OnFlipBody(toward);
        switch (toward)
        {
            case BasicAvatar.CharacterToward.Right:
                CurTowardVec = new Vector3(Mathf.Abs(CurTowardVec.x), CurTowardVec.y, 0);
                break;
            case BasicAvatar.CharacterToward.Left:
                CurTowardVec = new Vector3(-Mathf.Abs(CurTowardVec.x), CurTowardVec.y, 0);
                break;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (RelativeBE.TotalState == Equipment.EquipmentState.Locked)
        {
            return;
        }
        switch (RotateActionType)
        {
            case TypeOfRotateAction.ByAimDir:
                RotateByAimDir();
                break;

            case TypeOfRotateAction.ByEngineInput:
                RotateByEInputVec();
                break;
        }
    }
    /// <summary>
    /// RotateTowards with a magnitude delta of 0 turns the vector by at most AimRotateRadianSpd ×
    /// deltaTime radians per frame without changing its length. The flag tested here comes from the
    /// previous frame's CheckTowardVec, so the part freezes at the cone edge while CurTowardVec
    /// keeps following the aim, and it jumps back once the aim re-enters the cone.
    /// </summary>
    protected virtual void RotateByAimDir()
    {
        if (RelativeP == null)
        {
            return;
        }
        if(RelativeP.PlayerTotalActPermitState == Player.PlayerTotalActPermit.BanAll)
        {
            return;
        }
        CurTowardVec = Vector3.RotateTowards(CurTowardVec, RelativeP.AimTargetDir, AimRotateRadianSpd * Time.deltaTime, 0);

        if (!HasEnterLimArea)
        {
            RotateSelf();
        }
        CheckTowardVec();
    }
    /// <summary>
    /// Steers only while the engine's real or virtual max speed is at least 0.1, reading the real
    /// input when the player can move and the virtual input otherwise. Upward input raises the part
    /// on either facing: it turns clockwise from left and anticlockwise from right. A limit branch
    /// blocks only rotation further into a limit already reached.
    /// </summary>
    protected virtual void RotateByEInputVec()
    {
        if (RelativeEngine == null)
        {
            return;
        }
        if(RelativeP.PlayerTotalActPermitState == Player.PlayerTotalActPermit.BanAll)
        {
            return;
        }

        if (RelativeEngine.m_hvMaxSpeed >= 0.1f || RelativeEngine.virtual_hvMax >= 0.1f)
        {
            if (RelativeP.CanMove)
            {
                InputVec = RelativeEngine.InputMoveVec;
            }
            else
            {
                InputVec = RelativeEngine.VirtualInputVec;
            }

            switch (RelativeP.CharaToward)
            {
                case BasicAvatar.CharacterToward.Left:
                    if (InputVec.y > 0)
                    {
                        CurRotateSpd = Mathf.Abs(AimRotateAngleSpd);

                        RotateType = TypeOfRotate.Clockwise;
                    }
                    else if (InputVec.y < 0)
                    {
                        CurRotateSpd = -Mathf.Abs(AimRotateAngleSpd);

                        RotateType = TypeOfRotate.AntiClockwise;
                    }
                    else
                    {
                        CurRotateSpd = 0;
                    }
                    if (HasEnterUpperLimArea && RotateType == TypeOfRotate.Clockwise)
                    {

                    }
                    else if (HasEnterLowerLimArea && RotateType == TypeOfRotate.AntiClockwise)
                    {

                    }
                    else
                    {
                        // A positive angle about -forward turns clockwise on screen; at 90°/s and
                        // 60 fps, that is 1.5° per frame.
                        CurTowardVec = Quaternion.AngleAxis(CurRotateSpd * Time.deltaTime, -Vector3.forward) * CurTowardVec;
                    }
                    break;

                case BasicAvatar.CharacterToward.Right:
                    if (InputVec.y > 0)
                    {
                        CurRotateSpd = -Mathf.Abs(AimRotateAngleSpd);

                        RotateType = TypeOfRotate.AntiClockwise;
                    }
                    else if (InputVec.y < 0)
                    {
                        CurRotateSpd = Mathf.Abs(AimRotateAngleSpd);

                        RotateType = TypeOfRotate.Clockwise;
                    }
                    else
                    {
                        CurRotateSpd = 0;
                    }
                    if (HasEnterUpperLimArea && RotateType == TypeOfRotate.AntiClockwise)
                    {

                    }
                    else if (HasEnterLowerLimArea && RotateType == TypeOfRotate.Clockwise)
                    {

                    }
                    else
                    {
                        CurTowardVec = Quaternion.AngleAxis(CurRotateSpd * Time.deltaTime, -Vector3.forward) * CurTowardVec;
                    }
                    break;
            }
        }
        RotateSelf();
        CheckTowardVec();
    }

    /// <summary>
    /// Signed angle from the facing direction, positive above when facing right and negated above
    /// when facing left. Facing right and pointing 30° up gives z = 30; facing left and pointing
    /// 30° above left gives z = -30. The result is written to world rotation.
    /// </summary>
    protected virtual void RotateSelf()
    {
        float a = 0;
        switch (RelativeP.CharaToward)
        {
            case BasicAvatar.CharacterToward.Right:
                a = Vector3.Angle(CurTowardVec, transform.right);
                if (Vector3.Dot(CurTowardVec, transform.up) > 0)
                {
                    a *= 1;
                }
                else
                {
                    a *= -1;
                }
                break;

            case BasicAvatar.CharacterToward.Left:
                a = Vector3.Angle(CurTowardVec, -transform.right);
                if (Vector3.Dot(CurTowardVec, transform.up) > 0)
                {
                    a *= -1;
                }
                else
                {
                    a *= 1;
                }
                break;
        }
        MainPartObj.transform.rotation = Quaternion.Euler(new Vector3(0, 0, a));
    }

    protected virtual void CheckTowardVec()
    {
        // Cleared first, so the flags describe only the current vector.
        HasEnterUpperLimArea = false;
        HasEnterLowerLimArea = false;
        HasEnterLimArea = false;

        dotResult_h = Vector3.Dot(CurTowardVec.normalized, transform.right);
        dotResult_v = Vector3.Dot(CurTowardVec.normalized, transform.up);

        angle_up = Vector3.Angle(CurTowardVec.normalized, transform.up);
        angle_down = Vector3.Angle(CurTowardVec.normalized, -transform.up);
        // Measured against world right, while the dot products use the transform's own axes.
        angle_right = Vector3.Angle(CurTowardVec.normalized, Vector3.right);

        if (dotResult_h < 0 && dotResult_v >= 0)
        {
            quadrant = 2;
        }
        else if (dotResult_h < 0 && dotResult_v < 0)
        {
            quadrant = 3;
        }
        else if (dotResult_h >= 0 && dotResult_v >= 0)
        {
            quadrant = 1;
        }
        else if (dotResult_h >= 0 && dotResult_v < 0)
        {
            quadrant = 4;
        }

        switch (RelativeP.CharaToward)
        {
            case BasicAvatar.CharacterToward.Right:
                // Facing right with a limit of 45, a vector 60° above right has angle_right 60, so
                // the upper flag is set.
                if (angle_right > MaxAngleLimWithRightV)
                {
                    HasEnterLimArea = true;
                    HasEnterUpperLimArea = dotResult_v >= 0;
                    HasEnterLowerLimArea = dotResult_v < 0;
                }
                break;
            case BasicAvatar.CharacterToward.Left:
                if (angle_right < 180f - MaxAngleLimWithRightV)
                {
                    HasEnterLimArea = true;
                    HasEnterUpperLimArea = dotResult_v >= 0;
                    HasEnterLowerLimArea = dotResult_v < 0;
                }
                break;
        }
    }

}

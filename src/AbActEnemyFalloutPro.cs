/*
 * Sets up an enemy launch action at initialization to launch along an assigned direction, fixed to
 * world right after the base setup runs.
 */
using UnityEngine;

public class AbActEnemyFalloutPro : AbActEnemyLaunchPro
{
    [Tooltip("间隔是否平均角度")]
    public bool IsAverageAngle = true;
    [Header("Enemy以辐射形式发射Pro")]
    [Tooltip("基准方向")]
    public Vector3 BaseVec;
    protected float m_perAngle;
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        LaunchVecType = TypeOfLaunchVec.ByAssignedVec;
        AssignedOriVec = Vector3.right;
    }
}

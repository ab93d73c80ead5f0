/*
 * Sets up an ejected shell piece from the weapon that fired it. It reads the weapon's current
 * shell parameters and randomises height, spin, speed and launch angle. It then splits the speed
 * into vertical and horizontal parts and passes everything to PiecesGizmos.InitCommonData.
 */
using System;
using UnityEngine;
using Weapon;

public class GizmosAct_ShellOnInitFunction : GizmosAct_BasicOnInitFunction
{
    [HideInInspector]
    public BasicWeapon RelativeWeapon;
    protected PiecesGizmos m_RelPiecesGizmos = null;
    public override void OnInit<T>(T CallingSource)
    {
        //---------关联武器，公共数据初始化
        m_RelPiecesGizmos = RelativeGizmos as PiecesGizmos;
        // CallingSource must be a BasicWeapon and RelativeGizmos a PiecesGizmos; otherwise the as
        // casts yield null and later lines throw.
        RelativeWeapon = CallingSource as BasicWeapon;
        m_RelPiecesGizmos.IfFromSpawn = true;
        m_RelPiecesGizmos.CanMove = true;
        m_RelPiecesGizmos.CurGizmovementOption.MoveWithGravity = true;
        m_RelPiecesGizmos.CurGizmovementOption.MoveWithRotate = true;
        m_RelPiecesGizmos.ExistType = RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].ExistType;
        m_RelPiecesGizmos.LifeTime = RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].GizmosLifeTime;//有腾空移动，因此需要额外的生命维持时间
        // A negative weapon y scale mirrors the launch angle, for example 30° becomes -30°.
        int tempNum = RelativeWeapon.transform.localScale.y >= 0f ? 1 : -1;
        //---------计算参数
        //确定生成高度
        float ShellGenHeight = UnityEngine.Random.Range(RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].MinHeightParam, RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].MaxHeightParam);
        // Height is measured from the player's y, not the weapon's.
        float ShellGenPosY = RelativeWeapon.RelativePlayer.transform.position.y + ShellGenHeight;
        float ShellRotSpd = UnityEngine.Random.Range(RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].MinRotateSpd, RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].MaxRotateSpd);
        //确定弹射总速度
        float ShellTotalSpd = UnityEngine.Random.Range(RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].ShellMinSpeed, RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].ShellMaxSpeed);
        //确定弹射角度
        float ShellOriAngleZ = UnityEngine.Random.Range(RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].MinOriginAngle, RelativeWeapon.ShellParamList[RelativeWeapon.CurShellWorkIndex].MaxOriginAngle);
        m_RelPiecesGizmos.transform.up = Quaternion.Euler(0f, 0f, ShellOriAngleZ * tempNum) * m_RelPiecesGizmos.transform.up;
        //计算总速度矢量
        Vector3 TotalInitVec = base.transform.up * (ShellTotalSpd);
        //计算速度参数
        float ShellVerSpd = Vector3.Project(TotalInitVec, Vector3.up).y;
        TotalInitVec = Vector3.Project(TotalInitVec, Vector3.right);
        //赋值特定参数先
        m_RelPiecesGizmos.BaseSprite.sortingOrder = RelativeWeapon.MySprite.GetComponent<SpriteRenderer>().sortingOrder + 1;
        m_RelPiecesGizmos.InitCommonData(ShellGenPosY, ShellGenHeight, ShellVerSpd, ShellTotalSpd, ShellRotSpd, TotalInitVec, true);
    }
}

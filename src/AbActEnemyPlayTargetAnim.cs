/*
 * Sets animation state on the owning enemy when executed. When an index is given, a clip is played
 * through IIndexAnimPlayer. Otherwise body and weapon states and bool parameters are set from the
 * names entered here.
 */
using UnityEngine;

public class AbActEnemyPlayTargetAnim : BasicAbAction
{
    [Header("Enemy播放目标状态的动画")]
    [Tooltip("目标动画状态机序号")]
    public int TargetAnimControllerIndex = -1;

    [Tooltip("目标动画切片名")]
    public string TargetAnimClipName;

    [Header("")]
    [Tooltip("enemy身体 目标动画状态名")]
    public string BodyTargetStateName;
    [Tooltip("enemy身体 播放进程值")]
    public float TargetProcess_Body;

    [Tooltip("enemy武器 目标动画状态名")]
    public string IndieWTargetStateName;
    [Tooltip("enemy武器 播放进程值")]
    public float TargetProcess_IndieW;

    [Header("一些需要额外指定的bool动画条件")]
    [Tooltip("身体 bool动画条件名")]
    public string BodyAnimBoolName;
    [Tooltip("")]
    public bool BodyAnimTargetBool;

    [Tooltip("武器 bool动画条件名")]
    public string IndieAnimBoolName;
    [Tooltip("")]
    public bool IWAnimTargetBool;


    protected override bool CheckSpecificExtraCond()
    {
        // Passes whenever the owner is an enemy.
        bool ExtraCondPassFlag = true;

        if (!MyEnemy)
        {
            ExtraCondPassFlag = false;
        }

        return ExtraCondPassFlag;
    }

    protected override void ExecuteAction()
    {
        // When an index is set, only the indexed clip plays and every name field is ignored. The
        // enemy must then implement IIndexAnimPlayer, because the as-cast yields null otherwise
        // and the call throws.
        if(TargetAnimControllerIndex != -1)
        {
            (MyEnemy as IIndexAnimPlayer).PlayTargetAnim(TargetAnimControllerIndex, TargetAnimClipName);
        }
        else
        {
            // Each of the four steps is skipped when its name is empty, so any combination can be
            // filled in.
            if (BodyTargetStateName != "")
            {
                MyEnemy.PlayBodyTargetAnimState(BodyTargetStateName, TargetProcess_Body);
            }

            if (IndieWTargetStateName != "")
            {
                MyEnemy.PlayIndieWeaponTargetAnimState(IndieWTargetStateName, TargetProcess_IndieW);
            }

            if (BodyAnimBoolName != "")
            {
                MyEnemy.SetTargetAnimBool(BodyAnimBoolName, BodyAnimTargetBool);
            }

            if (IndieAnimBoolName != "")
            {
                MyEnemy.SetWeaponTargetAnimBool(IndieAnimBoolName, IWAnimTargetBool);
            }
        }

    }
}

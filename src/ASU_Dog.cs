/*
 * Keeps a two-value state for a dog enemy, which the shared Enemy index methods read and set. The
 * state goes back to NORMAL after recovery from shutdown and on death.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// 犬大
/// </summary>
public class ASU_Dog : Enemy
{
    public enum DOG_STATE
    {
        NORMAL = 1,
        CAN_CATCH = 2,
    }

    public DOG_STATE DogState = DOG_STATE.NORMAL;

    public override bool CheckSpecificStateByIndex(int index)
    {
        // Compares the enum's integer value, so index 2 matches only CAN_CATCH, and any other
        // index such as 0 or 3 returns false.
        if ((int)DogState != index)
        {
            return false;
        }
        return true;
    }

    public override void ChangeCurSpecStateByIndex(int index)
    {
        base.ChangeCurSpecStateByIndex(index);
        // An index other than 1 or 2 leaves DogState unchanged after the base call.
        switch (index)
        {
            case 1:
                DogState = DOG_STATE.NORMAL;
                break;
            case 2:
                DogState = DOG_STATE.CAN_CATCH;
                break;
        }
    }

    /// <summary>
    /// 狛多从瘫痪中恢复
    /// </summary>
    public override void RecoverShutDownByBuff(BehavLimitDebuff b)
    {
        base.RecoverShutDownByBuff(b);
        DogState = DOG_STATE.NORMAL;
    }

    /// <summary>
    /// 死亡逻辑：恢复为普通状态
    /// </summary>
    public override void Death()
    {
        base.Death();

        DogState = DOG_STATE.NORMAL;
    }
}

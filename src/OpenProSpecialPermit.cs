/*
 * Grants the player a set of flagged abilities when the action runs and withdraws the same set on
 * failure. Projectile bounce, projectile pass-through and the weapon aim laser are registered and
 * unregistered against RelativePAb. The speed-up-after-clear flag also spawns one shared
 * out-of-battle speed buff, held on BuffPrefabBase, which failure removes.
 */
using UnityEngine;

public class OpenProSpecialPermit : BasicAbAction
{
    [Tooltip("开启Ava的发射物的弹跳许可")] public bool BouncePermit;
    [Tooltip("开启Ava的发射物的穿透许可")] public bool ThroughPermit;
    [Tooltip("开启Ava的武器瞄准线许可")] public bool WeaponAimLaser;
    [Tooltip("清空房间后加速移动")] public bool SpdUpAfterClear;
    protected override void ExecuteAction()
    {
        if (BouncePermit)
        {
            MyPlayer.AddNewPAbForProBounce(RelativePAb);
        }
        if (ThroughPermit)
        {
            MyPlayer.AddNewPAbForProThrough(RelativePAb);
        }
        if (WeaponAimLaser)
        {
            MyPlayer.AddNewPAbForWeaponAimLaser(RelativePAb);
        }
        if (SpdUpAfterClear)
        {
            MyPlayer.SpdUpAfterClear = true;
            // The shared buff reference keeps a second buff from spawning while one already
            // exists.
            if (MainLevelScene.PlayerSc.SpdUpAfterClear && !BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff)
            {
                BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff = MainLevelScene.PlayerSc.SpawnAndAssignBuff<Player>(BuffPrefabBase.Instance.OutBattleSpdBuffPre.Asset as GameObject, 
                    MainLevelScene.PlayerSc, BuffPrefabBase.Instance.OutBattleSpdBuffValue);
                MainLevelScene.PlayerSc.CheckBuffAndAdd(BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff);
            }
        }
    }
    public override void FailureAction()
    {
        if (BouncePermit)
        {
            MyPlayer.RemovePAbForProBounce(RelativePAb);
        }
        if (ThroughPermit)
        {
            MyPlayer.RemovePAbForProThrough(RelativePAb);
        }
        if (WeaponAimLaser)
        {
            MyPlayer.RemovePAbForWeaponAimLaser(RelativePAb);
        }
        if (SpdUpAfterClear)
        {
            MyPlayer.SpdUpAfterClear = false;
            if (BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff)
            {
                // The buff is ended as a natural ending, and clearing the shared reference lets a
                // later grant spawn a fresh one.
                MainLevelScene.PlayerSc.RemoveBuffByIns(BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff, Buff.TypeOfEnding.NaturalEnding);
                BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff = null;
            }
        }
    }
}

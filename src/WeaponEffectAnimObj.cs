/*
 * Weapon effect that InitWeaponEffect aligns to its weapon. It copies the weapon's scale and, when
 * each option is set, the weapon's rotation, a parent at the default fire position, and an
 * animator speed multiplied by the weapon's FireStateSpeed parameter. OnDespawned divides that
 * factor back out so the pooled instance starts again from its base speed.
 */
using UnityEngine;
using PathologicalGames;

public class WeaponEffectAnimObj : EffectAnimObj
{
    [HideInInspector]
    public Weapon.BasicWeapon RelativeWeapon;

    [Tooltip("是否和武器朝向相同")]
    public bool IfSameWithWeaponRot = true;

    [Header("武器的特效相关")]
    [Tooltip("特效类型")]
    public TypeOfGunEffect GunEffectType;

    [Tooltip("该武器特效是否跟随武器")]
    public bool IfFollowWeapon;

    /// <summary>
    /// 是否随着武器的攻击动画速率变化自身速率
    /// </summary>
    [Tooltip("是否随着武器的攻击动画速率变化自身速率")]
    public bool IfSyncWithWeaponAtkSpd;
    protected float weaponFireRate = 1;

    /// <summary>
    /// 特效的类型
    /// </summary>
    public enum TypeOfGunEffect
    {
        Flame,
        Smoke,
    }

    public override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);
    }

    public override void OnDespawned()
    {
        base.OnDespawned();
        if (IfSyncWithWeaponAtkSpd)
        {
            // E.g. a base speed of 1 with FireStateSpeed 1.5 becomes 1.5 on init and returns to 1
            // here.
            MyAnimator.speed /= weaponFireRate;
            weaponFireRate = 1;
        }
    }

    public virtual void InitWeaponEffect(Weapon.BasicWeapon weapon)
    {
        RelativeWeapon = weapon;
        transform.localScale = RelativeWeapon.transform.localScale;

        if (IfSameWithWeaponRot)
        {
            transform.rotation = RelativeWeapon.transform.rotation;
        }

        if (IfFollowWeapon)
        {
            // Assigning transform.parent keeps the world transform, and the effect then moves with
            // the fire position.
            transform.parent = RelativeWeapon.DefFirePosition;
        }

        if (IfSyncWithWeaponAtkSpd)
        {
            weaponFireRate = RelativeWeapon.EquipmentAnim.GetFloat("FireStateSpeed");
            MyAnimator.speed *= weaponFireRate;
        }
    }
}

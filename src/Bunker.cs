/*
 * A breakable cover gizmo that counts each layer 8 trigger entry and stops non-piercing active
 * bullets on contact; the count is cleared when the object returns to the pool.
 */
using UnityEngine;

/// <summary>
/// 掩体类型Gizmos
/// </summary>
public class Bunker : BreakAbleGizmos
{
    [Header("掩体相关")]
    [Tooltip("可承受的攻击次数")]
    public float BunkerHp;

    protected float m_GainedDmg;

    protected override void OnTriggerEnter(Collider other)
    {
        // Base trigger handling is not called, so only this layer check runs.
        if(((1 << other.gameObject.layer) == 1 << 8)) //疑是子弹
        {
            m_GainedDmg += 1;
            var pro = other.GetComponent<Projectile.BasicProjectile>();
            // A bullet is ended only when active, of Bullet type and allowed to pass by neither
            // flag.
            if (pro.gameObject.activeInHierarchy && pro.ProjectileType == Projectile.BasicProjectile.TypeOfProjectile.Bullet && !pro.CanThrough && !pro.ThroughPermitByOutside) //用两个标识位，一个标识当前的情况不允（可能是角色本身禁穿透），一个用于外部调用
                pro.EnterTheEndOfPro(Projectile.BasicProjectile.TypeOfProEndLife.Naturally);
        }
    }
    protected override void OnDespawned()
    {
        m_GainedDmg = 0;
        base.OnDespawned();
    }
}

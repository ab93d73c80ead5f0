namespace Projectile
{
    using UnityEngine;

    /// <summary> 审判骑士的MG发射物（主要用来分裂音爆子弹） </summary>
    public class ProjectileInquisitorMG : BasicProjectile
    {
    }
}

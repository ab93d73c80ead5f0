/*
 * An empty projectile subtype that keeps BasicProjectile's behaviour without adding anything.
 */
using UnityEngine;

public class CrossFirePro : Projectile.BasicProjectile
{
}

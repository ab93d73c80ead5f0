namespace Projectile
{
    using UnityEngine;

    /// <summary> 审判骑士钻头发射物 </summary>
    public class ProjectileInquisitorDrill : NonSpritePro
    {
    }
}

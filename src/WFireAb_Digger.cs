/*
 * Narrows a laser weapon's ray while it is overheated. On assignment it stores the fire act's
 * original ray and sprite widths. Entering overheat applies the overheat widths, and exiting
 * restores the originals. Each change also resizes the laser projectiles from the current fire, so
 * active rays update at once.
 */
using UnityEngine;
using Projectile;


public class WFireAb_Digger : BasicWeaponFireAb
{
    [Header("Digger FireAb")]
    [Tooltip("过热时检测射线宽度")]
    public float OHRayWidth = 0.2f;
    
    [Tooltip("过热时激光图片宽度")]
    public float OHSpriteWidth = 0.2f;
    
    protected AbActWeaponLaunchPro MyWFireAct;
    
    protected float OriRayWidth;
    protected float OriSpriteWidth;


    public override void AssignRelativeObj<T>(T abOwner)
    {
        base.AssignRelativeObj(abOwner);

        // MyWFireAct is null when the current fire act is not an AbActWeaponLaunchPro, and every
        // later width change then does nothing.
        MyWFireAct = CurrentFireAct as AbActWeaponLaunchPro;
        if (MyWFireAct)
        {
            OriRayWidth = MyWFireAct.RayWidth;
            OriSpriteWidth = MyWFireAct.RayImageWidth;
        }
    }


    public override void OnWeaponEnterOH()
    {
        base.OnWeaponEnterOH();
        
        if (MyWFireAct)
        {
            MyWFireAct.RayWidth = OHRayWidth;
            MyWFireAct.RayImageWidth = OHSpriteWidth;
            UpdateAllMyRayWidth();
        }
    }


    public override void OnWeaponExitOH()
    {
        base.OnWeaponExitOH();
        
        if (MyWFireAct)
        {
            MyWFireAct.RayWidth = OriRayWidth;
            MyWFireAct.RayImageWidth = OriSpriteWidth;
            UpdateAllMyRayWidth();
        }
    }


    protected void UpdateAllMyRayWidth()
    {
        for (int i = 0; i < MyWFireAct.SpawnedProListThisFire.Count; i++)
        {
            if (MyWFireAct.SpawnedProListThisFire[i].IsLaserRayPro)
            {
                var ray = MyWFireAct.SpawnedProListThisFire[i] as LaserRayPro;
                if (ray)
                {
                    // Keeps each ray's length and applies the act's current ray and image widths.
                    ray.SetRaySizeProperty(ray.RayMaxDistance, MyWFireAct.RayWidth, 1f, MyWFireAct.RayImageWidth);
                }
            }
        }
    }
}

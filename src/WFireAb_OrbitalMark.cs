/*
 * Places an orbital strike area when the weapon fires and steers it while the key is held. Firing
 * takes the projectile spawned by the launch act as an OrbitalAttackArea and places it at the area
 * cursor effect, or at the player's cursor when there is no area act. Holding the key makes it
 * track the cursor, clamped to MaxDistance from the weapon. Fire end stops its laser and drops the
 * reference.
 */
using UnityEngine;
using Projectile;


public class WFireAb_OrbitalMark : BasicWeaponFireAb
{
    [Header("轨道信标FireAb")]
    [Tooltip("最大瞄准距离")]
    public float MaxDistance;
    
    [Tooltip("打击区域跟随速度")]
    public float OrbAreaFollowSpd;

    protected OrbitalAttackArea m_SpawnedOrbitalAtkArea;


    protected override void StartCharge()
    {
        base.StartCharge();
    }
    

    public override void ExeFireAct()
    {
        base.ExeFireAct();

        var act = CurrentFireAct.GetComponent<AbActWeaponLaunchPro>();

        var pro = act.SpawnedPro;
        if (pro)
        {
            m_SpawnedOrbitalAtkArea = pro as OrbitalAttackArea;
            if (ShowAbAreaAct)
            {
                m_SpawnedOrbitalAtkArea.transform.position = ShowAbAreaAct.SpawnedCursorEffect.transform.position;
            }
            else
            {
                m_SpawnedOrbitalAtkArea.transform.position = MyPlayerOwner.MyCursorWorldPos;
            }
        }
    }
    
    
    protected override void SubFuncOnFireEnd()
    {
        base.SubFuncOnFireEnd();

        if (m_SpawnedOrbitalAtkArea)
        {
            m_SpawnedOrbitalAtkArea.EndOrbitalLaser();
            // The reference is cleared so later key holds stop steering once fire has ended.
            m_SpawnedOrbitalAtkArea = null;
        }
    }


    public override void OnHoldNormalKey()
    {
        base.OnHoldNormalKey();

        if (m_SpawnedOrbitalAtkArea)
        {
            Vector3 trackingPos = MyPlayerOwner.MyCursorWorldPos;
            if (Vector3.Distance(transform.position, MyPlayerOwner.MyCursorWorldPos) > MaxDistance)
            {
                // A point out of range is pulled back along the same direction. With MaxDistance
                // 10 and the cursor 25 units away, the area tracks a point 10 units toward the
                // cursor.
                trackingPos = transform.position + (trackingPos - transform.position).normalized * MaxDistance;
            }
            
            m_SpawnedOrbitalAtkArea.TrackingTraget(trackingPos);
        }
    }


    public override void OnWeaponEnterFireState()
    {
        base.OnWeaponEnterFireState();
    }
}

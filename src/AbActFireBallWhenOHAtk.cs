/*
 * After the base launch, re-aims the projectile along the player's weapon aim, rotated around Z by
 * a random multiple of a fixed angle step.
 */
using UnityEngine;

public class AbActFireBallWhenOHAtk : AbActLaunchSinglePro
{
    protected float m_PerRandomAngle = 5f;
    protected int m_randomIndexLim = 5;
    protected float m_randomAngle;
    protected override void LaunchProjectile(Vector3 launchPos, Vector3 towardVec)
    {
        base.LaunchProjectile(launchPos, towardVec);

        //散射一次
        int tempIndex = Random.Range(-m_randomIndexLim, m_randomIndexLim + 1);
        // The integer Range excludes its max, so the index runs from -5 to 5 and the angle is -25
        // to 25 degrees in steps of 5; for example, index -2 gives -10 degrees.
        m_randomAngle = tempIndex * m_PerRandomAngle;
        Vector3 tempVec = Quaternion.AngleAxis(m_randomAngle, Vector3.forward) * MyPlayer.WeaponAimDir;
        LaunchTowardVec = tempVec;
        AssignProToward(LaunchTowardVec);
    }
}

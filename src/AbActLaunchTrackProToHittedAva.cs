/*
 * Launches one projectile, turns it a random 30 to 75 degrees either way around the Z axis, and
 * then sets it to home in on the avatar that was hit. This happens only when the linked passive
 * ability is triggered by an owner projectile hitting an avatar.
 */
using Projectile;
using Sirenix.OdinInspector;
using UnityEngine;

public class AbActLaunchTrackProToHittedAva : AbActLaunchSinglePro
{
    [Header("track pro")]
    [Tooltip("跟踪的旋转速度（角速度）")]
    public float TrackRotateSpd;

    [Tooltip("发射后延迟多少秒开始跟踪")]
    public float TrackDelayTime;

    protected Transform m_TrackTrans;


    public void InitAbActLaunchTrackPro(float exeChance, GameObject proPre, AbActLaunchProjectile.AbProData proData, float rotateSpd, float delayTime)
    {
        ExecuteChance = exeChance;
        TheProPre = proPre;
        OriProDmg = proData.ProDmg;
        OriProSpd = proData.ProSpd;
        OriProLifeTime = proData.ProLifeTime;
        OriProCritChance = proData.ProCritChance;
        OriProHitForceV = proData.ProHitForceV;
        OriProHitTime = proData.ProHitTime;
        TrackRotateSpd = rotateSpd;
        TrackDelayTime = delayTime;
    }
    /// <summary>
    /// All three must hold: a linked passive ability exists, its trigger is OnOwnerProHitAva, and
    /// the base check passes.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        bool ifCond = false;
        if (RelativePAb != null)
        {
            if (RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva)
            {
                ifCond = true;
            }
        }
        return ifCond && base.CheckSpecificExtraCond();
    }
    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // Range(2, 6) excludes 6, so idx is 2 to 5 and the turn is 30, 45, 60 or 75 degrees. For
        // example, idx 3 with sign -1 turns LaunchTowardVec by -45 degrees.
        int posiOrNegi = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
        int idxDeltaAngel = UnityEngine.Random.Range(2, 6);
        Vector3 newToward = Quaternion.AngleAxis(idxDeltaAngel * 15f * posiOrNegi, Vector3.forward) * LaunchTowardVec;

        AssignProToward(newToward);

        // Tracking is set after base.ExecuteAction, because that call fills SpawnedPro.
        m_TrackTrans = AvaOwnerAtked.transform;
        SpawnedPro.ToggleProTrackByOutside(true);
        SpawnedPro.AssignTrackData(m_TrackTrans, TrackRotateSpd, TrackDelayTime);
    }
}

/*
 * Forwards a punching hand's hooks to Punch. These cover player tracking, drill destruction and
 * the center particle, each switched on and off in pairs.
 */
using UnityEngine;
/// <summary>
///  末日审判官“重击手”自定义动画事件
/// </summary>
public class InquisitorPunchHandAnimEvent : EnemyAnimEvent
{
    public InquisitorHand_PunchHand Punch;

    [Tooltip("播放击中地面音效")]
    public GameObject HitDownSE;
    public void StartTrack()
    {
        Punch.StartTrackPlayer();
    }
    public void EndTrack()
    {
        Punch.EndTrackPlayer();
    }

    public void AbleDestoryDrill()
    {
        Punch.AbleDestoryDrill();
    }
    public void UnableDestoryDrill()
    {
        Punch.UnableDestoryDrill();
    }
    public void ShowToCenterParticle()
    {
        Punch.ShowToCenterParticle();
    }
    public void CloseToCenterParticle()
    {
        Punch.CloseToCenterParticle();
    }
    /// <summary>
    /// Reaches the boss through the hand's shoulder. The cast yields null when RelatedBoss is not
    /// an Inquisitor, and the call then throws a NullReferenceException.
    /// </summary>
    public void LaunchCenterAtk()
    {
        (Punch.RelShoulder.RelatedBoss as Inquisitor).LaunchCenterAtk();
    }

    public void PlayHitDownSE()
    {
        AudioManager.PlaySoundEffectWithOverride(HitDownSE, transform.position);
    }

}

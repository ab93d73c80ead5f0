/*
 * Arena for the Dominator boss. After spawn it gives the boss its movement limits for several
 * modes and the room's edges as plain coordinates. Entering the room widens the camera and raises
 * its offset, and leaving restores the defaults. Ground particle systems are switched on and off
 * after delays through two separate coroutine handles; defeat or failure cancels both and turns
 * all emission off.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 统治者类型的房间
/// </summary>
public class BossRoom_Dominator : BasicBossRoom
{
    [Header("")]
    [Tooltip("模式2左侧最大移动到位置")]
    public Transform LeftMaxPos;
    [Tooltip("模式2右侧最大移动到位置")]
    public Transform RightMaxPos;

    [Tooltip("")]
    public Transform RoomBoundaryLeft;
    [Tooltip("")]
    public Transform RoomBoundaryRight;
    [Tooltip("")]
    public Transform RoomBoundaryTop;
    [Tooltip("")]
    public Transform RoomBoundaryBottom;

    [Header("Mode3")]
    [Tooltip("第三阶段最左侧移动点")]
    public Transform Mode3LeftPos;
    [Tooltip("第四阶段最右侧移动点")]
    public Transform Mode3RightPos;

    [Header("Mode4")]
    [Tooltip("")]
    public Transform Mode4TargetPos;
    [Tooltip("飞行模式终点")]
    public Transform FlyCheckPos;

    [Tooltip("")]
    public ParticleSystem[] GroundParticleGroup;
    /// <summary>
    /// Pending delayed start; each new StartGroundParticle call replaces it.
    /// </summary>
    protected Coroutine m_OnlineStartWaitCoro;
    /// <summary>
    /// Reused holder for each system's emission module; setting enabled on it writes through to
    /// that particle system.
    /// </summary>
    ParticleSystem.EmissionModule _emitParam;
    protected Coroutine m_OnlineEndWaitCoro;


    public override void SpawnTheBoss()
    {
        // The boundaries reach the boss as numbers, top and bottom as y and left and right as x,
        // read once at spawn time.
        base.SpawnTheBoss();
        (m_CurMainBoss as Dominator).SetMaxMovePos(LeftMaxPos, RightMaxPos, BossSpawnTrans);
        (m_CurMainBoss as Dominator).SetMode3(Mode3LeftPos, Mode3RightPos, this.BossSpawnTrans);
        (m_CurMainBoss as Dominator).InitRoomBoundary( RoomBoundaryTop.position.y, RoomBoundaryBottom.position.y, RoomBoundaryLeft.position.x, RoomBoundaryRight.position.x, Mode4TargetPos, FlyCheckPos, BossSpawnTrans);
    }

    public override void OnPlayerEnterRoom()
    {
        // Set before the base call: camera offset 5 units up and ortho size 10, larger than the
        // 8.4375 that OnExitRoom restores.
        MainLevelScene.Instance.MainCamControl.PosOffsetParam = new Vector3(0f, 5f, 0f);
        MainLevelScene.Instance.MainCamControl.ChangeOrthoCamSize(10f);

        base.OnPlayerEnterRoom();
    }
    public override void OnExitRoom()
    {
        base.OnExitRoom();

        // Reset only after the base exit logic has run.
        MainLevelScene.Instance.MainCamControl.PosOffsetParam = Vector3.zero;
        MainLevelScene.Instance.MainCamControl.ChangeOrthoCamSize(8.4375f);
    }

    public void StartGroundParticle(float startDely)
    {
        // Only a pending start is cancelled; a pending end from EndGroundParticle keeps running,
        // so whichever delay finishes last decides the final state.
        if (m_OnlineStartWaitCoro != null)
        {
            StopCoroutine(m_OnlineStartWaitCoro);
        }
        // Example: StartGroundParticle(2) followed by EndGroundParticle(1) turns emission off at 1
        // s and back on at 2 s.
        m_OnlineStartWaitCoro = StartCoroutine(DelyStartGroundParticle(startDely));
    }
    public void EndGroundParticle(float endDely)
    {
        if (m_OnlineEndWaitCoro != null)
        {
            StopCoroutine(m_OnlineEndWaitCoro);
        }
        m_OnlineEndWaitCoro = StartCoroutine(DelyEndGroundParticle(endDely));
    }

    protected IEnumerator DelyStartGroundParticle(float delyTime)
    {
        yield return new WaitForSeconds(delyTime);
        for (int index = 0; index < GroundParticleGroup.Length; index++)
        {
            _emitParam = GroundParticleGroup[index].emission;
            _emitParam.enabled = true;
            // The sound call sits inside the loop, so it plays once per particle system, for
            // example three times for three systems.
            AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.DominatorGroundSmoke);
        }
    }
    protected IEnumerator DelyEndGroundParticle(float delyTime)
    {
        yield return new WaitForSeconds(delyTime);
        for (int index = 0; index < GroundParticleGroup.Length; index++)
        {
            _emitParam = GroundParticleGroup[index].emission;
            _emitParam.enabled = false;
        }
    }

    public override void OnBossBeDefeated()
    {
        base.OnBossBeDefeated();
        EndEffectGroup();
    }
    public override void OnPlayFailedInTheRoom()
    {
        base.OnPlayFailedInTheRoom();
        EndEffectGroup();
    }
    protected void EndEffectGroup()
    {
        // Stops both pending waits, so neither can switch emission back on after the fight ends.
        if (m_OnlineStartWaitCoro != null)
        {
            StopCoroutine(m_OnlineStartWaitCoro);
            m_OnlineStartWaitCoro = null;
        }
        if (m_OnlineEndWaitCoro != null)
        {
            StopCoroutine(m_OnlineEndWaitCoro);
            m_OnlineEndWaitCoro = null;
        }

        for (int index = 0; index < GroundParticleGroup.Length; index++)
        {
            _emitParam = GroundParticleGroup[index].emission;
            _emitParam.enabled = false;
        }
        for (int index = 0; index < GroundParticleGroup.Length; index++)
        {
            _emitParam = GroundParticleGroup[index].emission;
            _emitParam.enabled = false;
        }
    }

}

/*
 * Small spider enemy that holds one spawn sound effect while alive and forwards indexed animation
 * calls to its extra Animator list; on death it stops the sound and lowers the spider room's live
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

public class Boss_SmallSpider : Enemy, IIndexAnimPlayer
{
    [Header("")] [Tooltip("追加的额外动画控制器")]
    public List<Animator> AdditAnimList = new List<Animator>();

    protected SoundEffectObj m_SpawnedSmallSpiderSE;

    private BossRoom_Spider _spiderRoom;
    void IIndexAnimPlayer.PlayTargetAnim(int controllerIndex, string clipName)
    {
        AdditAnimList[controllerIndex].Play(clipName);
    }

    protected override void InitEnemyData()
    {
        base.InitEnemyData();
        // At most one sound per instance; none starts while an earlier one is still held, and
        // Death clears it.
        if (!m_SpawnedSmallSpiderSE) m_SpawnedSmallSpiderSE = AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.SmallSpider);
    }


    AnimatorStateInfo IIndexAnimPlayer.GetCurrentAnimatorStateInfo(int index, int layerIndex)
    {
        return AdditAnimList[index].GetCurrentAnimatorStateInfo(layerIndex);
    }

    public override void Death()
    {
        base.Death();
        if (m_SpawnedSmallSpiderSE)
        {
            m_SpawnedSmallSpiderSE.StopAndDespawnSFX();
            m_SpawnedSmallSpiderSE = null;
        }

        // The room is the player's current room; when it is not a BossRoom_Spider the cast gives
        // null and the count stays unchanged.
        _spiderRoom = MainLevelScene.PlayerSc.RelativeDungRoom as BossRoom_Spider;
        if (_spiderRoom) _spiderRoom.CurSmallSpiderNum--;
    }
}

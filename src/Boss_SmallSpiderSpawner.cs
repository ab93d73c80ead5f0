/*
 * Spawner body part that lowers the player's spider room spawner count before running its base
 * death.
 */
using UnityEngine;

public class Boss_SmallSpiderSpawner : BossBodyPartEnemy
{
    [Header("")] [Tooltip("最大数量")] public int MaxNum;

    private BossRoom_Spider _spiderRoom;
    public override void Death()
    {
        _spiderRoom = MainLevelScene.PlayerSc.RelativeDungRoom as BossRoom_Spider;
        if (_spiderRoom) _spiderRoom.CurSpiderSpawnerNum--;
        base.Death();
    }
}

/*
 * Pooled spawn effect that carries which enemy ID to create and in which room. When NoneParaFun01
 * runs, the enemy is spawned through the wave room action if one was assigned, or through
 * LevelAdjuster if not. An arrival sound then plays.
 */
using UnityEngine;
using Pixeye.Unity;
using PathologicalGames;

public class EnemySpawnEffect : EffectAnimObj
{
    [HideInInspector]
    public DungeonRoom RelativeRoom;

    [HideInInspector]
    public RoomActions.SpawnSpecificWaveEnemy SpawnEnemyRoomAct;

    [HideInInspector]
    public int ToSpawnEnemyID;

    [HideInInspector]
    public bool IsThisWaveLastOne;

    [Foldout("音效相关", true)]

    [Tooltip("到达时音效")]
    public GameObject ArriveSFXPre;

    public override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);
        // Reset on spawn so a reused instance keeps no earlier room or wave action.
        // IsThisWaveLastOne is reset on despawn instead.
        RelativeRoom = null;
        ToSpawnEnemyID = 0;
        SpawnEnemyRoomAct = null;

    }

    public override void OnDespawned()
    {
        base.OnDespawned();
        IsThisWaveLastOne = false;
    }

    public void AssignRelativeObj(RoomActions.SpawnSpecificWaveEnemy roomAct,int enemyID)
    {
        SpawnEnemyRoomAct = roomAct;
        RelativeRoom = roomAct.RelativeRoom;
        ToSpawnEnemyID = enemyID;

        // Marks the wave's last enemy when the action's current index equals its entry count, e.g.
        // index 5 with 5 entries.
        if (SpawnEnemyRoomAct.CurSpawningEnemyIndex == SpawnEnemyRoomAct.SpawnInfoByWaveLv.Count)
        {
            IsThisWaveLastOne = true;
        }
    }

    /// <summary>
    /// This overload assigns no wave action, so NoneParaFun01 takes the LevelAdjuster path.
    /// </summary>
    public void AssignRelativeObj(DungeonRoom room, int enemyID)
    {
        RelativeRoom = room;
        ToSpawnEnemyID = enemyID;
    }

    public override void NoneParaFun01()
    {
       if(SpawnEnemyRoomAct != null)
        {
            SpawnEnemyRoomAct.SpawnEnemyAtEndOfEffect(this, ToSpawnEnemyID, transform);
        }
       else
        {
            LevelAdjuster.InsLevelAdjuster.SpawnEnemyAtEndOfEffect(this, ToSpawnEnemyID, transform);
        }

        if (ArriveSFXPre)
        {
            AudioManager.PlaySoundEffectWithOverride(ArriveSFXPre, transform.position);
        }
    }
}

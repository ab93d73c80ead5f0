/*
 * Once the boss is defeated, waits one second, spawns five enemies of a single ID at the first
 * five spawn points, and then rolls every loot entry of the room. FakeDeadBoss is hidden on spawn
 * and shown again when a saved room that was already cleared is restored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MMMobile;

/// <summary>
/// ASU原型型号 大将 -> BOSS
/// </summary>
public class BossRoom_ASU : BasicBossRoom
{
    [Tooltip("")]
    public int LittleDogID;
    [Tooltip("")]
    public List<Transform> SpawnPos;

    [Tooltip("")]
    public GameObject FakeDeadBoss;



    protected override void OnSpawned()
    {
        base.OnSpawned();
        FakeDeadBoss.gameObject.SetActive(false);
    }

    public override void RedoMidway(SaveDataContainer _container)
    {
        base.RedoMidway(_container);
        if (IsCleared)
        {
            FakeDeadBoss.gameObject.SetActive(true);
        }
    }

    public override void OnBossBeDefeated()
    {
        base.OnBossBeDefeated();
        StartCoroutine(DelyAction());
    }
    IEnumerator DelyAction()
    {
        yield return new WaitForSeconds(1.0f);
        // Reads SpawnPos[0] through SpawnPos[4], so the list needs at least five entries or the
        // indexer throws.
        for(int i = 0; i < 5; i++)
        {
            var go = MainLevelScene.Instance.SpawnEnemyByID(LittleDogID, SpawnPos[i].position);
            if (go)
            {
                go.ActiveAndGetReady();
                // Links each spawned enemy to the player's current room.
                go.AssignEnemyRelatedRoom( MainLevelScene.PlayerSc.RelativeDungRoom);
            }
        }

        // Makes one DecideAndDropLootByIndex call per entry of RoomLootActList, in list order.
        for (int lootIndex = 0; lootIndex < this.RoomLootActList.Count; lootIndex++)
        {
            DecideAndDropLootByIndex(lootIndex);
        }
    }
}

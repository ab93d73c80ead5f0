// The dungeon's enemy wave level: rooms the player clears raise the wave level the next room's spawns use.
using RoomActions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class DungeonTests : LevelTest
    {
        [Fact]
        public void ClearedRoomsRaiseTheEnemyWaveLevel()
        {
            MMDungeonGenerator gen = null;
            // gen is assigned inside the load callback, so it stays null until LoadMainLevel has
            // run that callback.
            LoadMainLevel(() => gen = Make<MMDungeonGenerator>(depth: 0));
            var room = new GameObject("NormalRoom").AddComponent<DungeonRoom>();
            room.RoomClass = DungeonRoom.ClassOfRoom.Normal;
            var levels = new SpawnSpecificWaveEnemy.LevelOfWave[8];
            for (int i = 0; i < levels.Length; i++)
            {
                // Refreshing before the read makes levels[i] the wave level after i cleared rooms.
                // The asserts expect Lv1 after 3 clears, Lv2 after 4 and after 6, and Lv3 after 7.
                gen.UpdateEnemyWaveLvByClearRoomNum();
                levels[i] = gen.CurEnemyWaveLevel;
                gen.OnPlayerClearARoom(room);
            }
            Assert.Equal(SpawnSpecificWaveEnemy.LevelOfWave.Lv1, levels[3]);
            Assert.Equal(SpawnSpecificWaveEnemy.LevelOfWave.Lv2, levels[4]);
            Assert.Equal(SpawnSpecificWaveEnemy.LevelOfWave.Lv2, levels[6]);
            Assert.Equal(SpawnSpecificWaveEnemy.LevelOfWave.Lv3, levels[7]);
            // Each of the eight clears of the Normal-class room adds to the normal room count.
            Assert.Equal(8, gen.PlayerHasClearedNormalRoomNum);
        }
    }
}

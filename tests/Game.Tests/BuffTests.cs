// A property buff on an enemy: spawned and assigned by the avatar, its value applied, then taken off when its time runs out.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BuffTests : LevelTest
    {
        Enemy SpawnBreaker()
        {
            var prefab = BreakerPrefab();
            BattleInfoShowMng.BIMInstance.IfShowBattleInforBySetting = false;
            var enemy = Level.GenerateEnemyByPrefab(prefab, Vector3.zero);
            enemy.ActiveAndGetReady();
            Level.GameState = MainLevelScene.GameTotalState.Ongoing;
            return enemy;
        }

        [Fact]
        public void SlowBuffCutsMoveSpeedForItsDurationThenIsRemoved()
        {
            LoadMainLevel();
            var enemy = SpawnBreaker();
            float speed = enemy.CurMoveSpeed;
            var pre = EngineLoop.CreatePrefab("SlowBuff", typeof(PropertyBuff)).GetComponent<PropertyBuff>();
            pre.PropertyType = PropertyBuff.TypeOfProperty.MoveSpeed;
            pre.ValueType = PropertyBuff.TypeOfValue.Negative;
            pre.BuffTotalType = Buff.TotalTypeOfBuff.PropertyBuff;
            pre.DurationType = Buff.TypeOfDuration.ByTime;

            // A Negative move-speed buff of 0.4 leaves a rate of 1 − 0.4 = 0.6, applied at once to
            // the current speed.
            var buff = enemy.SpawnAndAssignBuff(pre.gameObject, enemy, 0.4f, 1f);
            enemy.CheckBuffAndAdd(buff);
            Assert.Contains(buff, enemy.PropertyBuffList);
            Assert.Equal(0.6f, enemy.GlobalMoveSpeedRate, 4);
            Assert.Equal(speed * 0.6f, enemy.CurMoveSpeed, 4);

            // The buff must still hold after 50 frames and be gone after 65 more in total.
            // Changing its duration or the loop's frame time moves these counts.
            Frames(50);
            Assert.Equal(0.6f, enemy.GlobalMoveSpeedRate, 4);
            Frames(15);
            Assert.DoesNotContain(buff, enemy.PropertyBuffList);
            Assert.Equal(1f, enemy.GlobalMoveSpeedRate, 4);
            Assert.Equal(speed, enemy.CurMoveSpeed, 4);
        }
    }
}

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

        // A property buff's prefab, its time running by the clock.
        static PropertyBuff BuffPrefab(string name, PropertyBuff.TypeOfProperty type, PropertyBuff.TypeOfValue value)
        {
            var pre = EngineLoop.CreatePrefab(name, typeof(PropertyBuff)).GetComponent<PropertyBuff>();
            pre.PropertyType = type;
            pre.ValueType = value;
            pre.BuffTotalType = Buff.TotalTypeOfBuff.PropertyBuff;
            pre.DurationType = Buff.TypeOfDuration.ByTime;
            return pre;
        }

        [Fact]
        public void SlowBuffCutsMoveSpeedForItsDurationThenIsRemoved()
        {
            LoadMainLevel();
            var enemy = SpawnBreaker();
            float speed = enemy.CurMoveSpeed;
            var pre = BuffPrefab("SlowBuff", PropertyBuff.TypeOfProperty.MoveSpeed, PropertyBuff.TypeOfValue.Negative);

            var buff = enemy.SpawnAndAssignBuff(pre.gameObject, enemy, 0.4f, 1f);
            enemy.CheckBuffAndAdd(buff);
            Assert.Contains(buff, enemy.PropertyBuffList);
            Assert.Equal(0.6f, enemy.GlobalMoveSpeedRate, 4);
            Assert.Equal(speed * 0.6f, enemy.CurMoveSpeed, 4);

            Frames(50);
            Assert.Equal(0.6f, enemy.GlobalMoveSpeedRate, 4);
            Frames(15);
            Assert.DoesNotContain(buff, enemy.PropertyBuffList);
            Assert.Equal(1f, enemy.GlobalMoveSpeedRate, 4);
            Assert.Equal(speed, enemy.CurMoveSpeed, 4);

            // a full slow all but stops the enemy, and gives its speed back when it runs out
            var full = enemy.SpawnAndAssignBuff(pre.gameObject, enemy, 1f, 1f);
            enemy.CheckBuffAndAdd(full);
            Assert.InRange(enemy.GlobalMoveSpeedRate, 0f, 0.001f);
            Frames(65);
            Assert.DoesNotContain(full, enemy.PropertyBuffList);
            Assert.Equal(1f, enemy.GlobalMoveSpeedRate, 4);
            Assert.Equal(speed, enemy.CurMoveSpeed, 4);
        }

        [Fact]
        public void StackingBuffAddsItsLayersThenTakesThemAllOffWhenItRunsOut()
        {
            LoadMainLevel();
            var enemy = SpawnBreaker();
            float start = enemy.GlobalExDmgRate2Shield;
            var pre = BuffPrefab("ShieldBreakBuff", PropertyBuff.TypeOfProperty.ExDmgRate2Shield, PropertyBuff.TypeOfValue.Positive);

            // an ability's add-buff action with stacking puts the same prefab's buff on twice: the second stacks on the first
            var act = new GameObject("AddBuff").AddComponent<AbActAddOneBuff>();
            var buff = enemy.SpawnAndAssignBuff(pre.gameObject, act, 0.2f, 1f, 3);
            enemy.CheckBuffAndAdd(buff);
            Assert.Equal(start + 0.2f, enemy.GlobalExDmgRate2Shield, 4);
            enemy.CheckBuffAndAdd(enemy.SpawnAndAssignBuff(pre.gameObject, act, 0.2f, 1f, 3));
            Assert.Single(enemy.PropertyBuffList);
            Assert.Equal(2, buff.CurSuperposTimes);
            Assert.Equal(start + 0.4f, enemy.GlobalExDmgRate2Shield, 4);

            Frames(65);
            Assert.Empty(enemy.PropertyBuffList);
            Assert.Equal(start, enemy.GlobalExDmgRate2Shield, 4);
        }
    }
}

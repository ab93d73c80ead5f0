// Combat: a talent triggered by a hit on the player, and its own condition; a despawned laser.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CombatTests : LevelTest
    {
        [Fact]
        public void HitTalentHeatsTheWeaponUnlessItIsOverheated()
        {
            var weapon = EquipRifle();
            // The talent prefab fires when the player is hit anywhere in the level and has a
            // 1-second cooldown; its main action, a child object, adds a fixed 30 heat.
            var talentPre = EngineLoop.CreatePrefab("HeatOnHit", typeof(BasicPassiveAbility)).GetComponent<BasicPassiveAbility>();
            talentPre.TriggerArea = BasicPassiveAbility.AreaOfTrigger.GlobalTrigger;
            talentPre.TriggerActionType = BasicPassiveAbility.TypeOfTriggerAction.OnBeHitted;
            talentPre.OriCDTime = 1f;
            var addHeat = new GameObject("AddHeat").AddComponent<AbActAddHeat>();
            addHeat.transform.SetParent(talentPre.transform, false);
            addHeat.AddHeatVType = AbActAddHeat.TypeOfAddHeatValue.ByFixedV;
            addHeat.EffectValue = 30f;
            talentPre.MainAction = addHeat;
            var talent = Level.AddTargetPAbByPrefab(talentPre.gameObject);

            BattleInfoShowMng.BIMInstance.IfShowBattleInforBySetting = false;
            var enemy = Level.GenerateEnemyByPrefab(BreakerPrefab(), Vector3.zero);
            enemy.ActiveAndGetReady();
            Level.GameState = MainLevelScene.GameTotalState.Ongoing;
            Level.GamePart = MainLevelScene.PartOfGame.InDungeon;
            var player = MainLevelScene.PlayerSc;

            // A 10-damage normal hit from the enemy triggers the talent: the weapon's heat reads
            // 30 and the cooldown has started.
            player.GetHittedJudgement(enemy, BasicAvatar.TypeOfDmgOrHeal.Normal, 10, enemy.transform.position);
            Assert.Equal(30f, weapon.CurHeatValue);
            Assert.True(talent.IsInCD);

            // These frames are enough for the 1-second cooldown to run out, so a new hit could
            // trigger the talent again.
            Frames(70);
            Assert.False(talent.IsInCD);
            weapon.GetExtraHeatToOH(false);
            // With the weapon overheated, the on-hit trigger returns 0 and the cooldown stays off,
            // so the talent did not fire.
            Assert.Equal(0, player.TriggerOnBeHittedPAb(enemy, BasicAvatar.TypeOfDmgOrHeal.Normal, 10));
            Assert.False(talent.IsInCD);
        }

        [Fact]
        public void DespawnedLaserCastsNoRay()
        {
            LoadMainLevel();
            var pre = EngineLoop.CreatePrefab("LaserRay", typeof(BoxCollider), typeof(Projectile.LaserRayPro)).GetComponent<Projectile.LaserRayPro>();
            Fill(pre, 0);
            pre.MySprite.AddComponent<SpriteRenderer>();
            pre.MySprite.AddComponent<ProjectileAnimEvent>();
            pre.HitObsEffectPre = pre.RayEndSomkeEffect = null;
            pre.RayMaxDistance = 10f;
            // The mask has bit 11 alone, which is the wall's layer, so the ray can meet the wall.
            pre.RayDetectLayer = 1 << 11;
            var wall = new GameObject("Wall", typeof(BoxCollider)) { layer = 11, tag = "TerrainObs" };
            wall.transform.position = new Vector3(5f, 0f, 0f);
            var pool = Level.PlayerProjectilePool;
            var laser = pool.Spawn(pre.transform).GetComponent<Projectile.LaserRayPro>();
            laser.SetTowardVec(Vector3.right);
            var end = new Vector3(4.5f, 0f, 0f);
            // The ray stops at the wall's near face, x = 4.5, which is half of the default unit
            // box short of the wall's centre at 5.
            Assert.Equal(end, laser.CurrentImpactInfor.EndPosition);

            // Once despawned, the laser keeps its last impact: moving the wall to 8 and turning
            // the laser again leaves the end at 4.5, so no new ray was cast.
            pool.Despawn(laser.transform);
            wall.transform.position = new Vector3(8f, 0f, 0f);
            laser.SetTowardVec(Vector3.right);
            Assert.Equal(end, laser.CurrentImpactInfor.EndPosition);
        }
    }
}

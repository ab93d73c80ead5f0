// A weapon equipped on the player as the main level installs its rookie weapons: heat per shot, overheat, recovery.
using UnityEngine;
using Weapon;
using Xunit;

namespace Game.Tests
{
    public class GearTests : LevelTest
    {
        // The player's robot frame from the pool and the rifle from the gear prefabs, equipped in the first slot.
        BasicWeapon EquipRifle()
        {
            var rifle = EngineLoop.CreatePrefab("OriginRifle", typeof(BoxCollider), typeof(TutorialWeapon)).GetComponent<TutorialWeapon>();
            rifle.EquipmentID = 1000310;
            Fill(rifle, 0);
            var frame = EngineLoop.CreatePrefab("PlayerRobotFrame", typeof(Rigidbody), typeof(Player));
            Fill(frame.GetComponent<Player>(), 1);
            frame.GetComponent<Player>().OverHeatSoundPre = null;
            LoadMainLevel(() => Make<MachineLabUI>(depth: 1), rifle.gameObject);

            var player = Level.PlayerPool.Spawn(frame).GetComponent<Player>();
            player.PreInitPropertyData();
            var weapon = (BasicWeapon)Level.GenerateEquipmentByID(1000310);
            weapon.GetMyOwner(player.gameObject);
            weapon.BeEquippedByMechanical(1);
            Assert.Same(weapon, player.CurrentWeapon);
            return weapon;
        }

        [Fact]
        public void WeaponHeatsPerShotOverheatsAndRecovers()
        {
            var weapon = EquipRifle();
            Assert.True(weapon.AbleToFire());

            for (int i = 0; i < 19; i++) weapon.IncreaseHeat();
            Assert.Equal(95f, weapon.CurHeatValue, 3);
            Assert.Equal(BasicWeapon.StateOfHeat.Normal, weapon.HeatState);
            weapon.IncreaseHeat();
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, weapon.HeatState);
            Assert.False(weapon.AbleToFire());
            weapon.IncreaseHeat();
            Assert.Equal(100f, weapon.CurHeatValue);

            Frames(170);
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, weapon.HeatState);
            Frames(20);
            Assert.Equal(BasicWeapon.StateOfHeat.Recovering, weapon.HeatState);
            Frames(125);
            Assert.Equal(BasicWeapon.StateOfHeat.Normal, weapon.HeatState);
            Assert.Equal(0f, weapon.CurHeatValue);
            Assert.True(weapon.AbleToFire());
        }

        [Fact]
        public void ExtraHeatOverheatsOnlyWhenAllowedCoolsAtTheHeatRateAndOutsideHeatCanBeRefused()
        {
            var weapon = EquipRifle();
            weapon.GetExtraHeat(500f, false, false);
            Assert.Equal(99f, weapon.CurHeatValue, 3);
            Assert.Equal(BasicWeapon.StateOfHeat.Normal, weapon.HeatState);

            Frames(60);
            Assert.Equal(74f, weapon.CurHeatValue, 1);
            weapon.CanGetExtraHeatByOutside = false;
            weapon.GetExtraHeatToOH(true);
            Assert.Equal(74f, weapon.CurHeatValue, 1);
            weapon.GetExtraHeatToOH(false);
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, weapon.HeatState);
        }
    }
}

// A weapon equipped on the player as the main level installs its rookie weapons: heat per shot, overheat, recovery.
using UnityEngine;
using Weapon;
using Xunit;
using Object = UnityEngine.Object;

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
            LoadMainLevel(() =>
            {
                Make<MachineLabUI>(depth: 1);
                var ui = Make<UIManager>(depth: 0);
                ui.WeaponStateBoxMng = Make<WeaponStateBoxManager>(depth: 1);
                ui.BattleInfoMng = Object.FindObjectOfType<BattleInfoShowMng>();
                ui.BattleInfoMng.WeaponHUD = Make<PlayerWeaponBattleHUD>();
            }, rifle.gameObject);

            var player = Level.PlayerPool.Spawn(frame).GetComponent<Player>();
            player.PreInitPropertyData();
            var weapon = (BasicWeapon)Level.GenerateEquipmentByID(1000310);
            weapon.GetMyOwner(player.gameObject);
            weapon.BeEquippedByMechanical(1);
            UIManager.UIMInstance.BattleInfoMng.InitExtraData(player);
            Assert.Same(weapon, player.CurrentWeapon);
            return weapon;
        }

        // The heat pin of the player's weapon HUD, which follows the current weapon's heat ratio.
        static float HeatPin() => UIManager.UIMInstance.BattleInfoMng.WeaponHUD.HeatPin.fillAmount;

        [Fact]
        public void WeaponHeatsPerShotOverheatsAndRecovers()
        {
            var weapon = EquipRifle();
            Assert.True(weapon.AbleToFire());

            for (int i = 0; i < 19; i++) weapon.IncreaseHeat();
            Assert.Equal(95f, weapon.CurHeatValue, 3);
            Assert.Equal(0.95f, HeatPin(), 3);
            Assert.Equal(BasicWeapon.StateOfHeat.Normal, weapon.HeatState);
            weapon.IncreaseHeat();
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, weapon.HeatState);
            Assert.False(weapon.AbleToFire());
            weapon.IncreaseHeat();
            Assert.Equal(100f, weapon.CurHeatValue);
            Assert.Equal(1f, HeatPin());

            Frames(170);
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, weapon.HeatState);
            Frames(20);
            Assert.Equal(BasicWeapon.StateOfHeat.Recovering, weapon.HeatState);
            Assert.Equal(weapon.CurHeatValue / 100f, HeatPin(), 3);
            Frames(125);
            Assert.Equal(BasicWeapon.StateOfHeat.Normal, weapon.HeatState);
            Assert.Equal(0f, weapon.CurHeatValue);
            Assert.Equal(0f, HeatPin());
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
            Assert.Equal(0.74f, HeatPin(), 2);
            weapon.CanGetExtraHeatByOutside = false;
            weapon.GetExtraHeatToOH(true);
            Assert.Equal(74f, weapon.CurHeatValue, 1);
            weapon.GetExtraHeatToOH(false);
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, weapon.HeatState);
        }
    }
}

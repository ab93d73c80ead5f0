// A weapon equipped on the player as the main level installs its rookie weapons: heat per shot, overheat, recovery.
using UnityEngine;
using Weapon;
using Xunit;

namespace Game.Tests
{
    public class GearTests : LevelTest
    {
        // The heat pin of the player's weapon HUD, which follows the current weapon's heat ratio.
        static float HeatPin() => UIManager.UIMInstance.BattleInfoMng.WeaponHUD.HeatPin.fillAmount;

        [Fact]
        public void WeaponHeatsPerShotOverheatsAndRecovers()
        {
            var weapon = EquipRifle();
            Assert.True(weapon.AbleToFire());
            // The robot's overheat smoke and the rifle's point it comes out of.
            var smoke = new GameObject("OHSmoke");
            smoke.SetActive(false);
            MainLevelScene.PlayerSc.OHSmokeParticleList = new System.Collections.Generic.List<GameObject> { smoke };
            weapon.OHEffectPointList.Add(new GameObject("OHPoint").transform);

            // 19 shots reach 95 heat, so each shot adds 5. The HUD pin shows heat over 100, and
            // the weapon stays Normal just under the cap.
            for (int i = 0; i < 19; i++) weapon.IncreaseHeat();
            Assert.Equal(95f, weapon.CurHeatValue, 3);
            Assert.Equal(0.95f, HeatPin(), 3);
            Assert.Equal(BasicWeapon.StateOfHeat.Normal, weapon.HeatState);
            // The 20th shot reaches 100 and switches to OverHeat. That blocks firing, turns the
            // smoke on and parents it to the rifle's effect point.
            weapon.IncreaseHeat();
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, weapon.HeatState);
            Assert.False(weapon.AbleToFire());
            Assert.True(smoke.activeSelf);
            Assert.Same(weapon.OHEffectPointList[0], smoke.transform.parent);
            // A further shot while overheated leaves the heat at 100.
            weapon.IncreaseHeat();
            Assert.Equal(100f, weapon.CurHeatValue);
            Assert.Equal(1f, HeatPin());

            // OverHeat lasts more than 170 and at most 190 frames before Recovering begins.
            // Recovery hides the smoke, and the pin keeps tracking heat over 100.
            Frames(170);
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, weapon.HeatState);
            Frames(20);
            Assert.Equal(BasicWeapon.StateOfHeat.Recovering, weapon.HeatState);
            Assert.Equal(weapon.CurHeatValue / 100f, HeatPin(), 3);
            Assert.False(smoke.activeSelf);
            // 125 more frames bring heat back to 0 and the state to Normal, so the weapon can fire
            // again.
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
            // With both flags false, 500 extra heat stops at 99 rather than overheating.
            weapon.GetExtraHeat(500f, false, false);
            Assert.Equal(99f, weapon.CurHeatValue, 3);
            Assert.Equal(BasicWeapon.StateOfHeat.Normal, weapon.HeatState);

            // 60 frames cool the heat from 99 to 74, a drop of 25.
            Frames(60);
            Assert.Equal(74f, weapon.CurHeatValue, 1);
            Assert.Equal(0.74f, HeatPin(), 2);
            weapon.CanGetExtraHeatByOutside = false;
            // With CanGetExtraHeatByOutside false, the call passing true is refused and heat stays
            // at 74. The call passing false still forces OverHeat.
            weapon.GetExtraHeatToOH(true);
            Assert.Equal(74f, weapon.CurHeatValue, 1);
            weapon.GetExtraHeatToOH(false);
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, weapon.HeatState);
        }
    }
}

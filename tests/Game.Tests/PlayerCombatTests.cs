// Combat with the robot installed at the born place and launched to the dungeon: move, aim, fire and weapon switch; a body gear skill;
// hits, a slow and death; an enemy's tree, shot and cooldown; an enemy's side move suspended, its circle warning area filled;
// a boss-only bullet passing a room enemy; summoned automata.
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using EnemyAbility;
using System.Linq;
using UnityEngine;
using Weapon;
using Xunit;

namespace Game.Tests
{
    public class PlayerCombatTests : HallTest
    {
        // A bullet prefab: its sprite with the animation events.
        static GameObject Bullet()
        {
            var pre = EngineLoop.CreatePrefab("Bullet", typeof(SphereCollider), typeof(Projectile.BasicProjectile)).GetComponent<Projectile.BasicProjectile>();
            pre.MySprite = Part<SpriteRenderer>(pre).gameObject;
            pre.MySprite.AddComponent<ProjectileAnimEvent>();
            pre.DisappearAnim = false;
            return pre.gameObject;
        }

        // A weapon prefab: its fire ability launching the bullet from the weapon's fire position, its animator and fire-position detecter.
        static GameObject Gun(int id, GameObject bullet)
        {
            var gun = Gear<TutorialWeapon>(id).GetComponent<TutorialWeapon>();
            gun.MySprite.AddComponent<Animator>();
            gun.CanFireDetectArea = Part<FirePositionDetect>(gun);
            gun.MyFireAb = Part<BasicWeaponFireAb>(gun);
            var launch = Part<AbActWeaponLaunchPro>(gun.MyFireAb);
            launch.TheProPre = bullet;
            launch.LaunchPosOnWeapon = gun.DefFirePosition;
            launch.LaunchEffectPre = launch.LaunchSFXPre = launch.TrackRadarPre = null;
            gun.MyFireAb.AllAbActList.Add(launch);
            return gun.gameObject;
        }

        // The launch from the hall (the rookie weapons) and the landing in the dungeon's first room.
        void Launch()
        {
            Robot.OverHeatSoundPre = null; // its sound effect prefabs left out
            UIManager.UIMInstance.GeneralPureTextTipBox.gameObject.SetActive(false); // shown only with a tip
            Robot.gameObject.layer = Robot.LogicCollider.layer = 10; // the robot and its hit box in the player's layer
            Robot.LogicCollider.AddComponent<BoxCollider>();
            Make<TutorialManager>(depth: 0); // the level's, which the backpack key asks
            UIManager.UIMInstance.UICanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
            Level.StartLevel();
            Frames(30);
            Level.OnCompletePlayerStage(MainLevelScene.PartOfGame.InDungeon, false, false);
            var room = Make<DungeonRoom>(depth: 0); // the first room, cleared
            room.IsCleared = room.HasBeenExplored = true;
            room.OnPlayerEnterRoom();
            AudioManager.AudioMngIns.SE_PlayerDead = Sound<SoundEffectObj>(); // the death sound
            Frames(2);
        }

        // An engine prefab with its skill (a turbo burst costing electricity, switching the engine to a form that holds the robot in place);
        // its sound effect prefabs left out. Its independent part (a turret with its animator), whose opening the skill's clip plays.
        static GameObject SkillEngine(int id)
        {
            var engine = Gear<BasicEngine>(id).GetComponent<BasicEngine>();
            var skill = Part<BodyEqAAb.AAb_TctTypeF>(engine);
            skill.IfCostElec = true;
            skill.ElecFixedCost = 10f;
            skill.OriCDTime = 2f;
            skill.SkillBodyAnimStateName = skill.PosSwitchAnimStateName = "SkillSwitch";
            skill.NegSwitchAnimStateName = "SkillBack";
            skill.CanWalkAfterSwitch = false;
            skill.BodySFXPre = skill.IndiePartSFXPre = skill.SwitchAnimSFXPre = null;
            engine.MyActiveAbility = skill;
            engine.IndiePartObj = Part<IndependentPartComp>(engine, name: "Turret");
            engine.IndiePartObj.MySpriteRenderer.gameObject.AddComponent<SpriteCustomRender>();
            engine.IndiePartObj.MySpriteRenderer.gameObject.AddComponent<EquipIndePartAnimEvent>();
            var open = Part<Act_BodyEqPlayTargetAnim>(skill);
            open.IndiePAnimStateName = "TurretOpen";
            skill.AllAbActList.Add(open);
            engine.MySprite.GetComponent<BodyEquipAnimEvent>().ToExeAbActList.Add(open);
            return engine.gameObject;
        }

        // The pointer, and the machine lab's equipped slot of a gear type.
        static UnityEngine.EventSystems.PointerEventData Pointer => new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);

        EquippedGearBox Slot(Equipment.EquipmentType type) =>
            System.Array.Find(Lab.EquipGearPanle.EquippedEBoxParent.GetComponentsInChildren<EquippedGearBox>(), b => b.EType == type);

        // The pointer on an equipped slot, then on an inventory item, then the key.
        void EquipInLab(Equipment.EquipmentType slot, int id)
        {
            Slot(slot).OnPointerEnter(Pointer);
            Lab.EquipGearPanle.InventoryEBoxDict[id].OnPointerEnter(Pointer);
            Press("InstallEquipment");
            Frames(70);
        }

        // The breaker on the enemies' layer, its agent on its root.
        static GameObject BreakerOnEnemyLayer()
        {
            var prefab = BreakerPrefab();
            var breaker = prefab.GetComponent<Enemy>();
            prefab.layer = breaker.LogicCollider.layer = 12; // the enemies' layer
            Object.DestroyImmediate(breaker.MyAgent.gameObject);
            breaker.MyAgent = prefab.AddComponent<UnityEngine.AI.NavMeshAgent>(); // on its root
            return prefab;
        }

        // The breaker with its alarm radar and a shooting ability: its clip launches a bullet at its aim and ends the ability;
        // its tree searches with the radar, aims at what it found, then runs the ability (the tree's variables as the asset declares them).
        static GameObject ShootingBreaker(GameObject bullet)
        {
            var prefab = BreakerOnEnemyLayer();
            var breaker = prefab.GetComponent<Enemy>();
            breaker.MyRadar = Part<RadarDetecter>(breaker);
            breaker.MyRadar.SearchCollider = breaker.MyRadar.gameObject.AddComponent<SphereCollider>();
            breaker.MyRadar.SearchCollider.isTrigger = true;
            var ability = Part<BasicEnemyAbility>(breaker, name: "EnemyAb_Shoot");
            ability.TargetBodyAnimStateName = "Shoot";
            ability.OriCDTime = 1f;
            var launch = Part<AbActEnemyLaunchPro>(ability);
            launch.TheProPre = bullet;
            launch.AssignedLaunchPos = breaker.transform;
            launch.LaunchEffectPre = launch.LaunchSFXPre = launch.TrackRadarPre = null;
            ability.EnemyAbActionList.Add(launch);
            breaker.MyAbilityList.Add(ability);
            breaker.BaseSprite.GetComponent<EnemyAnimEvent>().AbActListRelatedWithAnimEvent.Add(launch);
            breaker.MyBT = prefab.AddComponent<BehaviorTree>();
            breaker.MyBT.SetVariable("SearchedObjList", new SharedGameObjectList());
            breaker.MyBT.Tasks.AddRange(new Task[] { new BtActRadarSearchTargetObj(), new BtActBehavAvaAimTarget(), new ExeEnemyAbility() });
            return prefab;
        }

        // An enemy bullet: its damage, speed and life, and the hit that hurts what it meets.
        static GameObject EnemyBullet(int damage)
        {
            var bullet = Bullet();
            var pro = bullet.GetComponent<Projectile.BasicProjectile>();
            pro.GetComponent<SphereCollider>().isTrigger = true;
            pro.ExtraOriDmg = damage;
            pro.ExtraOriProSpd = 10f;
            pro.ExtraOriProLifeTime = 2f;
            pro.TriggerByHitTargetLayerList.Add(Part<Projectile.ProActOnHit>(pro));
            return bullet;
        }

        // An automaton prefab (its table ID): its body parts, hit boxes and agent as the breaker's; an attack ability, and its tree
        // follows its master until inside its stopping distance, then runs the attack (the tree's variables as the asset declares them).
        static GameObject Drone(int id)
        {
            var drone = AvatarPrefab<Automata>("Drone" + id, typeof(AutomataAnimEvent));
            var prefab = drone.gameObject;
            drone.AutomataID = id;
            drone.AmTotalClass = Automata.TotalClassOfAutomata.Entity;
            drone.BodyStruct = BasicAvatar.StructOfBody.Whole;
            Object.DestroyImmediate(drone.MyAgent.gameObject);
            drone.MyAgent = prefab.AddComponent<UnityEngine.AI.NavMeshAgent>();
            drone.MyAbilityList.Add(Part<AutomataAbility.BasicAmAbility>(drone, name: "AmAb_Attack"));
            drone.MyBT.SetVariable("SearchedObjList", new SharedGameObjectList());
            var follow = new BtActMoveToTarget { TargetDecideType = BtActMoveToTarget.DecideTypeOfTarget.MasterOfMyAm, ChasePurpose = BtActMoveToTarget.PurposeOfChase.ForArrive };
            drone.MyBT.Tasks.AddRange(new Task[] { follow, new ExeAmAbility() });
            return prefab;
        }

        // A weapon whose shot summons the automaton while the robot has fewer than one out.
        static GameObject DroneLauncher(int id, GameObject drone)
        {
            var gun = Gun(id, null).GetComponent<TutorialWeapon>();
            Object.DestroyImmediate(gun.MyFireAb.AllAbActList[0].gameObject);
            var summon = Part<AbActSummonAm>(gun.MyFireAb);
            summon.TheAmPrefab = drone;
            summon.SummonEffectPre = summon.SummonSFXPre = null;
            var fewer = Part<AbActCondt.AbActCondUAVNumber>(summon);
            (fewer.PassCondition, fewer.TargetNum) = (AbActCondt.AbActCondUAVNumber.PASS_CONDITION.SMALL, 1);
            summon.ConditionsList.Add(fewer);
            gun.MyFireAb.AllAbActList[0] = summon;
            return gun.gameObject;
        }

        // The bullets in flight.
        static int Shots() => Object.FindObjectsOfType<Projectile.BasicProjectile>().Length;

        [Fact]
        public void RobotMovesAimsFiresUntilOverheatAndSwitchesWeapon()
        {
            var bullet = Bullet();
            var scatterGun = Gun(GearData.OriginWeapon02, bullet); // the rifle scatters three shots over 30 degrees, at no random
            var scatter = (AbActWeaponLaunchPro)scatterGun.GetComponent<TutorialWeapon>().MyFireAb.AllAbActList[0];
            scatter.ProSpreadStyle = AbActWeaponLaunchPro.StyleOfProSpread.Scatter;
            (scatter.ScatterProNum, scatter.ScatterAngle, scatter.ScatterAngleRandomIntensity) = (3, 30f, 0f);
            LoadHall(Gun(GearData.OriginWeapon01, bullet), scatterGun);
            Launch();
            BasicWeapon blade = Robot.Weapon01, rifle = Robot.Weapon02;
            Assert.Same(blade, Robot.CurrentWeapon);

            // the engine's top speed less the penalty of the load over its limit: 1% of the limit costs 1% of (max - min speed)
            var engine = GearData.GetEngineDetailInfor(GearData.OriginEngine);
            int mass = GearData.GetMass(GearData.OriginArmor) + GearData.GetMass(GearData.OriginEngine) + Robot.ShieldValue * Robot.PerShieldMass
                + GearData.GetMass(GearData.OriginWeapon01) + GearData.GetMass(GearData.OriginWeapon02);
            float speed = engine.MaxSpeed - Mathf.RoundToInt(mass * 100f / engine.CarryWeight) * (engine.MaxSpeed - engine.MinSpeed) / 100f;
            Vector3 start = Robot.transform.position;
            Rewired.ReInput.SetAxis("Horizontal", 1f);
            Frames(31);
            Rewired.ReInput.SetAxis("Horizontal", 0f);
            Frames(1);
            Assert.Equal(start.x + speed * 30 * Time.deltaTime, Robot.transform.position.x, 3);
            Assert.Equal(start.y, Robot.transform.position.y, 3);

            Assert.Equal(BasicAvatar.CharacterToward.Left, Robot.CharaToward);
            var target = Robot.transform.position + new Vector3(4f, 3f, 0f);
            Input.SetMousePosition(Camera.main.WorldToScreenPoint(target));
            Frames(60);
            Assert.Equal(target.x, Robot.MyCursorWorldPos.x, 2);
            Assert.Equal(target.y, Robot.MyCursorWorldPos.y, 2);
            Assert.Equal(BasicAvatar.CharacterToward.Right, Robot.CharaToward);
            Assert.Equal(Robot.AimTargetDir.normalized, Robot.WeaponAimDir.normalized);

            // the weapon rotation debuff of an overheat (BuffPrefabBase's prefab, a weapon rotation speed property buff)
            var debuff = ((GameObject)BuffPrefabBase.Instance.WRotSpdDebuffPreInOH.Asset).GetComponent<PropertyBuff>();
            (debuff.PropertyType, debuff.ValueType) = (PropertyBuff.TypeOfProperty.WRotSpeed, PropertyBuff.TypeOfValue.Negative);
            (debuff.BuffTotalType, debuff.DurationType) = (Buff.TotalTypeOfBuff.PropertyBuff, Buff.TypeOfDuration.Forever);
            Assert.Equal(1f, Robot.GlobalWRotateSpeedRate);

            // held Fire plays the fire clip, whose events launch the bullet and end the shot; the table's heat a shot
            var clip = blade.MySprite.GetComponent<WeaponAnimEvent>();
            Rewired.ReInput.SetButton("Fire", true);
            Frames(1);
            Assert.Equal(BasicWeaponFireAb.WorkStateOfFire.Working, blade.MyFireAb.FireWorkState);
            clip.ExecuteFireAct();
            Assert.Equal(1, Shots());
            Assert.Equal(GearData.GetWeaponDetailInfor(GearData.OriginWeapon01).HeatIncr, blade.CurHeatValue);
            clip.EndFire();
            Frames(1);
            Assert.Equal(blade.CurHeatRate, UIManager.UIMInstance.BattleInfoMng.WeaponHUD.HeatPin.fillAmount);
            for (int i = 0; i < 40 && blade.HeatState == BasicWeapon.StateOfHeat.Normal; i++)
            {
                Assert.Equal(BasicWeaponFireAb.WorkStateOfFire.Working, blade.MyFireAb.FireWorkState);
                clip.ExecuteFireAct();
                clip.EndFire();
                Frames(1);
            }
            Assert.Equal(BasicWeapon.StateOfHeat.OverHeat, blade.HeatState);
            Assert.Equal(1f - BuffPrefabBase.Instance.OHWRotDebuffValue, Robot.GlobalWRotateSpeedRate, 4);
            int shots = Shots();
            Frames(10);
            Assert.Equal(BasicWeaponFireAb.WorkStateOfFire.NotWorking, blade.MyFireAb.FireWorkState);
            Assert.Equal(shots, Shots());
            Rewired.ReInput.SetButton("Fire", false);

            // the blade folds, then the rifle opens (the clips' end events); a second press meanwhile is refused
            var banTip = UIManager.UIMInstance.WeaponStateBoxMng.SWBanTipAnim;
            banTip.enabled = false;
            Press("SwitchWeapon");
            Assert.Equal(BasicWeapon.StateOfWeaponWork.Transforming, blade.WeaponWorkState);
            Press("SwitchWeapon");
            Assert.True(banTip.enabled);
            clip.ExitWeaponCloseAnim();
            Assert.Same(rifle, Robot.CurrentWeapon);
            Assert.Equal(BasicWeapon.StateOfWeaponWork.Stored, blade.WeaponWorkState);
            rifle.MySprite.GetComponent<WeaponAnimEvent>().ExitWeaponOpenAnim();
            Assert.Equal(BasicWeapon.StateOfWeaponWork.Working, rifle.WeaponWorkState);
            Assert.Same(blade, Robot.UnuseWeapon);

            // a rifle shot: three bullets spread evenly about the aim, 10 degrees apart
            var inFlight = Object.FindObjectsOfType<Projectile.BasicProjectile>();
            Rewired.ReInput.SetButton("Fire", true);
            Frames(1);
            rifle.MySprite.GetComponent<WeaponAnimEvent>().ExecuteFireAct();
            var spread = Object.FindObjectsOfType<Projectile.BasicProjectile>().Except(inFlight)
                .Select(p => Vector3.SignedAngle(Robot.WeaponAimDir, p.transform.right, Vector3.forward)).OrderBy(a => a).ToArray();
            Assert.Equal(3, spread.Length);
            Assert.Equal(-10f, spread[0], 1);
            Assert.Equal(0f, spread[1], 1);
            Assert.Equal(10f, spread[2], 1);
        }

        [Fact]
        public void SkillKeyReleasesTheEngineSkillForItsElectricityUnlessBusyOrUnloaded()
        {
            int id = GearData.TutorialEngine;
            Make<PlayerExtraData>(); // the title scene's, kept: the skills' electricity cost rate at 1
            PlayerExtraData.ChangeValue("PlayerSkillEleCostEffectRate", 1f);
            var bullet = Bullet();
            LoadHall(SkillEngine(id), Gun(GearData.OriginWeapon01, bullet), Gun(GearData.OriginWeapon02, bullet));
            Launch();
            Lab.AddRecycledEquipment(Level.GenerateEquipmentByID(id), true);
            Press("Armory"); // the machine lab from the backpack, in the cleared room
            Frames(30);
            EquipInLab(Equipment.EquipmentType.Engine, id);
            Press("Start"); // leaves the lab
            var engine = Robot.EngineMode;
            var skill = engine.MyActiveAbility;
            Assert.Equal(id, engine.EquipmentID);

            float elec = Robot.ElectricityValue;
            Press("EngineSkill");
            Assert.Equal(BasicBEActiveAb.StateOfSkillRelease.InReleasing, skill.SkillReleaseState);
            Assert.Equal(elec - skill.ElecFixedCost, Robot.ElectricityValue, 0);
            elec = Robot.ElectricityValue;
            Press("EngineSkill");
            Assert.Equal(elec, Robot.ElectricityValue, 0);
            var switchClip = engine.MySprite.GetComponent<BodyEquipAnimEvent>();
            switchClip.ExeAbActByIndex(0); // the clip opens the turret; the body plays on
            Assert.True(engine.IndiePartObj.MyAnimator.GetCurrentAnimatorStateInfo(0).IsName("TurretOpen"));
            Assert.True(engine.EquipmentAnim.GetCurrentAnimatorStateInfo(0).IsName("SkillSwitch"));
            switchClip.OnEnterPositiveSwitch();
            switchClip.OnExitPositiveSwitch();
            Assert.Equal(BasicBEActiveAb.StateOfSkillRelease.NotWorking, skill.SkillReleaseState);
            Assert.True(skill.IsInCD);
            Assert.False(Robot.CanMove); // the switched form holds the robot

            // unloaded in the machine lab (the origin engine back in its place), it no longer answers the key
            Press("Armory");
            Frames(30);
            Slot(Equipment.EquipmentType.Engine).OnPointerEnter(Pointer);
            Press("Unload");
            Frames(70);
            Press("Start");
            Frames(30);
            Assert.Equal(GearData.OriginEngine, Robot.EngineMode.EquipmentID);
            Assert.False(skill.IsInCD);
            elec = Robot.ElectricityValue;
            Press("EngineSkill");
            Assert.Equal(BasicBEActiveAb.StateOfSkillRelease.NotWorking, skill.SkillReleaseState);
            Assert.Equal(elec, Robot.ElectricityValue, 0);

            // the unloaded form no longer holds the robot: it walks again
            float x = Robot.transform.position.x;
            Rewired.ReInput.SetAxis("Horizontal", 1f);
            Frames(11);
            Rewired.ReInput.SetAxis("Horizontal", 0f);
            Frames(1);
            Assert.InRange(Robot.transform.position.x - x, 0.1f, 100f);
        }

        // An engine that now and then slows its robot down for a while (the Dish: a slow buff at a fixed break here).
        static GameObject SlowingEngine(int id)
        {
            var dish = Gear<Dish>(id).GetComponent<Dish>();
            var slow = EngineLoop.CreatePrefab("SlowBuff", typeof(PropertyBuff)).GetComponent<PropertyBuff>();
            slow.PropertyType = PropertyBuff.TypeOfProperty.MoveSpeed;
            slow.ValueType = PropertyBuff.TypeOfValue.Negative;
            slow.BuffTotalType = Buff.TotalTypeOfBuff.PropertyBuff;
            slow.DurationType = Buff.TypeOfDuration.ByTime;
            dish.SlowDownBuffPre = slow.gameObject;
            dish.EffectChance = 1f;
            dish.EffectValue = 0.5f;
            dish.EffectLastTime = 1f;
            dish.MinCheckBreak = dish.MaxCheckBreak = 3f;
            return dish.gameObject;
        }

        [Fact]
        public void HitsTakeTheShieldThenTheStructureASlowLastsItsTimeAndALethalHitKills()
        {
            var bullet = Bullet();
            LoadHall(SlowingEngine(GearData.OriginEngine), Gun(GearData.OriginWeapon01, bullet), Gun(GearData.OriginWeapon02, bullet));
            Launch();
            var engine = Robot.EngineMode;
            float speed = engine.CurMoveSpeed;
            for (int i = 0; i < 200 && engine.CurMoveSpeed == speed; i++) Frames(1);
            Assert.Equal(speed * 0.5f, engine.CurMoveSpeed, 3);
            Frames(55);
            Assert.Equal(speed * 0.5f, engine.CurMoveSpeed, 3);
            Frames(10);
            Assert.Equal(speed, engine.CurMoveSpeed, 3);

            // the armour's table: its shield takes a hit less its void rate; what the shield can't hold goes to the structure
            var armor = GearData.GetArmorDetailInfor(GearData.OriginArmor);
            int shield = armor.MaxSieldValue - Mathf.RoundToInt(50 * (1 - armor.VoidDamageRate));
            var enemy = Level.GenerateEnemyByPrefab(BreakerPrefab(), Vector3.zero);
            Robot.GetHittedJudgement(enemy, BasicAvatar.TypeOfDmgOrHeal.Normal, 50, enemy.transform.position);
            Assert.Equal(shield, Robot.ShieldValue);
            Assert.Equal(armor.MaxStructValue, Robot.StructValue);
            Robot.GetHittedJudgement(enemy, BasicAvatar.TypeOfDmgOrHeal.Normal, 100, enemy.transform.position);
            Assert.Equal(0, Robot.ShieldValue);
            Assert.Equal(armor.MaxStructValue - (Mathf.RoundToInt(100 * (1 - armor.VoidDamageRate)) - shield), Robot.StructValue);

            bool dead = false;
            Robot.OnPlayerDead += () => dead = true;
            Robot.GetHittedJudgement(enemy, BasicAvatar.TypeOfDmgOrHeal.Normal, Robot.StructValue, enemy.transform.position);
            Assert.True(dead);
            Assert.Equal(BasicAvatar.TotalStateOfAvatar.Dead, Robot.AvatarTotalState);
        }

        [Fact]
        public void SpawnedEnemyFindsAimsAndShootsTheRobotThenWaitsOutItsCooldown()
        {
            var bullet = Bullet();
            LoadHall(Gun(GearData.OriginWeapon01, bullet), Gun(GearData.OriginWeapon02, bullet));
            Launch();
            BattleInfoShowMng.BIMInstance.IfShowBattleInforBySetting = false;
            var enemy = Level.GenerateEnemyByPrefab(ShootingBreaker(EnemyBullet(20)), Robot.transform.position + new Vector3(2f, 0f, 0f));
            enemy.ActiveAndGetReady();
            var ability = enemy.MyAbilityList[0];
            var clip = enemy.BaseSprite.GetComponent<EnemyAnimEvent>();
            for (int i = 0; i < 120 && ability.EnemyAbState != BasicEnemyAbility.StateOfEnAb.Working; i++) Frames(1);
            Assert.Equal(BasicEnemyAbility.StateOfEnAb.Working, ability.EnemyAbState);
            Assert.Same(Robot.gameObject, enemy.CurrentTarget);

            // the shot flies at the robot: its damage less the armour table's void rate off the shield
            int shield = Robot.ShieldValue;
            clip.ExeAbActByIndex(0);
            Frames(30);
            Assert.Equal(shield - Mathf.RoundToInt(20 * (1 - GearData.GetArmorDetailInfor(GearData.OriginArmor).VoidDamageRate)), Robot.ShieldValue);

            clip.EndAbilityByAbIndex(0);
            Assert.Equal(BasicEnemyAbility.StateOfEnAb.InCD, ability.EnemyAbState);
            Frames(55);
            Assert.Equal(BasicEnemyAbility.StateOfEnAb.InCD, ability.EnemyAbState);
            for (int i = 0; i < 60 && ability.EnemyAbState != BasicEnemyAbility.StateOfEnAb.Working; i++) Frames(1);
            Assert.Equal(BasicEnemyAbility.StateOfEnAb.Working, ability.EnemyAbState);
        }

        // A breaker prefab with an ability holding the action, which the ability's clip runs.
        static GameObject BreakerWithAbility<T>(out T act) where T : BasicAbAction
        {
            var prefab = BreakerPrefab();
            var breaker = prefab.GetComponent<Enemy>();
            var ability = Part<BasicEnemyAbility>(breaker, name: "EnemyAb");
            act = Part<T>(ability);
            ability.EnemyAbActionList.Add(act);
            breaker.MyAbilityList.Add(ability);
            breaker.BaseSprite.GetComponent<EnemyAnimEvent>().AbActListRelatedWithAnimEvent.Add(act);
            return prefab;
        }

        // The enemy spawned and readied.
        Enemy Spawn(GameObject prefab, Vector3 pos)
        {
            BattleInfoShowMng.BIMInstance.IfShowBattleInforBySetting = false;
            var enemy = Level.GenerateEnemyByPrefab(prefab, pos);
            enemy.ActiveAndGetReady();
            return enemy;
        }

        // The enemy's ability runs, and its clip's event executes the action.
        static void Execute(Enemy enemy)
        {
            enemy.MyAbilityList[0].ReadyToExeAbility();
            enemy.BaseSprite.GetComponent<EnemyAnimEvent>().ExeAbActByIndex(0);
        }

        static Transform Point(float x) => new GameObject("Point") { transform = { position = new Vector3(x, 0f, 0f) } }.transform;

        [Fact]
        public void SideMoveWithNoWaitSuspendedOnItsWayBackStopsTheEnemy()
        {
            // A breaker whose ability moves it to its side points: to the one beyond the robot, then back to its place at once.
            var prefab = BreakerWithAbility<AbActMoveToTargetSideByPlayerPos>(out var move);
            move.WaitTime = 0;
            move.OnMoveEndAct = Part<BasicAbAction>(move.transform.parent);
            var bullet = Bullet();
            LoadHall(Gun(GearData.OriginWeapon01, bullet), Gun(GearData.OriginWeapon02, bullet));
            Launch();
            float robot = Robot.transform.position.x;
            var enemy = Spawn(prefab, Robot.transform.position + new Vector3(-1f, 0f, 0f));
            var act = (AbActMoveToTargetSideByPlayerPos)enemy.MyAbilityList[0].EnemyAbActionList[0];
            (act.LeftsidePos, act.RightsidePos, act.DefaultPos) = (Point(robot - 4f), Point(robot + 3f), Point(robot - 1f)); // as the boss's room sets them
            Execute(enemy);
            for (int i = 0; i < 60 && act.RightsidePos.position.x - enemy.transform.position.x >= 0.5f; i++) Frames(1);
            Assert.InRange(enemy.transform.position.x, robot + 2.5f, robot + 3f); // at the side point: the way back begun at once

            enemy.SuspendAllBehaviour(); // its abilities suspended (a shutdown or a stun)
            float x = enemy.transform.position.x;
            Frames(30);
            Assert.Equal(x, enemy.transform.position.x); // the way back stopped with them
        }

        [Fact]
        public void CircleWarnAreaWithoutABaseFillsToItsRadius()
        {
            // A breaker whose ability shows a circle warning area of radius 2 filling in half a second; the area's prefab has its fill only.
            var prefab = BreakerWithAbility<AbActShowWarnAreaEffect>(out var warn);
            var area = EngineLoop.CreatePrefab("WarnArea", typeof(SkillAreaEffect)).GetComponent<SkillAreaEffect>();
            area.CircleFillSprite = Part<SpriteRenderer>(area, name: "Fill");
            (warn.EffectObjPre, warn.SpawnPosType) = (area.gameObject, AbActSpawnEffectObj.TypeOfSpawnPos.DefaultAtOwnerPos);
            (warn.WarnAreaType, warn.CircleTargetRadius, warn.TimeForFill) = (SkillAreaEffect.TypeOfSkillArea.Circle, 2f, 0.5f);
            var bullet = Bullet();
            LoadHall(() => Make<EffectLoader>(depth: 0), Gun(GearData.OriginWeapon01, bullet), Gun(GearData.OriginWeapon02, bullet)); // the title scene's effect loader, kept over the scene loads

            Launch();
            Execute(Spawn(prefab, Vector3.zero));
            var shown = MainLevelScene.EffectPool.GetComponentsInChildren<SkillAreaEffect>().Single();
            Frames(60);
            Assert.False(shown.gameObject.activeInHierarchy); // filled, gone
            Assert.Equal(2f / area.CircleDefaultRadius, shown.CircleFillSprite.transform.localScale.x, 2);
        }

        [Fact]
        public void ABossOnlyBulletFliesOverARoomEnemyUnhurt()
        {
            var bullet = EnemyBullet(20); // a bullet that hurts what it meets, but only a boss
            var hit = bullet.GetComponent<Projectile.BasicProjectile>().TriggerByHitTargetLayerList[0].GetComponent<Projectile.ProActOnHit>();
            hit.m_OnlyForBoss = true;
            LoadHall(Gun(GearData.OriginWeapon01, bullet), Gun(GearData.OriginWeapon02, bullet));
            Launch();
            var prefab = BreakerOnEnemyLayer();
            prefab.GetComponent<Enemy>().LogicCollider.AddComponent<BoxCollider>();
            var enemy = Spawn(prefab, Robot.transform.position + Robot.WeaponAimDir.normalized * 3f); // in the line of fire
            int shield = enemy.ShieldValue;

            // the robot fires at the breaker: the bullet goes on past it, the breaker's shield whole
            Rewired.ReInput.SetButton("Fire", true);
            Frames(1);
            Robot.CurrentWeapon.MySprite.GetComponent<WeaponAnimEvent>().ExecuteFireAct();
            Rewired.ReInput.SetButton("Fire", false);
            var shot = Object.FindObjectsOfType<Projectile.BasicProjectile>().Single();
            Frames(30);
            Assert.Equal(shield, enemy.ShieldValue);
            Assert.True(shot.IsWorking);
            Assert.InRange(Vector3.Distance(shot.transform.position, Robot.transform.position), Vector3.Distance(enemy.transform.position, Robot.transform.position) + 1f, 1000f);
        }

        [Fact]
        public void SummonSpawnsTheTablesAutomatonListedWithTheRobotAndAnUnknownIDIsRefused()
        {
            var drone = Drone(101);
            LoadHall(DroneLauncher(GearData.OriginWeapon01, drone), Gun(GearData.OriginWeapon02, Bullet()), drone, Drone(102));
            Launch();
            BattleInfoShowMng.BIMInstance.IfToggleAmHpBarBySys = false;
            var table = Level.PlayerAmManager;

            // the launcher's shot summons the drone with the table's shield and structure
            Rewired.ReInput.SetButton("Fire", true);
            Frames(1);
            var clip = Robot.CurrentWeapon.MySprite.GetComponent<WeaponAnimEvent>();
            clip.ExecuteFireAct();
            var am = Assert.Single(Robot.MyAutomataList);
            Assert.Equal(101, am.AutomataID);
            Assert.Equal(int.Parse(table.GetAmDataByID(101)[11]), am.ShieldValue);
            Assert.Equal(int.Parse(table.GetAmDataByID(101)[12]), am.StructValue);
            Assert.Contains(am, Robot.EntityAmList);
            clip.EndFire(); // with one drone out, the next shot summons none
            Frames(1);
            Assert.Equal(BasicWeaponFireAb.WorkStateOfFire.Working, Robot.CurrentWeapon.MyFireAb.FireWorkState);
            clip.ExecuteFireAct();
            Assert.Single(Robot.MyAutomataList);

            // set down away from the robot, the drone's tree walks it to the robot, stops inside its stopping distance and attacks
            Rewired.ReInput.SetButton("Fire", false);
            float stop = float.Parse(table.GetAmDataByID(101)[7]);
            am.PlaceMeAtAPos(Robot.transform.position + new Vector3(stop + 3f, 0f, 0f));
            var attack = am.MyAbilityList[0];
            for (int i = 0; i < 120 && attack.AmAbState != AutomataAbility.BasicAmAbility.StateOfAmAb.Working; i++) Frames(1);
            Assert.Equal(AutomataAbility.BasicAmAbility.StateOfAmAb.Working, attack.AmAbState);
            Assert.InRange(Vector3.Distance(am.transform.position, Robot.transform.position), stop - 0.2f, stop);

            // the summoning effect lands the automaton of its ID, and none for an ID the table lacks
            var effectPre = EngineLoop.CreatePrefab("AmSummonEffect", typeof(AmSummonEffect)).GetComponent<AmSummonEffect>();
            Fill(effectPre, 0);
            effectPre.ArriveSFXPre = effectPre.OnceSFXPre = effectPre.LifeTimeSFXPre = null;
            var effect = MainLevelScene.EffectPool.Spawn(effectPre.transform).GetComponent<AmSummonEffect>();
            effect.AssignRelativeObj(999);
            effect.NoneParaFun01();
            Assert.Single(Robot.MyAutomataList);
            effect.AssignRelativeObj(102);
            effect.NoneParaFun01();
            Assert.Equal(2, Robot.MyAutomataList.Count);
            Assert.Equal(102, Robot.MyAutomataList[1].AutomataID);
            Assert.Equal(int.Parse(table.GetAmDataByID(102)[12]), Robot.MyAutomataList[1].StructValue);
        }
    }
}

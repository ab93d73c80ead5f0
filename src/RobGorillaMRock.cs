/*
 * A medium rock thrown out by the robot gorilla tweens to a random point within MinFlyRadius to
 * MaxFlyRadius. It then turns static and registers with the gorilla as ready, and hitting a
 * layer-11 obstacle other than another rock stops it early. While it is static, a gorilla melee
 * hit picks launch directions by attack type, fires the launch action once per direction from the
 * rock, and breaks it. EndLife tells the gorilla the rock is used up.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class RobGorillaMRock : BreakAbleGizmos
{
	[Header("机械大猩猩的中型岩石")]
	[Tooltip("")]
	public float MinFlyRadius = 5;
	[Tooltip("")]
	public float MaxFlyRadius = 8;
	[Tooltip("扑倒攻击触发的碎石个数")]
	public int SwoopTriggerNum = 5;
	[Tooltip("挥击触发碎石个数")]
	public int SwingTriggerNum = 3;
	[Tooltip("旋转触发碎石个数")]
	public int RotateTriggerNum = 4;

	/// <summary>
	/// This list is reused; the Decide methods clear and refill it before each launch batch.
	/// </summary>
	protected List<Vector3> LaunchVecList = new List<Vector3>();
	[Tooltip("挥击触发的碎石射出的角度范围上限")]
	public float MaxAngleForSwingTrigger = 120;

	protected RobGorilla m_Gorilla;
	protected RobGorillaMeleePro TheMeleePro;
	protected AbActEnemyLaunchPro LaunchLRockAbAct;
	protected EnemyAbility.DoubleSwingDash SwingAb;

	public enum StateOfMRock {
		Flying,
		Static
	}

	[HideInInspector]
	public StateOfMRock MRockState = StateOfMRock.Flying;
	protected Vector3 TargetLandPos;
	protected Tweener FlyTw;

	[Tooltip("粒子特效物体")]
	public GameObject ParticleObj;

	[Tooltip("分裂特效Prefab")]
	public GameObject SplitedEffectPre;

	protected EffectAnimObj SplitEffect;

	protected override void OnSpawned() {
		base.OnSpawned();
		if (CurrentCollider) {
			CurrentCollider.enabled = true;
		}
		MRockState = StateOfMRock.Flying;
	}

	protected override void OnDespawned() {
		base.OnDespawned();
	}

	protected override void Start() {
		base.Start();
		// MyOwner must carry RobGorilla, and the first GeneralActionList entry must carry
		// AbActEnemyLaunchPro.
		m_Gorilla = MyOwner.GetComponent<RobGorilla>();
		SwingAb = m_Gorilla.EnemyAnimEvent.GetComponent<RobGorillaAnimEvent>().DoubleSwingDashAb;
		LaunchLRockAbAct = GeneralActionList[0].GetComponent<AbActEnemyLaunchPro>();
	}

	public override void FirstFuncAfterSpawned() {
		base.FirstFuncAfterSpawned();

		// A pooled rock despawned in mid-flight can still hold its old tween; pausing it keeps the
		// tween from pulling the rock toward the previous target.
		if (FlyTw != null) {
			FlyTw.Pause();
		}

		ParticleObj.SetActive(true);

		var randomFlyVec = new Vector3(UnityEngine.Random.insideUnitCircle.x, UnityEngine.Random.insideUnitCircle.y, 0);
		float randomFlyRadius = UnityEngine.Random.Range(MinFlyRadius, MaxFlyRadius);
		TargetLandPos = this.transform.position + randomFlyVec * randomFlyRadius;
		
		// The duration scales with the radius, e.g. radius 8 with MinFlyRadius 5 gives 1.6
		// seconds.
		FlyTw = transform.DOMove(TargetLandPos, 1f * (randomFlyRadius / MinFlyRadius)).OnComplete(() => {
			m_oriLocPos = transform.localPosition;
			// 停下并准备
			StopAndGetReady();
		});
	}

	protected void StopAndGetReady() {
		// Obstacle contact and tween completion can both call this, and the state check lets only
		// the first call act.
		if (MRockState == StateOfMRock.Static) {
			return;
		}
		FlyTw.Pause();
		FlyTw = null;

		MRockState = StateOfMRock.Static;
		
		GizAnimator.SetBool("Static", true);
		
		ParticleObj.SetActive(false);

		// Without a gorilla, the rock still turns static but is not registered as ready.
		if (!m_Gorilla) {
			return;
		}
		
		m_Gorilla.OnGetNewReadyMRock(this);
	}

	protected override void OnTriggerEnter(Collider other) {
		if (other.gameObject.layer == 11) {
			// Bunker-tagged objects on layer 11 that are rocks themselves are ignored, so rocks do
			// not stop each other in flight.
			if (other.gameObject.CompareTag("Bunker")) {
				if (other.gameObject.GetComponent<RobGorillaMRock>()) {
					return;
				}
			}
			StopAndGetReady();
			return;
		}
		
		// Melee hits count only after the rock has landed.
		if (MRockState != StateOfMRock.Static) {
			return;
		}
		
        
		if (other.gameObject.layer == 8) {
			TheMeleePro = other.GetComponent<ProCollider>().RelativePro.GetComponent<RobGorillaMeleePro>();
			
			if (TheMeleePro == null) {
				return;
			}
			
			// 不被飞行态命中
			CurrentCollider.enabled = false;
			
			switch (TheMeleePro.GorillaMeleeType) {
				case RobGorillaMeleePro.TypeOfGorillaMelee.Swoop:
					DecideSmashStoneVec(SwoopTriggerNum);
					break;
				case RobGorillaMeleePro.TypeOfGorillaMelee.Swing01:
					DecideSwingStoneVec(1);
					break;
				case RobGorillaMeleePro.TypeOfGorillaMelee.Swing02:
					DecideSwingStoneVec(2);
					break;
				case RobGorillaMeleePro.TypeOfGorillaMelee.RotateDash:
					DecideSmashStoneVec(RotateTriggerNum);
					break;
				default:
					break;
			}
			// The launch position and direction are set again before each ReadyToExeAction, so a
			// Swoop with 5 stones fires five launches, each with its own vector.
			for (int i = 0; i < LaunchVecList.Count; i++) {
				LaunchLRockAbAct.AssignedLaunchPos = transform;
				LaunchLRockAbAct.AssignedOriVec = LaunchVecList[i];
				LaunchLRockAbAct.ReadyToExeAction();
			}
			
			ActuBrokenOnce();
		}
	}

	protected void DecideSmashStoneVec(int stoneNum) {
		LaunchVecList.Clear();
		
		for (int i = 0; i < stoneNum; i++) {
			// A uniform angle from 0 to 360 about -z turns Vector3.right into a unit direction in
			// the xy plane.
			Vector3 recordAngle = Quaternion.AngleAxis(360 * UnityEngine.Random.value, -Vector3.forward) * Vector3.right;
			LaunchVecList.Add(recordAngle);
		}
	}

	protected void DecideSwingStoneVec(int swingIndex) {
		LaunchVecList.Clear();

		var swingVec = Vector3.right;
		switch (swingIndex) {
			case 1:
				swingVec = SwingAb.DashAct01.TheDashVec;
				break;
			case 2:
				swingVec = SwingAb.DashAct02.TheDashVec;
				break;
		}
		
		for (int i = 0; i < SwingTriggerNum; i++) {
			// Each stone deviates from the matching swing's dash direction by a uniform angle
			// within plus or minus half of MaxAngleForSwingTrigger, which is 60 degrees with the
			// default.
			Vector3 recordAngle = Quaternion.AngleAxis(MaxAngleForSwingTrigger / 2 * UnityEngine.Random.Range(-1f, 1f), -Vector3.forward) * swingVec;
			LaunchVecList.Add(recordAngle);
		}
	}

	protected override void ActuBrokenOnce() {
		base.ActuBrokenOnce();
		OnBreakDown();
	}

	public override void EndLife() {
		base.EndLife();
		
		// 击中后移除引用
		m_Gorilla.OnConsumeMRock(this);
	}
}

/*
 * Launches one projectile when an ability action fires, choosing its spawn point and direction
 * either from the passive trigger's context (owner, attacker, hit target, projectile,
 * damage-over-time enemy, summoned object, weapon, killed enemy, random room spot) or from an
 * assigned transform and vector. CheckSpecificExtraCond first checks that the chosen mode has what
 * it needs, usually by matching the passive ability's trigger type. ExecuteAction then fills
 * LaunchPos and LaunchTowardVec and calls LaunchProjectile. Afterwards it adjusts SpawnedPro in a
 * fixed order: random angle offset, following the owner, reparenting, and flipping by the owner's
 * facing.
 */
using System;
using UnityEngine;

public class AbActLaunchSinglePro : AbActLaunchProjectile
{
	/// <summary>
	/// ByPassiveWay reads position and direction from the trigger context chosen by
	/// PAbProLaunchVecType; ByCustom uses AssignedLaunchPos and AssignedLaunchVec.
	/// </summary>
	public enum TypeOfLaunchPosAndVec
	{
		ByPassiveWay,
		ByCustom
	}

	public enum TypeOfProLaunchVec
	{
		DefaultAtOwnerPos,
		FromOwnerToAtker,
		FromOwnerToHittedAva,
		DefaultAtProHitPos,
		FromFirePosToAtkVec,
		AtPAbPosition,
		AtPosOfEnemyInDot,
		AtPosOfTriggerAm,
		AtWeaponFirePos,
		AtKilledEnemyPos,
		RandomPosInRoom
	}

	[Header("发射单个发射物 行为")]
	[Tooltip("决定发射物点位和朝向的方式")]
	public TypeOfLaunchPosAndVec LaunchPosAndVecType;

	[Tooltip("若是被动触发的发射物，初始朝向类型")]
	public TypeOfProLaunchVec PAbProLaunchVecType;

	[Tooltip("指定的发射点位")]
	public Transform AssignedLaunchPos;

	[Tooltip("指定的发射朝向")]
	public Vector3 AssignedLaunchVec;

	[Tooltip("是否額外加上隨機偏移角度")]
	public bool IfOffsetAngle;

	[Tooltip("发射物是否需要跟随主人")]
	public bool IfNeedProFollowOwner;

	/// <summary>
	/// Transform the spawned projectile is parented to when IfNeedReparentToLaunchPos is set;
	/// DefaultAtOwnerPos, RandomPosInRoom and ByCustom do not assign it.
	/// </summary>
	protected Transform m_ReparentNode;

	[Tooltip("是否需要修正发射物父节点为发射点")]
	public bool IfNeedReparentToLaunchPos;

	[Tooltip("发射物是否要根据主人面向翻转")]
	public bool IfNeedFlipByOwnerToward;

	[Tooltip("生成后是否按指定角度朝向")]
	public bool NeedCustomVec;

	/// <summary>
	/// Used only by RandomPosInRoom, as the search radius around the owner's position passed to
	/// RandomGetRoomGroundPos.
	/// </summary>
	[Tooltip("出生点位随机半径（针对随机型）")]
	public float RandomRadiusOfSpawnPos = 6f;

	/// <summary>
	/// Half-width of the symmetric offset range: 20 gives a random angle between -20 and 20
	/// degrees.
	/// </summary>
	[Tooltip("偏移角度上限")]
	public float MaxOffsetAngle = 20f;

	/// <summary>
	/// Result starts false, so a passive mode without RelativePAb, or an enum value with no case,
	/// blocks the launch.
	/// </summary>
	protected override bool CheckSpecificExtraCond()
	{
		bool result = false;
		if (LaunchPosAndVecType == TypeOfLaunchPosAndVec.ByPassiveWay && (bool)RelativePAb)
		{
			switch (PAbProLaunchVecType)
			{
			case TypeOfProLaunchVec.FromOwnerToAtker:
				result = RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerHurt || RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnBeHitted;
				break;
			case TypeOfProLaunchVec.FromOwnerToHittedAva:
				result = RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva || RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerDmgAva;
				break;
			case TypeOfProLaunchVec.DefaultAtProHitPos:
				result = RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAva || RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnOwnerProHitAandO || RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnProRecycle || RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnPlayerKillEnermy;
				break;
			// Passes for enemy owners, and for player owners only while they hold a weapon.
			case TypeOfProLaunchVec.FromFirePosToAtkVec:
				result = true;
				if ((bool)MyPlayer && MyPlayer.CurrentWeapon == null)
				{
					result = false;
				}
				break;
			case TypeOfProLaunchVec.DefaultAtOwnerPos:
				result = (bool)MyAvaOwner;
				break;
			case TypeOfProLaunchVec.AtPAbPosition:
				result = (bool)RelativePAb;
				break;
			case TypeOfProLaunchVec.AtPosOfEnemyInDot:
				result = RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnFlameDotPerHop || RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnFlameDotEnd;
				break;
			case TypeOfProLaunchVec.AtPosOfTriggerAm:
				result = RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnSummonAM || RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnRecycleAM || RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnAmDealDmg;
				break;
			case TypeOfProLaunchVec.AtWeaponFirePos:
				result = (bool)RelativePAb.MyPlayerOwner && (bool)RelativePAb.MyPlayerOwner.CurrentWeapon;
				break;
			case TypeOfProLaunchVec.AtKilledEnemyPos:
				result = RelativePAb.TriggerActionType == BasicPassiveAbility.TypeOfTriggerAction.OnPlayerKillEnermy;
				break;
			// Needs a room on the owner and the player inside it, since ExecuteAction samples a
			// ground position from that room.
			case TypeOfProLaunchVec.RandomPosInRoom:
				result = (bool)MyAvaOwner.RelativeDungRoom && MyAvaOwner.RelativeDungRoom.CurIfPlayerInRoom;
				break;
			}
		}
		else if (LaunchPosAndVecType == TypeOfLaunchPosAndVec.ByCustom && (bool)AssignedLaunchPos)
		{
			result = true;
		}
		// The && short-circuits, so the base condition is evaluated only when this mode's own
		// check passed.
		return result && base.CheckSpecificExtraCond();
	}

	protected override void ExecuteAction()
	{
		// Base logic runs before LaunchPos and LaunchTowardVec are overwritten below, so any
		// values it sets for these are replaced.
		base.ExecuteAction();
		switch (LaunchPosAndVecType)
		{
		case TypeOfLaunchPosAndVec.ByPassiveWay:
			switch (PAbProLaunchVecType)
			{
			case TypeOfProLaunchVec.DefaultAtOwnerPos:
				LaunchTowardVec = Vector3.right;
				LaunchPos = MyAvaOwner.transform.position;
				break;
			case TypeOfProLaunchVec.FromOwnerToAtker:
				LaunchPos = MyAvaOwner.transform.position;
				m_ReparentNode = MyAvaOwner.transform;
				if (!AvaWhoAtkOwner)
				{
					// With no attacker known, a random vector of length up to 1 inside the unit
					// circle is used as the direction, with z equal to 0.
					LaunchTowardVec = UnityEngine.Random.insideUnitCircle;
				}
				else
				{
					LaunchTowardVec = AvaWhoAtkOwner.transform.position - MyAvaOwner.transform.position;
				}
				break;
			case TypeOfProLaunchVec.FromOwnerToHittedAva:
				LaunchPos = MyAvaOwner.transform.position;
				m_ReparentNode = MyAvaOwner.transform;
				LaunchTowardVec = AvaOwnerAtked.transform.position - MyAvaOwner.transform.position;
				break;
			case TypeOfProLaunchVec.DefaultAtProHitPos:
				LaunchPos = ProWhichHitTarget.transform.position;
				m_ReparentNode = ProWhichHitTarget.transform;
				LaunchTowardVec = Vector3.right;
				break;
			case TypeOfProLaunchVec.FromFirePosToAtkVec:
				if ((bool)MyPlayer)
				{
					LaunchPos = MyPlayer.CurrentWeapon.DefFirePosition.position;
					LaunchTowardVec = MyPlayer.WeaponAimDir;
					m_ReparentNode = MyPlayer.CurrentWeapon.DefFirePosition;
				}
				else if ((bool)MyEnemy)
				{
					// Enemy owners launch from their own position along the Enemy component's
					// current aim.
					LaunchPos = MyAvaOwner.transform.position;
					m_ReparentNode = MyAvaOwner.transform;
					LaunchTowardVec = MyAvaOwner.GetComponent<Enemy>().CurAimVec;
				}
				break;
			case TypeOfProLaunchVec.AtPAbPosition:
				LaunchPos = RelativePAb.transform.position;
				m_ReparentNode = RelativeAb.transform;
				LaunchTowardVec = Vector3.right;
				break;
			case TypeOfProLaunchVec.AtPosOfEnemyInDot:
				LaunchPos = EnemyHurtByDot.transform.position;
				m_ReparentNode = EnemyHurtByDot.transform;
				LaunchTowardVec = Vector3.right;
				break;
			case TypeOfProLaunchVec.AtPosOfTriggerAm:
				LaunchPos = TheTriggerAm.transform.position;
				m_ReparentNode = TheTriggerAm.transform;
				LaunchTowardVec = Vector3.right;
				break;
			case TypeOfProLaunchVec.AtWeaponFirePos:
				LaunchPos = MyPlayer.CurrentWeapon.DefFirePosition.position;
				LaunchTowardVec = Vector3.right;
				m_ReparentNode = MyPlayer.CurrentWeapon.DefFirePosition;
				break;
			case TypeOfProLaunchVec.AtKilledEnemyPos:
				LaunchPos = EnemyWhoPlayerKilled.transform.position;
				LaunchTowardVec = Vector3.right;
				m_ReparentNode = EnemyWhoPlayerKilled.transform;
				break;
			case TypeOfProLaunchVec.RandomPosInRoom:
				// Only this passive case sets no reparent node, because the spawn point is not
				// attached to any object.
				LaunchPos = MyAvaOwner.RelativeDungRoom.RandomGetRoomGroundPos(MyAvaOwner.transform.position, RandomRadiusOfSpawnPos, 0f);
				LaunchTowardVec = Vector3.right;
				break;
			}
			break;
		case TypeOfLaunchPosAndVec.ByCustom:
			LaunchPos = AssignedLaunchPos.position;
			LaunchTowardVec = AssignedLaunchVec;
			break;
		}
		// Applies in every mode and replaces whatever direction the cases above chose.
		if (NeedCustomVec)
		{
			LaunchTowardVec = AssignedLaunchVec;
		}
		// The projectile is spawned here, so every later step acts on the SpawnedPro it produced.
		LaunchProjectile(LaunchPos, LaunchTowardVec);
		AfterAllProLaunched();
		// The offset is applied after launch by turning the spawned projectile, not by changing
		// where it was spawned.
		if (IfOffsetAngle)
		{
			SetOffsetAngle();
		}
		if (IfNeedProFollowOwner)
		{
			SpawnedPro.StartFollowTargetTrans(MyAvaOwner.transform);
		}
		// SetParent keeps the world position by default, so the projectile stays in place and then
		// moves with the node.
		if (IfNeedReparentToLaunchPos && (bool)m_ReparentNode)
		{
			SpawnedPro.transform.SetParent(m_ReparentNode);
		}
		if (!IfNeedFlipByOwnerToward)
		{
			return;
		}
		// Only Right and Left facings flip the projectile; any other facing leaves it as spawned.
		switch (MyAvaOwner.CharaToward)
		{
		case BasicAvatar.CharacterToward.Right:
			SpawnedPro.FlipProByYAxis(1);
			break;
		case BasicAvatar.CharacterToward.Left:
			SpawnedPro.FlipProByYAxis(-1);
			break;
		}
	}

	/// <summary>
	/// Picks z uniformly in [-MaxOffsetAngle, MaxOffsetAngle], rotates the launch direction about
	/// -Z and passes the result to AssignProToward.
	/// </summary>
	protected virtual void SetOffsetAngle()
	{
		float z = UnityEngine.Random.Range(0f - MaxOffsetAngle, MaxOffsetAngle);
		// Rotating about -Z turns positive angles clockwise: with z = 10 and direction (1,0,0),
		// the result is about (0.985, -0.174, 0).
		LaunchTowardVec = Quaternion.AngleAxis(z, -Vector3.forward) * LaunchTowardVec;
		AssignProToward(LaunchTowardVec);
	}
}

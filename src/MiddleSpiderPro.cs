/*
 * A projectile that picks its landing point when it is launched and marks that point with a pooled
 * effect. It then flies in a straight line for m_TargetMoveTime while a curve lifts only the child
 * sprite to make an arc. When the time is up, ChangeMoveState fires every passive ability's main
 * action, removes the marker and despawns the projectile. The abilities are bound to the owner
 * beforehand in InitGizOnGetRelatedObj.
 */
using DG.Tweening;
using UnityEngine;

public class MiddleSpiderPro : PiecesGizmos
{
	[Tooltip("落点特效")]
	public GameObject DropPosEffect;

	protected Transform m_SpawnedEffectObj;

	/// <summary>
	/// These values select how InitPieceByGizmos sets m_LandPos. ASSIGN_BY_OUTSIDE reads
	/// LandPosTran as placed elsewhere, and the other modes overwrite LandPosTran.
	/// </summary>
	public enum LAND_POS_SELECTER {
		AT_PLAYER_POS,
		NEAR_PLAYER_POS,
		RANDOM_IN_ROOM,
		ASSIGN_BY_OUTSIDE
	}

	[Tooltip("落点选择方式")]
	public LAND_POS_SELECTER LandPosSelecter;

	[Tooltip("")]
	public Transform LandPosTran;

	[Tooltip("")]
	public System.Collections.Generic.List<BasicPassiveAbility> AbList = new System.Collections.Generic.List<BasicPassiveAbility>();

	[Tooltip("落点不在房间内时是否尝试重新生成")]
	public bool RefindWhenLandPosIllegal;

	[Header("玩家周围选择点位方式参数")]
	[Tooltip("距离玩家最大距离")]
	public float MaxRange;

	[Tooltip("距离玩家最小距离")]
	public float MinRange;

	protected Vector3 m_LandPos;

	[Header("")]
	[Tooltip("需要进行Y偏移的渲染Obj")]
	public Transform YOffsetSprite;

	[Tooltip("Y偏移位移曲线")]
	public AnimationCurve YOffsetCurve;

	protected Vector3 m_OriSpritePos;
	
	public override void InitGizOnGetRelatedObj(BasicAvatar owner) {
		base.InitGizOnGetRelatedObj(owner);

		// The flight lasts one second, and m_CurSpd is set to the full distance, so a target 6
		// units away moves at 6 units per second.
		m_TargetMoveTime = 1;
		
		for (int i = 0; i < AbList.Count; i++) {
			AbList[i].InitAsLocPAbByPrefab<BasicAvatar>(owner);
		}
	}

	public override void InitPieceByGizmos(Vector3 centerPosition, Vector3 outsideForce) {
		base.InitPieceByGizmos(centerPosition, outsideForce);
		
		// 在进入游戏时便读取玩家位置 确定好落点
		switch (LandPosSelecter) {
			case LAND_POS_SELECTER.AT_PLAYER_POS:
				LandPosTran.transform.position = MainLevelScene.PlayerSc.transform.position;
				m_LandPos = MainLevelScene.PlayerSc.transform.position;
				break;
			case LAND_POS_SELECTER.NEAR_PLAYER_POS:
				// A random angle about z and a random length between MinRange and MaxRange give a
				// point on a ring around the player.
				LandPosTran.transform.position = MainLevelScene.PlayerSc.transform.position + Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right * Random.Range(MinRange, MaxRange);
				// 获取落点前针对是否合法做出预测 不合法循环4次尝试重新随机落点
				for (int i = 0; i < 4; i++) {
					if (MainLevelScene.PlayerSc.RelativeDungRoom.IsRoomPosAvailable(LandPosTran.position, 0.1f)) {
						break;
					}
					else {
						LandPosTran.transform.position = MainLevelScene.PlayerSc.transform.position + Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * Vector3.right * Random.Range(MinRange, MaxRange);
					}
				}
				// The first point and up to four resamples give at most five candidates; if none
				// is available in the room, the player's own position is used.
				if (MainLevelScene.PlayerSc.RelativeDungRoom.IsRoomPosAvailable(LandPosTran.position, 0.1f)) {
					m_LandPos = LandPosTran.transform.position;
				}
				else {
					m_LandPos = MainLevelScene.PlayerSc.transform.position;
				}
				break;
			case LAND_POS_SELECTER.RANDOM_IN_ROOM:
				LandPosTran.transform.position = RelativeDungRoom.RandomGetRoomGroundPos(this.transform.position, 50f, 3f);
				m_LandPos = LandPosTran.transform.position;
				break;
			case LAND_POS_SELECTER.ASSIGN_BY_OUTSIDE:
				m_LandPos = LandPosTran.transform.position;
				break;
		}
		
		if (YOffsetSprite) {
			m_OriSpritePos = YOffsetSprite.localPosition;
		}
		
		// A full distance times the normalized direction over the one-second flight brings the
		// piece to m_LandPos, to within fixed-step precision.
		m_CurSpd = Vector3.Distance(m_LandPos, transform.position);
        m_CurrentOri = m_LandPos - transform.position;
        m_CurrentOri = m_CurrentOri.normalized;

        // An effect already held by EffectLoader under the prefab's name is preferred; otherwise
        // the serialized prefab is spawned.
        var recordObj = EffectLoader.GetEffectObj(DropPosEffect.name);
        recordObj = recordObj ? recordObj : DropPosEffect;
        m_SpawnedEffectObj = MainLevelScene.EffectPool.Spawn(recordObj);
        m_SpawnedEffectObj.position = m_LandPos;
        m_SpawnedEffectObj.GetComponent<EffectAnimObj>().MySprite.sortingOrder = -7;
		
		transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
		
		CanMove = true;
	}

	protected override void MoveWithGravity() {
		base.MoveWithGravity();
		// Horizontal motion uses only the x part of the direction, while the vertical speed builds
		// up by gravity each fixed step until the expected ground height triggers HeightCheck.
		transform.position += m_CurrentOri.x * Vector3.right * Time.fixedDeltaTime + m_SpdOfG * Time.fixedDeltaTime * Vector3.up;
		m_SpdOfG += CurGizmovementOption.Gravity * Time.fixedDeltaTime;
		if (transform.position.y <= m_ExpectGroundHeight) {
			HeightCheck();
		}
	}

	protected override void MoveWithLine() {
		transform.position += m_CurrentOri * m_CurSpd * Time.fixedDeltaTime;
		
		m_PassedMoveTime += Time.fixedDeltaTime;

		if (YOffsetSprite) {
			// The curve is sampled at the fraction of flight time from 0 to 1, and its value
			// becomes the sprite's local y offset.
			YOffsetSprite.localPosition = new Vector3(m_OriSpritePos.x, m_OriSpritePos.y + YOffsetCurve.Evaluate(m_PassedMoveTime / m_TargetMoveTime), 0);
		}
		
		// The sprite's local position is reset after the state change, so the final frame does not
		// leave a curve offset behind.
		if (m_PassedMoveTime >= m_TargetMoveTime) {
			ChangeMoveState();
			m_PassedMoveTime = 0;
			
			if (YOffsetSprite) {
				YOffsetSprite.localPosition = m_OriSpritePos;
			}
		}
	}

	/// <summary>
	/// This runs when the flight ends; the piece is despawned right after the abilities fire, so it
	/// never moves again.
	/// </summary>
	protected override void ChangeMoveState() {
		for (int i = 0; i < AbList.Count; i++) {
			AbList[i].MainAction.ReadyToExeAction();
		}
		if (m_SpawnedEffectObj && MainLevelScene.EffectPool.IsSpawned(m_SpawnedEffectObj.transform)) {
			MainLevelScene.EffectPool.Despawn(m_SpawnedEffectObj.transform);
			m_SpawnedEffectObj = null;
		}
		MainLevelScene.Instance.GizmosPool.Despawn(transform);
	}
}

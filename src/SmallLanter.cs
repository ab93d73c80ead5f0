/*
 * A breakable lantern that slides away from whatever hit it, spinning at random. It bounces off
 * layer-11 walls and shrinks out of sight when it reaches other blocking areas. MoveDireCheck
 * waits briefly and derives the direction from the target's movement, then either starts
 * LanterMove or, for a tiny distance, swaps straight to the remnant. When movement ends, the
 * sprite is replaced by the ground remnant, and despawning turns the light effects back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class SmallLanter : BreakAbleGizmos {
	[Tooltip("被撞击特效")]
	public GameObject HitEffect;
	[Tooltip("结束移动后放置于地面的残骸")]
	public Sprite OnGroundRemins;
	[Tooltip("是否固定残骸朝向")]
	public bool WillFixReminsOrient;
	[Tooltip("固定用残骸朝向")]
	public Vector3 ReminsOrient;
	[Header("位移相关")]
	[Tooltip("最大移动距离")]
	public float MaxMoveDis;
	[Tooltip("最小移动距离")]
	public float MinMoveDis;
	[Tooltip("最大移动时长")]
	public float MaxMoveTime;
	[Tooltip("最小移动时长")]
	public float MinMoveTime;
	[Tooltip("最大旋转速度")]
	public float MaxRotateSpd;
	[Tooltip("最小旋转速度")]
	public float MinRotateSpd;
	public AnimationCurve CurveForRotate;
	public AnimationCurve CurveForSpd;
	
	protected Vector3 forceOri;

	protected override void ActuBrokenOnce() {
		base.ActuBrokenOnce();
	}

	protected IEnumerator MoveDireCheck(Transform target, Vector3 lastPosition) {
		// Waiting at least 0.02 seconds of frames lets the target move away from lastPosition
		// before the direction is measured.
		for (float passedTime = 0; passedTime < 0.02f; passedTime += Time.deltaTime) {
			yield return null;
		}
		
		Vector3 randomVec = new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), 0);
		
		// The direction is the target's normalized displacement plus a random unit vector scaled
		// by 0 to 1; when the target has not moved, only the random part remains.
		forceOri = (target.position - lastPosition).normalized + randomVec.normalized * Random.value;

		// If the sum cancels to zero, the negated random vector is used as the direction instead.
		if (forceOri.magnitude == 0) {
			forceOri -= randomVec;
			forceOri = forceOri.normalized;
		}
		else forceOri = forceOri.normalized;

		var directRotate = Random.Range(MinRotateSpd, MaxRotateSpd) * (Random.value > 0.5f ? 1 : -1);
        
		var targetPosition = transform.position + forceOri * Random.Range(MinMoveDis, MaxMoveDis);

		// A distance draw of 0.02 units or less skips movement and swaps straight to the remnant.
		if (Vector3.Distance(targetPosition, this.transform.position) > 0.02f) {
			StartCoroutine(LanterMove(Random.Range(MinMoveDis, MaxMoveDis), directRotate, transform.position));
		}
		else {
			Debug.Log(
				$"小位移，不移动   当前位置 : { transform.position.x} | { transform.position.y }  目标位置 ： { targetPosition.x} | { targetPosition.y}");
			ExchangeRemains();
		}
	}

	protected IEnumerator LanterMove(float targetDis, float rotateSpd, Vector3 currectPos) {
		float passedTime = 0;
		
		// 法向列表
		List<Vector3> normalList = new List<Vector3>();

		bool stopFlag = false;

		// moveSpd is a per-frame step, not scaled by deltaTime. Each bounce multiplies speed and
		// spin by 0.6, so two bounces leave 0.09 * 0.36, about 0.032.
		float moveSpd = 0.09f;

		float moveTime = Random.Range(MinMoveTime, MaxMoveTime);
		
		while (passedTime <= moveTime) {
			yield return null;
			passedTime += Time.deltaTime;

			// Normals gathered on the previous frame are applied first, so the direction is
			// reflected before this frame's step.
			for (int i = 0; i < normalList.Count; i++) {
				ImpactBounce(normalList[i]);
				moveSpd *= 0.6f;
				rotateSpd *= 0.6f;
			}
			normalList.Clear();

			// A sideways wobble runs perpendicular to the direction, with amplitude 0.01 and
			// angular frequency 50.
			var sideRdPos = Mathf.Sin(passedTime * 50) * (Quaternion.Euler(0,0,90) * forceOri) * 0.01f;
			// 设置位置
			transform.position += forceOri * moveSpd * CurveForSpd.Evaluate(1f / moveTime * passedTime) + sideRdPos;
			// 设置朝向
			transform.Rotate(new Vector3(0, 0, rotateSpd * Time.deltaTime * 2f * CurveForRotate.Evaluate(passedTime * 2f)));

			// The first obstacle found above adds a bounce and sets stopFlag; any later hit above
			// ends the movement loop.
			if (Physics.Raycast(transform.position, Vector3.up, out var hit2, 1, LayerMask.GetMask("Obstacle"))) {
                if (stopFlag) break;
                stopFlag = true;
                normalList.Add(hit2.normal);
            }
			
			// The ray reaches one step plus 0.02, so contact is found before the step passes
			// through.
			if (Physics.Raycast(transform.position, forceOri, out var hit, moveSpd + 0.02f, LayerMask.GetMask("Obstacle", "UnWalkableArea"))) {
				Debug.DrawRay(transform.position, forceOri * 0.05f, Color.blue);
				// 碰墙壁进行反弹
				if (hit.collider.gameObject.layer == 11) {
					normalList.Add(hit.normal);
				}
				// 碰坑判定
				else {
					Falling();
					break;
				}
			}
		}
		
		// 替换掉之前的原型 换用残骸
		ExchangeRemains();
	}

	protected void ImpactBounce(Vector3 normal) {
		forceOri = Vector3.Reflect(forceOri, normal);
	}

	protected void ExchangeRemains() {
		if (OnGroundRemins != null) {
			BaseSprite.sprite = OnGroundRemins;
			BaseSprite.sortingOrder = -5;
			if (WillFixReminsOrient) {
				base.transform.rotation = Quaternion.Euler(ReminsOrient);
			}
		}
	}

	protected void Falling() {
		StartCoroutine(ScaleAnim());
	}

	protected IEnumerator ScaleAnim() {
		// X and y shrink by 30 units per second until x falls below a tenth of its start, e.g.
		// from 1 to 0.1 takes about 0.03 seconds; then the object is deactivated.
		var targetScale = transform.localScale.x / 10;

		while (transform.localScale.x >= targetScale) {
			yield return null;
			transform.localScale -= new Vector3(1, 1, 0) * 30 * Time.deltaTime;
		}
		
		gameObject.SetActive(false);
	}

	protected override void OnDespawned() {
		for (int i = 0; i < LightEffectList.Count; i++) {
			LightEffectList[i].SetActive(true);
		}
		base.OnDespawned();
	}
}

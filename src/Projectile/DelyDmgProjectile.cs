/*
 * A projectile that damages units only while they stay in contact with it. OnTriggerEnter sorts
 * each entering unit into a target list or an owner-side list, with a due time ContactLastTime
 * ahead. FixedUpdate fires the hit actions for each unit whose due time has passed and then pushes
 * that time forward by one period, and OnTriggerExit drops the unit. Each unit list is paired
 * index for index with a time list, so every add and remove touches both. OnRecycle empties all
 * four lists so a pooled instance starts with none.
 */
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using DG.Tweening;
using Sirenix.OdinInspector;
using System;

namespace Projectile
{
public class DelyDmgProjectile : BasicProjectile {
	/// <summary>
	/// ContactLastTime is both the delay before the first hit and the repeat period. With 0.5, a
	/// unit entering at t=2 is first hit at 2.5, then at about 3.0, 3.5 and so on while it stays in
	/// contact.
	/// </summary>
	[Header("发射物特性相关")]
	[Tooltip("需要的持续接触时长")]
	public float ContactLastTime;

	/// <summary>
	/// Entry i of each time list is the next due time for entry i of the matching unit list.
	/// </summary>
	protected List<BasicAvatar> m_ContTargetObjList = new List<BasicAvatar>();//记录碰撞到的目标单位
	protected List<float> m_ContTargetTimeList = new List<float>();//目标单位记录时间器
	protected List<BasicAvatar> m_ContOwnerObjList = new List<BasicAvatar>();//记录碰撞到的Owner单位
	protected List<float> m_ContOwnerTimeList = new List<float>();//Owner单位记录时间器

	protected override void FixedUpdate() {
		base.FixedUpdate();
		//------------------------------------
		//	目标阵营
		//------------------------------------
		float realContactLT = Time.time + ContactLastTime;
		// The next due time is computed once per step, so every unit hit in this step gets the
		// same one. The owner loop below does the same but uses the owner-layer hit action instead
		// of the target-layer one.
		for (int i = 0; i < m_ContTargetObjList.Count; i++) {
			//记录的碰撞时间小于等于当前时间
			if (m_ContTargetTimeList[i] <= Time.time) {
				//触发判定1:对目标造成伤害
				TriggerActionByHitTargetLayer (m_ContTargetObjList[i], Vector3.zero);
				TriggerActionByHitTargetAndOwnerLayer (m_ContTargetObjList [i], Vector3.zero);
				//检查对象是否死亡，死亡的话则需要删除于该链表内
				if (m_ContTargetObjList[i].AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead) {
					// A unit found dead right after its hit is removed from both lists, so it is
					// not hit again.
					m_ContTargetObjList.RemoveAt (i);
					m_ContTargetTimeList.RemoveAt (i);
					continue;
				}
				//更新当前时间
				m_ContTargetTimeList[i] = realContactLT;
			}
		}
		//------------------------------------
		//	发射单位阵营
		//------------------------------------
		for (int i = 0; i < m_ContOwnerObjList.Count; i++) {
			//记录的碰撞时间小于等于当前时间
			if (m_ContOwnerTimeList[i] <= Time.time) {
				//触发判定1:对目标造成伤害
				TriggerActionByHitOwnerLayer (m_ContOwnerObjList[i], Vector3.zero);
				TriggerActionByHitTargetAndOwnerLayer (m_ContOwnerObjList [i], Vector3.zero);
				//检查对象是否死亡，死亡的话则需要删除于该链表内
				if (m_ContOwnerObjList[i].AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead) {
					m_ContOwnerObjList.RemoveAt (i);
					m_ContOwnerTimeList.RemoveAt (i);
					continue;
				}
				//更新当前时间
				m_ContOwnerTimeList[i] = realContactLT;
			}
		}
	}

	public override void OnTriggerEnter (Collider other)
	{
		BasicAvatar ava = null;
		bool targetFlag = false;
		// In base-point mode, only a collider on the base-point layer counts. The unit comes from
		// that collider's AvaSelfCollDetecter, and both the unit's layer and the owner's layer are
		// tested against TargetLayer.
		bool ownerFlag = false;
		//仅限攻击特效对应层
		if (IfJudgeByBasePoint) {
			//如果是根据基础判定点的规则进行判断碰撞
			if (other.gameObject.layer == (int)PublicConstData.SearchLayerType.BasePoint) {
				//获取对应basePtr的ava信息
				ava = other.gameObject.GetComponent<AvaSelfCollDetecter> ().RelativeAva;
				//判定是否会受到伤害
				int n_layer = 1 << ava.gameObject.layer;
				// This tests a single mask bit: layer 9 gives 1<<9 = 512, and the test passes only
				// when TargetLayer includes 512.
				targetFlag = ((n_layer & TargetLayer.value) == n_layer);
				n_layer = 1 << RelativeAvatar.gameObject.layer;
				//判定是否会伤害自身
				ownerFlag = ((n_layer & TargetLayer.value) == n_layer);
			}
		} else {
			int n_layer = 1 << other.gameObject.layer;
			//判定是否会受到伤害
			targetFlag = ((n_layer & TargetLayer.value) == n_layer);
			// Traps skip the owner test, so ownerFlag stays false and their units always go to the
			// target list.
			if (OwnerType != TypeOfOwner.Trap) {
				n_layer = 1 << RelativeAvatar.gameObject.layer;
				//判定是否会伤害自身
				ownerFlag = ((n_layer & TargetLayer.value) == n_layer);
			}
			if (targetFlag) {
				ava = other.gameObject.GetComponent<AvaSelfCollDetecter> ().RelativeAva;
			}
		}


		// A unit goes to the owner-side list only when the owner's own layer is in TargetLayer and
		// CheckOwnerLayer is on; otherwise it goes to the target list.
		if (targetFlag) {
			//快速条件式判断
			if (ownerFlag && CheckOwnerLayer){//此处是为了近战型的攻击对自身友方进行判定
				// Only alive units that do not ignore projectiles are added. Add does not check
				// for an existing entry, so a unit entering twice gets two entries.
				if (ava.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive
					&& ava.IgnoreAllPro == false) {
					//把单位加进 attach 列表
					m_ContOwnerObjList.Add (ava);
					//加入追踪时长
					m_ContOwnerTimeList.Add (Time.time + ContactLastTime);
				}
			} else {
				//不相同阵营的判定
				if (ava.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive
					&& ava.IgnoreAllPro == false) {
					//把单位加进 attach 列表
					m_ContTargetObjList.Add (ava);
					//加入追踪时长
					m_ContTargetTimeList.Add (Time.time + ContactLastTime);
				}
			}
		}
	}

	/// <summary>
	/// This empty override keeps the base stay handling from running; contact ticks come only from
	/// FixedUpdate.
	/// </summary>
	protected override void OnTriggerStay (Collider collision)
	{
	}

	/// <summary>
	/// Repeats the enter classification so the unit is looked up in the same list it was added to.
	/// </summary>
	protected override void OnTriggerExit (Collider other)
	{
		bool targetFlag = false;
		bool ownerFlag = false;
		BasicAvatar tarCache = null;
		//仅限攻击特效对应层
		if (IfJudgeByBasePoint) {
			if (other.gameObject.layer == (int)PublicConstData.SearchLayerType.BasePoint) {
				//获取对应basePtr的ava信息
				tarCache = other.gameObject.GetComponent<AvaSelfCollDetecter> ().RelativeAva;
				//判定是否会受到伤害
				int n_layer = 1 << tarCache.gameObject.layer;
				targetFlag = ((n_layer & TargetLayer.value) == n_layer);
				n_layer = 1 << RelativeAvatar.gameObject.layer;
				//判定是否会伤害自身
				ownerFlag = ((n_layer & TargetLayer.value) == n_layer);
			}
		} else {
			int n_layer = 1 << other.gameObject.layer;
			//判定是否会受到伤害
			targetFlag = ((n_layer & TargetLayer.value) == n_layer);
			if (OwnerType != TypeOfOwner.Trap) {
				n_layer = 1 << RelativeAvatar.gameObject.layer;
				//判定是否会伤害自身
				ownerFlag = ((n_layer & TargetLayer.value) == n_layer);
			}
			if (targetFlag) {
				tarCache = other.gameObject.GetComponent<AvaSelfCollDetecter> ().RelativeAva;
			}
		}


		if (targetFlag) {
			//快速条件式判断，查看需要删除的链表
			int index = 0;
			// IndexOf finds the first matching entry, so only that entry and its time are removed.
			if (ownerFlag && CheckOwnerLayer) {
				index = m_ContOwnerObjList.IndexOf (tarCache);
				if (index != -1) {
					m_ContOwnerObjList.RemoveAt (index);
					m_ContOwnerTimeList.RemoveAt (index);
				}
			} else {
				index = m_ContTargetObjList.IndexOf (tarCache);
				if (index != -1) {
					m_ContTargetObjList.RemoveAt (index);
					m_ContTargetTimeList.RemoveAt (index);
				}
			}
		}
	}

	/// <summary>
	/// The base recycle runs first, then the four contact lists are emptied.
	/// </summary>
	protected override void OnRecycle (TypeOfProEndLife endLifeType)
	{
		base.OnRecycle (endLifeType);
		m_ContOwnerObjList.Clear ();
		m_ContOwnerTimeList.Clear ();
		m_ContTargetObjList.Clear ();
		m_ContTargetTimeList.Clear ();
	}
}
}

/*
 * Switches a projectile's damage judgement on and off in cycles. ProActOnUpdateBegin adds an
 * OnUpdateBegin hook. In ByFixTime mode, ProActBreakDmg uses that hook to time the closed and open
 * phases and flip between them; in ByAnimEvent mode, OnBreakDmgOpen and OnBreakDmgClose drive the
 * flips instead. Every flip goes through ToggleBreakDmgJudgement, which updates the projectile's
 * collision, its ray-hit reject list, OnToggleJudgeEvent and the listed colliders together.
 */
using System.Collections.Generic;
using UnityEngine;
using Pixeye.Unity;
using PathologicalGames;

namespace Projectile
{
public class ProActOnUpdateBegin : BasicProAction{
	public virtual void OnUpdateBegin(){
	}
}

public class ProActBreakDmg : ProActOnUpdateBegin {
	#region —— 间隔伤害型发射物 ——
	//处于间歇状态判定
	[Tooltip("是否一出生就开始间歇伤害状态")]
	public bool IfBreakStateOnSpawned = true;
	[Tooltip("是否一出生就处于伤害判定状态（伤害判定碰撞器是否默认开启）")]
	public bool IfAbleDmgOnSpanw = true;
	/// <summary>
	/// The timed cycle runs only while this is true; it takes its value from IfBreakStateOnSpawned
	/// on spawn.
	/// </summary>
	protected bool m_IfInBreakDmgState = true;
	public bool IfInBreakDmgState{
		get{ return m_IfInBreakDmgState; }
		set{ m_IfInBreakDmgState = value; }
	}
	[Tooltip("关闭判定的持续时间")]
	public float CloseContiTime = 0.2f;
	[Tooltip("开启一次判定的持续时间")]
	public float OpenContiTime = 0.3f;
	public List<Collider> ColliderList = new List<Collider>();//伤害判定碰撞器组
	/// <summary>
	/// This is true while damage judgement is open.
	/// </summary>
	protected bool m_BreakDmgFlag = false;//判定开关
	protected float m_passedClosedTime = 0;//关闭判定已经过的时长
	protected float m_passedOpenedTime = 0;
	[Header("间隔伤害型发射物")]
	[Tooltip("间隔触发方式")]
	public TypeOfBreakTrigger BreakTriggerType;//间隔触发方式类型
	public enum TypeOfBreakTrigger{
		ByFixTime,//普通间隔触发
		ByAnimEvent,//动画Event间隔触发 
	}
	// 间歇切换判定的事件
	public event OnToggleJudgeHandle OnToggleJudgeEvent;


	//------- Action相关的设定 -------
	protected override void OnSpawned(){
		// Applies the starting state to the colliders and listeners at spawn, not only to the
		// flag.
		m_IfInBreakDmgState = IfBreakStateOnSpawned;
		m_BreakDmgFlag = IfAbleDmgOnSpanw;
		ToggleBreakDmgJudgement(m_BreakDmgFlag);
	}

	protected override void OnDespawned ()
	{
		// Resets both timers and drops all event subscribers, so a pooled instance starts with no
		// old listeners.
		m_IfInBreakDmgState = false;
		m_BreakDmgFlag = false;
		m_passedClosedTime = 0;
		m_passedOpenedTime = 0;
		if (OnToggleJudgeEvent != null) {
			OnToggleJudgeEvent = null;
		}
	}

	/// <summary>
	/// With CloseContiTime 0.2 and OpenContiTime 0.3, damage is off for 0.2 s and on for 0.3 s,
	/// repeating. Each timer resets to zero on its own flip, so any overshoot is dropped.
	/// </summary>
	public override void OnUpdateBegin(){
		if ((m_IfInBreakDmgState == true)
			&& (BreakTriggerType == TypeOfBreakTrigger.ByFixTime)) {
			//是否处于伤害状态或无伤害状态
			//没有命中
			if (m_BreakDmgFlag == false) {
				// While judgement is closed, the projectile's impact records are cleared every
				// update, so units hit in the last open window can be hit again in the next one.
				m_passedClosedTime += Time.deltaTime;
				if (m_passedClosedTime >= CloseContiTime) {
					m_passedClosedTime = 0.0f;
					ToggleBreakDmgJudgement(true);//开启伤害判定
				}
				// do not hit any targets.
				RelativePro.CleanImpactInfo ();
				return;
			} 

			//命中中
			m_passedOpenedTime += Time.deltaTime;
			if(m_passedOpenedTime >= OpenContiTime){
				m_passedOpenedTime = 0.0f;
				ToggleBreakDmgJudgement(false);//关闭伤害判定
			}
		}
	}

	public virtual void ToggleBreakDmgJudgement(bool toggle){
		m_BreakDmgFlag = toggle;
		//对发射物实例碰撞体进行判定开关
		RelativePro.ToggleProCollision (toggle);
		// 将判定碰撞体进行加入反向射线忽略名单(为了攻击持续碰撞)
		if (!toggle) {
			// Closing removes this object from the projectile's ray-hit reject list; opening adds
			// it back.
			RelativePro.RemoveRayHitReject(gameObject);
		} else {
			RelativePro.AddRayHitReject (gameObject);
		}
		if (OnToggleJudgeEvent != null) {
			OnToggleJudgeEvent (toggle);
		}
		for (int i = 0; i < ColliderList.Count; i++) {
			ColliderList [i].enabled = toggle;
		}
	}

	public virtual void OnBreakDmgOpen(){
		ToggleBreakDmgJudgement (true);
	}

	public virtual void OnBreakDmgClose(){
		ToggleBreakDmgJudgement (false);
	}
	#endregion
}
}

/*
 * Behavior-tree action that puts the avatar into its idle state and holds it there for a fixed or
 * randomly drawn time. It can turn the avatar toward the first searched object each tick, and
 * succeeds when the time runs out. A shut-down avatar makes it fail.
 */
using System;
using UnityEngine;

#pragma warning disable 1591

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskCategory("BehavAvatar/General")]
	[TaskDescription("BehavAva进入Idle状态 并持续一段时间")]
	public class BtActBehavAvaEnterIdle : BtActBehavAvaAction
	{
		[Tooltip("是否持续面向搜索到的目标")]
		public bool IfTowardToSearchedObj = true;
			
		public SharedGameObjectList SearchedObjList;

		[Tooltip("持续时间")]
		public float DurationTime = 1f;

		[Tooltip("是否随机持续时间")]
		public bool IfRandomDuraTime = false;

		[Tooltip("")]
		public float MinDuraTime = 0;

		[Tooltip("")]
		public float MaxDuraTime = 0;

		protected float m_StartTime;

		protected float m_FinalDuraTime;

		/// <summary>
		/// Clamps the inspector values once per task instance. With the defaults Min 0 and Max 0
		/// the range is not increasing, so it becomes 0.01 to 0.02.
		/// </summary>
		public override void OnAwake()
		{
			base.OnAwake();
			if (DurationTime <= 0)
			{
				DurationTime = 0.01f;
			}
			if (MinDuraTime < 0)
			{
				MinDuraTime = 0.01f;
			}
			if (MaxDuraTime < 0)
			{
				MaxDuraTime = 0.01f;
			}
			if (MinDuraTime >= MaxDuraTime)
			{
				MinDuraTime = 0.01f;
				MaxDuraTime = 0.02f;
			}
		}

		public override void OnStart()
		{
			base.OnStart();
			m_StartTime = Time.time;
			if (IfRandomDuraTime)
			{
				// Drawn once per run, so the idle length stays fixed until the task starts again.
				m_FinalDuraTime = UnityEngine.Random.Range(MinDuraTime, MaxDuraTime);
			}
			else
			{
				m_FinalDuraTime = DurationTime;
			}
			MyBehavAva.EnterIdleState();
		}

		public override TaskStatus OnUpdate()
		{
			if (MyBehavAva.IsShutDown)
			{
				return TaskStatus.Failure;
			}
			if (Time.time >= m_StartTime + m_FinalDuraTime)
			{
				return TaskStatus.Success;
			}
			//持续面向搜索到的目标
			if (IfTowardToSearchedObj && SearchedObjList.Value != null &&
			    SearchedObjList.Value.Count > 0)
			{
				MyBehavAva.CheckDirection(SearchedObjList.Value[0].transform.position);
			}
			return TaskStatus.Running;
		}
	}
}

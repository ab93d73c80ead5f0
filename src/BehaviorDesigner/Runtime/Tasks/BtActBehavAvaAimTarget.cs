/*
 * Behavior-tree action that keeps the avatar aiming at one GameObject until a ray along its
 * current aim direction first strikes the target's layer, or until a time limit runs out. In
 * OnStart the target becomes the first entry of the shared searched list; if that list is not used
 * or is empty, it stays whatever AssignTheTargetObj set. Each OnUpdate aims, turns the
 * line-of-sight check into Success or Running, and returns through ReturnTaskResult. A null target
 * or a shut-down avatar makes it fail.
 */
using static BehavAvatar;
using UnityEngine;

#pragma warning disable 1591

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskCategory("BehavAvatar/General")]
	[TaskDescription("BehavAva瞄准当前目标")]
	public class BtActBehavAvaAimTarget : BtActBehavAvaAction
	{
		[Tooltip("是否默认瞄准radar搜索到的第一个目标")]
		public bool IfAimSearchedOne = true;

		public SharedGameObjectList SearchedObjList;

		/// <summary>
		/// Target to aim at. OnStart replaces it with the first searched object when
		/// IfAimSearchedOne is set and the list has entries.
		/// </summary>
		protected GameObject MyTarget;

		protected float m_startTime;

		[Tooltip("是否存在最大瞄准时间")]
		public bool IfHasMaxAimTime = true;

		[Tooltip("最长瞄准时间，超出该时间则算该行为成功")]
		public float MaxAimTime = 3;
		
		protected float TimeWhenStartAim;

		protected bool canAimCondt = false;

		public void AssignTheTargetObj(GameObject go)
		{
			MyTarget = go;
		}

		public override void OnStart()
		{
			base.OnStart();
			m_startTime = Time.time;
			if (IfAimSearchedOne && SearchedObjList.Value != null &&
			    SearchedObjList.Value.Count > 0)
			{
				MyTarget = SearchedObjList.Value[0];
			}
			TimeWhenStartAim = Time.time;
		}

		public override TaskStatus OnUpdate()
		{
			if (MyTarget == null)
			{
				return TaskStatus.Failure;
			}
			if (MyBehavAva.IsShutDown)
			{
				return TaskStatus.Failure;
			}
			// The timeout is tested before aiming. With MaxAimTime 3 and a start at 10.0, the task
			// succeeds at any tick from 13.0 on without aiming again.
			if (IfHasMaxAimTime && Time.time >= m_startTime + MaxAimTime)
			{
				return TaskStatus.Success;
			}
			AvaTaskResult = MyBehavAva.AimTargetObj(MyTarget);
			
			//射线检测是否有东西挡住
			canAimCondt = CheckIfCanAimtoTarget(MyTarget,MyBehavAva.StartAttackingRange);
			if (canAimCondt)
			{
				AvaTaskResult = BtTaskResult.Success;
			}
            else
            {
	            AvaTaskResult = BtTaskResult.Running;
            }
			return ReturnTaskResult();
		}


		protected bool CheckIfCanAimtoTarget(GameObject targetGo,float checkDis)
		{
			if (targetGo == null)
			{
				return true;
			}

			bool bResult = false;
			// The ray mask holds layer 11 and the target's own layer. An object on layer 11 in
			// front of the target blocks the aim, while any object on the target's layer counts as
			// clear.
			var hitLayerMask = (LayerMask)((1 << 11) |(1<<targetGo.layer));
			var startPos = MyBehavAva.transform.position;
			if (MyBehavAva.IndieWeaponPart)
			{
				startPos = MyBehavAva.IndieWeaponPart.position;
			}
			if (Physics.Raycast(startPos, MyBehavAva.CurAimVec.normalized,out var rayHit, checkDis,(int)hitLayerMask))
			{
                if (rayHit.transform.gameObject.layer == targetGo.layer)
                {
                    bResult = true;
                }
                else
                {
	                bResult = false;
                }
			}
			else
			{
				bResult = false;
			}

			// Ranges below 1 ignore the ray result and always report a clear aim.
			if (checkDis < 1.0f)
			{
				bResult = true;
			}
			return bResult;
		}
	}
}

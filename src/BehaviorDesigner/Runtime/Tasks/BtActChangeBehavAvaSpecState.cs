/*
 * Action that, on its first update, tells the avatar to switch to the special state whose index is
 * the integer value of TargetSpecState, then succeeds.
 */
#pragma warning disable 1591

using static BehavAvatar;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
	[TaskCategory("BehavAvatar/General")]
	[TaskDescription("改变behavAva的特定状态,由通用的索引对应behavAva子类中特定的状态")]
	public class BtActChangeBehavAvaSpecState : BtActBehavAvaAction
	{

		[Tooltip("目标特定状态对应的索引")]
		public TagOfSpecState TargetSpecState;

		public override TaskStatus OnUpdate()
		{
			MyBehavAva.ChangeCurSpecStateByIndex((int)TargetSpecState);
			return TaskStatus.Success;
		}
	}
}

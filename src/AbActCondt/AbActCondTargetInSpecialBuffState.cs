/*
 * Passes when the avatar the owning action tracks is shut down, or when it is not shut down if
 * m_Reversed is set. The attacked owner is checked before the enemy the player killed.
 */
namespace AbActCondt
{
	using UnityEngine;
	using Sirenix.OdinInspector;

	public class AbActCondTargetInSpecialBuffState : AbActCondition
	{
		public enum TARGET_STATE
		{
			SHUT_DONW,
		}

		[Tooltip("需要比对的目标类型")]
		[SerializeField] protected TARGET_STATE m_TargetState;

		[Tooltip("是否对比对结果取反")]
		[SerializeField] protected bool m_Reversed;

		public override void CheckCondition()
		{
			base.CheckCondition();

			if (m_TargetState == TARGET_STATE.SHUT_DONW)
			{
				// If neither reference exists, IfPassCond keeps the value left by
				// base.CheckCondition.
				if (MyAbAct.AvaOwnerAtked)
				{
					IfPassCond = m_Reversed ? !MyAbAct.AvaOwnerAtked.IsShutDown : MyAbAct.AvaOwnerAtked.IsShutDown;
				}
				else if (MyAbAct.EnemyWhoPlayerKilled)
				{
					IfPassCond = m_Reversed ? !MyAbAct.EnemyWhoPlayerKilled.IsShutDown : MyAbAct.EnemyWhoPlayerKilled.IsShutDown;
				}
			}
		}
	}
}

/*
 * An enemy ability built around a keep-follow action, with a list of other actions meant to run
 * before following. The ability ends itself when the follow action raises its end event. That
 * handler is subscribed when the owner is assigned and removed when the enemy dies. Ending the
 * ability also fails every action in the pre-follow list. Any action other than the follow action
 * is held back until the follow action's execute condition holds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAbility
{
    public class EnemyAb_ActThenKeepFollow : BasicEnemyAbility
    {
        [Tooltip("保持跟随Action")] public AbActEnemyKeepFollowTarget KeepFollowAct;

        [Header("执行action 然后跟随目标 型技能")]
        [Tooltip("跟随前将会执行的技能(将在停止跟随后fail)")] public List<BasicAbAction> ActListBeforeFollow=new List<BasicAbAction>();

        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj(abOwner);
            KeepFollowAct.OnFollowEndEvent += OnFollowEnd;
        }


        public override void OnMyEnemyDie()
        {
            base.OnMyEnemyDie();
            KeepFollowAct.OnFollowEndEvent -= OnFollowEnd;
        }

        protected virtual void OnFollowEnd()
        {
            EndAbility();
        }

        public override void EndAbility()
        {
            base.EndAbility();
            for (int i = 0; i < ActListBeforeFollow.Count; i++)
            {
                ActListBeforeFollow[i].FailureAction();
            }
        }

        public override void ExecuteAssignedMyAct(BasicAbAction theAct)
        {
            if(theAct != KeepFollowAct)
            {
                KeepFollowAct.CheckExeCondition();
                // When the condition is false, the other action is skipped silently. The follow
                // action itself always reaches the base.
                if(!KeepFollowAct.ConditionOfExe)
                {
                    return;
                }
            }
            
            base.ExecuteAssignedMyAct(theAct);
        }
    }
}

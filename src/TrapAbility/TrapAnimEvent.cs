/*
 * Lets animation events run trap actions by index: ActionList[index] is offered to each ability in
 * AbilitiesList in order until one reports that it handled the action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TrapAbility
{
    public class TrapAnimEvent : MonoBehaviour
    {
        public List<BasicAbAction> ActionList = new List<BasicAbAction>();
        public List<BasicTrapAbility> AbilitiesList = new List<BasicTrapAbility>();

        //指定动作索引 遍历 Tri 找到 效果执行止
        public void ExecuteAction(int index)
        {
            // Stops at the first ability that returns true, so earlier abilities take precedence.
            // With a non-empty AbilitiesList, an index outside ActionList throws.
            for (int i = 0; i < AbilitiesList.Count; i++)
            {
                if (AbilitiesList[i].FindAndExecute(ActionList[index]))
                {
                    break;
                }
            }
        }

        public void FailAction(int index)
        {
            for (int i = 0; i < AbilitiesList.Count; i++)
            {
                if (AbilitiesList[i].FindAndFailAction(ActionList[index]))
                {
                    break;
                }
            }
        }
    }
}

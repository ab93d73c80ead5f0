/*
 * Animation event relay for a laser trigger trap. Pillar-down completes the linked
 * StepOnLaserTriggerT3, and two events add SortObj to or remove it from the scene's render sort
 * list. Each event does nothing when its target is unset.
 */
using UnityEngine;

namespace TrapAbility
{
    public class LaserTriggerAnimEvent : TrapAnimEvent
    {
        [Tooltip("关联激光触发陷阱")]
        public StepOnLaserTriggerT3 RelTrigger;
        [Tooltip("需要动态参与排序状态对象")]
        public BasicObj SortObj;
        [Tooltip("退出动态排序时层级")]
        public int LayerOnExitSort = -11;


        public void OnPillarDown()
        {
            if (!RelTrigger) { return; }
            RelTrigger.OnTriggerComplete();
        }

        public void AddToSortGroup()
        {
            if (!SortObj) { return; }
            MainLevelScene.Instance.AddToRenderSortList(SortObj);
        }

        public void RemoveFromSortGroup()
        {
            if (!SortObj) { return; }
            MainLevelScene.Instance.RemoveFromRenderSortList(SortObj);
        }
    }
}

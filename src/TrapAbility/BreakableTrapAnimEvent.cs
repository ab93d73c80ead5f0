/*
 * Animation event relay for a breakable trap. Each method forwards to the externally assigned
 * MyBreakableTrap, and the first three do nothing while it is unset.
 */
using UnityEngine;

namespace TrapAbility
{
    public class BreakableTrapAnimEvent : TrapAnimEvent
    {
        [HideInInspector]
        public BasicBreakableTrap MyBreakableTrap;

        //进入被击碎的状态（修改被子弹穿过的 layer 转为普通可通过）
        public void EnterDestroyedState() 
        {
            if (MyBreakableTrap == null) { return; }
            MyBreakableTrap.EnterDestroyedState();
        }

        //进入生息结束（会变回 子弹会穿过的状态）
        public virtual void EnterLifeEnd() 
        {
            if (MyBreakableTrap == null) { return; }
            MyBreakableTrap.EndLife();
        }

        //特殊动作
        public virtual void SpecialAction() 
        {
            if (MyBreakableTrap == null) { return; }
            MyBreakableTrap.SpecialAnimAction();
        }

        /// <summary>
        /// This method and TirggerReset call MyBreakableTrap without a null check, so it must be
        /// assigned before these events fire.
        /// </summary>
        public virtual void DelyAnimEnd()
        {
            MyBreakableTrap.DelyAnimEnd();
        }

        public virtual void TirggerReset()
        {
            MyBreakableTrap.TirggerReset();
        }
    }
}

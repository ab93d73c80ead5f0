/*
 * Launches a saw toward the cursor within MaxDis. Levels turn on the saw's suck behaviour from Lv2
 * and an EMP when the saw comes back at Lv3. OnSawBack is public and acts only on the Lv3 flag.
 */
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_WoodChopper: BasicBEActiveAb
    {
        [Header("WoodChopper")]
        [Tooltip("最大射程")]
        public float MaxDis = 15;
        [Tooltip("圆锯原地停留时间")]
        public float SawStayTime = 3;
        [Tooltip("")]
        public AbActBodyEqLaunchPro LaunchSawAct;
        /// <summary>
        /// Public so code outside this class can read it; within this class, only the level changes
        /// set it.
        /// </summary>
        [HideInInspector]
        public bool IfOpenSawSuckFunc;

        [Tooltip("3级产生EMP Act")]
        public AbActBodyEqLaunchPro Lv3EMPAct;
        protected bool IfOpenSawBackEMPFunc;
        protected override void ExecuteActiveAb()
        {

            base.ExecuteActiveAb();
            GetCursorTargetPosByRay(LaunchSawAct.AssignedLaunchPos.position, MaxDis);
        }
        public void OnSawBack()
        {
            // Lv1 and Lv2 leave this false, so the EMP fires only at Lv3.
            if (IfOpenSawBackEMPFunc)
            {
                Lv3EMPAct.ReadyToExeAction();
            }
        }
        protected override void UpdateAAbFuncByEachAAbStrength()
        {
        }
        protected override void ChangeAAbFuncByLv1()
        {
            IfOpenSawSuckFunc = false;
            IfOpenSawBackEMPFunc = false;
        }
        protected override void ChangeAAbFuncByLv2()
        {
            IfOpenSawSuckFunc = true;
            IfOpenSawBackEMPFunc = false;
        }
        protected override void ChangeAAbFuncByLv3()
        {
            IfOpenSawSuckFunc = true;
            IfOpenSawBackEMPFunc = true;
        }
    }
}

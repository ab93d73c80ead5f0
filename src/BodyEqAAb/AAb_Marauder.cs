/*
 * Runs the same wire pull, but also launches a melee projectile when the dash starts and cancels
 * it whenever the movement stops.
 */
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_Marauder: AAb_DragToDesByWire
    {
        [Header("掠夺者")]
        [Tooltip("")]
        public AbActBodyEqLaunchPro LaunchMeleeAct;

        protected override void StartToDashToDestination()
        {
            base.StartToDashToDestination();
            LaunchMeleeAct.ReadyToExeAction();
        }

        protected override void StopMovingToDest()
        {
            base.StopMovingToDest();
            LaunchMeleeAct.FailureAction();
        }
    }
}

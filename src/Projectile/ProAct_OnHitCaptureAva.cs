/*
 * Makes avatars hit by a piercing projectile travel with it. A hit records the avatar in
 * CapturedAvaList and stores the projectile's position. Each physics step, the projectile's
 * displacement since the last step becomes a velocity assigned to every captured avatar not
 * touching an obstacle. When the projectile's collision event fires, the list is rebuilt from
 * m_ImpactChar a frame later, and avatars that dropped out have their velocity zeroed. All
 * captured avatars are zeroed when the projectile ends or despawns.
 */
namespace Projectile
{
    using System.Collections;
    using System.Collections.Generic;
    using Sirenix.OdinInspector;
    using UnityEngine;
    using Vector3 = UnityEngine.Vector3;

    public class ProAct_OnHitCaptureAva : BasicProAction
    {
        public enum TypeOfCapture
        {
            UntilProDespawn,
            ForFixedTime
        }

        /// <summary>
        /// After a refresh this holds the same list object as RelativePro.m_ImpactChar, not a copy.
        /// </summary>
        [HideInInspector] public List<BasicAvatar> CharList = new List<BasicAvatar>();
        [HideInInspector] public List<BasicAvatar> CapturedAvaList = new List<BasicAvatar>();
        protected List<BasicAvatar> ExceptedAvaList = new List<BasicAvatar>();

        protected BasicAvatar CapturedAva;
        protected bool CaptureFlag;



        protected Vector3 ForceMoveVecSpd_ShunShi;
        protected float MaxCaptureSpd;

        protected Vector3 BeForcedMoveVec;
        protected Vector3 ProPos_LastTime;

        protected override void OnDespawned()
        {
            base.OnDespawned();
            for (int i = 0; i < CapturedAvaList.Count; i++)
            {
                CapturedAvaList[i].AssignRigiVelocity(Vector3.zero);
            }
            CaptureFlag = false;
            CapturedAvaList.Clear();
            // Pairs with the subscription added in InitProAction.
            RelativePro.OnOpenCollisionEvent -= UpdateCapturedAvaList;
        }

        public override void InitProAction(BasicProjectile relativePro)
        {
            base.InitProAction(relativePro);
            RelativePro.OnOpenCollisionEvent += UpdateCapturedAvaList;
        }

        protected void UpdateCapturedAvaList()
        {
            StartCoroutine(DelayUpdateAvaList());
        }

        IEnumerator DelayUpdateAvaList()
        {
            yield return null;
            CharList = RelativePro.m_ImpactChar;
            ExceptedAvaList.Clear();

            // Avatars no longer in contact are collected and stopped first, so they do not keep
            // the last velocity assigned to them.
            for (int i = 0; i < CapturedAvaList.Count; i++)
            {
                if (!RelativePro.m_ImpactChar.Contains(CapturedAvaList[i]))
                {
                    ExceptedAvaList.Add(CapturedAvaList[i]);
                }
            }

            for (int i = 0; i < ExceptedAvaList.Count; i++)
            {
                ExceptedAvaList[i].AssignRigiVelocity(Vector3.zero);
            }

            CapturedAvaList.Clear();

            for (int i = 0; i < RelativePro.m_ImpactChar.Count; i++)
            {
                CapturedAvaList.Add(RelativePro.m_ImpactChar[i]);
            }
        }

        public override void HitAvatarFunction(BasicAvatar targetAva, Vector3 hitPos)
        {
            // Only piercing projectiles capture, and avatars immune to forced movement are
            // skipped.
            if (!RelativePro.CanThrough)
                return;
            if (targetAva.IgnoreForceMovement)
                return;

            CaptureFlag = true;
            // Resets the reference position so the first step's velocity measures only movement
            // since this hit.
            ProPos_LastTime = RelativePro.transform.position;

            if (!CapturedAvaList.Contains(targetAva))
                CapturedAvaList.Add(targetAva);
        }

        protected virtual void FixedUpdate()
        {
            if (!WorkFlag)
                return;
            if (!CaptureFlag) return;
            if (CapturedAvaList.Count == 0) return;

            for (int i = 0; i < CapturedAvaList.Count; i++)
            {
                CapturedAva = CapturedAvaList[i];
                // Velocity is displacement over the step, so moving 0.1 along x in a 0.02 s step
                // gives (5, 0, 0); z is zeroed to keep the motion planar.
                ForceMoveVecSpd_ShunShi = (RelativePro.transform.position - ProPos_LastTime) / Time.fixedDeltaTime;
                ForceMoveVecSpd_ShunShi = new Vector3(ForceMoveVecSpd_ShunShi.x, ForceMoveVecSpd_ShunShi.y, 0);

                // Avatars against an obstacle keep their own velocity this step.
                if (!CapturedAva.HasCollideObs)
                {
                    CapturedAva.AssignRigiVelocity(ForceMoveVecSpd_ShunShi);
                }
            }

            // Updated after the loop, so every avatar gets the same velocity within a step.
            ProPos_LastTime = RelativePro.transform.position;
        }

        public override void OnRelativeProEnterEnd()
        {
            base.OnRelativeProEnterEnd();

            CaptureFlag = false;

            for (int i = 0; i < CapturedAvaList.Count; i++)
            {
                CapturedAvaList[i].AssignRigiVelocity(Vector3.zero);
            }

            CapturedAvaList.Clear();
        }
    }
}

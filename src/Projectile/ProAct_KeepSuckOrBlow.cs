/*
 * Keeps sucking avatars toward a piercing projectile, or blowing them away from it. A hit only
 * raises CaptureFlag. Each physics step then walks the projectile's m_ImpactChar list and
 * force-moves every avatar that is at least MinDistanceForSuck away along the chosen direction.
 * The flag is cleared when the projectile ends or is despawned.
 */
namespace Projectile
{
    using UnityEngine;

    public class ProAct_KeepSuckOrBlow : BasicProAction
    {
        [Tooltip("强制位移方式")]
        public TypeOfForceMove ForceMoveType;
        public enum TypeOfForceMove
        {
            Suck,
            Blow
        }

        [Tooltip("可吸入最小距离")]
        public float MinDistanceForSuck = 0.8f;
        [Tooltip("位移速度")]
        public float ForceMoveSpd;
        /// <summary>
        /// Upper bound applied to ForceMoveSpd when the action is initialised.
        /// </summary>
        protected float MaxForceSpd = 8;

        protected BasicAvatar CapturedAva;
        protected bool CaptureFlag;


        protected Vector3 forceMoveVec;

        /// <summary> 当前被强制位移的目标与pro的距离 </summary>
        protected float CurAvaDistance;

        protected override void OnDespawned()
        {
            base.OnDespawned();
            CaptureFlag = false;
        }

        public override void InitProAction(BasicProjectile relativePro)
        {
            base.InitProAction(relativePro);

            // Overwrites the field itself, so a value of 12 becomes 8 and stays 8 afterwards.
            if (ForceMoveSpd > MaxForceSpd)
            {
                ForceMoveSpd = MaxForceSpd;
            }
        }

        public override void HitAvatarFunction(BasicAvatar targetAva, Vector3 hitPos)
        {
            // Non-piercing projectiles never capture.
            if (!RelativePro.CanThrough && !RelativePro.ThroughPermitByOutside)
                return;

            CaptureFlag = true;
        }

        protected virtual void FixedUpdate()
        {
            if (!CaptureFlag) return;
            if (RelativePro.m_ImpactChar.Count == 0)
                return;

            for (int i = 0; i < RelativePro.m_ImpactChar.Count; i++)
            {
                CapturedAva = RelativePro.m_ImpactChar[i];
                CurAvaDistance = Vector3.Distance(CapturedAva.transform.position, RelativePro.transform.position);

                // Avatars closer than MinDistanceForSuck get no push this step, for example one at
                // 0.5 when the default is 0.8.
                if (CurAvaDistance >= MinDistanceForSuck)
                {
                    switch (ForceMoveType)
                    {
                        case TypeOfForceMove.Suck:
                            forceMoveVec = (RelativePro.transform.position - CapturedAva.transform.position).normalized;
                            break;
                        case TypeOfForceMove.Blow:
                            forceMoveVec = (CapturedAva.transform.position - RelativePro.transform.position).normalized;
                            break;
                    }
                    // Called on every FixedUpdate while the avatar is in range, so the motion is
                    // renewed each physics step.
                    CapturedAva.BeForcedKeepMoving(forceMoveVec, ForceMoveSpd);
                }
            }
        }

        public override void OnRelativeProEnterEnd()
        {
            base.OnRelativeProEnterEnd();
            CaptureFlag = false;
        }
    }
}

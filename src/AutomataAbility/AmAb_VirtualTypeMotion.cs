/*
 * Moves a virtual automata in LateUpdate once InMotion is set, either easing toward a follow
 * anchor or orbiting a center transform. ExeAbilityFunc asks the owner's AmManager for the anchor
 * or center, which RecieveMyFollowAnchor and RecieveMySurroundData store. Each motion does nothing
 * while its transform is null. Despawning or the owner's death clears InMotion, and death in
 * Follow mode hands the anchor back to AmManager.
 */
using UnityEngine;
using DG.Tweening;
using Pixeye.Unity;

namespace AutomataAbility
{
    public class AmAb_VirtualTypeMotion : BasicAmAbility
    {
        [Foldout("虚拟型Am 通用运动技能", true)] 
        
        [Tooltip("虚拟Am运动类型")]
        public TypeOfMotion MotionType;
        public enum TypeOfMotion
        {
            Custom,Follow,Surround
        }

        [HideInInspector]
        public bool InMotion;

        [Tooltip("跟随平滑时间")]
        public float FollowSmoothTime = 0.3f;
        protected Vector3 m_velocity = Vector3.zero;

        [Header("跟随相关")]
        [Tooltip("跟随锚点位置分类")] public TypeOfFollowAnchor FollowAnchorType;
        public enum TypeOfFollowAnchor{Top,Front,Back}

        [Tooltip("是否随着玩家面向而翻转")] 
        public bool IfFlipWithPlayerToward = true;

        [HideInInspector]
        public Transform FollowAnchor;
        
        [Tooltip("环绕角速度")]
        public float SurroundAngleSpd = 90f;
        
        [Tooltip("环绕半径")]
        public float SurroundRadius = 3.5f;
        
        [Header("环绕相关")]
        [Tooltip("环绕的方向")]
        public ClockwiseOfSurround SurroundClockwise;
        public enum ClockwiseOfSurround{Clockwise,NegClockwise}

        [Tooltip("环绕时无人机朝向是否对准玩家")]
        public bool IfTowardPlayerOnSurround;
        
        [Foldout("虚拟型Am 通用运动技能", false)]
        [HideInInspector]
        public Transform RotateCenter;
        

        protected override void OnDespawned()
        {
            base.OnDespawned();
            InMotion = false;
        }

        /// <summary>
        /// Overrides the inspector values after base setup, so execution has no fixed-time end and
        /// no StopMoving call.
        /// </summary>
        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj<T>(abOwner);
            IfEndByFixedTime = false;
            NeedStopMoving = false;
        }

        /// <summary>
        /// Replaces the base check entirely. State, cooldown and AbActs are not consulted; only the
        /// player and manager must exist and the owner must be alive.
        /// </summary>
        protected override void CheckAbExeCondition()
        {
            IfPassExeCondt = false;
            
            if (MyAutomataOwner.RelativePlayer && MyAutomataOwner.AmManager && MyAutomataOwner.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive)
            {
                IfPassExeCondt = true;
            }
        }

        /// <summary>
        /// Base setup is skipped. Custom assigns nothing but still sets InMotion.
        /// </summary>
        protected override void ExeAbilityFunc()
        {
            switch (MotionType)
            {
                case TypeOfMotion.Follow:
                    MyAutomataOwner.AmManager.AssignFollowAnchorForVirAm(this);
                break;
                
                case TypeOfMotion.Surround:
                    MyAutomataOwner.AmManager.AssignSurroundDataForVirAm(this);
                break;
            }

            InMotion = true;
        }

        public override void EndAbility()
        {

        }
        
        public override void SuspendAbility()
        {
            
        }

        protected override void FuncOnLateUpdate()
        {
            base.FuncOnLateUpdate();
            if (!InMotion)
            {
                return;
            }
            
            switch (MotionType)
            {
                case TypeOfMotion.Follow:
                    FollowPlayer();
                break;
                
                case TypeOfMotion.Surround:
                    SurroundPlayer();
                break;
            }
        }

        public void RecieveMyFollowAnchor(Transform anchor)
        {
            if (!anchor)
            {
                return;
            }

            // A null anchor is ignored and any previous one is kept; a valid one snaps the owner
            // onto it at once.
            FollowAnchor = anchor;
            SetPosToFollowAnchor();
        }

        /// <summary>
        /// m_velocity persists between frames for SmoothDamp, which closes on the anchor in about
        /// FollowSmoothTime seconds without snapping.
        /// </summary>
        protected virtual void FollowPlayer()
        {
            if(!FollowAnchor)
                return;

            MyAutomataOwner.transform.position = Vector3.SmoothDamp(MyAutomataOwner.transform.position, FollowAnchor.position, ref m_velocity, FollowSmoothTime);
        }

        public void SetPosToFollowAnchor()
        {
            if(!FollowAnchor)
                return;
            
            MyAutomataOwner.transform.position = FollowAnchor.position;
        }

        public void RecieveMySurroundData(Transform surroundCenter)
        {
            RotateCenter = surroundCenter;
        }

        /// <summary>
        /// Orbits about the Z axis at the owner's current distance from the center. At 90 degrees
        /// per second and a 0.02 s frame, that is 1.8 degrees per frame. RotateAround also turns
        /// the owner's rotation.
        /// </summary>
        protected virtual void SurroundPlayer()
        {
            if(!RotateCenter)
                return;
            
            MyAutomataOwner.transform.RotateAround(RotateCenter.position,Vector3.forward,SurroundAngleSpd * Time.deltaTime);
            if(IfTowardPlayerOnSurround)
                MyAutomataOwner.ChangeVirtualAmTowardVec(MyAutomataOwner.RelativePlayer.transform.position - MyAutomataOwner.transform.position);
        }
        
        public override void OnMyAmOwnerDie()
        {
            base.OnMyAmOwnerDie();
            InMotion = false;
            switch (MotionType)
            {
                case TypeOfMotion.Follow:
                    // FollowAnchor itself is not cleared here.
                    MyAutomataOwner.AmManager.DespawnFollowAnchor(FollowAnchor);
                    break;
            }
        }
    }
}

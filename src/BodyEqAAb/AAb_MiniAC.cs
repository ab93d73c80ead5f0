/*
 * Summons a stream of flying vehicles that follow a flight flag placed near the cursor and share
 * one target. ExecuteActiveAb activates and detaches the flag and resets both lists and the
 * counters. The summon act's per-spawn event adds each vehicle to the active list and starts its
 * flight toward the flag, and its completion event closes the cabin and broadcasts the current
 * target. The flag reports targets through ReceiveTargetFromFlag, vehicles report back through
 * OnRecycleFV, and once the recycled count equals the spawned count the group counts as returned.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BodyEqAAb
{
    public class AAb_MiniAC: BasicBEActiveAb
    {
        [Tooltip("1级时无人机个数")]
        public int FvNumOfLv1 = 6;
        [Tooltip("2级时释放飞机数量")]
        public int FvNumOfLv2 = 12;
        [Tooltip("最远释放半径")]
        public float MaxReleaseRadius = 15f;
        [Tooltip("航标持续时间初始值")]
        public float FlightFlagLastTime = 8f;
        [HideInInspector]
        public float OriFlagLastTime = 8f;
        [Header("MiniAC")]
        [Tooltip("航向目的地标识")]
        public FlightFlagOfAC FlightFlag;
        protected int FvTargetSummonNum;
        [HideInInspector]
        public List<MiniACFlyingVehicle> MyActivedFVList = new List<MiniACFlyingVehicle>();
        [HideInInspector]
        public List<MiniACFlyingVehicle> MyRecycledFVList = new List<MiniACFlyingVehicle>();
        protected MiniACFlyingVehicle spawnedFvThisTime;
        [Tooltip("持续召唤无人机act")]
        public AbActSummonAm KeepSummonFvAct;
        [Tooltip("播放关闭舱门动画act")]
        public Act_BodyEqPlayTargetAnim CloseCabinAct;
        [HideInInspector]
        public bool HasNormalReturn = true;
        protected override void InitOriginProp()
        {
            base.InitOriginProp();
            // Flag lifetime is clamped to at least 5 seconds, and that value becomes the base for
            // strength scaling.
            FlightFlagLastTime = FlightFlagLastTime < 5 ? 5 : FlightFlagLastTime;
            OriFlagLastTime = FlightFlagLastTime;

            KeepSummonFvAct.TargetSummonNum = FvNumOfLv1;
        }
        public override void AssignRelativeObj<ABOwnerKind>(ABOwnerKind abOwner)
        {
            base.AssignRelativeObj(abOwner);
            // These handlers are removed in OnMyBodyEqBeUnload; a second AssignRelativeObj without
            // that unload would attach them twice.
            KeepSummonFvAct.EachAmSummonedEvent += OnEachFcSpawned;
            KeepSummonFvAct.OnActCompletedEvent += OnAllFvSpawned;
        }
        protected override void ExecuteActiveAb()
        {
            base.ExecuteActiveAb();
            TargetPos = GetCursorPosInMaxRange(MaxReleaseRadius);
            FlightFlag.gameObject.SetActive(true);
            // After reparenting, the flag's placement no longer depends on its former parent's
            // transform.
            FlightFlag.transform.parent = MainLevelScene.Instance.GPComponentPool.transform;
            FlightFlag.InitData();
            FlightFlag.StartSearchWork();

            spawnedFvThisTime = null;
            MyActivedFVList.Clear();
            MyRecycledFVList.Clear();

            spawnedFvNum = 0;
            AllFvHasReleased = false;
            // HasNormalReturn false marks a group out in the field; ForceRecycleAllFv only kills
            // vehicles while it stays false.
            HasNormalReturn = false;
        }
        [HideInInspector]
        public GameObject TargetObj;
        [HideInInspector]
        public Vector3 TargetPos;
        protected int spawnedFvNum;
        protected void OnEachFcSpawned()
        {
            spawnedFvThisTime = KeepSummonFvAct.SpawnedAMThisTime.GetComponent<MiniACFlyingVehicle>();
            MyActivedFVList.Add(spawnedFvThisTime);
            spawnedFvNum++;

            // A vehicle summoned after a target is already known gets that target at once instead
            // of waiting for the next broadcast.
            if (TargetObj)
            {
                spawnedFvThisTime.ReceiveNewTargetFromAC(TargetObj);
            }

            spawnedFvThisTime.MyMotionAb.StartMyFlight(FlightFlag.transform);
        }
        [HideInInspector]
        public bool AllFvHasReleased;
        protected void OnAllFvSpawned()
        {
            // A completion event that arrives while the skill is still releasing is ignored.
            if(SkillReleaseState == StateOfSkillRelease.InReleasing) { return; }

            if(MyActivedFVList.Count > 0)
            {
                CloseCabinAct.ReadyToExeAction();
                AllFvHasReleased = true;
                BroadcastNewTargetToAllFv();
                MyRecycledFVList.Clear();
                // The count is reset to the vehicles still active, because early recycles were
                // just cleared from MyRecycledFVList. E.g. 6 spawned and 1 recycled early leaves 5
                // active, so the group completes after 5 more recycles.
                spawnedFvNum = MyActivedFVList.Count;
            }
            else
            {
                CloseCabinAct.ReadyToExeAction();
            }
            
        }
        [HideInInspector]
        public bool NeedToFindNewTarget;
        public void ReceiveTargetFromFlag(GameObject go)
        {
            // Clearing this lets StopAllFvAndFindNextObj start a new search the next time it is
            // called.
            NeedToFindNewTarget=false;

            TargetObj = go;
            FlightFlag.transform.position = TargetObj.transform.position;

            BroadcastNewTargetToAllFv();
        }
        public void BroadcastNewTargetToAllFv()
        {
            // Without a target, whether null or a destroyed Unity object, nothing is broadcast.
            if(!TargetObj) { return; }

            for(int i=0;i< MyActivedFVList.Count; i++)
            {
                MyActivedFVList[i].ReceiveNewTargetFromAC(TargetObj);
            }
        }
        public void CleanTargetOfAllFv()
        {
            for(int i = 0; i < MyActivedFVList.Count; i++)
            {
                MyActivedFVList[i].CleanMyTargetObj();
            }
        }
        public void OnRecycleFV(MiniACFlyingVehicle fv)
        {
            MyActivedFVList.Remove(fv);
            MyRecycledFVList.Add(fv);

            // Equality rather than >= makes the completion run once, when the last expected
            // vehicle comes back.
            if(MyRecycledFVList.Count == spawnedFvNum)
            {
                OnRecycledAllFv();
            }
        }
        public void OnRecycledAllFv()
        {
            MyActivedFVList.Clear();
            
            FlightFlag.CancleReturnTimer();

            HasNormalReturn = true;
            AllFvHasReleased = false;
        }
        public void SuspendAllFvBehav()
        {
            for (int i = 0; i < MyActivedFVList.Count; i++)
            {
                MyActivedFVList[i].SuspendAllBehaviour();
                MyActivedFVList[i].CleanMyTargetObj();
            }
        }
        public void StopAllFvAndFindNextObj()
        {
            SuspendAllFvBehav();
            // Only one search is started at a time; further calls just suspend the vehicles until
            // ReceiveTargetFromFlag clears the flag.
            if (!NeedToFindNewTarget)
            {
                NeedToFindNewTarget = true;
                FlightFlag.StartSearchWork();
            }
        }
        public void ForceRecycleAllFv()
        {
            FlightFlag.ReturnToBase();
            // After a normal return the active list was already cleared, so only the flag is sent
            // back.
            if (!HasNormalReturn)
            {
                for(int i = 0; i < MyActivedFVList.Count; i++)
                {
                    // The Unity null check skips vehicles that were already destroyed.
                    if(MyActivedFVList[i])
                    {
                        MyRecycledFVList.Add(MyActivedFVList[i]);
                        MyActivedFVList[i].Death();
                    }
                }
                MyActivedFVList.Clear();

                OnRecycledAllFv();
            }
        }
        protected override void SubFuncOnSkillSuspended()
        {
            // Only vehicles that were still launching are halted; once all are released, they keep
            // working after suspension.
            if (!AllFvHasReleased)
            {
                SuspendAllFvBehav();
                FlightFlag.ReturnToBase();
            }
        }
        public override void TotalFailureAbility()
        {
            base.TotalFailureAbility();
            ForceRecycleAllFv();
        }
        protected override void UpdateAAbFuncByEachAAbStrength()
        {
            // E.g. a base of 8 s and strength 120 give 8 + 120 / 60 = 10 s.
            FlightFlagLastTime = OriFlagLastTime + MyPlayerOwner.CurAAbStrength / 60f;
        }
        protected override void ChangeAAbFuncByLv1()
        {
            KeepSummonFvAct.TargetSummonNum = FvNumOfLv1;
            KeepSummonFvAct.SummonBreakTime = 0.3f;
            BombingPermitOfLv3 = false;
        }
        protected override void ChangeAAbFuncByLv2()
        {
            KeepSummonFvAct.TargetSummonNum = FvNumOfLv2;
            KeepSummonFvAct.SummonBreakTime = 0.18f;
            BombingPermitOfLv3 = false;
        }
        protected override void ChangeAAbFuncByLv3()
        {
            KeepSummonFvAct.TargetSummonNum = FvNumOfLv2;
            KeepSummonFvAct.SummonBreakTime = 0.18f;
            // Lv3 keeps the Lv2 count and interval and only adds the bombing permission.
            BombingPermitOfLv3 = true;
        }
        [HideInInspector]
        public bool BombingPermitOfLv3;
        public override void OnPlayerEnterMachineLab()
        {
            base.OnPlayerEnterMachineLab();
            ForceRecycleAllFv();
        }
        public override void OnPlayerLeaveCurRoom()
        {
            base.OnPlayerLeaveCurRoom();
            TotalFailureAbility();
        }
        public override void OnMyBodyEqBeUnload()
        {
            base.OnMyBodyEqBeUnload();
            KeepSummonFvAct.EachAmSummonedEvent -= OnEachFcSpawned;
            KeepSummonFvAct.OnActCompletedEvent -= OnAllFvSpawned;
        }
    }
}

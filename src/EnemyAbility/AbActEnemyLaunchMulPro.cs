/*
 * Fires projectiles for an enemy from one of several launch transforms and moves to another point
 * between shots. ExecuteAction picks the launch point: the one nearest the current target, the one
 * at m_CurLaunchPosIndex, or the target itself. It then works out the spawn position and
 * direction, launches one projectile or a scatter fan, and calls AfterAllProLaunched. That method
 * spawns the launch effect and sound, updates the action state and moves m_CurLaunchPosIndex on,
 * so the point for the next call is chosen at the end of the current one. Failure and suspension
 * can recycle the launch effect.
 */
using UnityEngine;

namespace EnemyAbility
{
    //添加小怪-轮番使用多个发射物位置点-的发射方法
    public class AbActEnemyLaunchMulPro : AbActEnemyLaunchPro
    {
        [Header("")]
        [Tooltip("")]
        public bool RandomFirePos;
        [Tooltip("发射点位序列")]
        public Transform[] LaunchPosList;

        /// <summary>
        /// Matched to LaunchPosList by index. For an index past the end of this list,
        /// EffectSpawnTrans keeps whatever transform it already held.
        /// </summary>
        [Tooltip("发射特效点位序列")]
        public Transform[] EffectPosList;

        /// <summary>
        /// Shared by two methods: ExecuteAction reads it, or overwrites it in nearest-point mode,
        /// and AfterAllProLaunched sets it for the following shot.
        /// </summary>
        protected int m_CurLaunchPosIndex = 0;

        /// <summary>
        /// Scratch distances used only by the nearest-point search.
        /// </summary>
        private float _curDis;
        private float _tempDis;

        [Tooltip("是否从多个备选点中自动选择最近发射点（与轮询互斥）")]
        public bool AutoSelectNearestPos;

        [Tooltip("行为结束后是否清除发射点位置信息")]
        public bool ClearLaunchPosIndexOnEnd = true;

        [Tooltip("行为失效时是否尝试回收特效")]
        public bool RecycleEffectWhenFail;
        #region 执行动作
        protected override void ExecuteAction()
        {
            // A linear scan finds the point closest to the current target. The strict greater-than
            // keeps the earlier index on ties, so distances 5, 3, 3 select index 1. Element 0 and
            // the current target are read without checks, so this mode needs a non-empty list and
            // a target.
            if (AutoSelectNearestPos)
            {
                _curDis = Vector3.Distance(LaunchPosList[0].position, MyEnemy.CurrentTarget.transform.position);
                m_CurLaunchPosIndex = 0;
                for (var a = 1; a < LaunchPosList.Length; a++)
                {
                    _tempDis = Vector3.Distance(LaunchPosList[a].position, MyEnemy.CurrentTarget.transform.position);
                    if (_curDis > _tempDis)
                    {
                        _curDis = _tempDis;
                        m_CurLaunchPosIndex = a;
                    }
                }
                LaunchPos = LaunchPosList[m_CurLaunchPosIndex];
                // Also stored in AssignedLaunchPos, which is the value the ByRelativeTrans branch
                // falls back to when LaunchPosList is empty.
                AssignedLaunchPos = LaunchPos;
                //Spawn用位置
                if (LaunchEffectPre && EffectPosList.Length > m_CurLaunchPosIndex)
                {
                    EffectSpawnTrans = EffectPosList[m_CurLaunchPosIndex];
                }
            }
            else
            {
                switch (LaunchPosType)
                {
                    case TypeOfLaunchPos.ByRelativeTrans:
                        #region 具体发射方式位置
                        //具体发射方式位置
                        if (LaunchPosList.Length != 0)
                        {
                            // The effect point uses the same index when EffectPosList has an entry
                            // for it; otherwise EffectSpawnTrans stays as it was.
                            LaunchPos = LaunchPosList[m_CurLaunchPosIndex];
                            //Spawn用位置
                            if (EffectPosList.Length > m_CurLaunchPosIndex)
                            {
                                EffectSpawnTrans = EffectPosList[m_CurLaunchPosIndex];
                            }
                            AssignedLaunchPos = LaunchPos;
                        }
                        else
                        {
                            // With no points in the list, this reuses whatever AssignedLaunchPos
                            // holds, which can be a point stored by an earlier shot.
                            LaunchPos = AssignedLaunchPos;
                        }
                        break;
                    #endregion
                    // Uses the target's own transform, so the ByAssignedTransToward case below
                    // would read the target's right vector.
                    case TypeOfLaunchPos.AtEnemyTargetObjPos:
                        //发射物位置在目标处
                        LaunchPos = MyEnemy.CurrentTarget.transform;
                                break;
                }
            }
            
            //记录发射物初始位置
            ProOriSpawnPos = new Vector3(LaunchPos.position.x, LaunchPos.position.y, 0);

            
            //发射初始位置随机偏移
            if (IfRandomOffsetStartP)
            {
                #region 发射初始位置随机偏移
                //发射初始位置随机偏移
                var tempRandomVec = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.forward) * Vector3.right;
                // Picks a point in a ring around the spawn: a uniform angle in the XY plane and a
                // radius of the inner value plus a random amount up to the absolute difference.
                // Inner 1 and outer 3 give a radius from 1 to 3. Inner 3 and outer 1 give 3 to 5,
                // because the absolute difference is added to the inner value.
                var tempDis = ProStartPOffsetInnerRadius +
                              Random.Range(0, Mathf.Abs(ProStartPOffsetOutRadius - ProStartPOffsetInnerRadius));
                // The offset is added only in x and y, so the spawn stays on the z = 0 plane set
                // when ProOriSpawnPos was recorded.
                ProOriSpawnPos += new Vector3(tempRandomVec.x * tempDis, tempRandomVec.y * tempDis, 0);
                #endregion
            }

            //发射方向
            switch (LaunchVecType)
            {
                case TypeOfLaunchVec.ByAssignedVec:
                    #region 根据指定方向定向发射
                    //根据指定方向定向发射
                    ProOriToward = AssignedOriVec;
                    break;
                #endregion
                case TypeOfLaunchVec.DefaultByEnemyAim:
                    #region 根据敌人默认瞄准系统瞄准目标
                    //根据敌人默认瞄准系统瞄准目标
                    ProOriToward = MyEnemy.CurAimVec;
                    break;
                #endregion
                case TypeOfLaunchVec.ByCharacterToward:
                    #region 根据敌人默认面朝向发射
                    //根据敌人默认面朝向发射
                    var tempCtoward = MyEnemy.CharaToward;
                    // Facing values other than Right and Left leave ProOriToward with the value it
                    // held before.
                    switch (tempCtoward)
                    {
                        case BasicAvatar.CharacterToward.Right:
                            ProOriToward = Vector3.right;
                            break;
                        case BasicAvatar.CharacterToward.Left:
                            ProOriToward = Vector3.left;
                            break;
                    }
                    break;
                #endregion
                case TypeOfLaunchVec.ByCharacterNegToward:
                    #region 根据敌人默认面朝向反方向发射
                    //根据敌人默认面朝向反方向发射
                    var tempCtowardNeg = MyEnemy.CharaToward;
                    switch (tempCtowardNeg)
                    {
                        case BasicAvatar.CharacterToward.Right:
                            ProOriToward = Vector3.left;
                            break;
                        case BasicAvatar.CharacterToward.Left:
                            ProOriToward = Vector3.right;
                            break;
                    }
                    break;
                #endregion
                case TypeOfLaunchVec.ByAssignedTransToward:
                    #region 根据指定发射物生成位置计算发射方向
                    //根据指定发射物生成位置计算发射方向
                    if (LaunchPos)
                    {
                        // Uses the launch transform's local x axis, so rotating a launch point
                        // aims its shots. Without a launch transform the enemy's aim vector is
                        // used instead.
                        ProOriToward = LaunchPos.right;
                    }
                    else
                    {
                        ProOriToward = MyEnemy.CurAimVec;
                    }
                    break;
                #endregion
                // Each component is drawn between -1 and 1 with z at 0, so this gives a random
                // direction whose length varies.
                case TypeOfLaunchVec.ByRandomToward:
                    #region 由随机方向生成发射方向
                    //由随机方向生成发射方向
                    ProOriToward = new Vector3(Random.Range(-1f, 1), Random.Range(-1f, 1), 0);
                    break;
                #endregion
            }

            
            // Angle jitter applies only to single shots; scatter fans are not rotated. Integer
            // Random.Range(-1, 1) returns -1 or 0, so the sign is -1 or +1 with equal odds. A
            // range of 20 therefore gives a rotation between -20 and +20 degrees about z.
            if (IfRandomOffsetOriToward && ProSpreadStyle == StyleOfProSpread.SinglePro)
            {
                #region 生成朝向随机偏移
                //生成朝向随机偏移
                var tempRandomOriAngle = Random.Range(0, OriTowardOffsetAngleRange);
                var tempSymbol = Random.Range(-1, 1) < 0 ? -1 : 1;
                ProOriToward = Quaternion.AngleAxis(tempRandomOriAngle * tempSymbol, Vector3.forward) * ProOriToward;
                #endregion
            }
            
            //发射并且添加移除队列，不考虑发生错误的情况
            
            SpawnedProList.Clear();
            // SpawnedProList was emptied just above, so the speed-reduction loop leaves out
            // entries from earlier shots.
            switch (ProSpreadStyle)
            {
                case StyleOfProSpread.SinglePro:
                    LaunchThePro(ProOriSpawnPos, ProOriToward);
                    break;
                case StyleOfProSpread.Scatter:
                    tempProSpreadToward = ProOriToward;
                    //计算发散向量组
                    CalcuScatterSpreadVec(ProOriToward);
                    // If ScatterProNum exceeds the number of computed vectors, the remaining
                    // projectiles reuse the last vector assigned. With 5 projectiles and 3
                    // vectors, projectiles 3 and 4 fly along vector 2. With no vectors, all of
                    // them follow ProOriToward.
                    for (var i = 0; i < ScatterProNum; i++)
                    {
                        if (i <= DecidedScatterVecList.Count - 1)
                        {
                            tempProSpreadToward = DecidedScatterVecList[i];
                        }
                        LaunchThePro(ProOriSpawnPos, tempProSpreadToward);
                    }

                    if (ReduceScatterSpd)
                    {
                        for (var i = 0; i < SpawnedProList.Count; i++)
                        {
                            RandomReduceProSpd(SpawnedProList[i]);
                        }
                    }
                    break;
            }
            //每次发射的效果完成之后的额外处理
            AfterAllProLaunched();
        }
        #endregion

        //执行发射时调用
        protected override void AfterAllProLaunched()
        {
            //是否开启自动追踪
            if (IfAutoTrack)
                SpawnRadarToSearchTrackObj();
            //特效
            if (LaunchEffectPre)
            {
                // EffectSpawnTrans is read without a check, so it must have been set by this shot
                // or an earlier one. The effect is aimed along that point's x axis and then
                // flipped by the enemy's facing: 1 for right, 2 for left.
                LaunchEffectObj = SpawnEffectAtSpecPos(LaunchEffectPre, EffectSpawnTrans.position,
                    TypeOfEffectRenderSort.CoverOwner);
                LaunchEffectObj.SetEffectToward(EffectSpawnTrans.right);
                //根据敌人的朝向决定特效朝向
                var tempToward = MyEnemy.CharaToward;
                switch (tempToward)
                {
                    case BasicAvatar.CharacterToward.Right:
                        LaunchEffectObj.FlipOnYAxis(1);
                        break;
                    case BasicAvatar.CharacterToward.Left:
                        LaunchEffectObj.FlipOnYAxis(2); //反向效果
                        break;
                }

                if (IfEffectFollowSpawnPos)
                {
                    LaunchEffectObj.StarttoFollowTrans(EffectSpawnTrans);
                }
            }

            if (LaunchSFXPre)
            {
                AudioManager.PlaySoundEffectWithOverride(LaunchSFXPre, LaunchPos.position);
            }
            //是否进行微震动 
            FireShake();
            //发射物发射后是否跟随其位置
            if (IfProFollowLaunchPos)
            {
                AbActionState = StateOfAbAction.Running;
            }
            // Arms the break toggle by setting the open flag and starting its elapsed time from
            // zero. Both this block and the follow block above set the Running state.
            if (IfBreakToggleProAtkDuringWork)
            {
                m_JudgeOpenFlag = true;
                BreakTogglePassedTime = 0; //break 计时器开始
                AbActionState = StateOfAbAction.Running;
            }

            #region 选择下一次出攻击的位置
            // Chooses the index for the next shot. Integer Random.Range excludes the upper bound,
            // so any index from 0 to Length - 1 can come up, including the current one again.
            if (RandomFirePos)
            {
                m_CurLaunchPosIndex = Random.Range(0, LaunchPosList.Length);
            }
            else
            {
                m_CurLaunchPosIndex = IndexLoop.Loop(LaunchPosList.Length, m_CurLaunchPosIndex);
            }
            #endregion
        }

        #region 处理action终止
        
        public override void FailureAction()
        {
            base.FailureAction();
            
            // Skipped when the effect object is gone or no longer active.
            if (RecycleEffectWhenFail && LaunchEffectObj && LaunchEffectObj.isActiveAndEnabled)
            {
                LaunchEffectObj.TriggerRecycleOutside();
            }
        }
        #endregion
        #region 暂停能力
        //暂停能力
        public override void SuspendAction()
        {
            base.SuspendAction();
             
            // Uses the same recycle condition as FailureAction.
            if (RecycleEffectWhenFail && LaunchEffectObj && LaunchEffectObj.isActiveAndEnabled)
            {
                LaunchEffectObj.TriggerRecycleOutside();
            }
        }
        #endregion
    }
}

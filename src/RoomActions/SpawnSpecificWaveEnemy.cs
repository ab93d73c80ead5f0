/*
 * Spawns one configured wave of enemies for a dungeon room. InitRoomAction finds this wave's index
 * in the room's wave list and collects spawn points from child transforms.
 * SpawnTheWaveEnemyByEffect rebuilds the enemy list from the base list plus the extra lists
 * unlocked by the current wave level, resolves IDs and random positions, and starts a coroutine
 * that plays a spawn effect for each enemy. SpawnEnemyAtEndOfEffect creates an enemy for an effect
 * and counts down the pending effects; at zero the completion event fires once and the level
 * adjuster is told. CheckIfNextWaveOrCleared starts the next wave or clears the room.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixeye.Unity;

namespace RoomActions
{
    public class SpawnSpecificWaveEnemy : BasicRoomAction
    {
        //房间专有方法
        //生成指定的敌人 或者随机指定 
        [Header("普通房生成敌人相关")]
        [Tooltip("是否属于连续波次中的一波")] public bool IfBelongToContinWaves = true;

        /// <summary>
        /// Set when the spawn coroutine starts and cleared by OnSpawnWaveEnemyCompleted or
        /// StopSpawnEnemy. It blocks re-entry into SpawnTheWaveEnemyByEffect and makes
        /// CheckIfNextWaveOrCleared wait while any wave of the room is still spawning.
        /// </summary>
        [HideInInspector]
        public bool IsSpawning = false;

        /// <summary>
        /// Copied from the generator in DecideEnemySpawnInfoByWaveLv; it decides which extra lists
        /// are appended.
        /// </summary>
        [HideInInspector]
        public LevelOfWave CurWaveLv;   //要刷新对应波次的敌人

        [Tooltip("生成该波所需的当前波次等级")] public LevelOfWave NeedOfCurWaveLv;

        /// <summary>
        /// Parent whose direct children are the spawn points: either this object's own transform or
        /// the node passed to the two-argument InitRoomAction.
        /// </summary>
        [HideInInspector]
        public Transform RoomSpawnEnemyTransParent;
        /// <summary>
        /// Holds every spawn point. CurCanUseSpawnTrans is a shrinking copy that RandomASpawnPos
        /// draws from, so no point repeats until that copy runs out.
        /// </summary>
        protected List<Transform> RoomSpawnTransList = new List<Transform>();
        protected GameObject EnemySpawnEffectPre;
        protected List<Transform> CurCanUseSpawnTrans = new List<Transform>();

        [Foldout("敌人波次信息", true)]
        [Tooltip("Lv1基本波次 敌人的信息")] public List<SpawnEnemyInfo> BaseWaveEnemyInfoList = new List<SpawnEnemyInfo>();
        [Tooltip("Lv2波次 附加的敌人")] public List<SpawnEnemyInfo> Lv2ExtraEnemyInfoList = new List<SpawnEnemyInfo>();
        [Tooltip("Lv3波次 附加的敌人")] public List<SpawnEnemyInfo> Lv3ExtraEnemyInfoList = new List<SpawnEnemyInfo>();

        [Foldout("敌人波次信息", false)]
        [Tooltip("Lv4波次 附加的敌人")] public List<SpawnEnemyInfo> Lv4ExtraEnemyInfoList = new List<SpawnEnemyInfo>();

        /// <summary>
        /// Working list of base entries followed by the unlocked extra lists, rebuilt each time a
        /// wave is decided. The same list is handed to the level adjuster.
        /// </summary>
        [HideInInspector]
        public List<SpawnEnemyInfo> SpawnInfoByWaveLv = new List<SpawnEnemyInfo>();

        /// <summary>
        /// Holds one entry for each SpawnInfoByWaveLv entry, in the same order, with a resolved ID
        /// and position.
        /// </summary>
        public List<FinalConfirmedSpawnInfo> FinalEnemySpawnInfo = new List<FinalConfirmedSpawnInfo>();

        /// <summary>
        /// Counts effects started but not yet turned into enemies. The coroutine increments it for
        /// each effect, each spawned enemy decrements it, and OnSpawnWaveEnemyCompleted resets it
        /// to 0.
        /// </summary>
        [HideInInspector]
        public int CurSpawningEnemyIndex;
        [HideInInspector]
        public bool IsTheLastOneOfThisWave = false;
        [Tooltip("生成时是否自动指定玩家作为目标")] public bool IfAutoAssignPlayerTarget = false;

        [HideInInspector]
        public float SpawnBreakBaseTime = 0.33f;
        protected Enemy tempSpawnedEnemy;

        /// <summary>
        /// Cleared when a wave's coroutine starts; enemies are added as they spawn and removed
        /// through OnMyEnemyDie.
        /// </summary>
        [HideInInspector]
        public List<Enemy> SpawnedEnemyThisWave = new List<Enemy>();

        /// <summary>
        /// The next wave starts once the room's alive count is at or below this value. Init forces
        /// it to at least 1, so a configured 0 becomes 1.
        /// </summary>
        [Header("触发该房间下一波相关")]
        [Tooltip("触发下一波敌人 所需剩余敌人个数")] public int TriggerNextWaveEnemyNum = 1;

        /// <summary>
        /// Position of this action in the room's DecidedSpawnWaveEActList; it stays -1 when the
        /// action is not in that list.
        /// </summary>
        [HideInInspector]
        public int WaveIndex = -1;

        #region 通告 SpawnComplete
        /// <summary>
        /// The event is cleared at init and again right after it fires, so each subscription fires
        /// at most once.
        /// </summary>
        public delegate void OnSpawnCompleted();
        public event OnSpawnCompleted OnSpawnCompletedEvent;
        #endregion

        /// <summary>
        /// Levels are cumulative: Lv3 spawns the base entries plus the Lv2 and Lv3 extras.
        /// </summary>
        public enum LevelOfWave
        {
            Lv1 = 0, Lv2 = 1, Lv3 = 2, Lv4 = 3
        }

        /// <summary>
        /// When IfFixedEnemyPrefab is false, EnemyID is not read and an ID is chosen from job and
        /// strength instead. In DecideEnemySpawnInfoByWaveLv both branches take their position from
        /// RandomASpawnPos.
        /// </summary>
        [System.Serializable]
        public struct SpawnEnemyInfo
        {
            [Tooltip("指定的敌人职责")] public Enemy.JobOfEnemy EnemyJob;
            [Tooltip("指定的敌人强度")] public Enemy.StrengthOfEnemy EnemyStrength;
            [Tooltip("是否固定敌人ID")] public bool IfFixedEnemyPrefab;
            public int EnemyID;
            [Tooltip("是否固定生成位置")] public bool IfFixedSpawnPos;
            public Transform SpawnPos;
        }

        /// <summary>
        /// The coroutine skips any entry with a null Pos or an EnemyID of 0.
        /// </summary>
        [System.Serializable]
        public struct FinalConfirmedSpawnInfo
        {
            public int EnemyID;
            public Transform Pos;
        }

        /// <summary>
        /// WaveIndex is found only if the room's DecidedSpawnWaveEActList already contains this
        /// action. Subscribers are cleared here, so subscribe after init.
        /// </summary>
        public override void InitRoomAction(DungeonRoom room)
        {
            base.InitRoomAction(room);

            for (int i = 0; i < RelativeRoom.DecidedSpawnWaveEActList.Count; i++)
            {
                if (RelativeRoom.DecidedSpawnWaveEActList[i] == this)
                {
                    WaveIndex = i;
                    break;
                }
            }


            InitSpawnTrans();

            EnemySpawnEffectPre = MMDungeonGenerator.MMDGIns.EnemySpawnEffectPre;

            OnSpawnCompletedEvent = null;

            if (TriggerNextWaveEnemyNum <= 0) { TriggerNextWaveEnemyNum = 1; }

            SpawnInfoByWaveLv.Clear();
            for (int i = 0; i < BaseWaveEnemyInfoList.Count; i++)
            {
                SpawnInfoByWaveLv.Add(BaseWaveEnemyInfoList[i]);
            }
        }

        /// <summary>
        /// Same steps as the one-argument init, except that spawn points come from the children of
        /// nodeRoot instead of this object.
        /// </summary>
        public void InitRoomAction(DungeonRoom room, Transform nodeRoot)
        {
            base.InitRoomAction(room);

            for (int i = 0; i < RelativeRoom.DecidedSpawnWaveEActList.Count; i++)
            {
                if (RelativeRoom.DecidedSpawnWaveEActList[i] == this)
                {
                    WaveIndex = i;
                    break;
                }
            }


            InitSpawnTrans(nodeRoot);

            EnemySpawnEffectPre = MMDungeonGenerator.MMDGIns.EnemySpawnEffectPre;

            OnSpawnCompletedEvent = null;

            if (TriggerNextWaveEnemyNum <= 0) { TriggerNextWaveEnemyNum = 1; }

            SpawnInfoByWaveLv.Clear();
            for (int i = 0; i < BaseWaveEnemyInfoList.Count; i++)
            {
                SpawnInfoByWaveLv.Add(BaseWaveEnemyInfoList[i]);
            }
        }

        /// <summary>
        /// Collects direct children in sibling order. With no children, RandomASpawnPos returns
        /// null, and every entry is then skipped by the coroutine.
        /// </summary>
        protected virtual void InitSpawnTrans()
        {
            RoomSpawnEnemyTransParent = transform;

            RoomSpawnTransList.Clear();
            for (int i = 0; i < RoomSpawnEnemyTransParent.childCount; i++)
            {
                RoomSpawnTransList.Add(RoomSpawnEnemyTransParent.GetChild(i));
            }

            InitCurCanUseSpawnTrans();
        }

        protected virtual void InitSpawnTrans(Transform targetTParent)
        {
            RoomSpawnEnemyTransParent = targetTParent;

            RoomSpawnTransList.Clear();
            for (int i = 0; i < RoomSpawnEnemyTransParent.childCount; i++)
            {
                RoomSpawnTransList.Add(RoomSpawnEnemyTransParent.GetChild(i));
            }

            InitCurCanUseSpawnTrans();
        }

        /// <summary>
        /// Refills the draw pool so every spawn point is available again.
        /// </summary>
        public void InitCurCanUseSpawnTrans()
        {
            CurCanUseSpawnTrans.Clear();
            for (int i = 0; i < RoomSpawnTransList.Count; i++)
            {
                CurCanUseSpawnTrans.Add(RoomSpawnTransList[i]);
            }
        }

        /// <summary>
        /// Asks the generator to update the wave level before reading it, then rebuilds both lists
        /// from scratch so earlier waves leave nothing behind.
        /// </summary>
        protected virtual void DecideEnemySpawnInfoByWaveLv()
        {
            //根据高级波次 添加怪物

            //刷新 当前敌人波次等级
            MMDungeonGenerator.MMDGIns.UpdateEnemyWaveLvByClearRoomNum();
            CurWaveLv = MMDungeonGenerator.MMDGIns.CurEnemyWaveLevel;

            SpawnInfoByWaveLv.Clear();
            for (int i = 0; i < BaseWaveEnemyInfoList.Count; i++)
            {
                SpawnInfoByWaveLv.Add(BaseWaveEnemyInfoList[i]);
            }


            // Example: at Lv3, with 4 base, 2 Lv2 and 1 Lv3 entries, the list holds 7 entries in
            // that order.
            switch (CurWaveLv)
            {
                case LevelOfWave.Lv1: break;
                case LevelOfWave.Lv2:
                    AddLvWaveExtraEnemy(LevelOfWave.Lv2);
                    break;
                case LevelOfWave.Lv3:
                    AddLvWaveExtraEnemy(LevelOfWave.Lv2);
                    AddLvWaveExtraEnemy(LevelOfWave.Lv3);
                    break;
                case LevelOfWave.Lv4:
                    AddLvWaveExtraEnemy(LevelOfWave.Lv2);
                    AddLvWaveExtraEnemy(LevelOfWave.Lv3);
                    AddLvWaveExtraEnemy(LevelOfWave.Lv4);
                    break;
            }

            //确定最终的生成信息
            FinalEnemySpawnInfo.Clear();
            for (int i = 0; i < SpawnInfoByWaveLv.Count; i++)
            {
                FinalConfirmedSpawnInfo tempInfo;
                tempInfo = new FinalConfirmedSpawnInfo();

                if (!SpawnInfoByWaveLv[i].IfFixedEnemyPrefab)   //随机敌人
                {
                    int targetEnemyID = MMDungeonGenerator.MMDGIns.GetEnemyIDByAssginedJob(
                        SpawnInfoByWaveLv[i].EnemyJob, SpawnInfoByWaveLv[i].EnemyStrength);

                    tempInfo.EnemyID = targetEnemyID;
                    // Example: with 3 spawn points and 5 entries, the first 3 entries get distinct
                    // points and the last 2 pick among all 3, possibly repeating.
                    tempInfo.Pos = RandomASpawnPos();
                }
                else  //指定敌人ID
                {
                    tempInfo.EnemyID = SpawnInfoByWaveLv[i].EnemyID;
                    tempInfo.Pos = RandomASpawnPos();
                }

                FinalEnemySpawnInfo.Add(tempInfo);
            }

            // Refills the pool after the draws, so later RandomASpawnPos calls start with every
            // point again.
            InitCurCanUseSpawnTrans();
        }

        /// <summary>
        /// Appends and never replaces. An Lv1 argument matches no case and adds nothing.
        /// </summary>
        protected void AddLvWaveExtraEnemy(LevelOfWave waveLv)
        {
            List<SpawnEnemyInfo> targetInfoList = new List<SpawnEnemyInfo>();
            switch (waveLv)
            {
                case LevelOfWave.Lv2:
                    targetInfoList = Lv2ExtraEnemyInfoList;
                    break;
                case LevelOfWave.Lv3:
                    targetInfoList = Lv3ExtraEnemyInfoList;
                    break;
                case LevelOfWave.Lv4:
                    targetInfoList = Lv4ExtraEnemyInfoList;
                    break;
            }

            for (int i = 0; i < targetInfoList.Count; i++)
            {
                SpawnInfoByWaveLv.Add(targetInfoList[i]);
            }
        }

        /// <summary>
        /// Returns null when there are no points. Otherwise it removes a random point from the
        /// pool, and once the pool is empty it picks any point with repeats allowed. The integer
        /// Random.Range excludes its upper bound, so the index stays in range.
        /// </summary>
        public Transform RandomASpawnPos()
        {
            if (RoomSpawnTransList.Count == 0) { return null; }

            Transform retTargetTran = RoomSpawnTransList[0];

            if (CurCanUseSpawnTrans.Count > 0)
            {
                retTargetTran = CurCanUseSpawnTrans[Random.Range(0, CurCanUseSpawnTrans.Count)];
                CurCanUseSpawnTrans.Remove(retTargetTran);
            }
            else
            {
                retTargetTran = RoomSpawnTransList[Random.Range(0, RoomSpawnTransList.Count)];
            }

            return retTargetTran;
        }

        /// <summary>
        /// Returns at once when there is no effect prefab or a spawn is already running. An empty
        /// final list still fires the event and notifies the adjuster, so the wave counts as done;
        /// otherwise the room is marked not cleared.
        /// </summary>
        public virtual void SpawnTheWaveEnemyByEffect()
        {
            if (EnemySpawnEffectPre == null || IsSpawning) { return; }

            //根据当前时刻的 战斗进度 关卡隐藏进度 确定 当前波次等级
            RelativeRoom.DecideTotalEnemyWaveByCurWaveLv();
            //确定当前波该刷的敌人信息
            DecideEnemySpawnInfoByWaveLv();

            if (FinalEnemySpawnInfo.Count > 0)
            {
                // Clears any earlier StopSpawnEnemy suspension so that finishing effects can
                // create enemies again.
                IfHasBeenSuspended = false;
                m_SpawnEnemyCoro = StartCoroutine(BreakSpawnEnemyByEffect());
                
                if (IfBelongToContinWaves) { RelativeRoom.CurEnemyWaveIndex++; }

                RelativeRoom.IsCleared = false;
            }
            else
            {
                if (OnSpawnCompletedEvent != null)
                {
                    OnSpawnCompletedEvent();
                    OnSpawnCompletedEvent = null;
                }
                OnSpawnWaveEnemyCompleted();
            }
        }

        protected Coroutine m_SpawnEnemyCoro;
        protected bool IfHasBeenSuspended = false;

        /// <summary>
        /// Spreads the effects over the wave: each entry except the last waits 2 / count seconds.
        /// With 4 entries that is 0.5 s after each of the first three, 1.5 s in all. Skipped
        /// entries still wait.
        /// </summary>
        protected virtual IEnumerator BreakSpawnEnemyByEffect()
        {
            IsSpawning = true;
            IsTheLastOneOfThisWave = false;
            SpawnedEnemyThisWave.Clear();

            InitCurCanUseSpawnTrans();

            for (int i = 0; i < FinalEnemySpawnInfo.Count; i++)
            {
                if (FinalEnemySpawnInfo[i].Pos != null && FinalEnemySpawnInfo[i].EnemyID != 0)
                {
                    // Counted before the effect is spawned; SpawnEnemyAtEndOfEffect counts it back
                    // down.
                    CurSpawningEnemyIndex++;
                    SpawnEnemyShowEffect(FinalEnemySpawnInfo[i].Pos.position, RelativeRoom, FinalEnemySpawnInfo[i].EnemyID);

                }

                float delyTime = (i < SpawnInfoByWaveLv.Count - 1 ? 2f / FinalEnemySpawnInfo.Count : 0);

                yield return new WaitForSeconds(delyTime);
            }
        }

        public void SpawnEnemyShowEffect(Vector3 pos, DungeonRoom room, int enemyID)
        {
            EnemySpawnEffect effect = MainLevelScene.EffectPool.Spawn(
                EnemySpawnEffectPre).GetComponent<EnemySpawnEffect>();
            effect.transform.position = pos;

            effect.AssignRelativeObj(this, enemyID);
        }

        /// <summary>
        /// Ends the wave without spawning when the room forbids new enemies, is already cleared, or
        /// this wave was stopped. Otherwise it spawns at trans, links the enemy to the room and
        /// this action, and activates it, optionally targeting the player.
        /// </summary>
        public virtual void SpawnEnemyAtEndOfEffect(EnemySpawnEffect effect, int enemyID, Transform trans)
        {
            if (!RelativeRoom.SpawnNewEnemyPermission || RelativeRoom.IsCleared || IfHasBeenSuspended)
            {
                OnSpawnWaveEnemyCompleted();
                return;
            }

            tempSpawnedEnemy = MainLevelScene.Instance.SpawnEnemyByID(enemyID, trans.position);
            tempSpawnedEnemy.AssignEnemyRelatedRoom(RelativeRoom);
            tempSpawnedEnemy.AssignRoomActRelation(this);
            tempSpawnedEnemy.ActiveAndGetReady();
            if (IfAutoAssignPlayerTarget)
            {
                tempSpawnedEnemy.ForceToGetAvaAsTarget(MainLevelScene.PlayerSc);
            }

            SpawnedEnemyThisWave.Add(tempSpawnedEnemy);
            // Example: 3 effects started leave the counter at 3; the third enemy brings it to 0,
            // which fires the event once and then runs completion.
            CurSpawningEnemyIndex--;
            if (CurSpawningEnemyIndex <= 0)
            {
                if (OnSpawnCompletedEvent != null)
                {
                    OnSpawnCompletedEvent();
                    OnSpawnCompletedEvent = null;
                }
                OnSpawnWaveEnemyCompleted();
            }
        }

        //外部 可能直接使用的刷该敌人
        public Enemy SpawnEnemyByPrefab(GameObject prefab, Vector3 spawnPos)
        {
            // A null prefab gives null. The enemy is not linked to a room or this action, not
            // added to SpawnedEnemyThisWave and not counted.
            if (prefab == null) { return null; }

            Enemy tempE = EnemyPool.Spawn(prefab).GetComponent<Enemy>();
            tempE.PlaceMeAtAPos(spawnPos);
            tempE.InitAvatar();
            return tempE;
        }

        /// <summary>
        /// Resets spawn state, then hands the configured entries, the room and this action to the
        /// level adjuster.
        /// </summary>
        protected virtual void OnSpawnWaveEnemyCompleted()
        {
            IsSpawning = false;
            CurSpawningEnemyIndex = 0;

            //触发关卡调整器 评估战斗
            LevelAdjuster.InsLevelAdjuster.OnCurEnemyWaveComplete(SpawnInfoByWaveLv, RelativeRoom, this);
        }

        /// <summary>
        /// Only removes the enemy; it does not start the next wave by itself.
        /// </summary>
        public virtual void OnMyEnemyDie(Enemy e)
        {
            if (SpawnedEnemyThisWave.Contains(e))
            {
                SpawnedEnemyThisWave.Remove(e);
            }
        }

        /// <summary>
        /// Returns while any wave of the room is spawning. A wave that is not the last starts the
        /// next one once alive enemies are at or below TriggerNextWaveEnemyNum. The last wave
        /// clears the room at zero alive. Example: 3 waves, wave 0, threshold 1 and one enemy alive
        /// means wave 1 starts.
        /// </summary>
        protected virtual void CheckIfNextWaveOrCleared()
        {
            //确保上一波与下一波不重叠
            int spawningWave = 0;
            for (int i = 0; i < RelativeRoom.DecidedSpawnWaveEActList.Count; i++)
            {
                if (RelativeRoom.DecidedSpawnWaveEActList[i].IsSpawning)
                {
                    spawningWave++;
                }
            }
            if (spawningWave > 0) { return; }

            if (RelativeRoom.CurRoomAliveEnemyList.Count <= TriggerNextWaveEnemyNum
                && WaveIndex < RelativeRoom.DecidedSpawnWaveEActList.Count - 1)
            {
                RelativeRoom.DecidedSpawnWaveEActList[WaveIndex + 1].SpawnTheWaveEnemyByEffect();
            }

            if (RelativeRoom.CurRoomAliveEnemyList.Count == 0 && WaveIndex == RelativeRoom.DecidedSpawnWaveEActList.Count - 1)
            {
                RelativeRoom.ClearThisRoom();
            }
        }

        /// <summary>
        /// Stops further effects from starting. Any later SpawnEnemyAtEndOfEffect call sees
        /// IfHasBeenSuspended, spawns nothing and ends the wave.
        /// </summary>
        public virtual void StopSpawnEnemy()
        {
            if (m_SpawnEnemyCoro != null)
            {
                StopCoroutine(m_SpawnEnemyCoro);
            }
            IsSpawning = false;
            IfHasBeenSuspended = true;
        }

        //按额外波次数据 生成敌人（替换旧版）
        public virtual void SpawnByExtraEnemyData()
        {

        }
    }
}

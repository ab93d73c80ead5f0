/*
 * Counts enemies spawned by a set of linked spawn actions and runs a follow-up action once the
 * count reaches TargetMaxSpawnNum. ExecuteAssignedMyAct raises BeforeSummonEnemy and runs the
 * action through the base class. When that action is one of SpawnEnemyActList, it records the
 * spawned enemies in HasSummonedAliveEnemyList and in a list held by a variable of the owner's
 * behavior tree. OnMyEnemyDie removes a dead enemy from both lists and raises OnSummonedEnemyDead.
 * The UpdateEnemyPreList overloads pass prefab choices on to every linked spawn action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EnemyAbility;

namespace EnemyAbility
{
    public class SpawnEnemyUntilNum : BasicEnemyAbility
    {
        [Header("生成敌人，达到一定个数后自动结束技能")]
        [Tooltip("所关联的生成敌人的行为")]
        public List<AbActSpawnEnemy> SpawnEnemyActList;
        [Tooltip("目标最大生成个数")]
        public int TargetMaxSpawnNum = 1;
        /// <summary>
        /// Grows by SpawnNum for each counted spawn run and is not lowered when summoned enemies
        /// die. It is reset on assign, end and suspend.
        /// </summary>
        protected int CurNum;
        public event Action OnSummonEnemy;
        public event Action BeforeSummonEnemy;
        public void UpdateEnemyPreList(GameObject enemyPre)
        {
            for (var a = 0; a < SpawnEnemyActList.Count; a++)
            {
                SpawnEnemyActList[a].UpdateEnemyPre(enemyPre);
            }
        }
        
        public void UpdateEnemyPreList(List<GameObject> enemyPreList)
        {
            for (var a = 0; a < SpawnEnemyActList.Count; a++)
            {
                SpawnEnemyActList[a].UpdateEnemyPre(enemyPreList);
            }
        }

        public void UpdateEnmeyPreList(GameObject enemyPre, List<GameObject> enemyList)
        {
            for (var a = 0; a < SpawnEnemyActList.Count; a++)
            {
                SpawnEnemyActList[a].UpdateEnemyPre(enemyPre, enemyList);
            }
        }
        

        public List<Enemy> HasSummonedAliveEnemyList = new List<Enemy>();
        //召唤敌人死亡事件
        public event Action<Enemy> OnSummonedEnemyDead;

        #region StorePos

        [Header("StorePos")]
        [Tooltip("行为树中存储生成敌人的变量名")]
        public string EnemyStoreListName = "MySummonedPawnList";

        #endregion
        
        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj(abOwner);
            CurNum = 0;
            HasSummonedAliveEnemyList.Clear();
        }

        public override void ExecuteAssignedMyAct(BasicAbAction theAct)
        {
            // Fires before every assigned action, including ones that spawn nothing. With
            // ClearEndEventAfterExeIt set, subscribers are dropped after the first firing.
            if (BeforeSummonEnemy != null)
            {
                BeforeSummonEnemy();
                
                //是否激活后清除后续订阅事件
                if (ClearEndEventAfterExeIt)
                {
                    BeforeSummonEnemy = null;
                }
            }
            
            
            
            base.ExecuteAssignedMyAct(theAct);
            var tempSpawnPawn = theAct.GetComponent<AbActSpawnEnemy>();
            if (tempSpawnPawn && SpawnEnemyActList.Contains(tempSpawnPawn))
            {
                // Once the cap is reached, further spawn actions still run in the base call above
                // but are not counted or recorded.
                if (CurNum >= TargetMaxSpawnNum)
                {
                    return;
                }

                // The count may overshoot the cap: with a cap of 5 and SpawnNum 2 it goes 2, 4, 6,
                // and finishing happens at 6.
                CurNum += tempSpawnPawn.SpawnNum;
                //添加到当前召唤敌人列表
                for (var a = 0; a < tempSpawnPawn.SpawnedEnemyList.Count; a++)
                { 
                    HasSummonedAliveEnemyList.Add(tempSpawnPawn.SpawnedEnemyList[a]);
                }

                //将召唤的敌人添加至行为树指定变量表中
                if (MyEnemyOwner.MyBT.GetVariable(EnemyStoreListName) != null)
                {
                    // The variable's value is used as a List of Enemy and receives every recorded
                    // enemy not already in it. m_TempEnemy keeps that reference so OnMyEnemyDie
                    // removes from the same list.
                    m_TempEnemy =
                        MyEnemyOwner.MyBT.GetVariable(EnemyStoreListName).GetValue() as List<Enemy>;
                    for (var a = 0; a < HasSummonedAliveEnemyList.Count; a++)
                    {
                        if (!m_TempEnemy.Contains(HasSummonedAliveEnemyList[a]))
                        {
                            m_TempEnemy.Add(HasSummonedAliveEnemyList[a]);
                        }
                    }
                }

                if (OnSummonEnemy != null)
                {
                    OnSummonEnemy();
                }

                // This is reached only on the call that crosses the cap, because later calls
                // return early above. The finish action therefore runs once until CurNum is reset.
                if (CurNum >= TargetMaxSpawnNum)
                {
                    OnFinishSummoning();
                }
            }
        }

        public override void EndAbility()
        {
            base.EndAbility();
            CurNum = 0;
        }

        [Tooltip("在召唤完成后执行的action")]
        public BasicAbAction ActOnFinishSummon;
        protected virtual void OnFinishSummoning()
        {
            if (ActOnFinishSummon == null)
            {
                return;
            }
            ActOnFinishSummon.ReadyToExeAction();
        }
        
        
        public override void SuspendAbility()
        {
            base.SuspendAbility();
            CurNum = 0;
        }

        protected List<Enemy> m_TempEnemy;
        public void OnMyEnemyDie(Enemy theEnemy)
        {
            if (MyEnemyOwner.MyBT.GetVariable(EnemyStoreListName) != null)
            {
                // m_TempEnemy is set only after a spawn was recorded while the variable existed,
                // which is why it is checked for null.
                if (m_TempEnemy != null && m_TempEnemy.Contains(theEnemy))
                {
                    m_TempEnemy.Remove(theEnemy);
                }
            }
            if (HasSummonedAliveEnemyList.Contains(theEnemy))
                HasSummonedAliveEnemyList.Remove(theEnemy);
            // Raised for any enemy passed in, whether or not it was in the summoned list.
            if (OnSummonedEnemyDead != null)
            {
                OnSummonedEnemyDead(theEnemy);
                
                //是否激活后清除后续订阅事件
                if (ClearEndEventAfterExeIt)
                {
                    OnSummonedEnemyDead = null;
                }
            }
        }

        public void RemoveAllInviBuffInSpawnedEnemy()
        {
            for (var a = 0; a < SpawnEnemyActList.Count; a++)
            {
                SpawnEnemyActList[a].RecycleInviBuff();
            }
        }
        
        protected override void OnDespawned()
        {
            base.OnDespawned();
            
            // Clears all three events so handlers added before despawning are not called
            // afterwards.
            OnSummonEnemy = null;
            BeforeSummonEnemy = null;
            OnSummonedEnemyDead = null;
        }
    }
}

/*
 * An enemy ability that counts creatures summoned by its listed summon actions and refuses those
 * actions once the count reaches TargetMaxSpawnNum. Each accepted summon adds its creatures to
 * HasSummonedAliveAmList and pushes that list to a behaviour-tree variable when the variable
 * exists. OnSpawnedAmDespawn removes creatures from the list. Reaching the target runs an optional
 * follow-up action. Ending or suspending resets the count but keeps the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EnemyAbility
{
    public class SpawnAmUntilNum : BasicEnemyAbility
    {
        [Tooltip("目标最大生成个数")]
        public int TargetMaxSpawnNum = 1;

        [Header("生成敌人，达到一定个数后自动结束技能")]
        [Tooltip("所关联的生成敌人的行为")] public List<AbActSummonAm> SpawnAmActList;

        [Tooltip("行为树中对应的存储当前无人机的List")] public string RelBTVariable = "MySummonedAmList";

        public List<Automata> HasSummonedAliveAmList=new List<Automata>();

        protected int m_CurNum;

        [Header("")]
        [Tooltip("在召唤完成后执行的action")] 
        public BasicAbAction ActOnFinishSummon;
        public override void AssignRelativeObj<T>(T abOwner)
        {
            base.AssignRelativeObj(abOwner);
            m_CurNum = 0;
            HasSummonedAliveAmList.Clear();
        }


        public override void ExecuteAssignedMyAct(BasicAbAction theAct)
        {
            // Non-summon actions, and summon actions outside SpawnAmActList, pass straight to the
            // base without being counted.
            var actSummon = theAct.GetComponent<AbActSummonAm>();
            if (actSummon && SpawnAmActList.Contains(actSummon) && m_CurNum >= TargetMaxSpawnNum)
            {
                return;
            }
            base.ExecuteAssignedMyAct(theAct);
            if (actSummon && SpawnAmActList.Contains(actSummon))
            {
                if (m_CurNum >= TargetMaxSpawnNum)
                {
                    return;
                }

                // The count grows by the action's TargetSummonNum, not by how many creatures were
                // actually spawned. For example, with a target of 3 and two actions of 2 each, the
                // second action brings the count to 4 and triggers the finish step. Any later
                // listed summon is rejected.
                m_CurNum += actSummon.TargetSummonNum;

                for (int i = 0; i < actSummon.SpawnedAmListThisTime.Count; i++)
                {
                    HasSummonedAliveAmList.Add(actSummon.SpawnedAmListThisTime[i]);
                }


                if (MyEnemyOwner.MyBT.GetVariable(RelBTVariable) != null)
                {
                    MyEnemyOwner.MyBT.SetVariableValue(RelBTVariable, HasSummonedAliveAmList);
                }

                if (m_CurNum >= TargetMaxSpawnNum)
                {
                    OnFinishSummoning();
                }
            }
        }


        public override void EndAbility()
        {
            base.EndAbility();
            m_CurNum = 0;
        }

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
            m_CurNum = 0;
        }

        public void OnSpawnedAmDespawn(Automata automata)
        {
            // When the variable is missing, the despawned creature stays in the list.
            if (MyEnemyOwner.MyBT.GetVariable(RelBTVariable) != null)
            {
                if (HasSummonedAliveAmList.Contains(automata))
                {
                    HasSummonedAliveAmList.Remove(automata);
                }

                MyEnemyOwner.MyBT.SetVariableValue(RelBTVariable, HasSummonedAliveAmList);
            }
        }
    }
}

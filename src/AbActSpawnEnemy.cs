/*
 * Summons enemies for an ability owner inside its dungeon room and keeps track of the ones it
 * created. Each ExecuteAction picks one prefab and then, SpawnNum times, works out a spawn point,
 * optionally plays an effect and creates the enemy through MainLevelScene. It links each new enemy
 * back to this action and the room, then applies the optional stand-by, invincibility and facing
 * settings. Invincibility buffs are stored beside their enemies so RecycleInviBuff can remove them
 * together. Enemy deaths are passed on to a SpawnEnemyUntilNum component when the related ability
 * has one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AbActSpawnEnemy : BasicAbAction
{

    [Header("生成Enemy")]
    [Tooltip("Enemy Prefab")]
    public GameObject EnemyPrefab;

    [Tooltip("是否随机生成敌人种类")]
    public bool IfRandomEnemyPrefab = false;
    /// <summary>
    /// Position in RandomEnemyPreList for ordered spawning; OnDespawned resets it to 0.
    /// </summary>
    protected int m_CurOrderEnemyIndex = 0;

    [Tooltip("是否按序生成随机预制体中的敌人")]
    public bool IfSpawnEnemyByOrderInRandomList = false;

    [Tooltip("EnemyPrefab List")]
    public List<GameObject> RandomEnemyPreList;
    protected GameObject m_DecidedEnemyPre;

    [Tooltip("生成对象至少需要的碰撞器大小，用于检测生成点合法性")]
    public float TargetRadius = 2;
    [Tooltip("当前召唤点非法时是否使用自身点位作为生成点")]
    public bool UseSelfPosForSpawnWhenSelectPosIllegal = true;
    [Tooltip("当原定召唤点被遮挡时附近检索用距离")]
    public float SelectRangeWhenPosIllegal = 5;

    [Tooltip("单点召唤")]
    public bool SummonOnOnePos = true;
    [Tooltip("房间内随机选择生成点召唤")]
    public bool RandomSelectPosInRoom = false;

    [Tooltip("技能持有者附近召唤")]
    public bool SpawnNearOwner = false;
    [Tooltip("最大临近召唤距离")]
    public float MaxRange;

    [Tooltip("生成的位置")]
    public Transform SpawnTrans;

    [Tooltip("多点用生成点位")]
    public Transform[] SpanwTransList;
    [Tooltip("多点召唤方式")]
    public MUL_POS_SUMMON_TYPE MulPosSummonType = MUL_POS_SUMMON_TYPE.LOOP_POS;
    public enum MUL_POS_SUMMON_TYPE { RANDOM_SELECT, LOOP_POS }

    protected Vector3 m_ActuSpawnPos = new Vector3();
    /// <summary>
    /// Spawn point index that LOOP_POS reads and RANDOM_SELECT writes; OnDespawned resets it to 0.
    /// </summary>
    protected int m_CurSpawnPosIndex = 0;

    [Tooltip("生成的个数")]
    public int SpawnNum = 1;

    [Tooltip("生成时的特效")]
    public GameObject EffectOnSpawn;

    [Tooltip("生成完毕后是否立刻激活敌人")]
    public bool ActiveEnemyWhenSpawned = true;

    [Tooltip("生成后是否立刻进入无敌状态")]
    public bool InviEnemyAfterSpawned = false;
    /// <summary>
    /// Parallel to m_SpawnedInviBuffList: the buff at index i was given to the enemy at index i,
    /// and RecycleInviBuff relies on that pairing.
    /// </summary>
    protected List<Enemy> m_BuffedEnemy = new List<Enemy>();
    protected List<Buff> m_SpawnedInviBuffList = new List<Buff>();

    public List<Enemy> SpawnedEnemyList;

    [HideInInspector]
    public EnemyAbility.SpawnEnemyUntilNum SpawnByNumAb;

    public void UpdateEnemyPre(GameObject enemyPre)
    {
        EnemyPrefab = enemyPre;
    }

    public void UpdateEnemyPre(List<GameObject> randomEnemyPreList)
    {
        // Copies the entries into the existing list rather than keeping a reference to the
        // caller's list.
        RandomEnemyPreList.Clear();
        for (int i=0;i<randomEnemyPreList.Count;i++)
        {
            RandomEnemyPreList.Add(randomEnemyPreList[i]);
        }
    }

    public void UpdateEnemyPre(GameObject enemyPre, List<GameObject> randomEnemyPreList)
    {
        UpdateEnemyPre(enemyPre);
        UpdateEnemyPre(randomEnemyPreList);
    }


    /// <summary>
    /// 技能激活的初始化属性
    /// </summary>
    public override void InitAbActionProperty()
    {
        base.InitAbActionProperty();
        IfNeedPlayerOwner = false;
        // This may find no such component, so OnMyEnemyDie checks for it before forwarding.
        SpawnByNumAb = RelativeAb.GetComponent<EnemyAbility.SpawnEnemyUntilNum>();
    }

    /// <summary>
    /// Refuses to run when there is no spawn transform, when the chosen mode has no prefab to use,
    /// or when the owner has no room or the room forbids new enemies.
    /// </summary>
    protected override bool CheckSpecificExtraCond()
    {
        if (SpawnTrans == null && SpanwTransList.Length == 0)
        {
            return false;
        }

        if (IfRandomEnemyPrefab == false && EnemyPrefab == null)
        {
            return false;
        }
        if (IfRandomEnemyPrefab == true && RandomEnemyPreList.Count == 0)
        {
            return false;
        }

        if (MyAvaOwner.RelativeDungRoom == null)
        {
            return false;
        }

        if (MyAvaOwner.RelativeDungRoom.SpawnNewEnemyPermission == false)
        {
            return false;
        }

        return true;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // SpawnedEnemyList holds only the enemies from the latest call.
        SpawnedEnemyList.Clear();

        // The prefab is chosen once per call, so all SpawnNum enemies of one call share it. A
        // random pick from three entries gives index 0, 1 or 2.
        if (IfRandomEnemyPrefab == true)
        {
            m_DecidedEnemyPre = RandomEnemyPreList[UnityEngine.Random.Range(0, RandomEnemyPreList.Count)];
        }
        else if (IfSpawnEnemyByOrderInRandomList == true)
        {
            m_DecidedEnemyPre = RandomEnemyPreList[m_CurOrderEnemyIndex];
            // Takes the current entry first, then advances the ordered index through
            // IndexLoop.Loop with the list size.
            m_CurOrderEnemyIndex = IndexLoop.Loop(RandomEnemyPreList.Count, m_CurOrderEnemyIndex);
        }
        else
        {
            m_DecidedEnemyPre = EnemyPrefab;
        }
        
        for (int i=0;i< SpawnNum; i++)
        {
            Enemy newEnemy;

            // Position rules are tried in this order: a random room ground point near the player,
            // a point near the owner within MaxRange, the single SpawnTrans, then the
            // SpanwTransList points.
            if (RandomSelectPosInRoom == true)
            {
                // Moves SpawnTrans itself to the chosen ground point, searching within 10 units of
                // the player for a spot with room for TargetRadius.
                SpawnTrans.position = MyEnemy.RelativeDungRoom.RandomGetRoomGroundPos(MainLevelScene.PlayerSc.transform.position, 10, TargetRadius);
                m_ActuSpawnPos = SpawnTrans.position;
            }
            else if (SpawnNearOwner == true)
            {
                SpawnTrans.position = MyEnemy.RelativeDungRoom.RandomGetRoomGroundPos(MyEnemy.transform.position, MaxRange, TargetRadius);
                m_ActuSpawnPos = SpawnTrans.position;
            }
            /*单点召唤*/
            else if (SummonOnOnePos == true)
            {
               
                // If SpawnTrans is blocked for a body of TargetRadius, falls back to the owner's
                // position or to a ground point within 5 units of the owner.
                if (MyEnemy.RelativeDungRoom.IsRoomPosAvailable(SpawnTrans.transform.position, TargetRadius) == true)
                {
                    m_ActuSpawnPos = SpawnTrans.position;
                }
                else if (UseSelfPosForSpawnWhenSelectPosIllegal == true)
                {
                    m_ActuSpawnPos = MyEnemy.transform.position;
                }
                else
                {
                    /*房间点吸附过去*/
                    m_ActuSpawnPos = MyEnemy.RelativeDungRoom.RandomGetRoomGroundPos(MyEnemy.transform.position,5,TargetRadius);
                }
            }
            /*多点召唤*/
            else
            {
                switch (MulPosSummonType)
                {
                    case MUL_POS_SUMMON_TYPE.RANDOM_SELECT:
                        m_CurSpawnPosIndex = UnityEngine.Random.Range(0, SpanwTransList.Length);
                        m_ActuSpawnPos = SpanwTransList[m_CurSpawnPosIndex].position;
                        break;

                    case MUL_POS_SUMMON_TYPE.LOOP_POS:
                        // Takes the point at the current index before advancing it, so the first
                        // spawn uses SpanwTransList[0].
                        m_ActuSpawnPos = SpanwTransList[m_CurSpawnPosIndex].position;
                        m_CurSpawnPosIndex = IndexLoop.Loop(SpanwTransList.Length, m_CurSpawnPosIndex);
                        break;
                }
            }


            if (EffectOnSpawn)
            {
                SpawnEffectAtSpecPos(
                                    EffectOnSpawn,
                                    m_ActuSpawnPos,
                                    BasicAbAction.TypeOfEffectRenderSort.CoverOwner
                                    );
            }

            newEnemy = MainLevelScene.Instance.GenerateEnemyByPrefab(m_DecidedEnemyPre, m_ActuSpawnPos);
            
            SpawnedEnemyList.Add(newEnemy);

            newEnemy.AssignSummonAbAct(this);

            newEnemy.AssignEnemyRelatedRoom(MyAvaOwner.RelativeDungRoom);

            newEnemy.ActiveAndGetReady();

            if (ActiveEnemyWhenSpawned == false)
            {
                // Turns off the main-part permission for the new enemy after it has been
                // activated, passing the related ability's game object.
                newEnemy.ToggleExeBTMainPartPermission(false, RelativeEnemyAb.gameObject);
            }

            if (InviEnemyAfterSpawned == true)
            {
                m_SpawnedInviBuffList.Add(newEnemy.SpawnAndAssignBuff<AbActSpawnEnemy>(
                    BuffPrefabBase.Instance.InviBuff_OT.Asset as GameObject, this, 
                    SpecialStateBuff.TypeOfSpecialState.Invincible));
                m_BuffedEnemy.Add(newEnemy);
                // The buff just added is the last entry in the list, so that is the one registered
                // on the enemy.
                newEnemy.CheckBuffAndAdd(m_SpawnedInviBuffList[m_SpawnedInviBuffList.Count-1]);
            }

            // Copies the owner's facing when it is Right or Left; any other value leaves the
            // enemy's own facing.
            switch (MyAvaOwner.CharaToward)
            {
                case BasicAvatar.CharacterToward.Right:
                    newEnemy.AssignAvaToward(BasicAvatar.CharacterToward.Right);
                    break;

                case BasicAvatar.CharacterToward.Left:
                    newEnemy.AssignAvaToward(BasicAvatar.CharacterToward.Left);
                    break;
            }
        }

    }


    public void OnMyEnemyDie(Enemy theEnemy)
    {
        // Deaths reported after the owner itself has died are not forwarded.
        if (MyAvaOwner.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
        {
            return;
        }

        if (SpawnByNumAb)
        {
            SpawnByNumAb.OnMyEnemyDie(theEnemy);
        }
    }

    public void RecycleInviBuff()
    {
        // Ends each stored buff on the enemy at the same index with a natural ending, then empties
        // both lists.
        for(int i=0;i<m_SpawnedInviBuffList.Count;i++)
        {
            m_BuffedEnemy[i].RemoveBuffByIns(m_SpawnedInviBuffList[i], Buff.TypeOfEnding.NaturalEnding);
        }
        m_SpawnedInviBuffList.Clear();
        m_BuffedEnemy.Clear();
    }




    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Resets the spawn point and ordered prefab indexes, so a reused action starts again from
        // the first entries.
        m_CurSpawnPosIndex = 0;
        m_CurOrderEnemyIndex = 0;
    }
}

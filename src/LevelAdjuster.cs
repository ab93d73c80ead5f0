/*
 * Sets enemy stat bonuses and coin drop bonuses from the selected difficulty tier, and adds extra
 * enemies to spawn waves. Start takes four property buffs from EnemyLevelAdjust.
 * UpdateEnemyOnEnterGame reads MainLevelScene.Instance.CurSelectLv, copies that tier's values into
 * the buffs and applies them; OnResetLevel stops coroutines and unapplies them. For extra
 * spawning, OnCurEnemyWaveComplete must run first: it sorts the wave's entries into elite and
 * normal lists, counts living elites and stores the room and spawn action. SpawnExtraEnemy then
 * builds the extras from that state, resolves IDs and positions, and starts a coroutine that
 * places spawn effects; SpawnEnemyAtEndOfEffect turns an ID and transform into a live enemy in the
 * stored room.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 关卡动态因素控制
/// </summary>
public class LevelAdjuster : MonoBehaviour
{
    #region 静态
    /// <summary>
    /// Static access point read by every static property below; those getters throw a
    /// NullReferenceException if read before any instance has run Awake.
    /// </summary>
    public static LevelAdjuster InsLevelAdjuster;
    /// <summary>
    /// Only the first instance becomes the shared one; later instances leave the reference
    /// unchanged and are not destroyed.
    /// </summary>
    private void Awake()
    {
        if (InsLevelAdjuster == null)
        {
            InsLevelAdjuster = this;
        }
    }

    /// <summary>
    /// Drop bonuses hold whatever the last UpdateDataByHardLevel wrote, and stay 0 until it has run
    /// once.
    /// </summary>
    public static float AdditSMRate
    {
        get { return InsLevelAdjuster.m_AdditSMRate; }
    }
    public static float AdditSDRate
    {
        get { return InsLevelAdjuster.m_AdditSDRate; }
    }
    public static int AdditHM
    {
        get { return InsLevelAdjuster.m_AdditHM; }
    }

    /// <summary>
    /// These four values all come straight from CurHardLevel; Path1TwistValueParam only converts it
    /// to float, so level 2 gives 2f.
    /// </summary>
    public static int NormalRoomParam
    {
        get { return InsLevelAdjuster.CurHardLevel; }
    }

    public static int MainPathParam
    {
        get { return InsLevelAdjuster.CurHardLevel; }
    }
    public static float Path1TwistValueParam
    {
        get { return InsLevelAdjuster.CurHardLevel * 1f; }
    }
    public static int LvSpecURNumParam
    {
        get { return InsLevelAdjuster.CurHardLevel; }
    }

    #endregion

    #region Params
    [Header("")]
    [Tooltip("")]
    public int CurHardLevel;

    /// <summary>
    /// Set to CurHardLevel on each SpawnExtraEnemy call; it is the number of copies made of each
    /// normal entry and a cap on extra elites.
    /// </summary>
    protected int m_CurExtraEnemyParam;
    [Tooltip("")]
    public int MaxEliteEnemyNum;
    [Tooltip("")]
    public GameObject AtkBuff;


    [Tooltip("")]
    public GamePlayEnhancement EnemyLevelAdjust;

    #region 普通难度
    /// <summary>
    /// Filled by UpdateDataByHardLevel from the chosen tier, then pushed into the matching buffs by
    /// UpdateEnemyOnEnterGame.
    /// </summary>
    [HideInInspector]
    public float EnemyShieldParam;
    [HideInInspector]
    public float EnemyStructParam;
    [HideInInspector]
    public float EnemyDmgParam;
    [HideInInspector]
    public float EnemyMoveSpdParam;
    [HideInInspector]
    public float EnemyAtkSpdParam;


    [Tooltip("装甲加成")]
    public float EnemyShieldInNormal = 0.0f;
    [Tooltip("结构值加成")]
    public float EnemyStructInNormal = 0.0f;
    [Tooltip("伤害加成")]
    public float EnemyDmgInNormal = 0.0f;
    [Tooltip("移速加成")]
    public float EnemyMoveSpdInNormal = 0;

    [Tooltip("黄币掉落加成")]
    public float AdditSMRateInNormal = 0.0f;
    [Tooltip("蓝币掉落加成")]
    public float AdditSDRateInNormal = 0.0f;
    [Tooltip("红币掉落追加")]
    public int AdditHMInNormal = 0;
    #endregion

    #region 折磨难度
    [Tooltip("装甲加成")]
    public float EnemyShieldInHard = 0.3f;
    [Tooltip("结构值加成")]
    public float EnemyStructInHard = 0.3f;
    [Tooltip("伤害加成")]
    public float EnemyDmgInHard = 0.3f;
    [Tooltip("移速加成")]
    public float EnemyMoveSpdInHard = 0;

    [Tooltip("黄币掉落加成")]
    public float AdditSMRateInHard = 0.2f;
    [Tooltip("蓝币掉落加成")]
    public float AdditSDRateInHard = 0.2f;
    [Tooltip("红币掉落追加")]
    public int AdditHMInHard = 1;

    #endregion

    #region 挑战难度
    [Tooltip("装甲加成")]
    public float EnemyShieldInChalleng = 0.3f;
    [Tooltip("结构值加成")]
    public float EnemyStructInChalleng = 0.3f;
    [Tooltip("伤害加成")]
    public float EnemyDmgInChalleng = 0.3f;
    [Tooltip("移速加成")]
    public float EnemyMoveSpdInChalleng = 0;

    [Tooltip("黄币掉落加成")]
    public float AdditSMRateInChalleng = 0.2f;
    [Tooltip("蓝币掉落加成")]
    public float AdditSDRateInChalleng = 0.2f;
    [Tooltip("红币掉落追加")]
    public int AdditHMInChalleng = 1;
    #endregion

    #region 核心挑战难度
    [Tooltip("装甲加成")]
    public float EnemyShieldInHardCore = 0.3f;
    [Tooltip("结构值加成")]
    public float EnemyStructInHardCore = 0.3f;
    [Tooltip("伤害加成")]
    public float EnemyDmgInHardCore = 0.3f;
    [Tooltip("移速加成")]
    public float EnemyMoveSpdInHardCore = 0;

    [Tooltip("黄币掉落加成")]
    public float AdditSMRateInHardCore = 0.2f;
    [Tooltip("蓝币掉落加成")]
    public float AdditSDRateInHardCore = 0.2f;
    [Tooltip("红币掉落追加")]
    public int AdditHMInHardCore = 1;
    #endregion

    /// <summary>
    /// Tier drop values copied by UpdateDataByHardLevel and exposed through the static properties.
    /// </summary>
    protected float m_AdditSMRate;
    protected float m_AdditSDRate;
    protected int m_AdditHM;

    /// <summary>
    /// Taken by position from EnemyLevelAdjust in Start; a buff that is not a PropertyBuff becomes
    /// null through the as cast, and the matching Change method would then throw.
    /// </summary>
    protected PropertyBuff m_EnemyShieldBuff;
    protected PropertyBuff m_EnemyStructBuff;
    protected PropertyBuff m_EnemyDmgBuff;
    protected PropertyBuff m_EnemyMoveSpdBuff;
    #endregion

    #region UnityLife
    private void Start()
    {
        // Keeps this object, and the singleton reference, alive across scene loads.
        DontDestroyOnLoad(gameObject);

        if (EnemyLevelAdjust)
        {
            // Expects at least four buffs in shield, struct, damage, move speed order; a shorter
            // list throws ArgumentOutOfRangeException.
            List<Buff> buffList = EnemyLevelAdjust.GetBuffs();
            m_EnemyShieldBuff = buffList[0] as PropertyBuff;
            m_EnemyStructBuff = buffList[1] as PropertyBuff;
            m_EnemyDmgBuff = buffList[2] as PropertyBuff;
            m_EnemyMoveSpdBuff = buffList[3] as PropertyBuff;
        }
    }
    #endregion
    #region 参数调整
    public void ChangeHardLevel(float targetLevel)
    {
        // The cast truncates toward zero, so 2.7 becomes 2 and -0.5 becomes 0.
        CurHardLevel = (int)targetLevel;

    }

    public void ChangeHardLevelWithEnemy(float targetLevel)
    {
        // The tier used by UpdateEnemyOnEnterGame comes from CurSelectLv, not CurHardLevel, so the
        // new level here only feeds the static parameters and extra-spawn counts while the buffs
        // are rewritten from the selected tier.
        CurHardLevel = (int)targetLevel;
        UpdateEnemyOnEnterGame();
    }
    public void ChangeShieldParam(float param)
    {
        // The Change methods need Start to have found the buffs; with no EnemyLevelAdjust assigned
        // they throw.
        m_EnemyShieldBuff.EffectValue = param;
    }
    public void ChangeStructParam(float param)
    {
        m_EnemyStructBuff.EffectValue = param;
    }
    public void ChangeDmgParam(float param)
    {
        m_EnemyDmgBuff.EffectValue = param;
    }
    public void ChangeMoveSpdParam(float param)
    {
        m_EnemyMoveSpdBuff.EffectValue = param;
    }

    #endregion


    /// <summary>
    /// 进入关卡的时候对敌人(普通怪+精英怪+Boss)进行属性调整
    /// </summary>
    public void UpdateEnemyOnEnterGame()
    {
        // Data must be refreshed before the buffs are written, otherwise the previous tier's
        // values would be applied.
        UpdateDataByHardLevel();
        if (EnemyLevelAdjust)
        {
            ChangeShieldParam(EnemyShieldParam);
            ChangeStructParam(EnemyStructParam);
            ChangeDmgParam(EnemyDmgParam);
            ChangeMoveSpdParam(EnemyMoveSpdParam);
            EnemyLevelAdjust.Apply();
        }
    }
    protected void UpdateDataByHardLevel()
    {
        // Cases 0 to 3 pick the Normal, Hard, Challeng and HardCore field sets; any other value
        // leaves every parameter as it was, which is 0 on a first run.
        switch (MainLevelScene.Instance.CurSelectLv)
        {
            case 0:
                EnemyShieldParam = EnemyShieldInNormal;
                EnemyStructParam = EnemyStructInNormal;
                EnemyDmgParam = EnemyDmgInNormal;
                EnemyMoveSpdParam = EnemyMoveSpdInNormal;
                m_AdditSMRate = AdditSMRateInNormal;
                m_AdditSDRate = AdditSDRateInNormal;
                m_AdditHM = AdditHMInNormal;
                break;

            case 1:
                EnemyShieldParam = EnemyShieldInHard;
                EnemyStructParam = EnemyStructInHard;
                EnemyDmgParam = EnemyDmgInHard;
                EnemyMoveSpdParam = EnemyMoveSpdInHard;
                m_AdditSMRate = AdditSMRateInHard;
                m_AdditSDRate = AdditSDRateInHard;
                m_AdditHM = AdditHMInHard;
                break;

            case 2:
                EnemyShieldParam = EnemyShieldInChalleng;
                EnemyStructParam = EnemyStructInChalleng;
                EnemyDmgParam = EnemyDmgInChalleng;
                EnemyMoveSpdParam = EnemyMoveSpdInChalleng;
                m_AdditSMRate = AdditSMRateInChalleng;
                m_AdditSDRate = AdditSDRateInChalleng;
                m_AdditHM = AdditHMInChalleng;
                break;

            case 3:
                EnemyShieldParam = EnemyShieldInHardCore;
                EnemyStructParam = EnemyStructInHardCore;
                EnemyDmgParam = EnemyDmgInHardCore;
                EnemyMoveSpdParam = EnemyMoveSpdInHardCore;
                m_AdditSMRate = AdditSMRateInHardCore;
                m_AdditSDRate = AdditSDRateInHardCore;
                m_AdditHM = AdditHMInHardCore;
                break;

            default:
                break;

        }

    }
    /// <summary>
    /// 离开关卡的时候还原属性
    /// </summary>
    protected void UpdateEnemyOnLeaveGame()
    {
        if (EnemyLevelAdjust)
        {
            // Reverses the Apply made on entering, only when EnemyLevelAdjust is assigned.
            EnemyLevelAdjust.Unapply();
        }
    }

    #region 敌人刷怪额外派遣机制
    /// <summary>
    /// Elite and normal entries of the last completed wave; after SpawnExtraEnemy they are replaced
    /// by the extras chosen from them.
    /// </summary>
    private List<RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo> _eliteEnemyList = new
        List<RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo>();
    private List<RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo> _normalEnemyList = new
        List<RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo>();

    /// <summary>
    /// Working list for SpawnExtraEnemy; it ends holding the elite extras first, then the normal
    /// extras, and that is the final spawn order.
    /// </summary>
    private List<RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo> _tempList = new
        List<RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo>();

    /// <summary>
    /// Elites found alive in the room when the wave completed; set by OnCurEnemyWaveComplete.
    /// </summary>
    private int _curEliteNum;
    /// <summary>
    /// 当次生成敌人执行方
    /// </summary>
    protected DungeonRoom m_DungeonRoom;
    protected RoomActions.SpawnSpecificWaveEnemy m_SpawnAction;
    /// <summary>
    /// 本次还可以生成的额外精英怪
    /// </summary>
    private int _avaliableExtrNum;

    /// <summary>
    /// One resolved enemy ID and spawn transform per extra enemy, consumed by the spawn coroutine.
    /// </summary>
    protected List<RoomActions.SpawnSpecificWaveEnemy.FinalConfirmedSpawnInfo> m_FinalEnemySpawnInfo = new
        List<RoomActions.SpawnSpecificWaveEnemy.FinalConfirmedSpawnInfo>();

    protected Coroutine m_SpawnEnemyCoro;


    /// <summary>
    /// 当敌人生成完成后调用的方法
    /// </summary>
    public void OnCurEnemyWaveComplete(List<RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo> infor, DungeonRoom room,
        RoomActions.SpawnSpecificWaveEnemy spawnAction)
    {
        // Reset so a previous wave's entries and counts do not leak into this one.
        _curEliteNum = 0;
        _normalEnemyList.Clear();
        _eliteEnemyList.Clear();
        #region 提取精英怪和普通怪
        // Boss entries fall to the default branch and are never copied as extras.
        for (int i = 0; i < infor.Count; i++)
        {
            Enemy.StrengthOfEnemy cur = infor[i].EnemyStrength;
            switch (cur)
            {
                case Enemy.StrengthOfEnemy.Normal:
                    _normalEnemyList.Add(infor[i]);
                    break;
                case Enemy.StrengthOfEnemy.Elite:
                    _eliteEnemyList.Add(infor[i]);
                    break;
                default:
                    break;
            }
        }

        // Only elites count toward the cap; normal and boss enemies are skipped.
        for (int i = 0; i < room.CurRoomAliveEnemyList.Count; i++)
        {
            Enemy.StrengthOfEnemy cur = room.CurRoomAliveEnemyList[i].EnemyStrengthClass;
            switch (cur)
            {
                case Enemy.StrengthOfEnemy.Normal:
                    break;
                case Enemy.StrengthOfEnemy.Elite:
                    _curEliteNum += 1;
                    break;
                case Enemy.StrengthOfEnemy.Boss:
                    break;
                default:
                    break;
            }
        }
        #endregion

        // Kept for SpawnExtraEnemy, the coroutine and SpawnEnemyAtEndOfEffect, which all use these
        // rather than parameters.
        m_DungeonRoom = room;
        m_SpawnAction = spawnAction;
    }


    protected void SpawnExtraEnemy(List<RoomActions.SpawnSpecificWaveEnemy.SpawnEnemyInfo> infor)
    {
        _tempList.Clear();
        m_CurExtraEnemyParam = CurHardLevel;
        // Level 0 or below returns before anything is spawned.
        if (m_CurExtraEnemyParam <= 0)
            return;
        // Example: MaxEliteEnemyNum 3 with 1 elite alive leaves 2.
        _avaliableExtrNum = MaxEliteEnemyNum - _curEliteNum;
        //如果可以生成额外的精英怪
        if (_avaliableExtrNum > 0 && _eliteEnemyList.Count != 0)
        {
            // Clamped to the level: with 2 available at level 1 only 1 extra elite is made.
            if (_avaliableExtrNum >= m_CurExtraEnemyParam)
            {
                _avaliableExtrNum = m_CurExtraEnemyParam;
            }
            // Fewer slots than elite types: each slot picks a type at random, so the same type can
            // repeat.
            if (_avaliableExtrNum < _eliteEnemyList.Count)
            {
                //仅随机选择其中一个生成
                for (int i = 0; i < _avaliableExtrNum; i++)
                {
                    // Random.Range with int arguments excludes the upper bound, so the index stays
                    // inside the list.
                    _tempList.Add(_eliteEnemyList[Random.Range(0, _eliteEnemyList.Count)]);
                }
            }
            else
            {
                //先添加可以平分的个数
                int moreAddNum = _avaliableExtrNum / _eliteEnemyList.Count;
                // Example: 5 slots and 2 types gives 5 / 2 = 2 full rounds, adding each type
                // twice, then 5 % 2 = 1 more random pick.
                for (int i = 0; i < moreAddNum; i++)
                {
                    for (int j = 0; j < _eliteEnemyList.Count; j++)
                    {
                        _tempList.Add(_eliteEnemyList[j]);
                    }
                }

                //得到剩余个数
                moreAddNum = _avaliableExtrNum % _eliteEnemyList.Count;
                for (int i = 0; i < moreAddNum; i++)
                {
                    _tempList.Add(_eliteEnemyList[Random.Range(0, _eliteEnemyList.Count)]);
                }
            }

            // The elite list is replaced by the chosen extras; _tempList is kept so normal extras
            // append after them.
            _eliteEnemyList.Clear();

            for (int i = 0; i < _tempList.Count; i++)
            {
                _eliteEnemyList.Add(_tempList[i]);
            }
        }

        //如果需要生成额外的普通怪
        _avaliableExtrNum = _normalEnemyList.Count;
        // The variable is reused as the number of normal entries; each is copied level times, so 3
        // entries at level 2 give 6 extra normals.
        for (int i = 0; i < _avaliableExtrNum; i++)
        {
            //总共生成额外个数
            for (int j = 0; j < m_CurExtraEnemyParam; j++)
            {
                _tempList.Add(_normalEnemyList[i]);
            }
        }

        // After this the normal list holds all of _tempList, elite extras included.
        _normalEnemyList.Clear();
        for (int i = 0; i < _tempList.Count; i++)
        {
            _normalEnemyList.Add(_tempList[i]);
        }

        Debug.Log("final extra enemy : ");
        // Spawn positions are drawn by RandomASpawnPos in the loop between this call and the one
        // after it.
        m_SpawnAction.InitCurCanUseSpawnTrans();
        m_FinalEnemySpawnInfo.Clear();
        for (int it = 0; it < _tempList.Count; it++)
        {
            RoomActions.SpawnSpecificWaveEnemy.FinalConfirmedSpawnInfo addCell = new
                RoomActions.SpawnSpecificWaveEnemy.FinalConfirmedSpawnInfo();
            // Entries without a fixed prefab get an ID from the generator by job and strength;
            // fixed ones use their stored ID.
            if (!_tempList[it].IfFixedEnemyPrefab)
            {
                int enemyID = MMDungeonGenerator.MMDGIns.GetEnemyIDByAssginedJob(
                    _tempList[it].EnemyJob, _tempList[it].EnemyStrength);
                addCell.EnemyID = enemyID;
                addCell.Pos = m_SpawnAction.RandomASpawnPos();
            }
            else
            {
                addCell.EnemyID = _tempList[it].EnemyID;
                addCell.Pos = m_SpawnAction.RandomASpawnPos();
            }
            m_FinalEnemySpawnInfo.Add(addCell);
        }

        m_SpawnAction.InitCurCanUseSpawnTrans();


        SpawnTheWaveEnemyByEffect();
    }

    protected virtual void SpawnTheWaveEnemyByEffect()
    {
        // An empty list starts no coroutine and leaves the room's cleared state alone.
        if (m_FinalEnemySpawnInfo == null)
            return;
        if (m_FinalEnemySpawnInfo.Count > 0)
        {
            // The handle is kept so OnResetLevel can clear it; the room is marked not cleared as
            // soon as extras are queued.
            m_SpawnEnemyCoro = StartCoroutine(BreakSpawnEnemyByEffect());
            m_DungeonRoom.IsCleared = false;
        }
    }

    protected virtual IEnumerator BreakSpawnEnemyByEffect()
    {
        for (int i = 0; i < m_FinalEnemySpawnInfo.Count; i++)
        {
            // Entries with no position or an EnemyID of 0 are skipped but still take their wait.
            if (m_FinalEnemySpawnInfo[i].Pos != null)
            {
                if (m_FinalEnemySpawnInfo[i].EnemyID != 0)
                {
                    SpawnEnemyShowEffect(m_FinalEnemySpawnInfo[i].Pos.position,
                        m_DungeonRoom, m_FinalEnemySpawnInfo[i].EnemyID);
                }
            }
            // Gap is a tenth of SpawnBreakBaseTime, with none after the last entry: base 2 gives
            // 0.2 s, so 4 entries wait three times.
            float curBreakTime = (i < m_FinalEnemySpawnInfo.Count - 1) ? m_SpawnAction.SpawnBreakBaseTime*0.1f : 0;
            yield return new WaitForSeconds(curBreakTime);
        }
    }

    /// <summary>
    /// 生成敌人前的动作表演
    /// </summary>
    protected void SpawnEnemyShowEffect(Vector3 pos, DungeonRoom room, int enemyID)
    {
        // Pulls an effect from the pool, moves it to the spawn point and hands it the stored room
        // and the enemy ID.
        EnemySpawnEffect hideSpawner = MainLevelScene.EffectPool.Spawn(MMDungeonGenerator.MMDGIns.EnemySpawnEffectPre)
            .GetComponent<EnemySpawnEffect>();
        hideSpawner.transform.position = pos;
        hideSpawner.AssignRelativeObj(m_DungeonRoom, enemyID);
    }

    /// <summary>
    /// 当特效执行完毕后会将该方法发给Level让其生成敌人
    /// </summary>
    public virtual void SpawnEnemyAtEndOfEffect(EnemySpawnEffect effect, int enemyID, Transform trans)
    {
        // Spawns at the transform's position and binds the enemy to the stored room with no room
        // action, then activates it.
        Enemy pog = MainLevelScene.Instance.SpawnEnemyByID(
            enemyID, trans.position);
        pog.AssignEnemyRelatedRoom(m_DungeonRoom);
        pog.AssignRoomActRelation(null);
        pog.ActiveAndGetReady();
        // The player target is forced only when the stored spawn action asks for it.
        if (m_SpawnAction.IfAutoAssignPlayerTarget)
        {
            pog.ForceToGetAvaAsTarget(MainLevelScene.PlayerSc);
        }
    }

    public void OnResetLevel()
    {
        // Stops the pending spawn coroutine and every other coroutine on this component before the
        // buffs are removed.
        StopAllCoroutines();
        UpdateEnemyOnLeaveGame();
        m_SpawnEnemyCoro = null;
    }
    #endregion
}

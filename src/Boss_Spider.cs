using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using BehaviorDesigner.Runtime;

#if UNITY_EDITOR
#endif

public class Boss_Spider : BasicBoss, IIndexAnimPlayer
{

    [Header("")]
    [Tooltip("")]
    public List<Animator> AdditAnimList = new List<Animator>();
    [Tooltip("")]
    public float TriggerLeaveHP = 0.15f;
    
    public enum CLIMB_STATE { ON_AIR = 1, ON_LAND = 2 }
    protected CLIMB_STATE LandState = CLIMB_STATE.ON_LAND;
    protected float m_NextRateToTriggerLeave;

    protected SharedBool m_Leave;
    public bool Leave { get { return m_Leave.Value; } set { m_Leave.Value = value; } }

    protected SharedBool m_SpawnMSpdier;
    public bool SpawnMSpider { get { return m_SpawnMSpdier.Value; } set { m_SpawnMSpdier.Value = value; } }

    [Tooltip("中蜘蛛生成行为")]
    public EnemyAbility.SpawnEnemyUntilNum MSpiderSpawner;

    [Tooltip("中蜘蛛生成CD")] 
    public float SpawnCD = 20f;

    protected bool m_IsAllMiddleSpiderCleared;
    protected SharedBool m_AllMiddleSpiderDead;
    public bool AllMiddleSpiderDead { get { return m_AllMiddleSpiderDead.Value; } set { m_AllMiddleSpiderDead.Value = value; } }

    protected Coroutine m_OnlineTimer;
    protected Coroutine m_ReCoro;

    protected List<Boss_MiddleSpider> m_SpawnedMiddleSpiderList = new List<Boss_MiddleSpider>();



    public override void InitAvatar()
    {
        base.InitAvatar();
        //子动画组件初始化
        EnemyAnimEvent sub_event;
        for (int i = 0, length = AdditAnimList.Count; i < length; i++)
        {
            sub_event = AdditAnimList[i].GetComponent<EnemyAnimEvent>();
            if (sub_event)
                sub_event.Init(this);
        }
    }

    protected override void OnSpawned()
    {
        base.OnSpawned();
        MSpiderSpawner.OnSummonEnemy += SummonMiddleSpider;
        MSpiderSpawner.OnSummonedEnemyDead += OnMiddleSpiderDead;
        m_AllMiddleSpiderDead = MyBT.GetVariable("AllMiddleSpiderDead") as SharedBool;
        m_Leave = MyBT.GetVariable("Leave") as SharedBool;
        m_SpawnMSpdier = MyBT.GetVariable("SpawnMSpider") as SharedBool;
        
        m_NextRateToTriggerLeave = 1f - TriggerLeaveHP;
    }

    public override void Hurt<T>(T sourceObj, TypeOfDmgOrHeal dmgVType, int damage,
        Vector3 causeDmgPos, bool ifTriggerPAb)
    {
        base.Hurt(sourceObj, dmgVType, damage, causeDmgPos, ifTriggerPAb);
        if (EntireHPRate <= m_NextRateToTriggerLeave)
        {
            m_NextRateToTriggerLeave -= TriggerLeaveHP;
            while (EntireHPRate <= m_NextRateToTriggerLeave)
                m_NextRateToTriggerLeave -= TriggerLeaveHP;
            
            Leave = true;
            SpawnMSpider = true;
        }
    }
    
    protected void SummonMiddleSpider()
    {
        //调节摔落生命
        (MSpiderSpawner.HasSummonedAliveEnemyList[MSpiderSpawner.HasSummonedAliveEnemyList.Count - 1] as Boss_MiddleSpider)
            .UpdateSpiderHP(Mathf.CeilToInt(StructValue * .25f), Mathf.CeilToInt(ShieldValue * .25f));
    }

    protected void OnMiddleSpiderDead(Enemy deadSpider)
    {
        if (MSpiderSpawner.HasSummonedAliveEnemyList.Count == 0)
        {
            Debug.LogError("All middle spider dead");
            PauseMyBt();
            SuspendAllBehaviour();
            
            AllMiddleSpiderDead = true;
            MyBT.enabled = false;
            if (m_ReCoro == null)
            {
                m_ReCoro = StartCoroutine(RestartTree());
            }

            if (m_OnlineTimer == null)
            {
                m_OnlineTimer = StartCoroutine(RespawnTimer());
            }
        }
    }

    protected IEnumerator RespawnTimer()
    {
        yield return new WaitForSeconds(SpawnCD);
        
        SpawnMSpider = true;
        m_OnlineTimer = null;
    }

    protected IEnumerator RestartTree()
    {
        yield return new WaitForSeconds(.1f);
        MyBT.EnableBehavior();
        MyBT.enabled = true;
        m_ReCoro = null;
    }

    public void UpdateSpawnActionPos(Transform[] spawnPosList)
    {
        MSpiderSpawner.SpawnEnemyActList[0].SpanwTransList = spawnPosList;
    }
    
    
    public override void ChangeCurSpecStateByIndex(int index)
    {
        switch (index)
        {
            case 1:
                LandState = CLIMB_STATE.ON_AIR;
                break;
            case 2:
                LandState = CLIMB_STATE.ON_LAND;
                break;
        }
    }

    public override bool CheckSpecificStateByIndex(int index)
    {
        if (index == (int)LandState)
            return true;
        else
            return false;
    }

    void IIndexAnimPlayer.PlayTargetAnim(int controllerIndex, string clipName)
    {
        AdditAnimList[controllerIndex].Play(clipName);
    }

    AnimatorStateInfo IIndexAnimPlayer.GetCurrentAnimatorStateInfo(int index, int layerIndex)
    {
        return AdditAnimList[index].GetCurrentAnimatorStateInfo(layerIndex);
    }
}

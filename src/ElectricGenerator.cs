/*
 * Breakable generator that, from its first break stage, shows a warning area and keeps electric
 * current projectiles running from random emission points. Each current is cut short by raycasts
 * at the nearest collider that is neither its own nor a fellow group member's. A despawned current
 * is replaced after a short random delay while the trap stays active and undestroyed. The final
 * stage launches the explosion from the second ability, ends every live current and, for group
 * members, asks GroupElectricGenerator to break the rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pixeye.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

public class ElectricGenerator : BasicBreakableTrap
{
    [HideInInspector]public GroupElectricGenerator GroupManager;//组管理器
    [Tooltip("是否为发电机组下的子发电机")] public bool isSubElectricGen;
    [Header("一阶段相关")]
    [Tooltip("一阶段用随机电流预制体")]public GameObject Lv1ThunderObj;//随机电流
    [Tooltip("电流最小持续时间")]public float Lv1ThunderMinLastTime;//随机电流生成持续时间随机最小
    [Tooltip("电流最大持续时间")]public float Lv1ThunderMaxLastTime;//随机电流生成持续时间随机最大
    [Tooltip("电流最小距离")] public float Lv1ThunderMinLength;
    [Tooltip("电流最大距离")] public float Lv1ThunderMaxLength;
    protected float m_DisThisTime;
    [Tooltip("同时生成最大随机电流数量")]public int Lv1MaxThunderNum ; //同时生成的最大随机电流数
    /// <summary>
    /// One point is picked at random for each current, so the list must not be empty when a current
    /// spawns.
    /// </summary>
    [Tooltip("发射点必须位于本体碰撞器内部")] public List<Transform> Lv1ThunderGenPosList = new List<Transform>(); //生成随机电流的点位
    [Tooltip("阶段变化特效")] public GameObject Lv1EnterEffect;
    protected Transform m_CenterThisTime;
    [Header("二阶段相关")][Tooltip("")] public GameObject FinalExplosionPre;
    [Tooltip("")] public Transform Lv2GenPos;
    protected bool m_IsEffectSpawned;

    [Header("发电机相关")][Tooltip("")] public List<ElectricGenerator> AnimGroup = new List<ElectricGenerator>();
    
    [HideInInspector]public Collider ColliderStore;//装入group容器用

    [Tooltip("警示圈")] public GameObject WarnArea;

    /// <summary>
    /// Holds the live currents, added on spawn and removed in OnLv1ProDespawn, so BreakLv3Event can
    /// end them all.
    /// </summary>
    protected List<Projectile.ProjectileElectricGenLv1> m_workingCurrentList = new List<Projectile.ProjectileElectricGenLv1>();

    protected Projectile.ProjectileElectricGenLv1 m_currentThisTime;
    private Coroutine m_spawnCoro;

    protected override void Start()
    {
        base.Start();
        // Unity runs Awake before Start for scene objects, so a group's Awake has already set
        // GroupManager by the time this registers the collider for ray exclusion.
        ColliderStore = GetComponent<Collider>();
        if (GroupManager)
        {
            GroupManager.CollidersInList.Add(ColliderStore);
        }
    }
    protected override void BreakLv1Event()
    {
        WarnArea.SetActive(true);
        // With an entry effect, currents do not start here; the effect is only handed this
        // generator as its RelativeEleGen.
        if (Lv1EnterEffect)
        {
            var EffectObj = MainLevelScene.EffectPool.Spawn(Lv1EnterEffect).GetComponent<EffectAnimObj>();
            EffectObj.transform.position = transform.position;
            (EffectObj.MyEffectAnimEvent as ElectricGeneratorEffectAnimEvent).RelativeEleGen = this;
            EffectObj.MySprite.sortingOrder = BaseSprite.sortingOrder + 1;
        }
        else
        {
            SpawnThunder();
        }

        // Marks stage one as done so BreakLv2Event does not repeat it; TirggerReset clears the
        // flag.
        m_IsEffectSpawned = true;
        if (!m_AutoResetAfterBroken)
        {
            SpawnPiecesWhenDes();
        }
    }

    protected override void BreakLv2Event()
    {
        if (!m_IsEffectSpawned)
        {
            BreakLv1Event();
        }
    }

    protected override void BreakLv3Event()
    {
        var ac = TrapAbilitiesList[1].TrapActions[0] as AbActTrapLaunchProjectile;
        ac.SetPosAndOriThisTime(Lv2GenPos.position,Vector3.right);
        TrapAbilitiesList[1].ExecuteAllAction();
        ac.SpawnedPro.MySpriteRenderer.sortingOrder =
            BaseSprite.sortingOrder + 2;
        // Halts the spawn burst and any pending DelaySpawnNextCurrent, so no new current appears
        // after the explosion.
        StopAllCoroutines();
        // The list shrinks only in OnLv1ProDespawn, so this loop ends only if ending a projectile
        // raises its OnDespawnRR event before returning.
        while (m_workingCurrentList.Count != 0)
        {
            m_workingCurrentList[0].EnterTheEndOfPro(Projectile.BasicProjectile.TypeOfProEndLife.Naturally);
        }

        if (isSubElectricGen)
        {
            GroupManager.TriggerBreakDown(this);
        }
    }

    protected override void ActuBrokenOnceFunc()
    {
        base.ActuBrokenOnceFunc();
        WarnArea.SetActive(false);
        OnBreakDown();
    }

    private void SpawnSingleRay()
    {
        var thunDir = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
        thunDir = thunDir.normalized;
        m_CenterThisTime = Lv1ThunderGenPosList[Random.Range(0, Lv1ThunderGenPosList.Count)];

        // The first ability's first action must be an AbActTrapLaunchProjectile; SpawnedPro is
        // read right after ExecuteAllAction to get the new current.
        var ac = TrapAbilitiesList[0].TrapActions[0] as AbActTrapLaunchProjectile;
        ac.SetPosAndOriThisTime(m_CenterThisTime.position,thunDir);
        TrapAbilitiesList[0].ExecuteAllAction();
        m_currentThisTime = ac.SpawnedPro as Projectile.ProjectileElectricGenLv1;
        
        //监听自动回收事件
        m_currentThisTime.OnDespawnRR += OnLv1ProDespawn;
        //记入容器
        m_workingCurrentList.Add(m_currentThisTime);

        //进行碰撞检测 
        m_DisThisTime = Random.Range(Lv1ThunderMinLength, Lv1ThunderMaxLength);
        var curMinDis = m_DisThisTime;
        // Casts three parallel rays, offset -0.5, 0 and 0.5 units along the current's right axis,
        // and keeps the shortest qualifying hit.
        for (int i = -1; i < 2; i++)
        {
            var checkPos = m_CenterThisTime.position +  m_currentThisTime.transform.right * i * 0.5f * 1f;
            var rads = Physics.RaycastAll(checkPos,
                Quaternion.Euler(0, 0, 90) * thunDir,
                m_DisThisTime,m_currentThisTime.ReflectionLayer);
            // RaycastAll returns hits in no set order, hence the sort by distance.
            var p = rads.OrderBy(h => h.distance).ToArray();//可能是击中的点，根据到起始位置的距离升序排序，以便获取最近的一个碰撞点
            Debug.DrawRay(checkPos,Quaternion.Euler(0, 0, 90) * thunDir,Color.green);
            for (int j = 0; j < p.Length; j++)
            {
                //在非排除的碰撞器当中
                if (!isSubElectricGen&&p[j].collider!=ColliderStore||
                    isSubElectricGen&&!GroupManager.CollidersInList.Contains(p[j].collider))
                {
                    var dis = Vector3.Distance(checkPos, p[j].point);
                    if (curMinDis <= dis) break;
                    curMinDis = dis;
                    break;
                }
            }
            
        }

        if (m_currentThisTime.transform.up.y > 0)
        {
            m_currentThisTime.SyncRenderSortWithTargetObj(this,
                EffectAnimObj.TypeOfSyncWithObjSort.UnderTarget);
        }
        else
        {
            m_currentThisTime.SyncRenderSortWithTargetObj(this,
                EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
        }
        // Sprite height and collider Y scale both take the clipped length, so the visible current
        // and its hit area match.
        m_currentThisTime.MySpriteRenderer.size = new Vector2(1, curMinDis);
        m_currentThisTime.ProjCollList[0].transform.localScale = new Vector3(1,curMinDis,1);
        m_currentThisTime.AssignEndPosEffect();
        
    }
    public void SpawnThunder()
    {  
        m_spawnCoro??=StartCoroutine(FirstSpawnCurrent());
    }
    
    IEnumerator FirstSpawnCurrent()
    {
        // Spawns up to Lv1MaxThunderNum currents 0.1 to 0.5 s apart, stopping early once
        // destroyed; clearing the handle at the end lets SpawnThunder start another burst.
        for (int i = 0; i < Lv1MaxThunderNum; i++)
        {
            if (BreakState == BreakAbleGizmos.StateOfBreak.Destroyed) break;
            SpawnSingleRay();    
            yield return new WaitForSeconds(Random.Range(0.1f,0.5f));
        }

        m_spawnCoro = null;
    }
    
    public void OnLv1ProDespawn(Projectile.BasicProjectile bp)
    {
        m_workingCurrentList.Remove(bp.GetComponent<Projectile.ProjectileElectricGenLv1>());
        // Removal comes first so the list stays accurate even when no replacement follows; while
        // active, each despawn schedules exactly one replacement.
        if (BreakState == BreakAbleGizmos.StateOfBreak.Destroyed||TrapState!=StateOfTrap.Actived)
        {
            return;
        }
        StartCoroutine(DelaySpawnNextCurrent());
    }

    protected IEnumerator DelaySpawnNextCurrent()
    {
        yield return new WaitForSeconds(Random.Range(0.1f,0.5f));
        SpawnSingleRay();
    }

    #region 触发相关

    public void ExplodeByOther()
    {
        ActuBrokenOnce();
    }

    #endregion

    #region 二阶段相关

    public void FinalExplosion()
    {
        
    }
    #endregion

    public override void TirggerReset()
    {
        base.TirggerReset();
        m_IsEffectSpawned = false;
        // Stops a running burst and clears its handle so SpawnThunder can start a new one.
        if (m_spawnCoro!=null)
        {
            StopCoroutine(m_spawnCoro);
            m_spawnCoro = null;
        }

        
    }
}

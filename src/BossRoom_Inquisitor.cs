/*
 * Runs the two-phase Inquisitor arena. Spawning resets the room to the phase-one tiles and
 * collider; EnterPhase2 swaps in the second set and removes the old collider through a short
 * coroutine. The room keeps cell lists that it returns by reference and clears in place.
 * StartCrushEffect launches two endless loops that scatter pooled effects at random anchor points
 * until the room is despawned. After the fight, the camera returns to the player and the cabin
 * lands.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boss审判者房间
/// </summary>
public class BossRoom_Inquisitor : BasicBossRoom, ICellSelectOutData
{
    [Header("")]
    [Tooltip("钻头范围左上角")]
    public Transform CellLeftTop;
    [Tooltip("钻头范围右下角")]
    public Transform CellRightBottom;

    [Tooltip("左侧同步开始点")]
    public Transform LeftSyncStartPos;
    [Tooltip("右侧同步开始点")]
    public Transform RightSyncStartPos;

    [Tooltip("双拳追踪阶段最大坐标点")]
    public Transform TrackMax;
    [Tooltip("双拳追踪阶段最小坐标点")]
    public Transform TrackMin;

    [Tooltip("")]
    public Transform SyncCenterTranLeft;
    [Tooltip("")]
    public Transform SyncCenterTranRight;

    /// <summary>
    /// GetCurYCellList returns this same instance, so changes made through the returned list change
    /// this field.
    /// </summary>
    protected List<int> m_CurYCellList = new List<int>();
    /// <summary>
    /// A list of lists; ClearCellData empties each inner list before emptying this one.
    /// </summary>
    protected List<List<int>> m_FreeCellList = new List<List<int>>();
    protected Inquisitor m_Inquisitor;

    [Tooltip("1阶段boss前光效")]
    public GameObject Phase1BossLight;
    [Tooltip("一阶段场景")]
    public GameObject Phase1Tile;
    [Tooltip("二阶段场景")]
    public GameObject Phase2Tile;
    [Tooltip("一阶段碰撞器")]
    public GameObject Phase1Collider;
    [Tooltip("二阶段碰撞器")]
    public GameObject Phase2Collider;

    [Header("")]
    [Tooltip("")]
    public Transform[] LastWorldEffectPosGroup01;
    [Tooltip("")]
    public Transform[] LastWorldEffectPosGroup02;
    [Tooltip("")]
    public GameObject LastWorldEffect01;
    [Tooltip("")]
    public GameObject LastWorldEffect02;
    [Tooltip("")]
    public Transform PlayerPosOnEnterPhase2;
    /// <summary>
    /// Handle of Phase1ColliderBack; null when no removal is pending.
    /// </summary>
    protected Coroutine m_CoroColliderBack;
    /// <summary>
    /// Cached waits of 0.1 s and 0.3 s, reused by the effect loops on every cycle.
    /// </summary>
    WaitForSeconds m_WaitSec01 = new WaitForSeconds(0.1f);
    WaitForSeconds m_WaitSec02 = new WaitForSeconds(0.3f);
    /// <summary>
    /// Explicit interface property backed by m_HadCalcCell, so reads and writes through the
    /// interface use that field, which starts false.
    /// </summary>
    bool ICellSelectOutData.HadCalcCell { get => m_HadCalcCell; set => m_HadCalcCell = value; }

    protected bool m_HadCalcCell = false;

    protected Coroutine m_CoroForEffect01;
    protected Coroutine m_CoroForEffect02;
    #region Spawn
    protected override void OnSpawned()
    {
        base.OnSpawned();
        // Every spawn starts from the phase-one layout, even if the room was last left in phase
        // two.
        EnterPhase1();
    }
    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Stops all three coroutines, so none keeps spawning effects or moving the collider after
        // despawn.
        if(m_CoroColliderBack != null)
        {
            StopCoroutine(m_CoroColliderBack);
            m_CoroColliderBack = null;
        }
        if (m_CoroForEffect01 != null)
        {
            StopCoroutine(m_CoroForEffect01);
            m_CoroForEffect01 = null;
        }
        if (m_CoroForEffect02 != null)
        {
            StopCoroutine(m_CoroForEffect02);
            m_CoroForEffect02 = null;
        }

    }

    protected override IEnumerator DelayCamLookAtPlayer()
    {
        // After a 1 s wait, player control and camera follow are restored, the camera eases back
        // over 1.3 s, the battle is marked finished and the cabin lands.
        yield return new WaitForSeconds(1.0f);
        MainLevelScene.Instance.TogglePlayerActionPermit(true, this.gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true, this.gameObject);
        MainLevelScene.Instance.MainCamControl.ReturnToPlayerPos(1.3f);
        BossBattleState = StateOfBossBattle.BattleFinished;
        LandTheCabin();
    }

    public override void OnPlayerEnterRoom()
    {
        MainLevelScene.Instance.MainCamControl.PosOffsetParam = new Vector3(0f, 5f, 0f);
        MainLevelScene.Instance.MainCamControl.ChangeOrthoCamSize(10f);

        // PreEndCG(0) is called before the base entry logic; after it, showing the level map is
        // switched off with this object as the requester.
        MainLevelScene.Instance.PreEndCG(0);
        base.OnPlayerEnterRoom();
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(false, this.gameObject);
    }
    public override void OnExitRoom()
    {
        base.OnExitRoom();

        MainLevelScene.Instance.MainCamControl.PosOffsetParam = Vector3.zero;
        MainLevelScene.Instance.MainCamControl.ChangeOrthoCamSize(8.4375f);
    }
    #endregion

    public override void SpawnTheBoss()
    {
        base.SpawnTheBoss();

        Phase1BossLight.SetActive(true);

        m_Inquisitor = m_CurMainBoss as Inquisitor;
    }
    public override void AfterBossStageAnimEnd()
    {
        base.AfterBossStageAnimEnd();
    }

    /// <summary>
    /// 进入第一阶段(初始状态)
    /// </summary>
    public void EnterPhase1()
    {
        Phase1Tile.SetActive(true);
        Phase2Tile.SetActive(false);

        // Clears any z shift left by EnterPhase2 before the phase-one collider is enabled.
        Phase1Collider.transform.localPosition = Vector3.zero;
        Phase1Collider.SetActive(true);
        Phase2Collider.SetActive(false);

    }
    /// <summary>
    /// 进入第二阶段
    /// </summary>
    public void EnterPhase2()
    {
        Phase1Tile.SetActive(false);
        Phase2Tile.SetActive(true);
        Phase1BossLight.SetActive(false);

        Phase2Collider.SetActive(true);


        // The phase-one collider is pushed 100 units along z and switched off 0.1 s later by
        // Phase1ColliderBack, not at once.
        Phase1Collider.transform.localPosition += new Vector3(0f, 0f, 100f);
        m_CoroColliderBack = StartCoroutine(Phase1ColliderBack());

    }

    protected IEnumerator Phase1ColliderBack()
    {
        yield return new WaitForSeconds(0.1f);
        Phase1Collider.SetActive(false);
        // Waits one more frame after deactivating, then moves the collider back to its local
        // origin ready for the next EnterPhase1.
        yield return null;
        Phase1Collider.transform.localPosition = Vector3.zero;
        m_CoroColliderBack = null;
    }

    /// <summary>
    /// 给与Y轴格子获取
    /// </summary>
    /// <returns></returns>
    public List<int> GetCurYCellList()
    {
        return m_CurYCellList;
    }
    /// <summary>
    /// 给与自由轨道格子
    /// </summary>
    /// <returns></returns>
    public List<List<int>> GetFreeCellList()
    {
        return m_FreeCellList;
    }
    /// <summary>
    /// 清理Cell数据
    /// </summary>
    public void ClearCellData()
    {
        m_CurYCellList.Clear();

        // Inner lists are emptied first, so any caller still holding one sees it empty too.
        for (int i = 0; i < m_FreeCellList.Count; i++)
        {
            m_FreeCellList[i].Clear();
        }

        m_FreeCellList.Clear();
    }
    /// <summary>
    /// 开启灾难产生的粒子效果
    /// </summary>
    public void StartCrushEffect()
    {
        // A loop that is already running is not started again, so repeated calls do not multiply
        // the effects.
        if (m_CoroForEffect01 == null)
        {
            m_CoroForEffect01 = StartCoroutine(StartEffect01());
        }
        if (m_CoroForEffect02 == null)
        {
            m_CoroForEffect02 = StartCoroutine(StartEffect02());
        }
        
    }

    protected IEnumerator StartEffect01()
    {
        while(true)
        {
            for(int i = 0; i < 4; i ++)
            {
                // The integer overload of Random.Range excludes its upper bound, so each offset is
                // -1 or 0 units on x and y.
                MainLevelScene.EffectPool.Spawn(LastWorldEffect01).position = LastWorldEffectPosGroup01[UnityEngine.Random.Range(0, LastWorldEffectPosGroup01.Length)].position + new Vector3(UnityEngine.Random.Range(-1,1), UnityEngine.Random.Range(-1, 1),0);
            }
            // Four spawns every 0.1 s, about 40 effects per second until the loop is stopped.
            yield return m_WaitSec01;
        }
        
    }

    protected IEnumerator StartEffect02()
    {
        while (true)
        {
            for (int i = 0; i < 2; i++)
            {
                MainLevelScene.EffectPool.Spawn(LastWorldEffect02).position = LastWorldEffectPosGroup02[UnityEngine.Random.Range(0, LastWorldEffectPosGroup02.Length)].position + new Vector3(UnityEngine.Random.Range(-1, 1), UnityEngine.Random.Range(-1, 1), 0);
            }
            // Two spawns every 0.3 s, about 6.7 effects per second.
            yield return m_WaitSec02;
        }

    }
}

/*
 * Keeps the level's single born place, the lobby. GenerateOriginPlace spawns it from a pool at the
 * manager's position, ActiveOriginPlace re-enables and re-initialises it, and DestroyOriginPlace
 * returns it to the pool. BornTrans is where the player is placed, and it falls back to the
 * manager's own transform whenever no born place exists.
 */
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 出生点（大厅）管理：生成、启用、回收出生点
/// </summary>
public class BornPlaceManager : MonoBehaviour
{
    /// <summary>
    /// This static instance is set in Awake, and a later Awake overwrites it.
    /// </summary>
    public static BornPlaceManager BornPlaceMIns;

    [HideInInspector] public BornPlace TheBornPlace;
    [HideInInspector] public Transform BornTrans;
    protected SpawnPool m_BornPlacePool;

    private void Awake()
    {
        BornPlaceMIns = this;
        BornTrans = transform;
    }

    /// <summary>
    /// 在管理器位置生成出生点
    /// </summary>
    public void GenerateOriginPlace()
    {
        // A call while a born place exists does nothing, so at most one is spawned.
        if (TheBornPlace)
        {
            return;
        }
        if (DataPreLoad.BornPlacePre == null)
        {
            Debug.LogWarning("BornPlaceManager: BornPlacePre is not loaded");
            BornTrans = transform;
            return;
        }
        if (m_BornPlacePool == null)
        {
            // The pool is created once, on first use, and parented under the manager.
            m_BornPlacePool = PoolManager.Pools.Create("BornPlacePool");
            m_BornPlacePool.transform.parent = transform;
        }
        Transform _place = m_BornPlacePool.Spawn(DataPreLoad.BornPlacePre);
        _place.position = transform.position;
        TheBornPlace = _place.GetComponent<BornPlace>();
        // Falls back to the spawned root when it has no BornPlace component or no PlayerBornTrans.
        BornTrans = TheBornPlace && TheBornPlace.PlayerBornTrans ? TheBornPlace.PlayerBornTrans : _place;
    }

    /// <summary>
    /// 玩家回到出生点时启用
    /// </summary>
    public void ActiveOriginPlace()
    {
        if (!TheBornPlace)
        {
            return;
        }
        TheBornPlace.gameObject.SetActive(true);
        TheBornPlace.InitialOriginPlace();
        TheBornPlace.UpdateRelativeLayout();
    }

    /// <summary>
    /// 进入地牢后回收出生点
    /// </summary>
    public void DestroyOriginPlace()
    {
        if (!TheBornPlace)
        {
            return;
        }
        m_BornPlacePool.Despawn(TheBornPlace.transform);
        TheBornPlace = null;
        BornTrans = transform;
    }
}

/*
 * Base component for placed scene objects. It registers itself with MainLevelScene's render sort
 * list when IfRenderSortOnSpawned is set, applies the sorting orders it gets back through
 * ISortObj, shows an optional shadow at the scene's shadow order, and records its dungeon room.
 * Both Start and OnSpawned run the same registration step. The save hooks only wrap an empty save
 * record.
 */
using System;
using DG.Tweening;
using Sirenix.OdinInspector;
using ExcelDataReader.Log;
using MMMobile;
using UnityEngine;
using Random = UnityEngine.Random;

public class BasicObj : MonoBehaviour,ISortObj, IMidwaySaveable
{
    /// <summary>
    /// 是否在生成时就加入总渲染排序
    /// </summary>
    [Tooltip("是否在生成时就加入总渲染排序")]
    public bool IfRenderSortOnSpawned;
    /// <summary>
    /// 决定基础渲染层级的图片
    /// </summary>
    [Tooltip("决定基础渲染层级的图片")]
    public SpriteRenderer BaseSprite;
    /// <summary>
    /// 用于判断远近的点
    /// </summary>
    [Tooltip("用于判断远近的点")]
    public Transform BasePoint;
    /// <summary>
    /// Enables ShadowSprite during initialization; it must be assigned when this is checked.
    /// </summary>
    [Tooltip("是否有影子")]
    public bool IfHasShadow;
    [Tooltip("影子sprite")]
    public SpriteRenderer ShadowSprite;
    /// <summary>
    /// Fixed shadow order taken from MainLevelScene at initialization and reapplied each time the
    /// sort order updates.
    /// </summary>
    protected int m_shadowRenderSortIndex;
    /// <summary>
    /// 相对的地牢房间
    /// </summary>
    [HideInInspector]
    public DungeonRoom RelativeDungRoom;
    public BasicObj()
    {
    }
    public virtual SaveDataContainer ExtractMidway()
    {
        // The wrapped save record stores no fields, so the container carries only the record's
        // type.
        return new SaveDataContainer(new BasicObjSaveData(this));
    }
    public virtual void RedoMidway(SaveDataContainer _container)
    {
        
    }
    public virtual void ResetMidway(SaveDataContainer _container)
    {
        
    }
    protected virtual void OnSpawned()
    {
        InitRenderToggle();
    }
        
    /// <summary>
    /// Unregisters only objects that registered themselves, mirroring the condition in
    /// InitRenderToggle.
    /// </summary>
    protected virtual void OnDespawned()
    {
        if (IfRenderSortOnSpawned)
        {
            ToggleRenderSort(false);
        }
    }
    protected virtual void Start()
    {
        InitRenderToggle();
    }
    
    /// <summary>
    /// Shared by Start and OnSpawned. Both need MainLevelScene.Instance to exist when they run.
    /// </summary>
    protected void InitRenderToggle()
    {
        if (IfRenderSortOnSpawned)
        {
            ToggleRenderSort(true);
        }
        m_shadowRenderSortIndex = MainLevelScene.Instance.ShadowRenderSort;
        if (IfHasShadow)
        {
            ShadowSprite.gameObject.SetActive(true);
        }
    }
    
    /// <summary>
    /// 分配所属的房间
    /// </summary>
    public virtual void AssignRelativeRoom(DungeonRoom room)
    {
        RelativeDungRoom = room;
    }
    
    /// <summary>
    /// 切换渲染优先级开关
    /// </summary>
    /// <param name="toggle"></param>
    public virtual void ToggleRenderSort(bool toggle)
    {
        // Objects without a base point or base sprite are never added to or removed from the sort
        // list.
        if(BasePoint == null || BaseSprite == null)
            return;
        if (toggle)
        {
            MainLevelScene.Instance.AddToRenderSortList(this);
            return;
        }
        MainLevelScene.Instance.RemoveFromRenderSortList(this);
    }

    /// <summary>
    /// 更新自身绘制优先级
    /// </summary>
    public virtual void UpdateSpriteRenderSort(int orderinlayer)
    {
        // Without a BaseSprite both orders are skipped. The shadow ignores the given order and
        // uses the cached shadow index.
        if (BaseSprite)
        {
            BaseSprite.sortingOrder = orderinlayer;
            if (IfHasShadow)
            {
                ShadowSprite.sortingOrder = m_shadowRenderSortIndex;
            }
        }
    }

    #region ISortObj的实现
    /// <summary>
    /// Explicit interface members, so the sorter reaches them only through ISortObj; the sort is
    /// measured from BasePoint.
    /// </summary>
    Transform ISortObj.GetBasePoint()
    {
        return BasePoint;
    }

    void ISortObj.UpdateSort(int sortOrder)
    {
        UpdateSpriteRenderSort(sortOrder);
    }
    #endregion
    
    /// <summary>
    /// 基础地物存档
    /// </summary>
    public class BasicObjSaveData
    {
        /// <summary>
        /// Returns early on null; otherwise nothing is copied either.
        /// </summary>
        public BasicObjSaveData(BasicObj _obj)
        {
            if (_obj == null)
                return;
        }
    }
    
}

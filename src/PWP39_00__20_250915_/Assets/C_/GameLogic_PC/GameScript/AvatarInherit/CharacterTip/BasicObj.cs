/*
 * Base component for scene objects: it holds anchor transforms, keeps sprite and shadow draw order
 * in step, places pooled gizmo markers, and saves and restores its own world pose mid-run.
 * UpdateSpriteRenderSort records the order in spriteSortOrder, and OnSpawned resets that value and
 * sortActive when a pooled instance is reused. SetObjForCGizmos builds child anchor points from
 * BaseSprite, so BaseSprite must be set first. SpawnAGizmos takes markers from the scene's
 * GizmosPool, and OnDespawned returns the ones still spawned under this object. ExtractMidway and
 * ResetMidway round-trip through BasicObjSaveData.
 */
using DG.Tweening;

using MoreMountains.Tools;
using PathologicalGames;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using MMMobile;
using Newtonsoft.Json;
using Projectile;
using Rewired.Utils;
using UnityEngine.Rendering;


public partial class BasicObj : MonoBehaviour, IMidwaySaveable
{
    [Tooltip("自身的激基础参考位置/位置锚点,刚体碰撞器基于该位置")]public Transform BasePoint;

    #region 精灵相关
    [ReadOnly] public SpriteRenderer BaseSprite;
    [ReadOnly] public SpriteRenderer ShadowSprite;
    [ReadOnly] public bool IfHasShadow;
    [ReadOnly] public List<GameObject> AvatarSpriteGO;
    #endregion

    #region 渲染次序解决和调整

    /// <summary>
    /// Writes the order to the base sprite's SpriteCustomRender and orderInLayer minus 2 to the
    /// shadow's, so the shadow draws beneath the body; for example, order 10 gives the shadow 8.
    /// Values are only written when they differ. Any non-null sprite here must carry a
    /// SpriteCustomRender.
    /// </summary>
    public virtual void UpdateSpriteRenderSort(int orderInLayer)
    {
        spriteSortOrder = orderInLayer;
        if (BaseSprite != null)
        {
            if(BaseSprite.GetComponent<SpriteCustomRender>().CustomRenderLayer != orderInLayer)
            {
                BaseSprite.GetComponent<SpriteCustomRender>().CustomRenderLayer = orderInLayer;
            }
            
        }
        if(ShadowSprite != null) 
        {
            var shadowLayer = orderInLayer - 2;
            if (ShadowSprite.GetComponent<SpriteCustomRender>().CustomRenderLayer != shadowLayer)
            {
                ShadowSprite.GetComponent<SpriteCustomRender>().CustomRenderLayer = shadowLayer;
            }
        }
    }

    #endregion
    #region 展示UI相关
    #region 顶部气泡提示

    /// <summary>
    /// Falls back to the object's own position when no gizmo anchor is assigned.
    /// </summary>
    public Vector3 GizmosPosition => AssignedGizmoTrans ? AssignedGizmoTrans.position : transform.position;

    bool SyncPositionToOwner = false;
    public virtual void SetObjForCGizmos()
    {
        #region 获取
        
        // The low anchor sits on the bottom edge of BaseSprite: the bounds centre y minus the
        // half-height. A sprite centred at y=3 and 2 units tall puts it at y=2.
        TopAndCentGizmosPoint = new GameObject(DataProcess3.AutoObjName(gameObject.name+" CGizs")).transform;

        TopAndCentGizmosPoint.transform.SetParentReset(transform);
        LowGizmosPoint = new GameObject(DataProcess3.AutoObjName(gameObject.name + " LGizs")).transform;
        LowGizmosPoint.SetParentReset(transform);

        // Positions are set after parenting, so they are exact world positions whatever the
        // parenting reset left behind.
        TopAndCentGizmosPoint.transform.position = transform.position;
        Vector3 bottomPos = new Vector3(transform.position.x, BaseSprite.transform.position.y - BaseSprite.bounds.extents.y, transform.position.z);
        LowGizmosPoint.transform.position = bottomPos;
        #endregion
    }


    #region Gizmos一些相关方法
    //BasicGizmos prefab 来自于MainLevelScene的BasicGizmosTrans
    public BasicGizmos SpawnAGizmos(GameObject prefab)
    {
        #region 检查
        // With no anchor there is nowhere to place the marker, so null is returned and callers
        // must check for it.
        if (AssignedGizmoTrans == null)
        {
            return null;
        }
        #endregion
        //创建，根据世界坐标协同,并返回创建的物体继续操作。
        Transform spawnedGiz = MainLevelScene.Instance.GizmosPool.Spawn(prefab.transform);

        // The marker takes the anchor's world position once and does not follow the anchor
        // afterwards.
        spawnedGiz.transform.position = AssignedGizmoTrans.transform.position;

        BasicGizmos myGiz = spawnedGiz.GetComponent<BasicGizmos>();
        myGiz.GetParameterAsCompBy3Vlaue(1, 1, 1);
        myGiz.ChangeSortOrder(MainLevelScene.Instance.TopRenderSortLayer);
        return myGiz;
    }
    public void ShowASetGizmo(BasicGizmos gizmo)
    {
    }

    public void ChangeSpriteColor(Color color)
    {

    }
    #endregion

    #endregion
    #endregion
    #region 坐标计算
    /// <summary>
    /// 获取角色的基础参考位置，没有BasePoint时使用自身位置
    /// </summary>
    public Vector3 PosOfFirstScriptNotEmpty()
    {
        return BasePoint ? BasePoint.position : transform.position;
    }
    #endregion

    /// <summary>
    /// Pooled instances are reused, so the sort state is cleared here to stop a recycled object
    /// from keeping its previous draw order.
    /// </summary>
    protected virtual void OnSpawned()
    {
        sortActive = false;
        spriteSortOrder = 0;
        if (Renderer) { Renderer.sortingOrder = spriteSortOrder; }
        SyncPositionToOwner = true;
    }

    protected virtual void OnDespawned()
    {
        // Only child gizmos still in the Spawned state are sent back, so already despawned ones
        // are not despawned twice. GetComponentsInChildren skips inactive children by default.
        var ts = GetComponentsInChildren<BasicGizmos>();
        foreach (var go in ts)
        {
            if(go.SpawnState == BasicGizmos.GizmoSpawnState.Spawned)
            {
                go.InstDespawn();
            }
        }
    }



    /// <summary>
    /// 根据位置进行排序，位置越低，排序值越低（靠前显示）
    /// </summary>
    public bool sortActive;
    


    #region 法典1:=>描述角色存在的状态,限制源操作影响（外界）
    /// <summary>
    /// Mirrors the last value passed to UpdateSpriteRenderSort and is reset to 0 on spawn.
    /// </summary>
    [HideInInspector][ReadOnly]public int spriteSortOrder;
    [HideInInspector][ReadOnly]public bool HasMarkedAsMove;
    [HideInInspector][ReadOnly]public bool HasMarkedAsFire;
    #endregion


    [HideInInspector] public BasicAttackPoint MyAttackPoint;
    /// <summary>
    /// 转体动作是否转好
    /// </summary>
    [HideInInspector] public bool DoneRotateAnim = false;

    //角色发射武器的位置
    [Tooltip("发射的武器位置Trans点")]public Transform FireSpawnTrans;

    /// <summary>
    /// 武器上挂点
    /// </summary>
    [Tooltip("武器上挂点")] public Transform HeadTrans;
    [Tooltip("武器下挂点")] public Transform HandTrans;

    protected Transform m_base;
    [HideInInspector][ReadOnly]public Transform AimRot;

    [Tooltip("弹药锚点")]public Transform HolderPos;

    [Tooltip("生成点")]public Transform FirePointTransform;

    #region 组件类调试用
    public void SetBaseTransform(Transform trans)
    {
        m_base = trans;
    }

    public Transform GetBaseTransform()
    {
        return m_base;
    }
    #endregion

    #region BuffAction相关
    /// <summary>
    /// 为减小特效结果物件的定制工作量，将一切buff的父类单位切换成BasicAvatar来控制范围
    /// </summary>
    [HideInInspector] public BasicAvatar DesignatedBuffer;
    #endregion


    #region 效果本体相关
    [HideInInspector][ReadOnly] public bool IsMoving;
    #endregion
    #region 枪械相关

    #region 与枪械产生点相关的部分
    /// <summary>
    /// 一般情况下面，WeaponHPtr跟随角色范围活动。
    /// </summary>
    public Transform WeaponHolderPtr;

    //红点位置
    public Transform RedDotPos;
    #endregion
    #endregion
    #region Avatar一些特殊的变量
    [Header("Avatar额外缩放系数")]
    [SerializeField]public float ExScale=1;
    [Header("头部大小修正订正")]
    [SerializeField]public Vector3 HeadExScale = Vector3.one ;

    #endregion

    #region 角色动画相关
    public int animator_state_hash = -1;
    #endregion
    #region Movement
    [ZensaLia.Min(1)][HideInInspector][ReadOnly] public float MoveSpeed=1F ;//internal speed
    [ZensaLia.Min(0)][HideInInspector][ReadOnly] public float ReMoveSpeed = 1F;//effect by other factor speed
    public float SlideTendencyMul = 1F;
    [HideInInspector] public float DeceleralationRate = 1F;
    #endregion
    #region 角色接受底层位置信息相关
    [Tooltip("走路粒子特效生成位置")]public Transform WalkParticlePlace;

    protected Vector3 the_pos;
    #endregion

    #region Layer在角色组件上的记录
    public int standardLayer = 0;
    public int blockPlayerLayer = 9;
    #endregion



    public SpawnPool VEffectPool, MyPool;



    /// <summary>
    /// The snapshot holds only world position and rotation, and overrides can add more.
    /// </summary>
    public virtual SaveDataContainer ExtractMidway()
    {
        var bavasData = new BasicObjSaveData(this);
        var container = new SaveDataContainer(bavasData);
        return container;
    }

    /// <summary>
    /// Expects a container built by ExtractMidway, because it reads BasicObjSaveData back out of
    /// it.
    /// </summary>
    public virtual void ResetMidway(SaveDataContainer _container)
    {
      var data = _container.GetData<BasicObjSaveData>();
        transform.position = data.Position;
        transform.rotation = data.Rotation;
    }

    /// <summary>
    /// Values are copied from the object's transform when the instance is constructed, so later
    /// movement does not change them.
    /// </summary>
    public class BasicObjSaveData : SaveData
    {
        public Vector3 Position;
        public Quaternion Rotation;
        public BasicObjSaveData(BasicObj obj)
        {
            Position = obj.transform.position;
            Rotation = obj.transform.rotation;
        }
    }


    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Cleans up the shared effect loader only if its reference count is zero when this object is
    /// destroyed.
    /// </summary>
    protected virtual void OnDestroy()
    {
        // 如果这是引用计数的最后一个对象，则清理加载器
        if (EffectLoader.RefCount == 0)
        {
            EffectLoader.Cleanup();
        }
    }
}

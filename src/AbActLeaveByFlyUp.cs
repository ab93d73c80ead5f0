/*
 * Lifts an enemy out of play as a scripted exit. CheckExeCondition records the start position and
 * shadow scale. ExecuteAction then spawns an effect and a sound, switches off navigation and
 * colliders, and starts StartFlyUp. The coroutine waits, can add an invincibility buff, and raises
 * the enemy at FlyUpSpeed while fading sprites out, shrinking the shadow and moving it to a fixed
 * sort order. It then snaps the enemy to LeaveHeight above the start and triggers
 * AbActOnLeaveComplete. RemoveInviBuff lets AbActEnterByLand release the buff later, and
 * FailureAction and SuspendAction stop the climb and release the effect, buff and sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class AbActLeaveByFlyUp : BasicAbAction
{
    [Header("")]
    [Tooltip("上升速度")] 
    public float FlyUpSpeed;
    [Tooltip("触发该行为时生成的特效")]
    public GameObject EffectOnStartLeave;
    [Tooltip("触发时特效默认排序层级")]
    public int EffectSortOrder = 470;
    protected Transform m_SpawnedEffect;
    
    [Tooltip("由该行为对特效进行回收")]
    public bool RecycleEffectByAct;
    [Tooltip("特效回收延迟")]
    public float RecycleEffectDely;
    [Tooltip("触发该行为时特效生成位置")]
    public Transform EffectTransForStartLeave;
    [Tooltip("")] 
    public GameObject SEOnLeave;
    protected SoundEffectObj m_SpawnedLeaveSE;
    [Tooltip("")] 
    public bool ReparentLeaveEffect;
    [Tooltip("")]
    public BasicObj SyncRenderObj;
    [Tooltip("")] 
    public EffectAnimObj.TypeOfSyncWithObjSort SyncSortType;
    [Tooltip("特效生成后触发实际移动延迟")]
    public float DelyAfterStartLeaveEffect;
    [Tooltip("判定离开高度")] 
    public float LeaveHeight;
    [Tooltip("开始透明化高度")]
    public float StartFadHeight;
    [Tooltip("开始退出排序高度")]
    public float StartQuitSortHeight;
    [Tooltip("推出排序后的固定渲染层级")]
    public int FixedSortOrderAfterQuit = 511;
    [Tooltip("需要进行透明化处理图片列表")] 
    public List<SpriteRenderer> FadEffectSpriteList;
    [Tooltip("主要阴影")] 
    public Transform MainShadow;
    [Tooltip("到达消失距离后是否直接对敌人进行回收（未完成回收处理")]
    public bool RecycleEnemyAfterDisappear;
    [Tooltip("达到消失距离后是否隐藏血量条")]
    public bool NeedHideHPBar;
    [Tooltip("到达消失距离后是否重置阴影位置")]
    public bool ResetShadowPosAfterHide;
    
    [Header("")]
    [Tooltip("完成退场后执行的行为")]
    public BasicAbAction AbActOnLeaveComplete;
    
    [Header("退场后持续存在并等待下一次进场相关")]
    [Tooltip("触发行为后是否添加无敌buff")]
    public bool NeedInviBuffWhenActiveAct;
    protected Buff m_SpawnedInviBuff;
    /// <summary>
    /// Reference point for every fly-up distance. It is set in CheckExeCondition, which has to run
    /// before ExecuteAction starts the climb.
    /// </summary>
    protected Vector3 m_StartPos;
    protected float m_CurDis;
    /// <summary>
    /// Shadow scale at the start, used as the upper end of the shrink in StartFlyUp.
    /// </summary>
    protected Vector3 m_MainShadowOriScale;
    protected Coroutine m_FlyUpCoro;
    private float _offsetThisTime;
    /// <summary>
    /// MainShadow is dereferenced here, so it must be assigned before the action is checked.
    /// </summary>
    public override void CheckExeCondition()
    {
        base.CheckExeCondition();
        m_StartPos = MyEnemy.transform.position;
        m_MainShadowOriScale = MainShadow.transform.localScale;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();
        if (EffectOnStartLeave)
        {
            GameObject prefab = EffectLoader.GetEffectObj(EffectOnStartLeave.name);
            prefab = prefab ? prefab : EffectOnStartLeave;
            m_SpawnedEffect = MainLevelScene.EffectPool.Spawn(prefab);
            m_SpawnedEffect.SetPositionAndRotation(EffectTransForStartLeave.position, EffectTransForStartLeave.rotation);
            if (ReparentLeaveEffect)
            {
                m_SpawnedEffect.SetParent(EffectTransForStartLeave);
            }
            m_SpawnedEffect.GetComponent<EffectAnimObj>().AssignSpriteRenderSort(EffectSortOrder);
            if (SyncRenderObj)
            {
                // The sync mode for the effect's sort order is taken from SyncSortType.
                m_SpawnedEffect.GetComponent<EffectAnimObj>().SyncRenderSortWithAnObj(SyncRenderObj, SyncSortType);
            }
        }

        if (SEOnLeave && !m_SpawnedLeaveSE)
        {
            m_SpawnedLeaveSE = AudioManager.PlaySoundEffectWithOverride(SEOnLeave);
            m_SpawnedLeaveSE.transform.SetParent(transform);
            m_SpawnedLeaveSE.transform.position = Vector3.zero;

        }

        
        
        
        
        // Navigation and colliders stay off after the climb, and nothing in this class re-enables
        // them. StartLand in AbActEnterByLand turns them back on when it lands.
        MyEnemy.MyAgent.enabled = false;
        MyEnemy.ToggleSelfLogicCollider(false);
        MyEnemy.ToggleSelfRigiCollider(false);
        MyEnemy.ToggleSelfBasePointCollider(false);
        // A climb already in progress is not restarted.
        if (m_FlyUpCoro == null)
        {
            m_FlyUpCoro = StartCoroutine(StartFlyUp());

        }

    }

    public override void FailureAction()
    {
        // Drops the invincibility buff first, then stops the climb and releases the effect and
        // sound. The enemy stays where the climb stopped.
        RemoveInviBuff();

        if (m_FlyUpCoro != null)
        {
            StopCoroutine(m_FlyUpCoro);
        }

        m_FlyUpCoro = null;
        if (m_SpawnedEffect
            && RecycleEffectByAct
            && MainLevelScene.EffectPool.IsSpawned(m_SpawnedEffect))
        {
            MainLevelScene.EffectPool.Despawn(m_SpawnedEffect);
            m_SpawnedEffect = null;
        }
        if (m_SpawnedLeaveSE)
        {
            m_SpawnedLeaveSE.StopAndDespawnSFX();
            m_SpawnedLeaveSE = null;
        }
        





        
        
        
        base.FailureAction();
    }

    public override void SuspendAction()
    {
        RemoveInviBuff();
        
        if (m_FlyUpCoro != null)
        {
            StopCoroutine(m_FlyUpCoro);
        }

        m_FlyUpCoro = null;

        if (m_SpawnedEffect
            && RecycleEffectByAct
            && MainLevelScene.EffectPool.IsSpawned(m_SpawnedEffect))
        {
            MainLevelScene.EffectPool.Despawn(m_SpawnedEffect);
            m_SpawnedEffect = null;
        }

        if (m_SpawnedLeaveSE)
        {
            m_SpawnedLeaveSE.StopAndDespawnSFX();
            m_SpawnedLeaveSE = null;
        }
        




        base.SuspendAction();
    }

    protected IEnumerator StartFlyUp()
    {
        // A negative DelyAfterStartLeaveEffect skips the wait.
        if (DelyAfterStartLeaveEffect >= 0)
        {
            yield return new WaitForSeconds(DelyAfterStartLeaveEffect);
        }

        if (NeedInviBuffWhenActiveAct)
        {
            m_SpawnedInviBuff = 
                MyEnemy.SpawnAndAssignBuff<AbActLeaveByFlyUp>((BuffPrefabBase.Instance
                    .InviBuff_OT.Asset as GameObject), this, SpecialStateBuff.TypeOfSpecialState.Invincible);
            MyEnemy.CheckBuffAndAdd(m_SpawnedInviBuff);
        }
        
        
        
        m_CurDis = Vector3.Distance(m_StartPos, MyEnemy.transform.position);
        // The distance is measured in 3D from m_StartPos and read before this frame's move.
        // FlyUpSpeed must be positive for it to reach LeaveHeight.
        while (m_CurDis < LeaveHeight)
        {
            m_CurDis = Vector3.Distance(m_StartPos, MyEnemy.transform.position);
            // Alpha falls linearly between StartFadHeight and LeaveHeight. Example: StartFadHeight
            // = 2, LeaveHeight = 4 and m_CurDis = 3 give alpha 0.5. StartFadHeight must differ
            // from LeaveHeight for the ratio to be defined.
            if (m_CurDis >= StartFadHeight)
            {
                
                for (int i = 0; i < FadEffectSpriteList.Count; i++)
                {
                    FadEffectSpriteList[i].color = new Color(FadEffectSpriteList[i].color.r,
                        FadEffectSpriteList[i].color.g, FadEffectSpriteList[i].color.b,
                        Mathf.Lerp(1, 0, (m_CurDis - StartFadHeight) / (LeaveHeight - StartFadHeight)));
                }
            }

            // Past StartQuitSortHeight, automatic sorting is switched off and
            // FixedSortOrderAfterQuit is applied on every remaining frame.
            if (m_CurDis >= StartQuitSortHeight)
            {
                MyEnemy.ToggleRenderSort(false);
                MyEnemy.UpdateSpriteRenderSort(FixedSortOrderAfterQuit);
            }
            
            if (m_CurDis >= LeaveHeight)
            {
                break;
            }
            // The enemy goes up and the shadow down by the same step. The shadow shrinks from its
            // recorded scale toward zero, so LeaveHeight = 4 and m_CurDis = 1 leave three quarters
            // of it.
            _offsetThisTime = FlyUpSpeed * Time.deltaTime;
            MyEnemy.transform.position += new Vector3(0, _offsetThisTime, 0);
            MainShadow.localPosition -= new Vector3(0, _offsetThisTime, 0);
            MainShadow.localScale = Vector3.Lerp(m_MainShadowOriScale, Vector3.zero, m_CurDis / LeaveHeight);
            yield return null;
        }

        if (RecycleEnemyAfterDisappear)
        {
            throw new Exception("RECYCLE NOT COMPLETE YET");
        }
        // Snaps to exactly LeaveHeight above the start, taking x from this component's own
        // transform and setting z to 0.
        MyEnemy.transform.position = new Vector3(transform.position.x, m_StartPos.y + LeaveHeight, 0); 
        
        // The bar is hidden only when NeedHideHPBar is set and it follows the head position.
        if (NeedHideHPBar && MyEnemy.IfHasMyHPBar
                          && MyEnemy.MyHPBar
                          && MyEnemy.MyHPBar.FollowAvaType
                          == BehavAvaHPBar.TypeOfFollowAva.FollowAvaHeadHpBarPos)
        {
            MyEnemy.MyHPBar.SetHPBarInvisible();
        }
        if (m_SpawnedEffect
            && RecycleEffectByAct
            && MainLevelScene.EffectPool.IsSpawned(m_SpawnedEffect))
        {
            MainLevelScene.EffectPool.Despawn(m_SpawnedEffect);
            m_SpawnedEffect = null;
        }

        m_FlyUpCoro = null;
        // Adds LeaveHeight back to the shadow's local y, matching the height the enemy was lifted.
        if (ResetShadowPosAfterHide && MainShadow)
        {
            MainShadow.localPosition += new Vector3(0, LeaveHeight, 0);
        }
        
        // The follow-up action runs only after the climb completes here.
        if (AbActOnLeaveComplete)
        {
            AbActOnLeaveComplete.ReadyToExeAction();
        }
    }

    /// <summary>
    /// Ends the held buff through MyEnemy when MyAvaOwner exists; with no owner, the reference is
    /// only dropped. FailureAction, SuspendAction and AbActEnterByLand (when
    /// RecycleInviBuffInLeaveAct is set) call this.
    /// </summary>
    public void RemoveInviBuff()
    {
        if (m_SpawnedInviBuff != null)
        {
            if (MyAvaOwner)
            {
                MyEnemy.RemoveBuffByIns(m_SpawnedInviBuff, 
                    Buff.TypeOfEnding.NaturalEnding);
            }
            

            m_SpawnedInviBuff = null;
        }
    }

}

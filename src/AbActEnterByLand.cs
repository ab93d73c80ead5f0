/*
 * Brings an enemy down onto the ground as a scripted entry. ExecuteAction can first lift and hide
 * the enemy. It then spawns an effect and a sound, switches off navigation and colliders, and
 * starts the StartLand coroutine. StartLand waits, makes the enemy invincible and lowers it at
 * LandSpeed while fading sprites in, growing the shadow and turning render sorting back on. It
 * then snaps the enemy to the landing height, restores the HP bar, agent and colliders, and
 * triggers AbActOnEnterComplete. FailureAction and SuspendAction stop the coroutine and release
 * the effect, buff and sound it holds, and m_LandCoro keeps two descents from running at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class AbActEnterByLand : BasicAbAction
{
    
    [Header("")]
    [Tooltip("出场即处于需要调用进场的状态")] 
    public bool EnterAsDefState;
    [Header("")]
    [Tooltip("下降速度")] 
    public float LandSpeed;
    [Tooltip("出场调用情况下默认排序层级")]
    public int SortOrderInDef = 480;
    [Tooltip("触发该行为时生成的特效")]
    public GameObject EffectOnStartLeave;
    [Tooltip("触发时特效默认排序层级")]
    public int EffectSortOrder = 470;
    protected Transform m_SpawnedEffect;
    [Tooltip("离开时音效")]
    public GameObject SEOnEnter;
    protected SoundEffectObj m_SpawnedEnterSE;
    [Tooltip("由该行为对特效进行回收")]
    public bool RecycleEffectByAct;
    [Tooltip("特效回收延迟")]
    public float RecycleEffectDely;
    [Tooltip("触发该行为时特效生成位置")]
    public Transform EffectTransForStartLeave;
    [Tooltip("")] 
    public bool ReparentLeaveEffect;
    [Tooltip("")]
    public BasicObj SyncRenderObj;
    [Tooltip("")] 
    public EffectAnimObj.TypeOfSyncWithObjSort SyncSortType;
    [Tooltip("特效生成后触发实际移动延迟")]
    public float DelyAfterStartLeaveEffect;
    [Tooltip("判定落地的移动距离")] 
    public float MoveDistance;
    [Tooltip("透明值 = 1的移动距离")]
    public float QuitFadDistance;
    [Tooltip("开始加入排序高度")]
    public float StartEnterSortDistance;
    [Tooltip("加入排序前的固定渲染层级")]
    public int FixedSortOrderBeforeEnter = 480;
    [Tooltip("需要进行透明化处理图片列表")] 
    public List<SpriteRenderer> FadEffectSpriteList;
    [Tooltip("主要阴影")] 
    public Transform MainShadow;
    [Tooltip("阴影scale")] 
    public Vector3 FinalShadowScale;


    [Header("")]
    [Tooltip("完成进场后执行的行为")]
    public BasicAbAction AbActOnEnterComplete;



    [Header("")] 
    [Tooltip("触发进场行为时是否添加无敌buff")]
    public bool AddInviBuffWhenActiveAct;
    protected Buff m_SpawnedInviBuff;
    [Tooltip("是否需要回收离场行为上的无敌Buff")]
    public bool RecycleInviBuffInLeaveAct;
    [Tooltip("")]
    public AbActLeaveByFlyUp LeaveAct;
    



    /// <summary>
    /// Height the descent is measured from. It is recorded in ExecuteAction after the optional
    /// lift, so the landing point is m_StartPos.y minus MoveDistance.
    /// </summary>
    protected Vector3 m_StartPos;
    protected float m_CurDis;
    /// <summary>
    /// Set once the distance passes QuitFadDistance, so the full-alpha pass in StartLand runs a
    /// single time instead of every frame.
    /// </summary>
    protected bool m_FullFadThisTime;
    /// <summary>
    /// Non-null while a descent runs. ExecuteAction starts StartLand only when it is null, and the
    /// coroutine, FailureAction and SuspendAction set it back to null.
    /// </summary>
    protected Coroutine m_LandCoro;
    private float _offsetThisTime;
    protected override void ExecuteAction()
    {
        // Default-state entry: the enemy is raised by MoveDistance with navigation and collisions
        // off, so StartLand can bring it back to where it was placed. Example: placed at y = 0
        // with MoveDistance = 3, it is moved to y = 3 and lands again at y = 0.
        if (EnterAsDefState)
        {
            MyEnemy.MyAgent.enabled = false;
            MyEnemy.ToggleSelfLogicCollider(false);
            MyEnemy.ToggleSelfRigiCollider(false);
            MyEnemy.ToggleSelfBasePointCollider(false);

            MyEnemy.transform.position += new Vector3(0, MoveDistance, 0);
            // Only an HP bar that follows the head position is hidden; StartLand makes the same
            // check to show it again after landing.
            if (MyEnemy.IfHasMyHPBar
                && MyEnemy.MyHPBar
                && MyEnemy.MyHPBar.FollowAvaType
                == BehavAvaHPBar.TypeOfFollowAva.FollowAvaHeadHpBarPos)
            {
                MyEnemy.MyHPBar.SetHPBarInvisible();
            }

            // Sprites start fully transparent, and StartLand raises their alpha as the enemy comes
            // down.
            for (int i = 0; i < FadEffectSpriteList.Count; i++)
            {
                FadEffectSpriteList[i].color = new Color(FadEffectSpriteList[i].color.r,
                    FadEffectSpriteList[i].color.g, FadEffectSpriteList[i].color.b, 0);
            }

            if (MainShadow)
            {
                // The shadow starts at zero scale and is shifted down by the lift, opposite to the
                // enemy's move. StartLand grows it to FinalShadowScale and shifts it back frame by
                // frame.
                MainShadow.localScale = Vector3.zero;
                MainShadow.localPosition -= new Vector3(0, MoveDistance, 0);
                
            }

            // Automatic sorting is switched off so the fixed SortOrderInDef applies until
            // StartLand passes StartEnterSortDistance.
            MyEnemy.ToggleRenderSort(false);
            MyEnemy.UpdateSpriteRenderSort(SortOrderInDef);

        }
        
        // Captured after the lift so that the whole descent spans exactly MoveDistance.
        m_StartPos = MyEnemy.transform.position;





        base.ExecuteAction();
        if (EffectOnStartLeave)
        {
            // Prefers the effect object EffectLoader returns for the prefab's name and falls back
            // to the assigned prefab when it returns nothing.
            GameObject prefab = EffectLoader.GetEffectObj(EffectOnStartLeave.name);
            prefab = prefab ? prefab : EffectOnStartLeave;
            m_SpawnedEffect = MainLevelScene.EffectPool.Spawn(prefab);
            // EffectTransForStartLeave must be assigned whenever EffectOnStartLeave is, since its
            // position and rotation are read here.
            m_SpawnedEffect.SetPositionAndRotation(EffectTransForStartLeave.position, 
                EffectTransForStartLeave.rotation);
            if (ReparentLeaveEffect)
            {
                m_SpawnedEffect.SetParent(EffectTransForStartLeave);
            }
            // The spawned object needs an EffectAnimObj component. It gets a fixed sort order, and
            // when SyncRenderObj is set it is tied to that object's order with UnderTarget.
            m_SpawnedEffect.GetComponent<EffectAnimObj>().AssignSpriteRenderSort(EffectSortOrder);
            if (SyncRenderObj)
            {
                m_SpawnedEffect.GetComponent<EffectAnimObj>().
                    SyncRenderSortWithAnObj(SyncRenderObj, EffectAnimObj.TypeOfSyncWithObjSort.UnderTarget);
            }
        }

        // While m_SpawnedEnterSE is still held, a repeated ExecuteAction does not start a second
        // sound.
        if (SEOnEnter && !m_SpawnedEnterSE)
        {
            m_SpawnedEnterSE = AudioManager.PlaySoundEffectWithOverride(SEOnEnter);
            m_SpawnedEnterSE.transform.SetParent(transform);
            // Setting position rather than localPosition places the sound object at the world
            // origin after parenting.
            m_SpawnedEnterSE.transform.position = Vector3.zero;
        }

        





        // Navigation and all three colliders are off for the whole descent, also when
        // EnterAsDefState is false; StartLand turns them back on after landing.
        MyEnemy.MyAgent.enabled = false;
        MyEnemy.ToggleSelfLogicCollider(false);
        MyEnemy.ToggleSelfRigiCollider(false);
        MyEnemy.ToggleSelfBasePointCollider(false);


        
        if (m_LandCoro == null)
        {
            m_LandCoro = StartCoroutine(StartLand());
        }














        
        // Releases the invincibility buff that the linked AbActLeaveByFlyUp may still hold from
        // its fly-up.
        if (RecycleInviBuffInLeaveAct && LeaveAct != null)
        {
            LeaveAct.RemoveInviBuff();
        }



        // Releases a buff still held from an earlier descent, through the owner when there is one
        // and otherwise by returning its transform to the buff pool. This runs before StartLand
        // spawns its new buff, which happens only after the delay.
        if (m_SpawnedInviBuff)
        {
            if (MyAvaOwner)
            {
                MyAvaOwner.RemoveBuffByIns(m_SpawnedInviBuff, 
                    Buff.TypeOfEnding.NaturalEnding);
                m_SpawnedInviBuff = null;
            }
            else
            {
                MainLevelScene.Instance.BuffPool.Despawn(m_SpawnedInviBuff.transform);
                m_SpawnedInviBuff = null;
            }
        }
        
        




    }

    /// <summary>
    /// Cancels a descent in progress. It stops the coroutine, returns the effect when this action
    /// recycles it, ends the buff and stops the sound, then runs the base handling. The enemy keeps
    /// the position, alpha and collider state the descent had reached.
    /// </summary>
    public override void FailureAction()
    {
        

        
        if (m_LandCoro != null)
        {
            StopCoroutine(m_LandCoro);
        }
        m_LandCoro = null;
        // The IsSpawned check skips an effect the pool no longer counts as spawned, so it is not
        // despawned twice.
        if (m_SpawnedEffect
            && RecycleEffectByAct
            && MainLevelScene.EffectPool.IsSpawned(m_SpawnedEffect))
        {
            MainLevelScene.EffectPool.Despawn(m_SpawnedEffect);
            m_SpawnedEffect = null;
        }

        if (m_SpawnedInviBuff)
        {
            if (MyAvaOwner)
            {
                MyAvaOwner.RemoveBuffByIns(m_SpawnedInviBuff, 
                    Buff.TypeOfEnding.NaturalEnding);
                m_SpawnedInviBuff = null;
            }
            else
            {
                MainLevelScene.Instance.BuffPool.Despawn(m_SpawnedInviBuff.transform);
                m_SpawnedInviBuff = null;
            }
        }
        
        if (m_SpawnedEnterSE)
        {
            m_SpawnedEnterSE.StopAndDespawnSFX();
            m_SpawnedEnterSE = null;
        }





        
        
        
        base.FailureAction();
    }

    /// <summary>
    /// Runs the same release steps as FailureAction, ending with the base suspend handling.
    /// </summary>
    public override void SuspendAction()
    {
        
        if (m_LandCoro != null)
        {
            StopCoroutine(m_LandCoro);
        }
        m_LandCoro = null;
        if (m_SpawnedEffect
            && RecycleEffectByAct
            && MainLevelScene.EffectPool.IsSpawned(m_SpawnedEffect))
        {
            MainLevelScene.EffectPool.Despawn(m_SpawnedEffect);
            m_SpawnedEffect = null;
        }
        if (m_SpawnedInviBuff)
        {
            if (MyAvaOwner)
            {
                MyAvaOwner.RemoveBuffByIns(m_SpawnedInviBuff, 
                    Buff.TypeOfEnding.NaturalEnding);
                m_SpawnedInviBuff = null;
            }
            else
            {
                MainLevelScene.Instance.BuffPool.Despawn(m_SpawnedInviBuff.transform);
                m_SpawnedInviBuff = null;
            }
        }

        if (m_SpawnedEnterSE)
        {
            m_SpawnedEnterSE.StopAndDespawnSFX();
            m_SpawnedEnterSE = null;
        }

        




        base.SuspendAction();
    }


    protected IEnumerator StartLand()
    {
        // A negative DelyAfterStartLeaveEffect skips the wait entirely.
        if (DelyAfterStartLeaveEffect >= 0)
        {
            yield return new WaitForSeconds(DelyAfterStartLeaveEffect);
        }
        
        // The enemy is invincible from here until the descent loop below ends.
        m_SpawnedInviBuff = 
            MyEnemy.SpawnAndAssignBuff<AbActEnterByLand>((BuffPrefabBase.Instance
                .InviBuff_OT.Asset as GameObject), this, SpecialStateBuff.TypeOfSpecialState.Invincible);
        MyEnemy.CheckBuffAndAdd(m_SpawnedInviBuff);
        
        
        
        // The distance is the full 3D distance from m_StartPos, so sideways movement also counts
        // toward MoveDistance. LandSpeed must be positive or the distance never grows.
        m_CurDis = Vector3.Distance(m_StartPos, MyEnemy.transform.position);
        while (m_CurDis < MoveDistance)
        {
            m_CurDis = Vector3.Distance(m_StartPos, MyEnemy.transform.position);
            // Alpha ramps linearly over the first QuitFadDistance. Example: QuitFadDistance = 2
            // and m_CurDis = 0.5 give alpha 0.25; past 2, alpha is set to 1 once.
            if (m_CurDis <= QuitFadDistance)
            {
                for (int i = 0; i < FadEffectSpriteList.Count; i++)
                {
                    FadEffectSpriteList[i].color = new Color(FadEffectSpriteList[i].color.r,
                        FadEffectSpriteList[i].color.g, FadEffectSpriteList[i].color.b,
                        Mathf.Lerp(0, 1, m_CurDis / QuitFadDistance));
                }
            }
            else
            {
                if (!m_FullFadThisTime)
                {
                    m_FullFadThisTime = true;
                    for (int i = 0; i < FadEffectSpriteList.Count; i++)
                    {
                        FadEffectSpriteList[i].color = new Color(FadEffectSpriteList[i].color.r,
                            FadEffectSpriteList[i].color.g, FadEffectSpriteList[i].color.b,
                            1);
                    }
                } 
            }

            // From StartEnterSortDistance on, the enemy rejoins automatic sorting, replacing
            // SortOrderInDef.
            if (m_CurDis >= StartEnterSortDistance)
            {
                MyEnemy.ToggleRenderSort(true);
            }
            
            // The distance is read before this frame's move, so the loop stops at the start of the
            // frame after the enemy passes MoveDistance.
            if (m_CurDis >= MoveDistance)
            {
                break;
            }
            // The enemy moves down by LandSpeed * deltaTime and the shadow moves up by the same
            // amount. MainShadow is used here without a null check, so it must be assigned.
            _offsetThisTime = -LandSpeed * Time.deltaTime;
            MyEnemy.transform.position += new Vector3(0, _offsetThisTime, 0);
            MainShadow.localPosition -= new Vector3(0, _offsetThisTime, 0);
            // The shadow grows with progress. Example: MoveDistance = 4 and m_CurDis = 1 give a
            // quarter of FinalShadowScale.
            MainShadow.localScale = Vector3.Lerp(Vector3.zero, FinalShadowScale, m_CurDis / MoveDistance);
            yield return null;
        }

        if (m_SpawnedInviBuff)
        {
            MyEnemy.RemoveBuffByIns(m_SpawnedInviBuff, Buff.TypeOfEnding.NaturalEnding);
            m_SpawnedInviBuff = null;
        }
        // Snaps to the exact landing height, removing any overshoot from the last step, and sets z
        // to 0.
        MyEnemy.transform.position = new Vector3(MyEnemy.transform.position.x, m_StartPos.y - MoveDistance, 0);
        for (int i = 0; i < FadEffectSpriteList.Count; i++)
        {
            FadEffectSpriteList[i].color = new Color(FadEffectSpriteList[i].color.r,
                FadEffectSpriteList[i].color.g, FadEffectSpriteList[i].color.b,
                1);
        }

        if (MyEnemy.IfHasMyHPBar
            && MyEnemy.MyHPBar
            && MyEnemy.MyHPBar.FollowAvaType
            == BehavAvaHPBar.TypeOfFollowAva.FollowAvaHeadHpBarPos)
        {
            MyEnemy.MyHPBar.SetHPBarVisible();
        }


        // Restores the navigation and collisions that ExecuteAction switched off.
        MyEnemy.MyAgent.enabled = true;
        MyEnemy.ToggleSelfLogicCollider(true);
        MyEnemy.ToggleSelfRigiCollider(true);
        MyEnemy.ToggleSelfBasePointCollider(true);
        if (m_SpawnedEffect 
            && RecycleEffectByAct 
            && MainLevelScene.EffectPool.IsSpawned(m_SpawnedEffect))
        {
            MainLevelScene.EffectPool.Despawn(m_SpawnedEffect);
            m_SpawnedEffect = null;
        }

        // Cleared so that a later ExecuteAction can start a new descent.
        m_LandCoro = null;

        // The follow-up action starts only when the descent finishes here; stopping the coroutine
        // through FailureAction or SuspendAction skips it.
        if (AbActOnEnterComplete)
        {
            AbActOnEnterComplete.ReadyToExeAction();
        }
    }
    
}

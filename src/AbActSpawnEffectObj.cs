/*
 * Spawns one visual effect from a prefab per execution, or one per searched target, then orients,
 * flips and may keep it synced. ExecuteAction first picks the spawn point from SpawnPosType, then
 * the direction from TowardType, and applies the owner-facing flip. It may then replace the
 * direction with the owner's aim and start a tracking coroutine. Last, it links render order,
 * position and direction syncing to the chosen transform. SpawnedEffect keeps the last spawned
 * effect, so subclasses can set it up after calling the base, and FailureAction and SuspendAction
 * can recycle it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixeye.Unity;

//在对应的物体身上生成 指定prefab的 视觉特效
//可保持跟随 或生成时朝向
public class AbActSpawnEffectObj : BasicAbAction
{
    //生成方式
    //1 直接在物体上的位置上生成
    //2 指定生成位置
    public enum TypeOfSpawnPos
    {
        //手动指定 在Ava主体上
        AtOwnerSpecificPos,

        //手动指定 生成的位置
        AtAssignedPos,

        //在Ava主体上 默认位置
        DefaultAtOwnerPos,

        //到（敌人）搜索目标物体 的位置生成 需依赖前置的搜索SearchAction
        SearchTargetPos
    }

    //生成的朝向，影响对应特效动画的Flip
    public enum TypeOfToward
    {
        //由主体瞄准方向决定
        DefaultByOwnerAim,

        //之前生成动画的代码大概都是在此方式
        ByCharacterToward,
        ByCharacterNegToward,
        //指定固定的向量
        ByAssignedVec,
        //一生成即瞄准之前behavAva搜索到的目标
        TowardBehavAvaTargetObj,
    }

    //特效在Ava上的生成位置
    public enum PosOnOwnerBody
    {
        AtCenter,
        AtTop,
        AtBottom
    }

    //特效 静态时的 上下左右翻转
    //特效的原始左右 固定朝右
    public enum TypeOfFlip
    {
        NoFlip,
        FlipX,
        FlipY,
    }

    [Header("生成特效")]

    [Tooltip("特效预制体")]
    public GameObject EffectObjPre;

    //保留引用 体现行为的输出内容
    //并非逻辑 纯类比的视觉效果
    [HideInInspector]
    public EffectAnimObj SpawnedEffect;

    [Tooltip("生成位置 决定方式")]
    public TypeOfSpawnPos SpawnPosType;

    /// <summary>
    /// Read only for SearchTargetPos, whose targets come from this earlier search act's
    /// TargetBehavAvaList.
    /// </summary>
    [Tooltip("")]
    public AbActChangeOwnerSearchedAvaSpecState RelSearchRes;

    [Tooltip("在主人身体位置")]
    public PosOnOwnerBody OwnerBodyPos;

    [Tooltip("指定的位置")]
    public Transform AssignedPos;

    /// <summary>
    /// Transform chosen in ExecuteAction; later used as the target for position and direction
    /// syncing.
    /// </summary>
    protected Transform DecidedSpawnTrans;

    [Tooltip("朝向方式")]
    public TypeOfToward TowardType;

    [Tooltip("指定的朝向")]
    public Vector3 AssignedTowardVec;

    protected Vector3 TowardVec;

    [Tooltip("渲染层级关系")]
    public TypeOfEffectRenderSort RenderSortType;

    [Tooltip("随主人面向的翻转方式")]
    public TypeOfFlip FlipTypeWithOwner;

    [Tooltip("生成时是否朝向主人瞄准方向")]
    public bool IfTowardOwnerAimVecOnSpawned;

    /// <summary>
    /// A value of zero or below makes TrackOwnerAimDir run until the act fails or is suspended; a
    /// positive value ends tracking after that many seconds.
    /// </summary>
    [Tooltip("持续修正朝向持续时长，-1则一直跟随直到行为终止")]
    public float KeepTrackTime = -1f;
    [Tooltip("是否持续朝向主任瞄准方向")]
    public bool KeepTrackAimDir;
    /// <summary>
    /// Seconds tracked so far, reset each time tracking starts.
    /// </summary>
    protected float m_KeepTrackTime;
    protected Coroutine m_CoroTrack;


    [Tooltip("是否与主人同步渲染层级")]
    public bool IfSyncWithOwner;

    [Tooltip("渲染同步方式")]
    public EffectAnimObj.TypeOfSyncWithObjSort RenderSyncType;

    [Tooltip("是否与生成点位同步位置")]
    public bool IfSyncPosWithSpawnTrans;

    [Tooltip("是否与生成点位同步朝向")]
    public bool IfSyncTowardWithSpawnTrans;

    [Tooltip("Act Failure时是否despawn特效")]
    public bool IfDespawnOnFailure;

    [Tooltip("是否按特效动画回收")]
    public bool IfDespawnWithEffectsAnim;

    protected override bool CheckSpecificExtraCond()
    {
        bool basicCondMet = true;

        if(EffectObjPre==null)
        {
            basicCondMet = false;
        }

        return basicCondMet;
    }

    protected override void ExecuteAction()
    {
    

        //生成特效 决定生成的点位

        int tempOwnerBodyType = 1;

        switch (SpawnPosType)
        {
            case TypeOfSpawnPos.AtOwnerSpecificPos:
                tempOwnerBodyType = 1;
                switch (OwnerBodyPos)
                {
                    case PosOnOwnerBody.AtCenter:
                        tempOwnerBodyType = 1;
                        DecidedSpawnTrans = MyAvaOwner.VEffectTrans_Center;
                        break;
                    case PosOnOwnerBody.AtTop:
                        tempOwnerBodyType = 0;
                        DecidedSpawnTrans = MyAvaOwner.VEffectTrans_Top;
                        break;
                    case PosOnOwnerBody.AtBottom:
                        tempOwnerBodyType = 2;
                        DecidedSpawnTrans = MyAvaOwner.VEffectTrans_Bottom;
                        break;

                }

                SpawnedEffect = SpawnEffectAttachtoAvaPos(EffectObjPre, MyAvaOwner,
                   tempOwnerBodyType, RenderSortType);

                break;

            case TypeOfSpawnPos.AtAssignedPos:

                DecidedSpawnTrans = AssignedPos;
                SpawnedEffect = SpawnEffectAtSpecPos(EffectObjPre, AssignedPos.position, RenderSortType);

                break;

            case TypeOfSpawnPos.DefaultAtOwnerPos:
                DecidedSpawnTrans = MyAvaOwner.transform;
                SpawnedEffect = SpawnEffectAtSpecPos(EffectObjPre, DecidedSpawnTrans.position, RenderSortType);
                break;

            case TypeOfSpawnPos.SearchTargetPos:

                // One effect is spawned per found target. SpawnedEffect and DecidedSpawnTrans end
                // up holding the last one, so the direction, flip and sync steps below apply only
                // to that effect. With an empty list nothing spawns and neither field is assigned
                // in this call.
                for (int i = 0; i < RelSearchRes.TargetBehavAvaList.Count; i++)
                {
                    tempOwnerBodyType = 0;
                    switch (OwnerBodyPos)
                    {
                        case PosOnOwnerBody.AtBottom:
                            tempOwnerBodyType = 2;
                            DecidedSpawnTrans = RelSearchRes.TargetBehavAvaList[i].VEffectTrans_Bottom;

                            break;
                        case PosOnOwnerBody.AtCenter:
                            tempOwnerBodyType = 1;
                            DecidedSpawnTrans = RelSearchRes.TargetBehavAvaList[i].VEffectTrans_Center;
                            break;
                        case PosOnOwnerBody.AtTop:
                            tempOwnerBodyType = 0;
                            DecidedSpawnTrans = RelSearchRes.TargetBehavAvaList[i].VEffectTrans_Top;

                            break;

                    }

                    SpawnedEffect = SpawnEffectAttachtoAvaPos(EffectObjPre, RelSearchRes.TargetBehavAvaList[i],
                        tempOwnerBodyType, RenderSortType);
                }
                break;
        }

        //生成特效 决定朝向及翻转方式
        switch (TowardType)
        {
            // Player, enemy and automata are checked in turn, and a later match overwrites an
            // earlier one. If none is present, TowardVec keeps its value from the previous
            // execution.
            case TypeOfToward.DefaultByOwnerAim:
                if (MyPlayer)
                {
                    TowardVec = MyPlayer.WeaponAimDir;
                }
                if (MyEnemy)
                {
                    TowardVec = MyEnemy.CurAimVec;
                }
                if (MyAutomata)
                {
                    TowardVec = MyAutomata.CurAimVec;
                }
                break;

            // Facing right gives Vector3.right and facing left Vector3.left; the Neg variant below
            // swaps them.
            case TypeOfToward.ByCharacterToward:

                switch (MyAvaOwner.CharaToward)
                {
                    case BasicAvatar.CharacterToward.Right:
                        TowardVec = Vector3.right;
                        break;
                    case BasicAvatar.CharacterToward.Left:
                        TowardVec = Vector3.left;
                        break;
                }

                break;

            case TypeOfToward.ByCharacterNegToward:

                switch (MyAvaOwner.CharaToward)
                {
                    case BasicAvatar.CharacterToward.Right:
                        TowardVec = Vector3.left;
                        break;
                    case BasicAvatar.CharacterToward.Left:
                        TowardVec = Vector3.right;
                        break;
                }

                break;

            case TypeOfToward.ByAssignedVec:
                TowardVec = AssignedTowardVec;
                break;

            case TypeOfToward.TowardBehavAvaTargetObj:

                // Points from the automata owner, or else the enemy owner, to its current target
                // as a unit vector. Without a target the direction defaults to right.
                if(MyAutomata&&MyAutomata.CurrentTarget)
                {
                    TowardVec =(MyAutomata.CurrentTarget.transform.position- 
                        MyAutomata.transform.position).normalized;
                }
                else if(MyEnemy&&MyEnemy.CurrentTarget)
                {
                    TowardVec = (MyEnemy.CurrentTarget.transform.position-
                        MyEnemy.transform.position).normalized;
                }
                else
                {
                    TowardVec = Vector3.right;
                }

                break;
        }

        // Unity's object truth test treats a destroyed effect like null. Returning here skips
        // orientation, flip, tracking and syncing.
        if(SpawnedEffect==false)
        {
            return;
        }

        SpawnedEffect.SetEffectToward(TowardVec);

        // The flip code passed is 1 for a right-facing owner and 2 for a left-facing one; NoFlip
        // leaves the effect as spawned.
        switch (FlipTypeWithOwner)
        {
            case TypeOfFlip.FlipX:
                switch (MyAvaOwner.CharaToward)
                {
                    case BasicAvatar.CharacterToward.Right:
                        SpawnedEffect.FlipOnXAxis(1);
                        break;
                    case BasicAvatar.CharacterToward.Left:
                        SpawnedEffect.FlipOnXAxis(2);
                        break;
                }
                break;
            case TypeOfFlip.FlipY:
                switch (MyAvaOwner.CharaToward)
                {
                    case BasicAvatar.CharacterToward.Right:
                        SpawnedEffect.FlipOnYAxis(1);
                        break;
                    case BasicAvatar.CharacterToward.Left:
                        SpawnedEffect.FlipOnYAxis(2);
                        break;
                }
                break;

            case TypeOfFlip.NoFlip:
                break;
        }
        // Replaces the direction set above with the owner's live aim. When both a player and an
        // enemy are present, the enemy aim is applied last. Automata owners are not consulted
        // here.
        if (IfTowardOwnerAimVecOnSpawned)
        {
            if (MyPlayer)
            {
                SpawnedEffect.SetEffectToward(MyPlayer.WeaponAimDir);
            }
            if (MyEnemy)
            {
                SpawnedEffect.SetEffectToward(MyEnemy.CurAimVec);
            }

            // Tracking starts only inside this branch. Any running tracker is stopped and its
            // timer reset before a new one starts.
            if (KeepTrackAimDir)
            {
                if (m_CoroTrack != null)
                {
                    StopCoroutine(m_CoroTrack);
                }
                m_KeepTrackTime = 0f;
                m_CoroTrack = StartCoroutine(TrackOwnerAimDir());
            }
        }

        //附加的渲染同步
        if (IfSyncWithOwner)
        {
            SpawnedEffect.SyncRenderSortWithAnObj( 
                    MyAvaOwner,
                    RenderSyncType);
        }
        // DecidedSpawnTrans is the chosen spawn transform, so for AtAssignedPos the effect follows
        // AssignedPos, and for DefaultAtOwnerPos it follows the owner's root transform.
        if (IfSyncPosWithSpawnTrans)
        {
            SpawnedEffect.StarttoFollowTrans(DecidedSpawnTrans);
        }
        if (IfSyncTowardWithSpawnTrans)
        {
            SpawnedEffect.StartToSyncTowardWithTrans(DecidedSpawnTrans);
        }
    }

    /// <summary>
    /// Yields first, so the first update happens on the next frame. Unlike the spawn-time override,
    /// a player owner takes precedence over an enemy here. With KeepTrackTime 0.5 at 60 frames per
    /// second, the timer reaches 0.5 after about 30 frames and the loop ends.
    /// </summary>
    protected IEnumerator TrackOwnerAimDir()
    {
        while (true)
        {
            yield return null;

            if (MyPlayer)
            {
                SpawnedEffect.SetEffectToward(MyPlayer.WeaponAimDir);
            }
            else if (MyEnemy)
            {
                SpawnedEffect.SetEffectToward(MyEnemy.CurAimVec);
            }

            if (KeepTrackTime > 0)
            {
                m_KeepTrackTime += Time.deltaTime;
                if (m_KeepTrackTime >= KeepTrackTime)
                {
                    break;
                }
            }
        }

        // Clearing the handle lets a later stop check see that no tracker is running.
        m_CoroTrack = null;
        yield break;
    }

    //以及关闭effectObj的一些行为或数据等
    public override void FailureAction()
    {
        // With IfDespawnOnFailure off, the effect stays in place and only aim tracking stops.
        // Otherwise the effect is recycled through its animation or removed at once, and the
        // reference is cleared so a repeated call does nothing.
        if(IfDespawnOnFailure)
        {
            if (SpawnedEffect)
            {
                if(IfDespawnWithEffectsAnim)
                {
                    SpawnedEffect.TriggerRecycleOutside();
                }
                else
                {
                    SpawnedEffect.DisappearSelf();
                }
                SpawnedEffect = null;
            }
            
        }
       

        if (m_CoroTrack != null)
        {
            StopCoroutine(m_CoroTrack);
            m_CoroTrack = null;
        }
    }

    //以及关闭effectObj的一些行为或数据等
    public override void SuspendAction()
    {
        // Same steps as FailureAction, controlled by the same IfDespawnOnFailure flag.
        if (IfDespawnOnFailure)
        {
            if (SpawnedEffect)
            {
                if (IfDespawnWithEffectsAnim)
                {
                    SpawnedEffect.TriggerRecycleOutside();
                }
                else
                {
                    SpawnedEffect.DisappearSelf();
                }
                SpawnedEffect = null;
            }

        }

        if (m_CoroTrack != null)
        {
            StopCoroutine(m_CoroTrack);
            m_CoroTrack = null;
        }
    }
}

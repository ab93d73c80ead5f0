/*
 * Drone body part whose health, attack mode and working flag come from its owning Dominator rather
 * than from ordinary damage alone. UpdateHPStateByDominator copies the struct and shield values,
 * picks the broken or normal state and refreshes the HP bar. CanWorking and DmgByThisTurn live in
 * the behaviour tree, so the tree and this class read and write the same values. Death does not
 * run the base death: it credits the Dominator's hit-down tally, breaks and suspends the drone,
 * and RealDeath runs the base death. Recycling notifies the room and the Dominator, spawns a
 * portal effect and plays an exit animation 0.25 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

public class DominatorUAV : BossBodyPartEnemy, IIndexAnimPlayer
{
    public enum ATK_TYPE
    {
        /// <summary>
        /// Values start at 1 so CheckSpecificStateByIndex can compare a state index with them
        /// directly.
        /// </summary>
        MODE04 = 1,
        MODE05 = 2
    }

    [Tooltip("无人机回收传送门效果")]
    public GameObject RecycleEffect;

    [Tooltip("")]
    public Animator[] AdditAnimList;

    [HideInInspector]
    public Dominator RelDominator;

    [Tooltip("")]
    public AbActTriggerExeOrFailActByPosCheck[] PosCheckAct;

    [Tooltip("")]
    public AbActMoveToTargetSideByPlayerPos MoveAct;

    public IIndexAnimPlayer IPlayer;
    /// <summary>
    /// InitAvatar fills this with the extra animators' custom renderers, so every flash and overlay
    /// effect below also reaches them.
    /// </summary>
    protected List<SpriteCustomRender> m_CustomSpriteRenderList = new List<SpriteCustomRender>();
    protected ATK_TYPE m_AtkType = ATK_TYPE.MODE04;

    private SpriteCustomRender _spriteCustomRender;
    private EffectAnimObj _effectAnimObj;

    public bool CanWorking
    {
        // Backed by the behaviour tree variable of the same name and read through a SharedBool
        // cast, so the tree sees each change made here.
        get => ((SharedBool)MyBT.GetVariable("CanWorking")).Value;
        set => MyBT.SetVariableValue("CanWorking", value);
    }

    public bool DmgByThisTurn
    {
        get => ((SharedBool)MyBT.GetVariable("DmgByThisTurn")).Value;
        set => MyBT.SetVariableValue("DmgByThisTurn", value);
    }

    /// <summary>
    /// Gives every position-check action the same recycle target transform.
    /// </summary>
    public void SetPosCheckTarget(Transform targetPos)
    {
        for (var index = 0; index < PosCheckAct.Length; index++)
            PosCheckAct[index].RecyclePosTran = targetPos;
    }

    protected override void OnSpawned()
    {
        base.OnSpawned();
        // Cleared on each spawn, so a pooled drone that is reused starts without the
        // damaged-this-turn mark.
        DmgByThisTurn = false;
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Also stops a pending DelyRecycle when the drone returns to the pool.
        StopAllCoroutines();
    }

    public override void InitAvatar()
    {
        base.InitAvatar();
        for (var index = 0; index < AdditAnimList.Length; index++)
        {
            // Animators without a SpriteCustomRender are skipped, and each one that has an
            // EnemyAnimEvent is bound to this drone.
            _spriteCustomRender = AdditAnimList[index].GetComponent<SpriteCustomRender>();
            if (_spriteCustomRender != null) m_CustomSpriteRenderList.Add(_spriteCustomRender);
            var enemyAnimEvent = AdditAnimList[index].GetComponent<EnemyAnimEvent>();
            if (enemyAnimEvent) enemyAnimEvent.Init(this);
        }
    }

    public override void ColorFlashOnHited()
    {
        base.ColorFlashOnHited();
        // Only these two body structures flash the base sprite here; any other value gets just the
        // base call and the extra renderers.
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StartFlashColorByHitted();
                IndieWeaponObj.FlashWhenHitted();
                break;

            case StructOfBody.Whole:
                BaseSpriteCR.Z_StartFlashColorByHitted();
                break;
        }

        for (var index = 0; index < m_CustomSpriteRenderList.Count; index++)
            m_CustomSpriteRenderList[index].Z_StartFlashColorByHitted();
    }

    public override void CancleColorFlashOnHited()
    {
        base.CancleColorFlashOnHited();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StopFlashHittedColor();
                IndieWeaponObj.StopHittedFlash();
                break;

            case StructOfBody.Whole:
                BaseSpriteCR.Z_StopFlashHittedColor();
                break;
        }

        for (var index = 0; index < m_CustomSpriteRenderList.Count; index++)
            m_CustomSpriteRenderList[index].Z_StopFlashHittedColor();
    }

    public override void EnableShutDownVisionEffect()
    {
        base.EnableShutDownVisionEffect();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StartContinueShutDownFlash();
                IndieWeaponObj.ToggleShutDownEffect(true);
                break;

            case StructOfBody.Whole:
                BaseSpriteCR.Z_StartContinueShutDownFlash();
                break;
        }

        for (var index = 0; index < m_CustomSpriteRenderList.Count; index++)
            m_CustomSpriteRenderList[index].Z_StartContinueShutDownFlash();
        // With limited-behaviour animation, the exit flag is cleared first and the shutdown state
        // restarts from time 0 on layer 0, so a repeated shutdown replays from the start.
        if (IfHasBehavLimAnim)
        {
            MyAnim.SetBool(ExitShutDownBoolName, false);
            MyAnim.Play(ShutDownStateName, 0, 0f);
        }
    }

    public override void DisableShutDownVisionEffect()
    {
        base.DisableShutDownVisionEffect();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StopShutDownFlash();
                IndieWeaponObj.ToggleShutDownEffect(false);
                break;

            case StructOfBody.Whole:
                BaseSpriteCR.Z_StopShutDownFlash();
                break;
        }

        for (var index = 0; index < m_CustomSpriteRenderList.Count; index++)
            m_CustomSpriteRenderList[index].Z_StopShutDownFlash();
        // The exit flag is set only while the shutdown state is current, so the animator leaves
        // that state through its own transition.
        if (MyAnimInfo.IsName(ShutDownStateName)) MyAnim.SetBool(ExitShutDownBoolName, true);
    }

    public override void EnableUnstoppableVisionEffect()
    {
        base.EnableUnstoppableVisionEffect();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StartUnstoppableOLFlash();
                IndieWeaponObj.ToggleUnstoppableEffect(true);
                break;

            case StructOfBody.Whole:
                BaseSpriteCR.Z_StartUnstoppableOLFlash();
                break;
        }

        for (var index = 0; index < m_CustomSpriteRenderList.Count; index++)
            m_CustomSpriteRenderList[index].Z_StartUnstoppableOLFlash();
    }

    public override void DisableUnstoppableVisionEffect()
    {
        base.DisableUnstoppableVisionEffect();
        switch (BodyStruct)
        {
            case StructOfBody.WithIndieWeapon:
                BaseSpriteCR.Z_StopUnstoppableOLFlash();
                IndieWeaponObj.ToggleUnstoppableEffect(false);
                break;

            case StructOfBody.Whole:
                BaseSpriteCR.Z_StopUnstoppableOLFlash();
                break;
        }

        for (var index = 0; index < m_CustomSpriteRenderList.Count; index++)
            m_CustomSpriteRenderList[index].Z_StopUnstoppableOLFlash();
    }


    public void UpdateHPStateByDominator(int structValue, int shieldValue, ATK_TYPE atkType)
    {
        // Example: structValue 0 leads to the broken state, with the collider off and the HP bar
        // released; structValue 5 with MODE05 sets CanWorking true and Broken false.
        StructValue = structValue;
        ShieldValue = shieldValue;
        m_AtkType = atkType;
        if (structValue <= 0)
            EnterBrokenState();
        else
            EnterNormalState(atkType);
        CalculateHPRate();
        // After EnterBrokenState the bar reference is null, so a broken update skips the bar.
        if (MyHPBar)
        {
            MyHPBar.UpdateStructBarWithoutAnim(m_curStructVRate);
            MyHPBar.UpdateShieldBarWithoutAnim(m_curShieldVRate);
        }
    }

    public override bool CheckSpecificStateByIndex(int index)
    {
        // Example: MODE04 matches index 1 and MODE05 matches index 2; every other index returns
        // false.
        if (index == (int)m_AtkType) return true;
        return false;
    }

    protected void EnterNormalState(ATK_TYPE atkType)
    {
        m_AtkType = atkType;
        CanWorking = true;
        MyAnim.SetBool("Broken", false);
    }

    protected void EnterBrokenState()
    {
        MyAnim.SetBool("Broken", true);
        CanWorking = false;
        if (IfHasMyHPBar && MyHPBar)
        {
            // The bar is scaled to 0.02 on each axis before it is handed back, and the reference
            // is then dropped so later updates skip it.
            MyHPBar.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
            BattleInfoShowMng.BIMInstance.DespawnEnemyHpBar(this);
            MyHPBar = null;
        }

        ToggleSelfLogicCollider(false);
    }

    /// <summary>
    /// Returns this drone to its spawn pool with no further cleanup.
    /// </summary>
    public void AnimEventDespawn()
    {
        MySpawnPool.Despawn(transform);
    }

    public override void RecycleByRecycleAction(bool directDespawn = true)
    {
        // The drone is marked dead and inactive first, then detached from its room, room actions
        // and abilities before the delayed exit animation.
        AvatarTotalState = TotalStateOfAvatar.Dead;
        BehavAvaWorkState = WorkStateOfBehavAva.Inactive;
        DespawnHPBarNSuspendAllBeh();
        if (RelativeDungRoom)
        {
            RelativeDungRoom.OnMyEnemyDie(this);
            RemoveRoomRelation();
            RemoveRoomActRelation();
            RemoveAbActRelation();
        }

        for (var index = 0; index < MyAbilityList.Count; index++)
            if (MyAbilityList[index])
                MyAbilityList[index].OnMyEnemyDie();
        ToggleSelfLogicCollider(false);
        ToggleRenderSort(false);
        StartCoroutine(DelyRecycle());
        RelDominator.UpdateEnemyDataBeforeRecycle(this);
        // Looks up a loaded effect by the prefab's name and falls back to the assigned prefab when
        // none is found; the spawned effect is placed at the drone's position with sort order -7.
        var recycleEffect = EffectLoader.GetEffectObj(RecycleEffect.name);
        recycleEffect = recycleEffect ? recycleEffect : RecycleEffect;
        _effectAnimObj = MainLevelScene.EffectPool.Spawn(recycleEffect).GetComponent<EffectAnimObj>();
        _effectAnimObj.transform.position = transform.position;
        _effectAnimObj.AssignSpriteRenderSort(-7);
    }

    protected IEnumerator DelyRecycle()
    {
        yield return new WaitForSeconds(0.25f);
        // A working drone plays ExitNormal and a broken one plays ExitDamage, according to the
        // tree flag read at this moment.
        if (CanWorking)
            MyAnim.Play("ExitNormal");
        else
            MyAnim.Play("ExitDamage");
        if (RelativeDungRoom)
        {
            RelativeDungRoom.OnMyEnemyDie(this);
            RemoveRoomRelation();
            RemoveRoomActRelation();
            RemoveAbActRelation();
        }

        for (var index = 0; index < MyAbilityList.Count; index++)
            if (MyAbilityList[index])
                MyAbilityList[index].OnMyEnemyDie();
    }

    public override void Death()
    {
        // CanWorking is read before EnterBrokenState clears it, so the Dominator is credited only
        // when a working drone dies: either 0.25 is added to its hit-down value or one hit-down
        // count is added.
        if (CanWorking)
        {
            if (RelDominator.DireAddHitDownValue)
                RelDominator.IncreaseHitDownValue(0.25f);
            else
                RelDominator.AddHitDownCount();
        }

        EnterBrokenState();
        // base.Death is not called here, so the drone remains as a broken part; RealDeath runs the
        // base death.
        DmgByThisTurn = true;
        DespawnHPBarNSuspendAllBeh();
    }

    public void RealDeath()
    {
        base.Death();
    }


    public override void SuspendAllBehaviour()
    {
        base.SuspendAllBehaviour();
    }

    protected void DespawnHPBarNSuspendAllBeh()
    {
        if (IfHasMyHPBar && MyHPBar)
        {
            MyHPBar.transform.localScale = new Vector3(0.02f, 0.02f, 0.02f);
            BattleInfoShowMng.BIMInstance.DespawnEnemyHpBar(this);
            MyHPBar = null;
        }

        BattleInfoShowMng.BIMInstance.DespawnEnemyPosTip(this);
        SuspendAllBehaviour();
    }

    void IIndexAnimPlayer.PlayTargetAnim(int controllerIndex, string clipName)
    {
        AdditAnimList[controllerIndex].Play(clipName);
    }

    AnimatorStateInfo IIndexAnimPlayer.GetCurrentAnimatorStateInfo(int index, int layerIndex)
    {
        return AdditAnimList[index].GetCurrentAnimatorStateInfo(0);
    }
}

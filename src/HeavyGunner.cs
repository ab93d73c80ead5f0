/*
 * Multi-part boss whose weapon parts each have their own Animator; these are driven by index
 * through IIndexAnimPlayer and flash together with the body. A three-step state (before phase 1,
 * phase 1, phase 2) advances by state index. Each advance starts a timed coroutine that fires the
 * phase bullet action, and phase 2 also applies an invincibility buff and its effect and later
 * ends them. States only advance in order, and despawning resets the state and stops any pending
 * phase coroutine. Part sprites sit just above the body through three sort lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeavyGunner : BasicBoss, IIndexAnimPlayer
{
    public enum BOSS_STATE
    {
        BEFORE_PHASE1,
        PHASE1,
        PHASE2
    }

    public enum PART_FIRE_FUNCTION
    {
        NORMAL,
        MAX_POWER
    }

    [Tooltip("移动粒子效果根节点")]
    public GameObject JetPartRoot;

    [Header("多武器控制相关")] [Tooltip("其他武器组件")] public List<Animator> WPartAnimList = new List<Animator>();

    [Tooltip("排序补正1队列")] public List<SpriteRenderer> Sort1UpList = new List<SpriteRenderer>();

    [Tooltip("排序补正2队列")] public List<SpriteRenderer> Sort2UpList = new List<SpriteRenderer>();

    [Tooltip("排序补正3队列")] public List<SpriteRenderer> Sort3UpList = new List<SpriteRenderer>();

    [Tooltip("主体进入击倒状态时武器组件状态")] public string PartHitDownAnimName = "HitDown";

    [Tooltip("")] public BasicAbAction ActEnterPhaseBullet;

    [Tooltip("")] public BasicAbAction ActInviBuff;

    [SerializeField] [Tooltip("")] private BasicAbAction m_AddInviBuffVFX;
    /// <summary>
    /// CheckSpecificStateByIndex compares this with the index minus one: BEFORE_PHASE1 is 0, PHASE1
    /// is 1 and PHASE2 is 2.
    /// </summary>
    protected BOSS_STATE m_BossState = BOSS_STATE.BEFORE_PHASE1;
    protected List<SpriteCustomRender> m_CustomSpriteRenderList = new List<SpriteCustomRender>();

    /// <summary>
    /// Non-null while a phase entry sequence runs; the coroutine clears it at its end, and
    /// OnDespawned clears it as well.
    /// </summary>
    protected Coroutine m_Phase1EnterCoro;
    protected Coroutine m_Phase2EnterCoro;

    private int _partOrderInLayer;

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Reset so a reused pooled boss starts again from before phase 1; the coroutines are
        // stopped so no bullets or buff changes fire after despawn.
        m_BossState = BOSS_STATE.BEFORE_PHASE1;
        if (m_Phase1EnterCoro != null)
        {
            StopCoroutine(m_Phase1EnterCoro);
            m_Phase1EnterCoro = null;
        }

        if (m_Phase2EnterCoro != null)
        {
            StopCoroutine(m_Phase2EnterCoro);
            m_Phase2EnterCoro = null;
        }
    }

    public override void InitAvatar()
    {
        base.InitAvatar();
        // The player must already be in a room at init; the tree receives that room's transform as
        // its centre.
        MyBT.SetVariableValue("RoomCenter", MainLevelScene.PlayerSc.RelativeDungRoom.transform);
        for (var index = 0; index < WPartAnimList.Count; index++)
        {
            // Each weapon part Animator must carry an EnemyAnimEvent, because the GetComponent
            // result is used without a check.
            m_CustomSpriteRenderList.Add(WPartAnimList[index].GetComponent<SpriteCustomRender>());
            WPartAnimList[index].GetComponent<EnemyAnimEvent>().Init(this);
        }

        JetPartRoot.SetActive(true);
    }

    protected IEnumerator EnterPhase1()
    {
        // Fires the phase bullet action three times, 0.3 s apart, at about 0.3, 0.6 and 0.9 s
        // after entry.
        yield return new WaitForSeconds(0.3f);
        ActEnterPhaseBullet.ReadyToExeAction();
        yield return new WaitForSeconds(0.3f);
        ActEnterPhaseBullet.ReadyToExeAction();
        yield return new WaitForSeconds(0.3f);
        ActEnterPhaseBullet.ReadyToExeAction();
        m_Phase1EnterCoro = null;
    }

    protected IEnumerator EnterPhase2()
    {
        // Timeline: the buff and its effect start at 0 s, bullets fire at 0.3 s and 1.3 s, and
        // FailureAction ends the buff and effect at 10.6 s (0.3 + 1 + 9.3).
        ActInviBuff.ReadyToExeAction();
        m_AddInviBuffVFX.ReadyToExeAction();
        yield return new WaitForSeconds(0.3f);
        ActEnterPhaseBullet.ReadyToExeAction();
        yield return new WaitForSeconds(1f);
        ActEnterPhaseBullet.ReadyToExeAction();
        yield return new WaitForSeconds(9.3f);
        ActInviBuff.FailureAction();
        m_AddInviBuffVFX.FailureAction();
        m_Phase2EnterCoro = null;
    }

    void IIndexAnimPlayer.PlayTargetAnim(int controllerIndex, string clipName)
    {
        // An index past the end of the list is ignored rather than thrown on; the clip plays on
        // layer 0.
        if (WPartAnimList.Count > controllerIndex) WPartAnimList[controllerIndex].Play(clipName, 0);
    }

    AnimatorStateInfo IIndexAnimPlayer.GetCurrentAnimatorStateInfo(int index, int layerIndex)
    {
        return WPartAnimList[index].GetCurrentAnimatorStateInfo(layerIndex);
    }

    public override void OnEnterDeath()
    {
        base.OnEnterDeath();
        // On entering death, every weapon part plays the hit-down clip and the jet particles are
        // hidden.
        for (var index = 0; index < WPartAnimList.Count; index++)
            WPartAnimList[index].Play(PartHitDownAnimName);
        JetPartRoot.SetActive(false);
    }

    public override void UpdateSpriteRenderSort(int orderinlayer)
    {
        base.UpdateSpriteRenderSort(orderinlayer);
        // Example: body order 10 sets Sort1UpList to 11, Sort2UpList to 12 and Sort3UpList to 13,
        // keeping the parts stacked over the body.
        _partOrderInLayer = orderinlayer + 1;
        for (var index = 0; index < Sort1UpList.Count; index++)
            Sort1UpList[index].sortingOrder = _partOrderInLayer;
        _partOrderInLayer++;
        for (var index = 0; index < Sort2UpList.Count; index++)
            Sort2UpList[index].sortingOrder = _partOrderInLayer;
        _partOrderInLayer++;
        for (var index = 0; index < Sort3UpList.Count; index++)
            Sort3UpList[index].sortingOrder = _partOrderInLayer;
    }

    public override void ColorFlashOnHited()
    {
        base.ColorFlashOnHited();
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
        // The exit flag is cleared before the shutdown state restarts from time 0, so a repeated
        // shutdown replays from the start.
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
        // The exit flag is set only while the shutdown state is current, so the animator leaves it
        // through its own transition.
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

    public override void ChangeCurSpecStateByIndex(int index)
    {
        switch (index)
        {
            // Index 1 resets to before phase 1 but does not stop an entry coroutine that is
            // already running.
            case 1:
                m_BossState = BOSS_STATE.BEFORE_PHASE1;
                break;

            case 2:
                // Index 2 only advances from before phase 1 and index 3 only from phase 1, so
                // phases cannot be skipped or entered twice; repeated calls do nothing.
                if (m_BossState == BOSS_STATE.BEFORE_PHASE1)
                {
                    // Starts only if no entry coroutine is pending, which prevents a second copy
                    // after a reset by index 1.
                    if (m_Phase1EnterCoro == null) m_Phase1EnterCoro = StartCoroutine(EnterPhase1());
                    m_BossState = BOSS_STATE.PHASE1;
                }

                break;

            case 3:
                if (m_BossState == BOSS_STATE.PHASE1)
                {
                    if (m_Phase2EnterCoro == null) m_Phase2EnterCoro = StartCoroutine(EnterPhase2());
                    m_BossState = BOSS_STATE.PHASE2;
                }

                break;
        }
    }

    public override bool CheckSpecificStateByIndex(int index)
    {
        // Example: index 2 becomes 1 and matches PHASE1; index 0 becomes -1 and never matches.
        index -= 1;
        if ((int)m_BossState == index)
            return true;
        return false;
    }


    protected void OnAbEndCheck()
    {
    }
}

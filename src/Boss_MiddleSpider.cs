/*
 * Drives a spider boss enemy that coordinates its entry and recycling with its behaviour tree
 * through the shared TriggerEnter flag. Spawning raises that flag and hides the body: zero alpha,
 * a zero-scale shadow, and no place in the scene's sort list. Recycling pauses the tree, runs a
 * pre-recycle ability and despawns five seconds later. Only that recycle path sets a flag that
 * makes EnterDyingInLogic skip the small-spider spawn action an ordinary death fires.
 */
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

public class Boss_MiddleSpider : Enemy
{
    public enum CLIMB_STATE
    {
        ON_AIR,
        ON_LAND
    }

    [Header("")] [Tooltip("死亡前小蜘蛛生成行为")]
    public AbActSpawnEnemy SpawnActBeforeDeath;

    [Tooltip("回收前移动行为")] public EnemyAbility.BasicEnemyAbility ActBeforeRecycle;

    [Tooltip("")] public AbActEnterByLand EnterAct;

    protected CLIMB_STATE AirState = CLIMB_STATE.ON_AIR;
    /// <summary>
    /// Non-null while a delayed recycle is pending, so RecycleByRecycleAction ignores repeat calls
    /// until DelyRecycle clears it.
    /// </summary>
    protected Coroutine m_DelyReCoro;
    protected bool m_IsRecycleByAction;
    protected SharedBool m_TriggerEnter;

    protected override void OnSpawned()
    {
        base.OnSpawned();
        // Cached here because OnDespawned clears the same variable and relies on this call having
        // run first.
        m_TriggerEnter = (SharedBool)MyBT.GetVariable("TriggerEnter");
        m_TriggerEnter.Value = true;
        BaseSprite.color = new Color(BaseSprite.color.r, BaseSprite.color.g, BaseSprite.color.b, 0f);
        ShadowSprite.transform.localScale = Vector3.zero;
        MainLevelScene.Instance.RemoveFromRenderSortList(this);
        ToggleRenderSort(false);
        UpdateSpriteRenderSort(EnterAct.SortOrderInDef);
    }

    protected override void Start()
    {
        base.Start();
        ToggleRenderSort(false);
        UpdateSpriteRenderSort(EnterAct.SortOrderInDef);
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        m_TriggerEnter.Value = false;
    }

    public override void InitMyHpBar()
    {
        base.InitMyHpBar();
        if (IfHasMyHPBar && MyHPBar) MyHPBar.SetHPBarInvisible();
    }

    public void UpdateSpiderHP(int structValue, int shieldValue)
    {
        // Clears the recycle flag, so a later EnterDyingInLogic fires SpawnActBeforeDeath again.
        m_IsRecycleByAction = false;
    }

    public override void ChangeCurSpecStateByIndex(int index)
    {
        switch (index)
        {
            case 1:
                AirState = CLIMB_STATE.ON_AIR;
                break;

            case 2:
                AirState = CLIMB_STATE.ON_LAND;
                break;
        }
    }

    public override bool CheckSpecificStateByIndex(int index)
    {
        // Example: index 2 gives 1, which is ON_LAND; index 1 gives 0, which is ON_AIR; any other
        // index is false.
        if (index - 1 == (int)AirState) return true;
        return false;
    }

    public override void RecycleByRecycleAction(bool directDespawn = true)
    {
        if (m_DelyReCoro == null)
        {
            SuspendAllBehaviour();
            PauseMyBt();
            ActBeforeRecycle.ReadyToExeAbility();
            m_DelyReCoro = StartCoroutine(DelyRecycle());
        }
    }

    protected IEnumerator DelyRecycle()
    {
        yield return new WaitForSeconds(5f);
        // Set before EnterDyingInLogic so the spawn-before-death action is skipped on this recycle
        // path.
        m_IsRecycleByAction = true;
        SuspendAllBehaviour();
        DespawnAllBuff();
        EnterDyingInLogic();
        ToggleSelfLogicCollider(false);
        ToggleRenderSort(false);
        MySpawnPool.Despawn(transform);
        m_DelyReCoro = null;
    }

    public override void EnterDyingInLogic()
    {
        if (!m_IsRecycleByAction)
            SpawnActBeforeDeath.ReadyToExeAction();
        base.EnterDyingInLogic();
    }
}

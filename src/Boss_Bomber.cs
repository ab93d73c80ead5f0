/*
 * Drives a boss that alternates between a grounded and an airborne state and plays extra animators
 * by index. ChangeCurSpecStateByIndex moves and swaps its colliders, resorts its sprites, and
 * starts or stops a damage-projectile action. UpdateData has to run before Death, because it hands
 * over the floor objects that Death toggles, along with the spawn point and the movement bounds.
 */
using UnityEngine;

public class Boss_Bomber : BasicBoss, IIndexAnimPlayer
{
    /// <summary>
    /// The values are fixed at 1 and 2 because the state methods compare and switch on the raw int
    /// index. Changing them breaks CheckSpecificStateByIndex and the cases in
    /// ChangeCurSpecStateByIndex.
    /// </summary>
    protected enum FLOAT_STATE
    {
        ON_GROUND = 1,
        IN_THE_AIR = 2
    }

    [Header("")]
    [Tooltip("中心生成点位置")]
    public BasicAbAction BackToCenter;

    [Tooltip("模式1对应移动行为")]
    public AbActMoveToPlayerPos Mode1MoveAct;

    [Tooltip("追加动画组控制器")]
    public Animator[] ExAnimGroup;

    [Header("")]
    [Tooltip("浮空状态碰撞器位置")]
    public Transform InTheAirColliderPos;

    [Tooltip("落地状态碰撞器位置")]
    public Transform OnGroundColliderPos;

    [Tooltip("飞行状态下碰撞器大小")]
    public Collider FlyCollider;

    [Tooltip("着陆状态下碰撞器大小")]
    public Collider LandCollider;

    [Tooltip("伤害发射物生成行为")]
    public BasicAbAction AbLaunchDmgPro;

    [Header("")]
    [Tooltip("")]
    public AbActMoveToTargetTransform ToCenterAct;

    [Tooltip("")]
    public AbActMoveToPlayerPos[] MoveGroup;

    [HideInInspector]
    public GameObject NormalCenter;

    [HideInInspector]
    public GameObject DamageCenter;

    protected FLOAT_STATE m_FloatState = FLOAT_STATE.ON_GROUND;

    protected Transform m_BossSpawnPos;

    public override void InitAvatar()
    {
        base.InitAvatar();
        EnemyAnimEvent e;
        // Binds each extra animator's EnemyAnimEvent to this boss, so animation events on those
        // animators reach it. Animators without the component are skipped.
        for (int i = 0; i < ExAnimGroup.Length; i++)
        {
            e = ExAnimGroup[i].GetComponent<EnemyAnimEvent>();
            if (e)
                e.Init(this);
        }
    }

    public override bool CheckSpecificStateByIndex(int index)
    {
        // Returns true only when the index matches the current float state, for example 2 while
        // airborne. Any other index, including 0, gives false.
        if (index != (int)m_FloatState)
            return false;

        return true;
    }

    public override void ChangeCurSpecStateByIndex(int index)
    {
        base.ChangeCurSpecStateByIndex(index);
        // Indices other than 1 and 2 run only the base method and leave the colliders and the
        // float state unchanged.
        switch (index)
        {
            case 1:  //on ground state
                m_FloatState = FLOAT_STATE.ON_GROUND;
                // Moves the collider's parent, not the collider itself, to the ground anchor, so
                // every child of that parent follows.
                LogicCollider.transform.parent.position = OnGroundColliderPos.position;
                LandCollider.enabled = true;
                FlyCollider.enabled = false;
                ToggleRenderSort(true);
                AbLaunchDmgPro.FailureAction();
                break;
            case 2:
                m_FloatState = FLOAT_STATE.IN_THE_AIR;
                LogicCollider.transform.parent.position = InTheAirColliderPos.position;
                LandCollider.enabled = false;
                FlyCollider.enabled = true;
                ToggleRenderSort(false);
                // Sorting is toggled off before the explicit order of 480 is applied, and the
                // landing case turns the toggle back on.
                UpdateSpriteRenderSort(480);
                AbLaunchDmgPro.ReadyToExeAction();
                break;
        }
    }

    public void UpdateData(Transform bossSpawnPos, GameObject normalFloor, GameObject deadFloor, Transform leftTop, Transform rightBottom)
    {
        m_BossSpawnPos = bossSpawnPos;
        NormalCenter = normalFloor;
        DamageCenter = deadFloor;
        // The normal floor starts active and the damage floor hidden; Death reverses both.
        NormalCenter.SetActive(true);
        DamageCenter.SetActive(false);
        ToCenterAct.TargetTran = bossSpawnPos;
        // Every move action receives the same rectangle, running from leftTop to rightBottom.
        for (int i = 0; i < MoveGroup.Length; i++)
        {
            MoveGroup[i].UpdatePosInfor(leftTop, rightBottom);
        }
    }

    public override void Death()
    {
        base.Death();
        // Stops the projectile action here as well, because a boss that dies while airborne never
        // passes through the landing case that would stop it.
        AbLaunchDmgPro.FailureAction();
        NormalCenter.SetActive(false);
        DamageCenter.SetActive(true);
    }

    void IIndexAnimPlayer.PlayTargetAnim(int controllerIndex, string clipName)
    {
        // controllerIndex indexes ExAnimGroup directly, so an index outside the array throws
        // IndexOutOfRangeException.
        ExAnimGroup[controllerIndex].Play(clipName);
    }

    AnimatorStateInfo IIndexAnimPlayer.GetCurrentAnimatorStateInfo(int index, int layerIndex)
    {
        return ExAnimGroup[index].GetCurrentAnimatorStateInfo(layerIndex);
    }
}

/*
 * Saves the player from death. On execute it blocks player control, suspends behaviours, adds an
 * invincibility buff, drops the armor's struct to one, and spawns a reborn effect whose
 * RebornBracketAnimEvent is handed this action. The public callbacks then continue the sequence:
 * OnBracketLand fires the linked projectile action, CompleteHealing resets the weapon and runs the
 * heal action, and RecycleBracket returns control, removes the buff and marks the action finished.
 * Until RecycleBracket runs, the state stays Running.
 */
using UnityEngine;

public class AbActPlayerReborn : BasicAbAction
{
    [HeaderAttribute("玩家避免死亡并回复 行为")]
    [Tooltip("治疗Action")]
    public AbActGetHealed HealAction;

    protected float delayRecoverTime = 2f;
    protected float delayFinishTime = 1.5f;

    protected Buff InvBuff;

    [Tooltip("重生视觉特效prefab")]
    public GameObject RebornEffectPre;

    [Tooltip("关联的发射发射物附带行为")]
    public AbActLaunchSinglePro LaunchSingleProAct;

    protected override void CheckDirectCauseTriggerType()
    {
        base.CheckDirectCauseTriggerType();
        TriggerTypeActWillDirectCause = BasicPassiveAbility.TypeOfTriggerAction.OnOwnerGetHeal;
    }

    public override void TotalInitAbAction(BasicAbility ba)
    {
        base.TotalInitAbAction(ba);
        // The child heal and launch actions are initialised with this action's RelativePAb, not
        // with the ability passed in.
        if(HealAction)
        {
            HealAction.TotalInitAbAction(RelativePAb);
        }
        if(LaunchSingleProAct)
        {
            LaunchSingleProAct.TotalInitAbAction(RelativePAb);
        }
    }

    protected override bool CheckSpecificExtraCond()
    {
        // Runs only when this action is the main action of its passive ability.
        if(RelativePAb.MainAction != this)
        {
            return false;
        }
        return true;
    }

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        // Passing gameObject ties the permit change to this action; RecycleBracket releases it
        // with the same object.
        MyPlayer.TogglePlayerActionPermit(false, gameObject);
        MyPlayer.SuspendAllBehaviour();
        InvBuff = MyPlayer.SpawnAndAssignBuff(MyPlayer.GeneralInvincibleBuffPre, 
            MyPlayer, SpecialStateBuff.TypeOfSpecialState.Invincible);
        MyPlayer.CheckBuffAndAdd(InvBuff);
        MyPlayer.ArmorMode.LimitStructToOne();

        SpawnEffectAttachtoAvaPos(RebornEffectPre, MyAvaOwner, 1,
            BasicAbAction.TypeOfEffectRenderSort.CoverOwner);
        // m_SpawnedEffectAnim is the effect just spawned, and registering this action with its
        // sprite's component links it to the callbacks below.
        m_SpawnedEffectAnim.MySprite.GetComponent<RebornBracketAnimEvent>().AssignObj(this);

        AbActionState = StateOfAbAction.Running;
    }

    public void OnBracketLand()
    {
        LaunchSingleProAct.ReadyToExeAction();
    }

    public void CompleteHealing()
    {
        MyPlayer.CurrentWeapon.ForceToResetWeapon();
        HealAction.ReadyToExeAction();
    }

    public virtual void RecycleBracket()
    {
        // Detaches the effect from its parent before control and vulnerability are restored.
        m_SpawnedEffectAnim.transform.parent = null;
        MyPlayer.TogglePlayerActionPermit(true, gameObject);
        MyPlayer.RemoveBuffByIns(InvBuff, Buff.TypeOfEnding.NaturalEnding);
        AbActionState = StateOfAbAction.ReadyOrFinished;
    }

}

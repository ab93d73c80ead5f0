/*
 * Drives a separately animated sprite part that belongs to a body equipment. TheOriginalInit binds
 * the owner and takes components from the sprite's object. ReadyToWork then marks the part Idle
 * and caches the player and its engine. Work animations run through ExecuteWorkByAnim, which flags
 * the part Working and records the state name, until EndWorkAnim returns to an idle state.
 * BackToIdleAnim picks that idle state from SwitchAnimState, which the transform enter and exit
 * hooks set. Update caches the layer-0 animator state for the tag checks. LateUpdate keeps the
 * sprite drawn one order above its owner every frame.
 */
using UnityEngine;
using DG.Tweening;
using Pixeye.Unity;

public class IndependentPartComp : MonoBehaviour
{
    public BodyEquipment RelativeBE;
    protected Player RelativeP;

    [HideInInspector]
    public BasicEngine RelativeEngine;

    //工作状态
    public enum StateOfWork
    {
        Inactive,
        Idle,
        Working,
    }

    /// <summary>
    /// Inactive after unload; Idle after ReadyToWork, EndWorkAnim or a finished transform; Working
    /// during a work animation or while a transform is entered.
    /// </summary>
    public StateOfWork WorkState;
    
    [HideInInspector]
    public Vector3 CurTowardVec = Vector3.right;//角色面朝的方向单位向量


    [Tooltip("需控制的主体部分")]
    public GameObject MainPartObj;
    public Animator MyAnimator;
    [HideInInspector]
    public AnimatorStateInfo AnimInfo;
    public SpriteRenderer MySpriteRenderer;

    [HideInInspector]
    public SpriteCustomRender SpriteCR;

    [HideInInspector]
    public EquipIndePartAnimEvent EIndePartAnimEvent;

    //待机动画相关
    protected string IdleAnimSName = "Idle", SwithedIdleAnimSName = "SwitchedIdle", IdleAnimStateTag = "Idle";
    //变身动画相关
    protected string EnterTransAnimBoolName = "Transform";

    //动画状态
    public BasicBEActiveAb.StateOfSwitchAnim SwitchAnimState;//主动技能影响下的状态

    //开火有关动画名
    protected string FireBoolName = "Fire";
    protected string FireRateParaName = "FireSpdRate";

    //通过被玩家操作触发的{武器主动技能或主动散热}动画
    [Foldout("被玩家操作触发的 动画", true)]
    [Tooltip("玩家武器攻击操作触发的")]
    public string WorkAnimNameTriByWeaponAtk;
    [Foldout("被玩家操作触发的 动画", false)]
    [Tooltip("玩家主动散热操作触发的")]
    public string WorkAnimNameTriByDissHeat;


    [Tooltip("需要同步的挂点")]
    public Transform FixedPoint;//为实现循环播放变身动画后状态保持，这一般都在运动冻结状态下，播动画故需在进入循环前让playerAvatardater同步

    [HideInInspector]
    public string SNameOnWorkExecute;//记录执行时的动画名

    public virtual void TheOriginalInit(BodyEquipment be)
    {
        RelativeBE = be;

        // Draw one order above the owner's sprite, so an owner at order 5 puts this part at 6.
        UpdateRenderSort(RelativeBE.MySpriteRender.sortingOrder + 1);

        SpriteCR = MySpriteRenderer.gameObject.GetComponent<SpriteCustomRender>();

        EIndePartAnimEvent = MySpriteRenderer.gameObject.GetComponent<EquipIndePartAnimEvent>();
        EIndePartAnimEvent.InitAnimEvent(be);

        // The same ordering is applied again after the event setup, and LateUpdate repeats it each
        // frame.
        UpdateRenderSort(RelativeBE.MySpriteRender.sortingOrder + 1);
    }


    public virtual void SetLockedState() { }

    public virtual void ReadyToWork()
    {
        WorkState = StateOfWork.Idle;

        RelativeP = RelativeBE.RelativePlayer;
        // RelativeBE.RelativePlayer must already be assigned when this runs, because the engine is
        // read from that player.
        RelativeEngine = RelativeP.EngineMode;

        // Resets the fire-speed parameter to normal rate.
        MyAnimator.SetFloat(FireRateParaName, 1f);
    }

    public virtual void OnMyBEUnloaded()
    {
        WorkState = StateOfWork.Inactive;
    }

   

    public virtual void ToggleShow(bool toggle)
    {
        MainPartObj.SetActive(toggle);
    }

    protected virtual void Start()
    {
      
    }

    public virtual void OnFlipBody(BasicAvatar.CharacterToward toward)
    {
        // Any other facing value leaves CurTowardVec unchanged.
        switch (toward)
        {
            case BasicAvatar.CharacterToward.Right:
                CurTowardVec = Vector3.right;
                break;
            case BasicAvatar.CharacterToward.Left:
                CurTowardVec = Vector3.left;
                break;
        }
    }

    protected virtual void Update()
    {
        // A locked owner stops AnimInfo from refreshing, so the tag checks keep reading the last
        // cached state.
        if (RelativeBE.TotalState == Equipment.EquipmentState.Locked) { return; }


        if (MyAnimator.isActiveAndEnabled)
        {
            AnimInfo = MyAnimator.GetCurrentAnimatorStateInfo(0);
        }

    }

    protected virtual void LateUpdate()
    {
        UpdateRenderSort(RelativeBE.MySpriteRender.sortingOrder + 1);

    }

    public virtual void SyncWithFixedPoint()
    {
        // Copies the anchor's local position, not its world position.
        this.transform.localPosition = FixedPoint.localPosition;
    }


    public virtual void UpdateRenderSort(int index)
    {
        MySpriteRenderer.sortingOrder = index;
    }


    public bool CheckAnimIsInTag(string tagName)
    {
        // The result comes from AnimInfo cached in Update, so it reflects the state seen in the
        // last Update.
        if (!MyAnimator) { return false; }

        bool TagToggle = false;

        if (AnimInfo.IsTag(tagName))
        {
            TagToggle = true;
        }//检查是否是传入名字的动画

        return TagToggle;
    }

    public bool CheckAnimIsIdleTag()
    {
        return CheckAnimIsInTag(IdleAnimStateTag);
    }


    public virtual void PlayTargetStateAnim(string sName, float process)
    {
        if (MyAnimator == null) { return; }
        // An empty state name does nothing.
        if (sName == "") { return; }

        MyAnimator.Play(sName, 0, process);
    }

    public virtual void PlayTargetAnimBoolCondit(string bName, bool toggle)
    {
        if(MyAnimator == null){ return; }
        if (bName == "") { return; }

        MyAnimator.SetBool(bName, toggle);
    }

    public virtual void TriggerWorkAnimByWeaponAtk()
    {
        // A second trigger during a running work animation is ignored rather than restarting it.
        if (WorkState == StateOfWork.Working) { return; }

        ExecuteWorkByAnim(WorkAnimNameTriByWeaponAtk);
    }

    public virtual void TriggerWorkAnimByDissHeat()
    {
        if (WorkState == StateOfWork.Working) { return; }

        ExecuteWorkByAnim(WorkAnimNameTriByDissHeat);
    }


    public virtual void ExecuteWorkByAnim(string sName)
    {
        if (MyAnimator == null) { return; }

        EndWorkAnim();
        // The flag is set after EndWorkAnim, which only acts on Working and would otherwise switch
        // it straight back to Idle.
        WorkState = StateOfWork.Working;
        PlayTargetStateAnim(sName, 0f);

        // Records which state was started, so later code can tell which work animation is playing.
        SNameOnWorkExecute = sName;
    }

    protected void BackToIdleAnim()
    {
        switch (SwitchAnimState)
        {
            case BasicBEActiveAb.StateOfSwitchAnim.Origin:
                PlayTargetStateAnim(IdleAnimSName, 0f);
                break;
            case BasicBEActiveAb.StateOfSwitchAnim.SwitchedState:
                PlayTargetStateAnim(SwithedIdleAnimSName, 0f);
                break;
        }
    }

    public virtual void EndWorkAnim()
    {
        // Calls made when the part is not working do nothing, so the idle animation is not
        // restarted.
        if(WorkState != StateOfWork.Working) { return; }

        WorkState = StateOfWork.Idle;
        BackToIdleAnim();
        
    }


    //变身前后动画行为
    public virtual void OnEnterPositiveSwitchAnim()
    {
        // Being marked Working during the transform makes both work triggers ignore input until an
        // exit hook runs.
        WorkState = StateOfWork.Working;
        SwitchAnimState = BasicBEActiveAb.StateOfSwitchAnim.PositiveSwitch;

    }

    public virtual void OnExitPositiveSwitchAnim()
    {
        WorkState = StateOfWork.Idle;
        SwitchAnimState = BasicBEActiveAb.StateOfSwitchAnim.SwitchedState;
    }

    public virtual void OnEnterNegativeSwitchAnim()
    {
        WorkState = StateOfWork.Working;
        SwitchAnimState = BasicBEActiveAb.StateOfSwitchAnim.NegativeSwitch;
    }

    public virtual void OnExitNegativeSwitchAnim()
    {
        WorkState = StateOfWork.Idle;
        SwitchAnimState = BasicBEActiveAb.StateOfSwitchAnim.Origin;
    }


    protected void AssignMyBEAbIndieAnimSName(string sName)
    {
        // Does nothing when the owning equipment has no active ability.
        if(RelativeBE.MyActiveAbility)
        {
            RelativeBE.MyActiveAbility.ReplaceSkillIndiePAnimSName(sName);
        }
    }


    public virtual void TurnAlpha(float alpha, float time)
    {
        // Starts a DOTween fade of the sprite's alpha to the target over time seconds.
        MySpriteRenderer.DOFade(alpha, time);
    }
}

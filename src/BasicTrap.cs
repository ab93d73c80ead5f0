/*
 * Base trap that ties itself and its trap abilities to a dungeon room and runs a work cycle.
 * EnterWork enables the animator, runs the StartWorkingFunc hook and marks the trap active.
 * QuitWork optionally disables the animator, marks the trap inactive, ends every ability and runs
 * StopWorkingFunc. The trap also keeps a list of the avatars it currently affects, adding each one
 * once and dropping it when that avatar raises its despawn event. Subclasses fill in the empty
 * hooks and trigger handlers.
 */
using UnityEngine;
using System.Collections.Generic;

public class BasicTrap : BasicObj
{
    [Header("陷阱部分")]
    [Tooltip("房间一激活是否就进入工作")]
    public bool IfEnterWorkOnRoomActive=true;

    public bool HasAnim = true;
    public Animator MyAnimator;

    [Tooltip("陷阱技能")]
    public List<TrapAbility.BasicTrapAbility> TrapAbilitiesList = new List<TrapAbility.BasicTrapAbility>();

    public StateOfTrap TrapState;
    public TypeOfWorkTrigger WorkTriggerType;

    public List<BasicAvatar> EffectedAvaList = new List<BasicAvatar>();

    [Tooltip("停止工作后是否关掉Animator")]
    public bool IfCloseAnimatorOnExitWork=true;
    [Tooltip("是否需要目标对象是存活状态")]
    public bool IfNeedTargetAlive;
    [HideInInspector]
    public Projectile.BasicProjectile LaunchedProThisTime;
    #region 内嵌枚举
    public enum StateOfTrap
    {
        Inactived,
        Actived
    }
    public enum TypeOfWorkTrigger
    {
        Auto,
        TriggerOutside
    }
    #endregion
    /// <summary>
    /// Gives the room to a BasicBreakableTrap on the same object only if that trap has no room yet,
    /// and binds every ability to this trap. InitTrapData is called last so subclass setup can rely
    /// on the room being assigned.
    /// </summary>
    public override void AssignRelativeRoom(DungeonRoom room)
    {
        base.AssignRelativeRoom(room);
        BasicBreakableTrap tem = GetComponent<BasicBreakableTrap>();
        if (tem&&tem.RelativeDungRoom == null)
        {
            tem.RelativeDungRoom = room;
        }
        foreach(var item in TrapAbilitiesList)
        {
            item.AssignRelativeObj<BasicTrap>(this);
        }
        InitTrapData();
    }

    public virtual void InitTrapData()
    {

    }
    /// <summary>
    /// 切换动画器，抓取引用具体可在子类中实现
    /// </summary>
    /// <param name="toggle"></param>
    protected virtual void ToggleAnimator(bool toggle)
    {
        if (MyAnimator == null)
        {
            return;
        }
        MyAnimator.enabled = toggle;
    }
    /// <summary>
    /// 陷阱进入工作状态
    /// </summary>
    public void EnterWork()
    {
        this.ToggleAnimator(true);
        StartWorkingFunc();
        // The state is set after StartWorkingFunc, so the hook still sees the previous state.
        TrapState = StateOfTrap.Actived;
    }

    protected virtual void StartWorkingFunc()
    {

    }

    /// <summary>
    /// 开始影响指定角色
    /// </summary>
    /// <param name="ava"></param>
    public virtual void StartToEffect(BasicAvatar ava)
    {
        // Duplicates are ignored, which also keeps the despawn handler from being subscribed twice
        // for the same avatar.
        if (!EffectedAvaList.Contains(ava))
        {
            EffectedAvaList.Add(ava);
            ava.OnDespawnRR += StopEffecting;
        }
    }

    /// <summary>
    /// 停止影响角色
    /// </summary>
    /// <param name="ava"></param>
    public virtual void StopEffecting(BasicAvatar ava)
    {
        if (EffectedAvaList.Contains(ava))
        {
            EffectedAvaList.Remove(ava);
        }
    }

    /// <summary>
    /// 由外部直接开关某个陷阱
    /// </summary>
    /// <param name="toggle"></param>
    public virtual void ToggleTheTrap(bool toggle)
    {

    }

   
    protected virtual void FixedUpdate()
    {

    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// 检查陷阱作用的目标对象是否满足条件，分Player和Enemy的情况，通用检查内容-存活、Enemy
    /// 特化的检查继承重载
    /// </summary>
    /// <param name="ba"></param>
    /// <returns></returns>
    protected virtual bool CheckTartgetCanBeEffect(BasicAvatar ba)
    {
        // Returns false for any avatar that is not Alive, and for an Enemy-class avatar whose
        // Enemy component is inactive. An Enemy-class avatar must carry an Enemy component for
        // this lookup.
        bool finalRes=true;
        if (ba.AvatarTotalState != BasicAvatar.TotalStateOfAvatar.Alive)
        {
            finalRes = false;
        }
        if (ba.ClassType == BasicAvatar.TypeOfClass.Enemy&& ba.GetComponent<Enemy>().BehavAvaWorkState ==BehavAvatar.WorkStateOfBehavAva.Inactive)
        {
            finalRes = false;
        }
        return finalRes;
    }


    public virtual void OnTriggerEnter(Collider other)
    {

    }
    public virtual void OnTriggerStay(Collider other)
    {

    }
    public virtual void OnTriggerExit(Collider other)
    {

    }

    /// <summary>
    /// 陷阱退出工作状态
    /// </summary>
    public virtual void QuitWork()
    {
        if (this.IfCloseAnimatorOnExitWork)
        {
            this.ToggleAnimator(false);
        }
        TrapState = StateOfTrap.Inactived;
        // Abilities are ended after the state becomes Inactived and before the StopWorkingFunc
        // hook runs.
        for (int i = 0; i < TrapAbilitiesList.Count; i++)
        {
            TrapAbilitiesList[i].EndTrapAb();
        }
        StopWorkingFunc();
    }
    protected virtual void StopWorkingFunc()
    {

    }
}

/*
 * Drives a thief enemy that opens loot boxes in its fight room. On activation it gains
 * unstoppable, ignore-force-move and invincible buffs, with its behavior tree main part switched
 * off, until DoFakeUnlockAction plays a timed show and then turns the tree back on and drops the
 * invincibility. The room supplies parallel box and position lists through GetLootBoxList.
 * SelectUnlockBox picks a target, EnterUnlocking and ExitUnlocking bracket an attempt, damage
 * taken during an attempt can abort it, and CompleteUnlock removes the box and tells the room once
 * none remain.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 箱子开锁侦查员
/// </summary>
public  class LootBoxThief : Enemy
{
    
    /// <summary>
    /// Set in AssignEnemyRelatedRoom; the fake unlock, unlocking and death methods all use it, so
    /// the room must be assigned before they run.
    /// </summary>
    protected UR_LootBoxFight01 MyLootFightRoom;
    [Header("LootThief")]
    public List<RoomLootBox>  MyLootBoxList = new List<RoomLootBox>();
    /// <summary>
    /// This list is kept parallel to MyLootBoxList: the position at index i belongs to the box at
    /// index i, and both SelectUnlockBox and CompleteUnlock depend on this pairing.
    /// </summary>
    public List<Transform> MyDstPosList = new List<Transform>();
    /// <summary>
    /// A scratch list that SelectUnlockBox rebuilds on every call.
    /// </summary>
    public List<Transform> CanUseDstPosList = new List<Transform>();
    
    [Tooltip("触发逃离的承受伤害比率")]
    public float TriggerRunDmgRate = 0.2f;
    [Tooltip("关联的开锁行为，仅用于获取开锁需要消耗的时长")]
    public EnemyAbility.LootThiefUnlock RelUnlookAction;
    
    protected Buff MyUnstoppableBuff;
    protected Buff MyIgnoreFMBuff;
    protected Buff MyInviBuff;
    
    public RoomLootBox  CurUnlockingBox;
    public Transform CurUnlockingPos;
    public Transform UnlockProcessBarPos;
    [HideInInspector]
    public  bool IsUnlocing =false;
    /// <summary>
    /// Reset to zero by both EnterUnlocking and ExitUnlocking, so it only counts damage from the
    /// current attempt.
    /// </summary>
    protected int  accumulatedDmg;

    [Tooltip("成功动作特效")]
    public GameObject SuccessEffectPre;
    [Tooltip("假开锁动作持续时间")] public float FakeLootAnimTime = 3f;
    public override void ActiveAndGetReady()
    {
        base.ActiveAndGetReady();
        // The unstoppable and ignore-force-move buffs are spawned on every activation.
        // Invincibility is added only when none is held, because the fake unlock coroutine removes
        // it and nulls the reference.
        MyUnstoppableBuff = this.SpawnAndAssignBuff(GeneralUnstoppableBuffPre, this, SpecialStateBuff.TypeOfSpecialState.UnStoppable);
        CheckBuffAndAdd(MyUnstoppableBuff);
        
        MyIgnoreFMBuff = this.SpawnAndAssignBuff(GeneralIgnoreFMBuffPre, this, SpecialStateBuff.TypeOfSpecialState.IgnoreForceMove);
        CheckBuffAndAdd(MyIgnoreFMBuff);

        if (MyInviBuff==null)
        {
            MyInviBuff = this.SpawnAndAssignBuff(GeneralInvincibleBuffPre, this, SpecialStateBuff.TypeOfSpecialState.Invincible);
            CheckBuffAndAdd(MyInviBuff);
        }
        
        // The tree's main part stays off until StopFakeUnlockAnim turns it back on.
        ToggleExeBTMainPartPermission(false, gameObject);

    }
    
    
    public override void AssignEnemyRelatedRoom(DungeonRoom dr)
    {
        base.AssignEnemyRelatedRoom(dr);
        MyLootFightRoom = RelativeDungRoom.GetComponent<UR_LootBoxFight01>();
    }

    /// <summary>
    /// 执行认为有宝箱开启的动画
    /// </summary>
    public void DoFakeUnlockAction()
    {
        MyAnim.Play("Unlocking",0,0f);
        MyAnim.SetBool("Unlock",true);
        MyLootFightRoom.ShowUnlockProcessBar(FakeLootAnimTime);
        // The coroutine closes the bar and opens the show box after FakeLootAnimTime.
        StartCoroutine(StopFakeUnlockAnim());
        MyLootFightRoom.TheLootBoxForShow.SetLockEffectUnlocking(true);
    }

    protected IEnumerator StopFakeUnlockAnim()
    {
        // The total delay before the tree resumes is FakeLootAnimTime + 1.3 + 0.3 seconds; with
        // the default of 3, that is 4.6 seconds.
        yield return new WaitForSeconds(FakeLootAnimTime);
        MyLootFightRoom.CloseUnlockProcessBar();
        MyLootFightRoom.TheLootBoxForShow.BeOpened();
        MyLootFightRoom.TheLootBoxForShow.SetLockEffectUnlocked();
        MyAnim.SetBool("Unlocking",false);
        MyAnim.Play("SuccessAct",0,0f);
        MyAnim.SetBool("Success",true);
        SpawnEffectAtSpecificPos(SuccessEffectPre,VEffectTrans_Top.position,TypeOfEffectRenderSort.AtTop,false); 
        yield return new WaitForSeconds(1.3f);
        MyAnim.SetBool("Success",false);
        yield return new WaitForSeconds(0.3f);
        ToggleExeBTMainPartPermission(true, gameObject);
        MyLootFightRoom.AfterThiefFakeUnlockShow();
        // Invincibility lasts only through the show, and nulling the field lets a later
        // ActiveAndGetReady spawn a fresh one.
        RemoveBuffByIns(MyInviBuff,Buff.TypeOfEnding.NaturalEnding);
        MyInviBuff = null;
    }
    /// <summary>
    /// Entries are copied into the thief's own lists after clearing them, so a repeated call
    /// replaces the targets and later removals do not touch the caller's lists.
    /// </summary>
    public void GetLootBoxList(List<RoomLootBox> lootboxList, List<Transform> unlockPos)
    {
        MyLootBoxList.Clear();
        for (int i = 0; i < lootboxList.Count; i++)
        {
            MyLootBoxList.Add(lootboxList[i]);
        }
        
        MyDstPosList.Clear();
        for (int i = 0; i < unlockPos.Count; i++)
        {
            MyDstPosList.Add(unlockPos[i]);
        }
    }

    /// <summary>
    /// 行为树中，从位置列表中随机取一个相关位置（在Ins中也会记录CurUnlockPos）
    /// </summary>
    /// <returns></returns>
    public Transform SelectUnlockBox()
    {
        //根据位置列表变量同步一次数据到备选列表
        CanUseDstPosList.Clear();
        for (int i = 0; i < MyDstPosList.Count; i++)
        {
            CanUseDstPosList.Add(MyDstPosList[i]);
        }
        // The current position is excluded so the thief moves to a different box after a failed
        // attempt; if that position is the only one left, nothing is selected and null is
        // returned.
        if (CurUnlockingPos)
        {
            CanUseDstPosList.Remove(CurUnlockingPos);
        }
        
        //如果列表有内容，则随机取一个位置返回，找到该位置相关的箱子（借助列表位置相同）并记录
        if (CanUseDstPosList.Count>0)
        {
            // Random.Range with int arguments excludes the maximum, so any candidate index can be
            // drawn.
            CurUnlockingPos = CanUseDstPosList[Random.Range(0, CanUseDstPosList.Count)];
            // The candidate always comes from MyDstPosList, so the loop finds it and the default
            // of 0 is overwritten.
            int index = 0;
            for (int i = 0; i < MyDstPosList.Count; i++)
            {
                if (MyDstPosList[i]==CurUnlockingPos)
                {
                    index = i;
                    break;
                }
            }

            // For example, with positions [A,B,C], boxes [X,Y,Z] and current position B, the
            // candidates are [A,C]; drawing C gives index 2 and box Z.
            CurUnlockingBox = MyLootBoxList[index];
            
            return CurUnlockingPos;
        }
        //反之设置为空
        CurUnlockingPos = null;
        CurUnlockingBox = null;

        return null;
    }


    public void CompleteUnlock()
    {
        // Both entries are removed together so the remaining positions and boxes stay paired by
        // index.
        MyDstPosList.Remove(CurUnlockingPos);
        MyLootBoxList.Remove(CurUnlockingBox);
        // The minimap loot box icon is removed only when the portal belongs to an under room.
        if (RelativeDungRoom.URPortal.PortalOwnerType==UnderRoomPortal.OwnerOfPortal.UnderRoom)
        {
            LittleMapManager.ChangeMapIcon(RelativeDungRoom.URPortal.LinkedRoom,LittleMapManager.RoomIconType.LootBox,LittleMapManager.ActionType.Remove);
        }
        CurUnlockingBox.SetLockEffectUnlocked();
        CurUnlockingBox.DespawnBoxByEffect();
        // Leaving the unlocking state first clears IsUnlocing, so damage dealt during the success
        // animation no longer counts.
        ExitUnlocking();
        StartCoroutine(PlaySuccessAnim());
        // The room is told at once, while PlaySuccessAnim despawns the thief itself about 1.3
        // seconds and a frame later when the list is empty.
        if (MyLootBoxList.Count==0)
        {
            MyLootFightRoom.OnAllLootBoxHasBeenStolen();
        }
    }


    public void EnterUnlocking()
    {
        IsUnlocing = true;
        accumulatedDmg = 0;
        // The progress bar length is taken from the linked unlock ability's DurationTime.
        MyLootFightRoom.ShowUnlockProcessBar(RelUnlookAction.DurationTime);
        CurUnlockingBox.SetLockEffectUnlocking(true);
    }


    public void ExitUnlocking()
    {
        IsUnlocing = false;
        accumulatedDmg = 0;
        MyLootFightRoom.CloseUnlockProcessBar();
        if (CurUnlockingBox)
        {
            CurUnlockingBox.SetLockEffectUnlocking(false);
        }
    }


    protected override void OnGetDamageSpecFunc<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage)
    {
        if (IsUnlocing)
        {
            accumulatedDmg += damage;
            // For example, with a maximum of 100 and a rate of 0.2, hits of 10 and 12 give 22/100
            // = 0.22, which reaches the rate and aborts the attempt.
            if ((accumulatedDmg*1f/(MaxShieldValue+MaxStructValue))>=TriggerRunDmgRate)
            {
                SuspendAndChangeTargetLoot();
            }
        }
    }
    
    protected void SuspendAndChangeTargetLoot()
    {
        MyLootFightRoom.CloseUnlockProcessBar();
        // The tree's main part stays off until the failed-animation event calls AfterFailAnimEnd.
        SuspendAllBehaviour();
        ToggleExeBTMainPartPermission(false, gameObject);
        MyAnim.Play("FailedUnlock",0,0f);
    }

    protected IEnumerator PlaySuccessAnim()
    {
        ToggleExeBTMainPartPermission(false, gameObject);
        MyAnim.Play("SuccessAct",0,0f);
        MyAnim.SetBool("Success",true);
        SpawnEffectAtSpecificPos(SuccessEffectPre,VEffectTrans_Top.position,TypeOfEffectRenderSort.AtTop,false); 
        yield return new WaitForSeconds(1.3f);
        MyAnim.SetBool("Success",false);
        // One more frame passes after the Success flag is cleared before the tree is turned back
        // on.
        yield return null;
        ToggleExeBTMainPartPermission(true, gameObject);
        if (MyLootBoxList.Count==0)
        {
            DespawnByTransportEffect();
        }

    }

    public override void Death()
    {
        base.Death();
        // The room runs its check after the base death handling.
        MyLootFightRoom.OnThiefDieCheck();
    }

    /// <summary>
    /// 开锁失败动作结束事件响应
    /// </summary>
    public void AfterFailAnimEnd()
    {
        ToggleExeBTMainPartPermission(true, gameObject);
    }
}

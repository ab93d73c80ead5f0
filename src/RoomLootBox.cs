/*
 * Base loot box placed in dungeon rooms. It takes its class and room from a loot spawn action and
 * becomes interactable after its appear animation or a timed delay. On interaction it plays the
 * open animation, freezes the player and can make them invincible; CallBackTheBox undoes these
 * restrictions. Animation events then call OnBoxOpened for the payout and OnRecycled to return the
 * box to the loot manager. Midway saves store class, position, room ID and room position, plus
 * subclass extra data. A holographic lock effect is loaded asynchronously in Awake and spawned on
 * request once loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MMMobile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
public class RoomLootBox : InteractiveObj, IMidwaySaveable
{

    [Header("Loot箱")]
    [Tooltip("Loot箱类别")]
    public LootManager.ClassOfLoot LootBoxClass;
    
    /// <summary>
    /// Set by InitLootBox. OnBeInteracted refuses interaction while it is null.
    /// </summary>
    [HideInInspector]
    public RActSpawnLoot LootAction;
    [SerializeField]
    [Tooltip("生成完毕后计时进入可交互状态延迟")]
    protected float m_DelyActiveTimer;
    /// <summary>
    /// Buffs granted on open are kept here so CallBackTheBox removes exactly these instances.
    /// </summary>
    protected Buff InviBuff;
    protected Buff IgnoreFMBuff;

    [Tooltip("")]
    public GameObject RecycleTransportEffect;
    //全息锁效果
    [Tooltip("全息锁特效 pre")]
    public AssetReferenceGameObject LockEffectPre;
    [Tooltip("全息锁特效的位置")]
    public Transform LockEffectPos;
    protected EffectAnimObj MyLockEffect;
    protected Coroutine m_CoroDelyActiveInteractPer;

    [Tooltip("出现动画完成后是否可交互")]
    public bool CanInteractAfterAppear = true;//有些loot箱子存活时间短  应派生父类规定不可交互时间

    [Tooltip("交互过程是否无敌")]
    public bool IfPlayerInvincibleDuringOpen = true;

    // 大箱子 打开动画
    protected string OpenBoxAnimName = "OpenBox";
    //消失动画
    protected string DisappearAnimName = "Disappear";

    #region 加载存储数据

    /// <summary>
    /// Positions are stored as float arrays. The room ID and room position together identify the
    /// room, because RedoMidway matches on both.
    /// </summary>
    [Serializable]
    public class RoomLootBoxSaveData 
    {
        
        public LootManager.ClassOfLoot LootClass;
        public float[] Pos;
        public int RelativeRoomId;
        public float[] RelativeRoomPos;//前一存储正确就不需要这个了
        public int[] ExtraData;

        // 跳转存储
        public RoomLootBoxSaveData(RoomLootBox _box)
        {
            // A null box leaves every field at its default.
            if (_box == null)
            {
                return;
            }
            LootClass = _box.LootBoxClass;
            Pos = _box.transform.position.ToArray();
            RelativeRoomId = _box.RelativeDungRoom.DungRoomID;
            RelativeRoomPos = _box.RelativeDungRoom.transform.position.ToArray();
            ExtraData = _box.PackExtraData();
        }
    }

    public override SaveDataContainer ExtractMidway()
    {
        return new SaveDataContainer(new RoomLootBoxSaveData(this));
    }
    /// <summary>
    /// Searches the upper and then the under placed rooms for the first with the saved ID and an
    /// exactly equal position array. First throws when nothing matches, so the rooms must already
    /// be placed the same way before this runs.
    /// </summary>
    public override void RedoMidway(SaveDataContainer _container)
    {
        base.RedoMidway(_container);

        RoomLootBoxSaveData data = _container.Unbox<RoomLootBoxSaveData>();
        MMDungeonGenerator mmIns = MMDungeonGenerator.MMDGIns;
        DungeonRoom room = mmIns.PlacedUpperRoomsList.Concat(mmIns.PlacedUnderRoomList).
        First(n => n.DungRoomID == data.RelativeRoomId && n.transform.position.ToArray().SequenceEqual(data.RelativeRoomPos));

        RelativeDungRoom = room;

    }

    /// <summary>
    /// Restores class and position, then lets the subclass rebuild its contents from ExtraData.
    /// </summary>
    public override void ResetMidway(SaveDataContainer _container)
    {
        base.ResetMidway(_container);

        RoomLootBoxSaveData data = _container.Unbox<RoomLootBoxSaveData>();
        //直接重置数据
        LootBoxClass = data.LootClass;
        transform.position = data.Pos.ToVector();

        //额外数据类型更新 类别与箱子差别
        EffectExtrData(data.ExtraData, data);
    }

    /// <summary>
    /// The base box saves a one-element array holding 0; subclasses replace the layout with their
    /// own.
    /// </summary>
    public virtual int[] PackExtraData()
    {
        int[] res = new int[1];
        return res;
    }
    //由所属派生类箱子 赋值
    public virtual void EffectExtrData(int[] extrInfor, RoomLootBoxSaveData boxData)
    {
    }
    #endregion

    //箱子锁效果加载完成
    public event Action OnLockEffectLoadComplete;
    /// <summary>
    /// Starts loading the lock prefab. When the load completes, OnLockEffectLoadComplete fires and
    /// is then cleared, so boxes waiting on it spawn their lock only once.
    /// </summary>
    private void Awake()
    {
        //预加载 全息锁 特效
        if (!LockEffectPre.Asset)
        {
            LockEffectPre.LoadAssetAsync().Completed += (res) => 
            {
                OnLockEffectLoadComplete?.Invoke();
                OnLockEffectLoadComplete = null;
            };
        }
    }
    /// <summary>
    /// Interaction always starts off. It is enabled by the delay coroutine when the delay is
    /// nonzero, or by OnAppearEnd, and in both cases only while CanInteractAfterAppear holds.
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        ToggleInteractPermit(false, this.gameObject);
        // 面对出现动画完成后是否可以交互箱子
        if (CanInteractAfterAppear && m_CoroDelyActiveInteractPer==null && m_DelyActiveTimer!=0)
        {
            m_CoroDelyActiveInteractPer = StartCoroutine(DelyReactiveInterPer());
        }
    }
    protected IEnumerator DelyReactiveInterPer()
    {
        yield return new WaitForSeconds(m_DelyActiveTimer);
        ToggleInteractPermit(true, this.gameObject);
        m_CoroDelyActiveInteractPer = null;
    }
    protected override void OnDespawned()
    {
        base.OnDespawned();

        // 重置 动画状态
        if (MainSpAnimator)
        {
            MainSpAnimator.SetBool(OpenBoxAnimName, false);
            MainSpAnimator.SetBool(DisappearAnimName, false);
        }

        CanInteractAfterAppear = true;

        // Stops a pending delay so that a despawned box cannot become interactable later.
        if (m_CoroDelyActiveInteractPer != null)
        {
            StopCoroutine(m_CoroDelyActiveInteractPer);
            m_CoroDelyActiveInteractPer = null;
        }
    }

    /// <summary>
    /// Subclasses call this first, then fill their contents from the same action.
    /// </summary>
    public virtual void InitLootBox(RActSpawnLoot lootAct)
    {
        LootAction = lootAct;
        LootBoxClass=LootAction.FinalLootClass;

        //各Loot派生类负责初始化 内容

        AssignRelativeRoom(lootAct.RelativeRoom);
    }
    public override void OnBeInteracted()
    {
        if (LootAction==null)
        {
            Debug.Log("loot action ? ");
            return;
        }
        base.OnBeInteracted();
    }

    /// <summary>
    /// Blocks further interaction, starts the open effect, and freezes the player with this object
    /// as the key. When enabled, it also grants invincibility and immunity to forced movement.
    /// </summary>
    public override void ActualInteractFunc()
    {
        base.ActualInteractFunc();

        ToggleInteractPermit(false, this.gameObject);

        EffectWhenOpenBox();

        TogglePlayerActPermitAtBegin(false);
        if (IfPlayerInvincibleDuringOpen)
        {
            InviBuff = RelativePlayer.MakeMeInvincible();
            IgnoreFMBuff = RelativePlayer.MakeMeIgnoreForeceMove();
        }
        // 禁止地图显示
        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
        
    }
    protected virtual void EffectWhenOpenBox()
    {
        //播放箱子打开动画
        if (MainSpAnimator)
        {
            MainSpAnimator.SetBool(OpenBoxAnimName, true);
        }
    }
    // 交互时是否禁止角色行动
    protected void TogglePlayerActPermitAtBegin(bool toggle)
    {
        RelativePlayer.TogglePlayerActionPermit(toggle, gameObject);
    }
    //当盒子动画播放末尾 箱子继续盒子的逻辑
    public virtual void CallBackTheBox()
    {
        TogglePlayerActPermitAtBegin(true);

        if (RelativePlayer.RelativeDungRoom)
        {
            // In an under room, the loot icon is removed from the room its portal links to;
            // otherwise it is removed from the player's own room.
            if (RelativePlayer.RelativeDungRoom.RoomClass == DungeonRoom.ClassOfRoom.UnderRoom)
            {
                LittleMapManager.ChangeMapIcon(RelativePlayer.RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.LootBox, LittleMapManager.ActionType.Remove);
            }
            else
            {
                LittleMapManager.ChangeMapIcon(RelativePlayer.RelativeDungRoom, LittleMapManager.RoomIconType.LootBox, LittleMapManager.ActionType.Remove);
            }
        }

        //触发隐藏
        MainSpAnimator.SetBool(DisappearAnimName, true);

        //允许地图显示
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, gameObject);

        ToggleOutLine(false);

        // The buffs end as natural endings and the fields are cleared, so a repeated call leaves
        // them alone.
        if (InviBuff)
        {
            RelativePlayer.RemoveBuffByIns(InviBuff, Buff.TypeOfEnding.NaturalEnding);
            InviBuff = null;
        }
        if (IgnoreFMBuff)
        {
            RelativePlayer.RemoveBuffByIns(IgnoreFMBuff, Buff.TypeOfEnding.NaturalEnding);
            IgnoreFMBuff = null;
        }
    }

    #region 动画事件函数
    //弹出动画结束
    public void OnAppearEnd()
    {
        if (CanInteractAfterAppear)
        {
            ToggleInteractPermit(true, this.gameObject);
        }
        
    }

    public void OnExactlyOpened()
    {

    }

    //动画完成后有的需要重写 发射出loot 碎片
    //Loot箱子开启后逻辑 由各Loot箱子派生类 分别重写
    public virtual void OnBoxOpened()
    {
        // The base only removes the box from the player's interact list. Subclasses pay out after
        // calling it.
        RelativePlayer.RemoveInteractObj(this);
    }
    //动画完成后有的需要重写 发射出loot 碎片 最后一帧被调用进行 loot main回收
    //箱子被回收 文件夹下
    public virtual void OnRecycled()
    {
        LootManager.LootMngIns.RecycleLootBox(this);
        //关闭轮廓显示
        ToggleOutLine(false);

        RemoveLockEffect();
    }
    #endregion

    //传送类箱子消失
    public void DespawnBoxByEffect()
    {
        if (RecycleTransportEffect)
        {
            var effectGo = EffectLoader.GetEffectObj(RecycleTransportEffect.name).transform;
            if (effectGo)
            {
                effectGo = MainLevelScene.EffectPool.Spawn(effectGo);
            }
            else
            {
                //noEffectPreLoad
                effectGo = MainLevelScene.EffectPool.Spawn(RecycleTransportEffect);
            }
            effectGo.position = transform.position;
        }

        LootManager.LootMngIns.RecycleLootBox(this);
    }

    #region 锁定方式代码
    /// <summary>
    /// Spawns the lock now if the prefab is loaded. Otherwise it waits on OnLockEffectLoadComplete,
    /// which Awake raises when its load finishes.
    /// </summary>
    public void SpawnMyLockEffect()
    {
        if (LockEffectPre==null || LockEffectPos==null)
        {
            return;
        }

        if (LockEffectPre.Asset)// 之前加载过了
        {
            SpanwLockEffectOnLoadFinish();
        }
        else
        {
            OnLockEffectLoadComplete += SpanwLockEffectOnLoadFinish;
        }
    }

    protected void SpanwLockEffectOnLoadFinish()
    {
        MyLockEffect = MainLevelScene.EffectPool.Spawn(LockEffectPre.Asset as GameObject).GetComponent<EffectAnimObj>();
        MyLockEffect.transform.position = LockEffectPos.position;
        // Syncs the lock's render order with this box so that the lock draws over it.
        MyLockEffect.SyncRenderSortWithAnObj(this, EffectAnimObj.TypeOfSyncWithObjSort.CoverTarget);
    }

    public void SetLockEffectUnlocking(bool toggle)
    {
        // Each lock animation setter, and RemoveLockEffect, does nothing until a lock has been
        // spawned.
        if (MyLockEffect == null)
        {
            return;
        }
        MyLockEffect.MyAnimator.SetBool("Unlocking", toggle);
    }
    public void SetLockEffectUnlocked()
    {
        if (MyLockEffect == null)
        {
            return;
        }
        MyLockEffect.MyAnimator.SetBool("Unlocked", true);
    }
    public void RemoveLockEffect()
    {
        if (MyLockEffect == null)
        {
            return;
        }
        MyLockEffect.DisappearSelf();
    }

    #endregion
    


}

/*
 * Lets the player pay a fixed amount of one currency to have their shield refilled. While active,
 * the NPC answers three dialogue events. Two of them report a bool back by finishing the dialogue
 * branch whose value matches it, and the third charges m_Cost and heals only the shield by its
 * current maximum. Completion is recorded only in m_CompleteThisTime, which the dialogue reads
 * through NPCShieldBlackSmithIfCompleteThisTime and which is saved and restored via
 * NPCShieldBlackSmithSaveData. A sound hook is attached on spawn and cleared on despawn, so only
 * the newest sound from m_SFXPlayer keeps playing.
 */
using System.Collections.Generic;
using UnityEngine;

using GraphSpace;
using MMMobile;

using PlayTextSupport;
/// <summary>
/// 护盾铁匠NPC
/// </summary>
public class NPCShieldBlackSmith : BasicNPC, IMidwaySaveable
{
    [SerializeField, Tooltip("需要货币类型")] protected CurrencyMng.TypeOfCurrency m_CurrencyType;
    [SerializeField, Tooltip("需要货币数量")] protected int m_Cost;
    protected bool m_CompleteThisTime;
    [SerializeField] protected AnimEventPlaySFX m_SFXPlayer;
    protected SoundEffectObj m_CurSFXObj;

    /// <summary>
    /// 当玩家离开游戏时 提取数据挥着复制
    /// </summary>
    /// <returns></returns>
    public override SaveDataContainer ExtractMidway()
    {
        return new SaveDataContainer(new NPCShieldBlackSmithSaveData(this));
    }


    /// <summary>
    /// 当游戏终端之后读取数据复制
    /// </summary>
    /// <param name="_container"></param>
    public override void RedoMidway(SaveDataContainer _container)
    {
        base.RedoMidway(_container);
    }


    /// <summary>
    /// 当游戏重设数据
    /// </summary>
    /// <param name="_container"></param>
    public override void ResetMidway(SaveDataContainer _container)
    {
        base.ResetMidway(_container);
        var dataInfo = _container.Unbox<NPCShieldBlackSmithSaveData>();
        m_CompleteThisTime = dataInfo.CompleteThisTime;

        // Only the mini map icon is restored here; interaction is not blocked, because the
        // dialogue reads the flag instead.
        if (m_CompleteThisTime)
        {
            LittleMapManager.ChangeMapIcon(RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
        }
    }


    /// <summary>
    /// 当生成时
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        m_CompleteThisTime = false;
        // Added on every spawn and paired with ClearAllEvent in OnDespawned, so a pooled instance
        // does not stack handlers.
        m_SFXPlayer.OnSpawnSFX += OnPlaySFX;
    }


    protected void OnPlaySFX(SoundEffectObj _sfxObj)
    {
        // Stops the previous sound before keeping the new one, so at most one sound from this NPC
        // plays at a time.
        if (m_CurSFXObj)
            m_CurSFXObj.StopAndDespawnSFX();
        m_CurSFXObj = _sfxObj;
    }


    /// <summary>
    /// 当回到对象池时
    /// </summary>
    protected override void OnDespawned()
    {
        base.OnDespawned();
        m_SFXPlayer.ClearAllEvent();
    }


    /// <summary>
    /// 当NPC处于激活状态时会调用
    /// </summary>
    public override void ActiveNPC()
    {
        base.ActiveNPC();
        EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("NPCShieldBlackSmithCheckCash", NPCShieldBlackSmithCheckCash);
        EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("NPCShieldBlackSmithIfCompleteThisTime", NPCShieldBlackSmithIfCompleteThisTime);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("NPCShieldBlackSmithAddShield", NPCShieldBlackSmithAddShield);
    }


    /// <summary>
    /// 当NPC变为非激活状态时会调用
    /// </summary>
    public override void InactiveNPC()
    {
        base.InactiveNPC();
        EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("NPCShieldBlackSmithCheckCash", NPCShieldBlackSmithCheckCash);
        EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("NPCShieldBlackSmithIfCompleteThisTime", NPCShieldBlackSmithIfCompleteThisTime);
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("NPCShieldBlackSmithAddShield", NPCShieldBlackSmithAddShield);
    }


    /// <summary>
    /// NPC添加护盾
    /// </summary>
    /// <param name="_val"></param>
    protected void NPCShieldBlackSmithAddShield(List<EventValueClass> _val)
    {
        CurrencyMng.CurrencyMngIns.CostCurrency(m_CurrencyType, m_Cost);
        // Heals with the OnlyShield type by an amount equal to the player's current maximum shield
        // value.
        MainLevelScene.PlayerSc.BeHealed(RelativeDungRoom, BasicAvatar.TypeOfDmgOrHeal.OnlyShield, MainLevelScene.PlayerSc.ArmorMode.CurMaxShieldV);
        m_CompleteThisTime = true;
    }


    /// <summary>
    /// 判断是否有足够货币
    /// </summary>
    /// <param name="_val"></param>
    protected void NPCShieldBlackSmithCheckCash(List<ReceiveValueClass> _val)
    {
        Debug.Log(" ? " + CurrencyMng.CurrencyMngIns.CheckHasEnoughCurreny(m_CurrencyType, m_Cost));
        // Each branch's Value is compared to bool.ToString(), so a branch must hold "True" or
        // "False". With enough currency, every branch whose Value is "True" is finished, and if
        // more than one matches, each of them is finished.
        for (int i = 0; i < _val.Count; ++i)
        {
            if (_val[i].Value.Equals(CurrencyMng.CurrencyMngIns.CheckHasEnoughCurreny(m_CurrencyType, m_Cost).ToString()))
            {
                ReceiveFromCode.FinishThisNode(_val, i);
            }
        }
    }


    /// <summary>
    /// 铁匠护盾任务是否已经完成
    /// </summary>
    /// <param name="_val"></param>
    protected void NPCShieldBlackSmithIfCompleteThisTime(List<ReceiveValueClass> _val)
    {
        for (int i = 0; i < _val.Count; ++i)
        {
            // Same matching as NPCShieldBlackSmithCheckCash but against the completion flag, so
            // after NPCShieldBlackSmithAddShield the "True" branch is the one finished.
            if (_val[i].Value.Equals(m_CompleteThisTime.ToString()))
            {
                ReceiveFromCode.FinishThisNode(_val, i);
            }
        }
    }


    public class NPCShieldBlackSmithSaveData
    {
        #region 变量定义
        public bool CompleteThisTime;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_data"></param>
        public NPCShieldBlackSmithSaveData(NPCShieldBlackSmith _data)
        {
            // A null or destroyed NPC leaves CompleteThisTime at false.
            if (!_data)
            {
                return;
            }

            CompleteThisTime = _data.m_CompleteThisTime;
        }
    }
}

/*
 * A one-time box that gives the player m_GainNum of m_GainType when its dialogue raises
 * NPCCurseBoxGainCurrency, and with chance m_CurseRate also attaches a curse passive ability.
 * Taking the reward sets m_CompleteThisTime, removes the listener, blocks interaction, plays the
 * GotTreasure animation, turns the light off after a delay and marks the room complete on the mini
 * map. The flag is stored through NPCCurseBoxSaveData, and ResetMidway replays the finished look
 * when a saved run is restored. ActiveNPC and InactiveNPC skip listener work once the box is done.
 */
using UnityEngine;

using GraphSpace;
using MMMobile;
using System.Collections;
using System.Collections.Generic;
using PlayTextSupport;


public class NPCCurseBox : BasicNPC, IMidwaySaveable
{
    [SerializeField]
    protected CurrencyMng.TypeOfCurrency m_GainType;
    [SerializeField]
    protected int m_GainNum;
    [SerializeField]
    protected float m_CurseRate;
    [SerializeField]
    protected BasicPassiveAbility m_EffectPAb;
    [SerializeField]
    protected GameObject m_LightEffect;
    [SerializeField]
    protected float m_DelyCloseLightEffect;
    protected bool m_CompleteThisTime;

    /// <summary>
    /// 当玩家离开游戏时 提取数据挥着复制
    /// </summary>
    /// <returns></returns>
    public override SaveDataContainer ExtractMidway()
    {
        return new SaveDataContainer(new NPCCurseBoxSaveData(this));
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
        var dataInfo = _container.Unbox<NPCCurseBoxSaveData>();
        m_CompleteThisTime = dataInfo.CompleteThisTime;

        if (m_CompleteThisTime)
        {
            // The animator is switched on so the GotTreasure trigger can play, then
            // DelyDisableAnim turns it off again one second later.
            MyAnimator.enabled =true;
            MyAnimator.SetTrigger("GotTreasure");
            m_LightEffect.SetActive(false);
            LittleMapManager.ChangeMapIcon(RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
            StartCoroutine(DelyDisableAnim());
        }
    }

    
    protected IEnumerator DelyDisableAnim()
    {
        yield return new WaitForSeconds(1f);
        MyAnimator.enabled = false;
    }
    
    
    /// <summary>
    /// 当生成的时候
    /// </summary>
    protected override void OnSpawned()
    {
        base.OnSpawned();
        m_LightEffect.SetActive(true);
        m_CompleteThisTime = false;
        MyAnimator.Rebind();
    }


    /// <summary>
    /// 当NPC开始活动状态时
    /// </summary>
    public override void ActiveNPC()
    {
        base.ActiveNPC();
        // A box already completed, for example one restored from a save, stays non-interactive and
        // never subscribes.
        if (m_CompleteThisTime)
        {
            CanInteract = false;
            return;
        }
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("NPCCurseBoxGainCurrency", NPCCurseBoxGainCurrency);
    }


    /// <summary>
    /// 当NPC结束活动状态时
    /// </summary>
    public override void InactiveNPC()
    {
        base.InactiveNPC();
        // When complete, the listener was already removed in NPCCurseBoxGainCurrency or never
        // added in ActiveNPC, so there is nothing to remove.
        if (m_CompleteThisTime)
        {
            return;
        }
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("NPCCurseBoxGainCurrency", NPCCurseBoxGainCurrency);
    }


    /// <summary>
    /// NPC获取对应数目的货币
    /// </summary>
    /// <param name="_val"></param>
    protected void NPCCurseBoxGainCurrency(List<EventValueClass> _val)
    {
        // Random.value lies in [0, 1], so a rate of 0.25 curses about one pick in four and a rate
        // of 1 or more always curses; the currency below is granted either way.
        if (m_CurseRate >= Random.value)
        {
            BasicPassiveAbility PAbInstance = m_EffectPAb.InstanPAb(MainLevelScene.PlayerSc);
            PAbInstance.AttachToOwner(true);
            PAbInstance.OnEquipedFunc();
            // 触发诅咒来源询问
            MainLevelScene.PlayerSc.TriggerOnGetCurse();
        }
        CurrencyMng.CurrencyMngIns.GetCurrency(m_GainType, m_GainNum);
        BattleInfoShowMng.BIMInstance.SpawnCurrencyChangeInfo(m_GainType, m_GainNum, MainLevelScene.PlayerSc.transform.position);
        StartCoroutine(DelyCloseLight());
        m_CompleteThisTime = true;
        // Unsubscribes right away so the reward can be taken only once per spawn.
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("NPCCurseBoxGainCurrency", NPCCurseBoxGainCurrency);
        CanInteract = false;
        MyAnimator.SetTrigger("GotTreasure");
        LittleMapManager.ChangeMapIcon(RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
    }


    protected IEnumerator DelyCloseLight()
    {
        yield return new WaitForSeconds(m_DelyCloseLightEffect);
        m_LightEffect.SetActive(false);
    }


    public class NPCCurseBoxSaveData
    {
        #region 变量定义
        public bool CompleteThisTime;
        #endregion

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_data"></param>
        public NPCCurseBoxSaveData(NPCCurseBox _data)
        {
            // Unity's bool conversion treats a null or destroyed NPC as false; CompleteThisTime
            // then keeps its default of false.
            if (!_data)
            {
                return;
            }

            CompleteThisTime = _data.m_CompleteThisTime;
        }
    }
}

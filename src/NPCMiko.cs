/*
 * Runs a one-time currency exchange NPC: the player pays a fixed amount of one currency and
 * receives a fixed amount of another. While active, it answers dialogue-graph events that branch
 * on affordability and on whether the exchange is already done, plus one event that performs it. A
 * looping bell sound plays for the same period. The completion flag survives a midway save and
 * restore, and restoring it also restores the minimap mark.
 */
using MMMobile;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class NPCMiko : BasicNPC, IMidwaySaveable
{
    /// <summary>
    /// Currency and amount taken from the player; NPCMikoCheckCost also uses them for its
    /// affordability test.
    /// </summary>
    [SerializeField] protected CurrencyMng.TypeOfCurrency m_CostType;
    [SerializeField] protected int m_CostNum;

    /// <summary>
    /// Currency and amount granted, and shown as a popup at the player's position.
    /// </summary>
    [SerializeField] protected CurrencyMng.TypeOfCurrency m_GainType;
    [SerializeField] protected int m_GainNum;

    /// <summary>
    /// Reset on spawn, set by NPCMikoGainCurrency and saved midway.
    /// </summary>
    protected bool m_CompleteThisTime;
    
    [SerializeField] protected GameObject m_BellLoop;
    protected SoundEffectObj m_SpanwedBellSFX;



    #region SaveAble
    public override SaveDataContainer ExtractMidway()
    {
        return new SaveDataContainer(new NPCMikoSaveData(this));
    }

    public override void RedoMidway(SaveDataContainer _container)
    {
        base.RedoMidway(_container);

    }

    public override void ResetMidway(SaveDataContainer _container)
    {
        base.ResetMidway(_container);

        NPCMikoSaveData data = _container.Unbox<NPCMikoSaveData>();
        m_CompleteThisTime = data.CompleteThisTime;

        // The saved data holds only the flag, so a restored completed exchange must also rebuild
        // the minimap mark here.
        if(m_CompleteThisTime == true)
        {
            LittleMapManager.ChangeMapIcon(RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
        }
    }



    public class NPCMikoSaveData
    {
        public bool CompleteThisTime;

        public NPCMikoSaveData(NPCMiko _data)
        {
            // Implicit bool check on the NPC; when it is false, the saved flag stays false.
            if (_data == false)
                return;

            CompleteThisTime = _data.m_CompleteThisTime;
        }
    }

    #endregion
    protected override void OnSpawned()
    {
        base.OnSpawned();
        m_CompleteThisTime = false;
    }


    public override void ActiveNPC()
    {
        base.ActiveNPC();

        PlayTextSupport.EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("NPCMikoCheckCost", NPCMikoCheckCost);
        PlayTextSupport.EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("NPCMikoCheckCompleteThisTime", NPCMikoCheckCompleteThisTime);

        PlayTextSupport.EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("NPCMikoGainCurrency", NPCMikoGainCurrency);

        m_SpanwedBellSFX = AudioManager.PlaySoundEffectWithOverride(m_BellLoop, transform.position);

    }

    public override void InactiveNPC()
    {
        base.InactiveNPC();

        PlayTextSupport.EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("NPCMikoCheckCost", NPCMikoCheckCost);
        PlayTextSupport.EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("NPCMikoCheckCompleteThisTime", NPCMikoCheckCompleteThisTime);

        PlayTextSupport.EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("NPCMikoGainCurrency", NPCMikoGainCurrency);


        if(m_SpanwedBellSFX)
        {
            m_SpanwedBellSFX.StopAndDespawnSFX();
        }

    }




    protected void NPCMikoCheckCompleteThisTime(List<ReceiveValueClass> _val)
    {
        for (int i = 0; i < _val.Count; ++i)
        {
            if(_val[i].Value.Equals(m_CompleteThisTime.ToString()))
            {
                GraphSpace.ReceiveFromCode.FinishThisNode(_val, i);
            }
        }
    }


    protected void NPCMikoCheckCost(List<ReceiveValueClass> _val)
    {
        // The affordability result is computed once, then matched as "True" or "False" against
        // each option, like the completion check.
        bool res = CurrencyMng.CurrencyMngIns.CheckHasEnoughCurreny(m_CostType, m_CostNum);

        for (int i = 0; i < _val.Count; ++i)
        {
            if(_val[i].Value.Equals(res.ToString()))
            {
                GraphSpace.ReceiveFromCode.FinishThisNode(_val, i);
            }
        }

       
    }

    protected void NPCMikoGainCurrency(List<EventValueClass> _val)
    {
        // No balance check is made here; NPCMikoCheckCost is the only affordability test in this
        // class. The cost is taken before the gain is added.
        CurrencyMng.CurrencyMngIns.CostCurrency(m_CostType, m_CostNum);

        CurrencyMng.CurrencyMngIns.GetCurrency(m_GainType, m_GainNum);

        BattleInfoShowMng.BIMInstance.SpawnCurrencyChangeInfo(m_GainType, m_GainNum, MainLevelScene.PlayerSc.transform.position);

        // The flag and minimap icon are set together, so ResetMidway can rebuild the icon from the
        // flag alone.
        m_CompleteThisTime = true;
        LittleMapManager.ChangeMapIcon(RelativeDungRoom.URPortal.LinkedRoom, LittleMapManager.RoomIconType.UnderRoom_Complete, LittleMapManager.ActionType.Add);
    }


 

}

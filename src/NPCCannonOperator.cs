/*
 * Sells a cannon shot through dialogue. While active, the NPC listens for two dialogue events: one
 * checks the player's currency and opens either the thanks dialogue or the not-enough dialogue,
 * and the other charges CannonCost and grants a passive ability. After a successful check the
 * NPC's dialogue is switched to BuyingLoop from node 1. Despawning switches it back to MainDia at
 * node 0, so a pooled instance starts fresh.
 */
using UnityEngine;
using GraphSpace;
using System.Collections;
using System.Collections.Generic;
using PlayTextSupport;

/// <summary>
/// 火炮操作员NPC
/// </summary>
public class NPCCannonOperator : BasicNPC
{
    [Header("火炮操作员NPC")]
    [Tooltip("开炮花费的货币种类")]
    public CurrencyMng.TypeOfCurrency CurrencyType = CurrencyMng.TypeOfCurrency.SecrectData;
    [Tooltip("开炮花费金额")]
    public int CannonCost = 100;
    [Header("")]
    [Tooltip("")]
    public DialogueGraph MainDia;
    [Tooltip("")]
    public DialogueGraph NotEnouguSD;
    [Tooltip("")]
    public DialogueGraph Thanks4Buying;
    [Tooltip("")]
    public DialogueGraph BuyingLoop;
    protected DialogueGraph m_NextTrigger;


    protected override void OnSpawned()
    {
        base.OnSpawned();
    }


    protected override void OnDespawned()
    {
        base.OnDespawned();
        RelDialogueGraph = MainDia;
        m_StartDialogID = 0;
    }


    public override void ActiveNPC()
    {
        base.ActiveNPC();
        // Handlers are added here and removed in InactiveNPC under the same names; the pair must
        // stay matched or a handler would remain on the event center after deactivation.
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("CheckMoneyToStartCannon", CheckMoneyToStartCannon);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("AddRandomBombPAbToPlayer", AddRandomBombPAbToPlayer);
    }


    public override void InactiveNPC()
    {
        base.InactiveNPC();
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("CheckMoneyToStartCannon", CheckMoneyToStartCannon);
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("AddRandomBombPAbToPlayer", AddRandomBombPAbToPlayer);
    }


    /// <summary>
    /// Only picks which dialogue to open; no currency is spent here, that happens in
    /// AddRandomBombPAbToPlayer.
    /// </summary>
    public void CheckMoneyToStartCannon(List<EventValueClass> val)
    {
        if (MyUnderRoom.CheckIfHasEnoughCurrency(CurrencyType, CannonCost))
        {
            m_NextTrigger = Thanks4Buying;
            StartCoroutine(DelyStart());
            return;
        }
        m_NextTrigger = NotEnouguSD;
        StartCoroutine(DelyStart());
    }


    private IEnumerator DelyStart()
    {
        // Waits one frame so the dialogue opens after the event that called
        // CheckMoneyToStartCannon has finished being handled.
        yield return null;
        DialogManager.StartNPCDialog(m_NextTrigger, this, DialogIcon);
        if (m_NextTrigger == Thanks4Buying)
        {
            RelDialogueGraph = BuyingLoop;
            m_StartDialogID = 1;
        }
    }


    public void AddRandomBombPAbToPlayer(List<EventValueClass> val)
    {
        CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyType, CannonCost);
        // 购买随机火炮加成
        MyUnderRoom.AddSpecPAbToPlayer(0);
    }
}

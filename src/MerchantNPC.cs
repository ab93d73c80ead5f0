/*
 * Runs a shop NPC that stocks equipment IDs, shows them in the merchant list UI and picks its
 * spoken lines at random from dialogue graphs grouped by article type. OnSpawned fills the article
 * lookup from the inspector list, so GetArticleNode and ArticleDisplay work only after it has run.
 * While the NPC is active, three EventCenter listeners let dialogue nodes pick a branch or open
 * the goods panel, and InactiveNPC removes them again. Every ID on the shelf has its gear drop
 * permission banned in LootManager, and that ban is lifted when stock is rerolled, the level
 * changes or the NPC despawns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using PlayTextSupport;

public class MerchantNPC : BasicNPC
{
    #region Enum struct
    public enum TypeOfArticle
    {
        BuySomething,
        Refresh,
        NotEnoughCash,
        Close_Gen,
        Close_BuySomething,
        Close_BuyAir,
        NoMoreGoods
    };
    #endregion
    /// <summary>
    /// Only ByLootMngRule rolls new stock in DecideTheLoot; with any other value the list UI opens
    /// with whatever LastTimeRemainedEIDList already holds.
    /// </summary>
    public RActSpawnLoot.TypeOfLootDecision LootDecisionType;
    #region LootInfo
    [Tooltip("决定的被动Loot的ID")]
    public List<int> LootPAbIDList = new List<int>();
    [Tooltip("上次离开时的装备ID")]
    public List<int> LastTimeRemainedEIDList = new List<int>();
    /// <summary>
    /// Number of equipment picks made when stock is rolled, before IDs of 0 are dropped.
    /// </summary>
    public int EquipmentLootNum;
    #endregion
    /// <summary>
    /// Rebuilt in OnSpawned from MerChantNPCArticle; it is the only source GetArticleNode reads.
    /// </summary>
    protected Dictionary<TypeOfArticle, List<GraphSpace.DialogueGraph>> m_ArtiDict_MerchantNPC = new Dictionary<TypeOfArticle, List<GraphSpace.DialogueGraph>>();
    [HideInInspector]
    public bool BuyAnythingThisTime = false;
    /// <summary>
    /// True after each spawn, so the first ShowGoods rolls fresh stock and later openings reuse the
    /// remaining items.
    /// </summary>
    protected bool m_IsFirstOpen = true;
    public Animator Neon;
    [Serializable]
    public struct St_Arti_MerchantNPC
    {
        public TypeOfArticle ArticleType;
        public List<GraphSpace.DialogueGraph> NodeIndexList;
    }
    [Tooltip("")]
    public Sprite ErrorIcon;
    [Tooltip("初始房商人对话文本相关")]
    public List<St_Arti_MerchantNPC> MerChantNPCArticle;
    protected override void OnSpawned()
    {
        base.OnSpawned();
        m_IsFirstOpen = true;
        m_ArtiDict_MerchantNPC.Clear();
        for (int i = 0; i < MerChantNPCArticle.Count; i++)
        {
            // Dictionary.Add throws if two entries share an ArticleType, so each type may appear
            // only once in MerChantNPCArticle.
            m_ArtiDict_MerchantNPC.Add(MerChantNPCArticle[i].ArticleType, MerChantNPCArticle[i].NodeIndexList);
        }
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
        // Lifts the bans on unsold stock so those IDs can drop elsewhere after despawn.
        OnBackToHall();
    }

    public override void ActiveNPC()
    {
        base.ActiveNPC();
        // Each handler is removed in InactiveNPC with the same method reference, so listeners do
        // not pile up across activations.
        EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("DecideMerchantWelcomeTip", DecideMerchantWelcomeTip);
        EventCenter.GetInstance().AddEventListener<List<ReceiveValueClass>>("WelcomeOrSaleOut", WelcomeOrSaleOut);
        EventCenter.GetInstance().AddEventListener<List<EventValueClass>>("ShowGoods", ShowGoods);

    }

    public override void InactiveNPC()
    {
        base.InactiveNPC();
        EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("DecideMerchantWelcomeTip", DecideMerchantWelcomeTip);
        EventCenter.GetInstance().RemoveEventListener<List<ReceiveValueClass>>("WelcomeOrSaleOut", WelcomeOrSaleOut);
        EventCenter.GetInstance().RemoveEventListener<List<EventValueClass>>("ShowGoods", ShowGoods);

    }

    public GraphSpace.DialogueGraph GetArticleNode(TypeOfArticle articleType)
    {
        // The indexer throws if the type has no entry. Random.Range with ints excludes the upper
        // bound, so with 3 graphs it returns index 0, 1 or 2.
        if (m_ArtiDict_MerchantNPC[articleType].Count == 0)
        {
            throw (new Exception("SOMETHING WRONG HERE"));
        }
        return (m_ArtiDict_MerchantNPC[articleType][UnityEngine.Random.Range(0, m_ArtiDict_MerchantNPC[articleType].Count)]);
    }
    public GraphSpace.DialogueGraph GetArticleNode(TypeOfArticle articleType, int inListIndex)
    {
        if (m_ArtiDict_MerchantNPC[articleType].Count < inListIndex)
        {
            throw (new Exception("SOMETHING WRONG HERE"));
        }
        return (m_ArtiDict_MerchantNPC[articleType][inListIndex]);
    }
    /// <summary>
    /// Closes the list UI, releases the camera, and plays the thanks line with its animation if
    /// something was bought, otherwise the general closing line.
    /// </summary>
    public void CloseSellPanel()
    {
        LootManager.LootMngIns.CloseMerchantListUI();
        MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
        if (BuyAnythingThisTime)
        {
            ArticleDisplay(TypeOfArticle.Close_BuySomething, DialogIcon);
            DialogManager.ChangeNPCIcon(DialogIcon);
            PlayThxAnim();
        }
        else
        {
            PlayTalk();
            ArticleDisplay(TypeOfArticle.Close_Gen, DialogIcon);
            DialogManager.ChangeNPCIcon(DialogIcon);
        }
        BuyAnythingThisTime = false;
        // Switching the trigger off and on lets Unity register an overlapping player with it again
        // after the panel closes.
        MainTrigger.enabled = false;
        MainTrigger.enabled = true;
    }
    protected override void EnterTalkingAnim()
    {
        base.EnterTalkingAnim();
        PlayTalk();
    }
    protected override void ExitTalkingAnim()
    {
        base.ExitTalkingAnim();
        Neon.SetBool("Talk", false);
    }
    public void PlayThxAnim()
    {
        MyAnimator.SetBool("PlayThanks", true);
        Neon.SetBool("PlayThanks", true);
        // The bool acts as a one-shot trigger that CloseThxTrigger clears 0.1 s later; Invoke
        // finds it by name, so renaming that method breaks this.
        Invoke("CloseThxTrigger", 0.1f);
    }
    public void PlayTalk()
    {
        Neon.SetBool("Talk", true);
    }
    protected void CloseThxTrigger()
    {
        MyAnimator.SetBool("PlayThanks", false);
        Neon.SetBool("PlayThanks", false);
    }
    public void PlayFailActionAnim()
    {
        MyAnimator.SetBool("ActionFail", true);
        Neon.SetBool("ActionFail", true);
        Invoke("CloseFailTrigger", 0.1f);
    }
    protected void CloseFailTrigger()
    {
        MyAnimator.SetBool("ActionFail", false);
        Neon.SetBool("ActionFail", false);
    }
    public void DecideMerchantWelcomeTip(List<ReceiveValueClass> val)
    {
        // The integer Range gives 0 to 3, and that value is the branch index handed back to the
        // waiting dialogue node.
        var tipIndex = UnityEngine.Random.Range(0, 4);
        GraphSpace.ReceiveFromCode.FinishThisNode(val, tipIndex);
    }
    public void WelcomeOrSaleOut(List<ReceiveValueClass> val)
    {
        // Branch 0 when LootManager can still drop equipment of any type, branch 1 when it cannot.
        if (LootManager.LootMngIns.CheckIfCanDropEquip(LootManager.LimitTypeOfGearDrop.AnyType))
        {
            GraphSpace.ReceiveFromCode.FinishThisNode(val, 0);
        }
        else
        {
            GraphSpace.ReceiveFromCode.FinishThisNode(val, 1);
        }
    }
    public bool IsFirstOpen { get { return m_IsFirstOpen; } set { m_IsFirstOpen = value; } }
    protected void ShowGoods(List<EventValueClass> val)
    {
        // Does nothing while the goods panel is already showing. Clearing m_IsFirstOpen afterwards
        // makes later openings reuse the stock.
        if (!LootManager.LootMngIns.LootInfoMng.GoodsPanel.activeInHierarchy)
        {
            LootManager.LootMngIns.LootInfoMng.BeforeOpenMerchant();
            LootManager.LootMngIns.LootInfoMng.GoodsSellPanelScript.BlackMask.enabled = true;
            DecideTheLoot(LootManager.LimitTypeOfGearDrop.AnyType, false);
            m_IsFirstOpen = false;
        }
    }
    public void RefreshItem(LootManager.LimitTypeOfGearDrop limitType)
    {
        // Releases the current stock before DecideTheLoot rerolls with isFresh set.
        for (int i = 0; i < LastTimeRemainedEIDList.Count; i++)
        {
            LootManager.LootMngIns.RecoverGearDropPermission(LastTimeRemainedEIDList[i]);
        }
        LastTimeRemainedEIDList.Clear();
        DecideTheLoot(limitType, true);
    }
    public void SellItem(int EID)
    {
        // Once the ID leaves this list, later recoveries skip it, so the sold item's drop stays
        // banned.
        LastTimeRemainedEIDList.Remove(EID);
        LootManager.LootMngIns.BanGearDropPermission(EID);
    }
    public virtual void DecideTheLoot(LootManager.LimitTypeOfGearDrop limitType, bool isFresh)
    {
        if (LootDecisionType == RActSpawnLoot.TypeOfLootDecision.ByLootMngRule)
        {
            LootManager.LootMngIns.PrepareWorkBeforeDropLoot(LootManager.DROP_QUALITY_TYPE.MERCHANT, true, false);
            List<int> newEIDList = new List<int>();
            // Restocks only on the first opening or a refresh; otherwise the existing list is
            // shown unchanged.
            if (m_IsFirstOpen || isFresh)
            {
                for (int i = 0; i < LastTimeRemainedEIDList.Count; i++)
                {
                    LootManager.LootMngIns.RecoverGearDropPermission(LastTimeRemainedEIDList[i]);
                }
                LastTimeRemainedEIDList.Clear();
                // Picks go to newEIDList, so LastTimeRemainedEIDList stays empty here and the loop
                // runs EquipmentLootNum times, banning each ID as soon as it is picked.
                for (int i = 0; i < EquipmentLootNum && LastTimeRemainedEIDList.Count == 0; i++)
                {
                    LootManager.LootMngIns.PrepareWorkBeforeDropLoot(LootManager.DROP_QUALITY_TYPE.MERCHANT, true, false);
                    int EID = LootManager.LootMngIns.DecideEquipmentIDFromTheGenre(limitType);
                    LootManager.LootMngIns.BanGearDropPermission(EID);
                    newEIDList.Add(EID);
                }
                for (int i = 0; i < newEIDList.Count; i++)
                {
                    // With EquipmentLootNum 3 and picks 12, 0 and 7, the stock becomes 12 and 7.
                    if (newEIDList[i] != 0)
                    {
                        LastTimeRemainedEIDList.Add(newEIDList[i]);
                    }
                }
            }
        }
        // Runs for every decision type; isFresh is passed to the UI as well.
        LootManager.LootMngIns.OpenMerchantListUI(LastTimeRemainedEIDList, this, isFresh);
    }
    public void ArticleDisplay(TypeOfArticle articleType, Sprite icon)
    {
        DialogManager.StartNPCDialog(GetArticleNode(articleType), this, icon);
    }
    /// <summary>
    /// Lifts the bans but keeps the list, unlike OnBackToHall, which also clears it.
    /// </summary>
    public void RecoverDropPermissionOnLevelChange()
    {
        foreach(var i in LastTimeRemainedEIDList)
        {
            LootManager.LootMngIns.RecoverGearDropPermission(i);
        }
    }
    public void OnBackToHall()
    {
        if (LastTimeRemainedEIDList.Count != 0)
        {
            for (int i = 0; i < LastTimeRemainedEIDList.Count; ++i)
            {
                LootManager.LootMngIns.RecoverGearDropPermission(LastTimeRemainedEIDList[i]);
            }
            LastTimeRemainedEIDList.Clear();
        }
    }
}

/*
 * Shop slot that sells one piece of gear for synthetic metal, built on the loot button.
 * InitLootButton fills the icon and price, and UpdatePriceColor paints the price green or red
 * against the current balance. OnBeChosen buys the item only while the slot is interactable: it
 * spends the currency, spawns the vanish effect and hands the slot back through RecycleEquipment.
 * Hovering opens or closes the merchant detail panel rather than the loot one, and ClearButton
 * empties the slot between pages.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;

public class EGoodsButton : ELootButton
{
    //该页面物品对应售价
    public int Cost;

    [Tooltip("售价显示用文本框")]
    public Text PriceText;

    [Tooltip("背景图以外所有图片根节点")]
    public GameObject ImageGroupObj;

    /// <summary>
    /// The base setup runs first so MyEquipmentID, EType and MyInfoMng are set; then the shop price
    /// for this ID is read and coloured.
    /// </summary>
    public override void InitLootButton(int EID)
    {
        base.InitLootButton(EID);
        ImageGroupObj.gameObject.SetActive(true);
        IconImage.sprite = IconManager.GetEquipIcon(EID);
        IconImage.enabled = true;

        Cost = CurrencyMng.CurrencyMngIns.GetGearShopPrice(EID);
        UpdatePriceColor();
    }

    //上一页面内容退出时调用，清空当前展示
    public void ClearButton()
    {
        ChangeButtonState(TARGET_STATE.ON_ENTER, false);
        ToggleInteractPermit(false);
        IconImage.enabled = false;
        IconImage.sprite = null;
        PriceText.text = "";
    }

    //根据当前持有货币更改本格子价格文本颜色
    public void UpdatePriceColor()
    {
        string priceColorText;
        // Equality counts as affordable: with Cost 50 and 50 metal held, the price shows green.
        if (Cost <= CurrencyMng.CurrencyMngIns.SynMetalNum)
        {
            priceColorText = "<color=\"green\">" + Cost.ToString() + "</color>";
        }
        else
        {
            priceColorText = "<color=\"red\">" + Cost.ToString() + "</color>";
        }

        PriceText.text = priceColorText;
    }

    public void FillDetailData(EquipmentDetailTextBox detailBox)
    {
    }

    public override void OnBeChosen()
    {
        // Only an interactable slot can be bought; a slot already locked by
        // ToggleInteractPermit(false) just closes the merchant detail panel.
        if (interactable)
        {
            if (Cost <= CurrencyMng.CurrencyMngIns.SynMetalNum)
            {
                // The slot is locked before the currency is spent, so a second click during the
                // effect lands in the non-interactable branch instead of paying again.
                ToggleInteractPermit(false);
                CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal, Cost);

                //购入后变为不可再购状态，添加购入消失效果，之后回收本格子
                RectTransform buyEffect = MainLevelScene.Instance.UIPool.Spawn(LootManager.LootMngIns.LootInfoMng.RecycleEffect).GetComponent<RectTransform>();
                buyEffect.SetParent(transform.parent);
                buyEffect.offsetMin = ButtonRectTrans.offsetMin;
                buyEffect.offsetMax = ButtonRectTrans.offsetMax;
                buyEffect.position = ButtonRectTrans.position;
                buyEffect.localScale = Vector3.one;

                RecycleEquipment();
                LootManager.LootMngIns.LootInfoMng.AfterSell();
            }
            else
            {
                LootInfoListMng.DisplayNotEnoughCash();
            }
            return;
        }

        LootManager.LootMngIns.LootInfoMng.CloseMerELootDetailInfo();
    }

    public void RecycleEquipment()
    {
        // The generated gear is added to the lab's recycled equipment and hidden; if generation
        // yields nothing, the slot is still handed back to the list.
        Equipment relGear = MainLevelScene.Instance.GenerateEquipmentByID(MyEquipmentID);
        if (relGear)
        {
            MachineLabUI.Instance.AddRecycledEquipment(relGear, true);
            relGear.BeHidden(1);
        }

        LootManager.LootMngIns.LootInfoMng.RecycleEGoodsButton(this);
    }

    //点击效果，如果剩余金额足够购入当前商品，进行购入，剩余金额不够给出「购入金额不足」的提示
    public override void PointerFunc_ConfirmButtonClick()
    {
        // Clicks and submits are ignored while a dialog is open, so nothing is bought behind it.
        if (DialogManager.IsInDialog)
        {
            return;
        }

        base.PointerFunc_ConfirmButtonClick();
    }

    public override void PointerFunc_PEnter()
    {
        if (CanBePEnterState)
        {
            ChangeButtonState(TARGET_STATE.ON_ENTER, true);
        }

        if (MyInfoMng)
        {
            MyInfoMng.ShowMerELootDetailInfo(this);
        }
    }

    public override void PointerFunc_PExit()
    {
        if (CanBePEnterState)
        {
            ChangeButtonState(TARGET_STATE.ON_ENTER, false);
        }

        if (MyInfoMng)
        {
            MyInfoMng.CloseMerELootDetailInfo();
        }
    }
}

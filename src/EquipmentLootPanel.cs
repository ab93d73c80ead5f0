/*
 * Drives the equipment loot screen for a room loot box. OpenELootList locks player action, camera
 * follow and the map. It spawns one pooled button per equipment id and adds up each item's recycle
 * price. The buttons stay hidden until the panel's open animation completes. The player can
 * inspect an item against the currently equipped gear, pick one, or sell the whole batch for the
 * summed synthetic metal and secret data. Picking or selling sets an animator bool on the panel.
 * The close-box callback then runs CloseElootList, which undoes the locks and calls back the loot
 * box.
 */
using System.Collections;
using System.Collections.Generic;
using Pixeye.Unity;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

/// <summary>
/// 地图关于当前loot面板的总面板
/// </summary>
public class EquipmentLootPanel : MonoBehaviour, IUIModuleSwitcher
{
    /// <summary>
    /// The box whose loot is shown. AfterChoseELoot and SellLoot read its position without a null
    /// check, so OpenELootList must have set it first.
    /// </summary>
    protected RoomLootBox m_CurLootBox;
    public LootInfoListMng.StateOfInterface InterfaceState = LootInfoListMng.StateOfInterface.Inactive;
    /// <summary>
    /// 相关内容已被相关拾取管理类管理，用于Loot被拾取时的效果
    /// </summary>
    [Tooltip("")]
    public GameObject DestroyEffect;

    [Header("装备Loot相关")]
    /// <summary>
    /// 装备Loot界面整体
    /// </summary>
    [Tooltip("整体装备loot界面")]
    public GameObject TotalELootPanel;
    [Tooltip("")]
    public BoxUIAnimEvent TotalELootUIAnim;
    /// <summary>
    /// Loot框的预制件
    /// </summary>
    [Tooltip("武器Loot框Pre")]
    public GameObject WLootButtonPre;
    [Tooltip("")]
    public GameObject ALootButtonPre;
    [Tooltip("")]
    public GameObject ELootButtonPre;
    [Tooltip("")]
    public GameObject CLootButtonPre;
    /// <summary>
    /// 存放Loot框的父节点
    /// </summary>
    [Tooltip("装备Loot按钮 父节点")]
    public Transform LootEListTrans;
    /// <summary>
    /// 当前装备Loot列表
    /// </summary>
    [HideInInspector]
    public List<ELootButton> CurrentELootList=new List<ELootButton>();
    /// <summary>
    /// 全部出售后合成金属收入显示
    /// </summary>
    [Tooltip("全部出售后合成金属收入文本")]
    public Text EquipSellSMReward;
    [Tooltip("全部出售后机密数据收入文本")]
    public Text EquipSellSDReward;
    /// <summary>
    /// 装备Loot详细信息框
    /// </summary>
    [Tooltip("装备详细信息框")]
    public EquipmentDetailPanel EDetailPanel;

    /// <summary>
    /// 出售按钮
    /// </summary>
    [Tooltip("装备出售按钮")]
    public EventSingleButton EquipSellButton;
    /// <summary>
    /// 回收确认面板
    /// </summary>
    [Tooltip("装备出售确认面板")]
    public GameObject SellConfirmPanel;
    [Tooltip("确认出售文本")]
    public Text Lab_ConfirmSell;
    [Tooltip("装备出售确认按钮")]
    public EventSingleButton Btn_ConfirmSell;
    [Tooltip("装备出售取消按钮")]
    public EventSingleButton Btn_CancleSell;

    [Foldout("当前装备信息框相关", true)]
    /// <summary>
    /// 当前装备的详细信息框
    /// </summary>
    [Tooltip("当前已安装装备的详细信息框")]
    public EquipmentDetailPanel EquippedEDteailPanel;
    /// <summary>
    /// 当前装备信息面板
    /// </summary>
    [Tooltip("当前装备信息面板")]
    public ScrollRect SR_EquipPanel;
    [Tooltip("")]
    public float ScrollDis = 120;

    [Header("PAb Loot相关")]
    /// <summary>
    /// Loot信息面板
    /// </summary>
    [Tooltip("Loot详细信息面板")]
    public ScrollRect SR_LootInforPanel;

    /// <summary>
    /// 当前显示的武器拥有的那个装备信息框对应的武器index
    /// </summary>
    private int m_curEquippedWpDetailBoxIndex;
    /// <summary>
    /// 总可出售的这批Loot的合成金属
    /// </summary>
    protected int m_sellSMReward=0;
    /// 总可出售这批Loot的机密数据
    protected int m_sellSDReward = 0;
    //分别用于计算，只会借用其返回的结果

    private void Start()
    {
        // Buttons are spawned inactive, so they appear only here, once the open animation
        // finishes. In the tutorial the sell button and both reward texts stay hidden. Otherwise
        // the texts show the totals summed in OpenELootList.
        TotalELootUIAnim.OnOpenCompleteEvent += () =>
        {
            foreach (var tE in CurrentELootList)
            {
                tE.gameObject.SetActive(true);
            }
            if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial)
            {
                EquipSellButton.gameObject.SetActive(false);
                EquipSellSMReward.gameObject.SetActive(false);
                EquipSellSDReward.gameObject.SetActive(false);
            }
            else
            {
                EquipSellButton.gameObject.SetActive(true);
                EquipSellSMReward.gameObject.SetActive(true);
                EquipSellSMReward.text = m_sellSMReward.ToString(); 
                EquipSellSDReward.gameObject.SetActive(true);
                EquipSellSDReward.text = m_sellSDReward.ToString();
            }
        };
        // The close-box event is the one that runs CloseElootList and so restores player control.
        // The close-complete handler below only hides the panel and reenables the sell button.
        TotalELootUIAnim.OnCloseBoxEvent += () =>
        {
            EquipSellSMReward.gameObject.SetActive(false);
            EquipSellSDReward.gameObject.SetActive(false);
            TotalELootPanel.SetActive(false);
            EquipSellButton.ToggleInteractPermit(true);
            CloseElootList();
        };
        TotalELootUIAnim.OnCloseCompleteEvent += () =>
        {
            EquipSellSMReward.gameObject.SetActive(false);
            EquipSellSDReward.gameObject.SetActive(false);
            TotalELootPanel.SetActive(false);
            EquipSellButton.ToggleInteractPermit(true);
        };
    }
    /// <summary>
    /// 打开E Loot列表
    /// </summary>
    /// <param name="EIDList"></param>
    public void OpenELootList( List<int> EIDList,RoomLootBox curBox)
    {
        // Claims the Loot UI module, so BasicNPC.ActualInteractFunc refuses interactions until
        // CloseElootList sets it back to Null.
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Loot);
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(false,gameObject);
        UIManager.UIMInstance.LMapManager.CloseMapAndBanShow(gameObject);
        // The totals are reset before summing, because they still hold the previous box's sums.
        m_sellSMReward = 0;
        m_sellSDReward = 0;
        InterfaceState = LootInfoListMng.StateOfInterface.Actived;
        m_CurLootBox =curBox;
        MainLevelScene.Instance.TogglePlayerActionPermit(false,gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(false,gameObject);
        TotalELootPanel.SetActive(true);
        ClearCurELootList();
        // GetGearRecyclePrice returns two values per id: index 0 goes to synthetic metal and index
        // 1 to secret data. Example: prices [10,2] and [5,1] give totals of 15 and 3.
        for (int i=0;i<EIDList.Count;i++)
        {
            SpawnLootEButton(EIDList[i]);
            m_RewardRes=CurrencyMng.CurrencyMngIns.GetGearRecyclePrice(EIDList[i]);
            m_sellSMReward += m_RewardRes[0];
            m_sellSDReward += m_RewardRes[1];
        }
    }

    /// <summary>
    /// 关闭E Loot列表
    /// </summary>
    public void CloseElootList()
    {
        // Each lock taken in OpenELootList (UI module, map, player action, camera, weapon HUD) is
        // released here with the same GameObject argument.
        UIManager.UIMInstance.AssignCurUITotalModule(UIManager.TotalModuleOfUI.Null);
        UIManager.UIMInstance.LMapManager.ToggleLMapShowPermission(true, gameObject);
        InterfaceState = LootInfoListMng.StateOfInterface.Inactive;
        EquippedEDteailPanel.gameObject.SetActive(false);
        EDetailPanel.gameObject.SetActive(false);
        ClearCurELootList();
        MainLevelScene.Instance.TogglePlayerActionPermit(true,gameObject);
        MainLevelScene.Instance.ToggleCameraFollow(true,gameObject);
        if (m_CurLootBox) m_CurLootBox.CallBackTheBox();
        BattleInfoShowMng.BIMInstance.ToggleWeaponRotHUDByGo(true, gameObject);
    }

    /// <summary>
    /// 清除当前Loot列表
    /// </summary>
    protected void ClearCurELootList()
    {
        for(int i=0;i<CurrentELootList.Count;i++)
        {
            // The ON_ENTER state is cleared on each button before it goes back to UIPool.
            CurrentELootList[i].ChangeButtonState(CustomButton.TARGET_STATE.ON_ENTER,false);
            MainLevelScene.Instance.UIPool.Despawn(CurrentELootList[i].transform);
        }
        // The list is emptied after the loop, so the indexes stay valid while buttons are
        // despawned.
        CurrentELootList.Clear();
    }

    /// <summary>
    /// 根据EquipmentID生成Loot按钮
    /// 生成后注册不包含EID\EType\OnBeSelectedEvent
    /// </summary>
    /// <param name="EID"></param>
    protected void SpawnLootEButton(int EID)
    {
        GameObject buttonPre = null;
        // Ids unknown to GearData get no button.
        if(GearData.GetEDataByID(EID)==null)return;
        ELootButton lootButton;
        // The first decimal digit chooses the prefab: 1 picks WLootButtonPre, 2 ALootButtonPre, 3
        // ELootButtonPre, 4 CLootButtonPre. Example: 2015 starts with '2' and uses ALootButtonPre.
        // Any other first character, including '-' for a negative id, leaves the prefab null and
        // nothing is spawned.
        switch (EID.ToString()[0].ToString())
        {
            case "1":
                buttonPre = WLootButtonPre;
                break;
            case "2":
                buttonPre = ALootButtonPre;
                break;
            case "3":
                buttonPre = ELootButtonPre;
                break;
            case "4":
                buttonPre = CLootButtonPre;
                break;
        }
        if(buttonPre==null)return;
        // A pooled instance is reparented, and its scale and local position are reset so it fits
        // the list layout.
        lootButton=MainLevelScene.Instance.UIPool.Spawn(buttonPre).GetComponent<ELootButton>();
        lootButton.transform.SetParent(LootEListTrans);
        lootButton.transform.localScale=Vector3.one;
        lootButton.ButtonRectTrans.localPosition=Vector3.zero;
        lootButton.InitLootButton(EID);
        CurrentELootList.Add(lootButton);
        // The button is hidden here and shown by the open-complete callback in Start.
        lootButton.gameObject.SetActive(false);
    }
    /// <summary>
    /// 显示ELoot按钮的详细信息
    /// </summary>
    /// <param name="theButton"></param>
    public void ShowELootDetailInfo(ELootButton theButton)
    {
        // The equipped-item panel is moved to the loot info component's position before it is
        // filled.
        EquippedEDteailPanel.GetComponent<RectTransform>().position = LootManager.LootMngIns.LootInfoMng.LootBoxCompRectTran.position;
        EDetailPanel.gameObject.SetActive(true);
        EDetailPanel.ShowEqDetailInfo(theButton.MyEquipmentID,theButton.EType);
        int curEquippedEID = 0;
        // DetailBoxList slots are switched per type: Weapon shows slot 0, Armor slot 1 and Core
        // slot 3. Engine leaves the slots as they were. Armor and Engine read the player's mode
        // directly. Core and Weapon check that a mode or weapon exists first, so curEquippedEID
        // can stay 0.
        switch (theButton.EType)
        {
            case Equipment.EquipmentType.Armor:
                curEquippedEID = MainLevelScene.PlayerSc.ArmorMode.EquipmentID;
                EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(true);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(false);
                break;
            case Equipment.EquipmentType.Core:
                EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(false);
                if (MainLevelScene.PlayerSc.CoreMode)
                {
                    curEquippedEID = MainLevelScene.PlayerSc.CoreMode.EquipmentID;
                    EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(true);
                }
                break;
            case Equipment.EquipmentType.Engine:
                curEquippedEID = MainLevelScene.PlayerSc.EngineMode.EquipmentID;
                break;
            case Equipment.EquipmentType.Weapon:
                EquippedEDteailPanel.DetailBoxList[1].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[2].gameObject.SetActive(false);
                EquippedEDteailPanel.DetailBoxList[3].gameObject.SetActive(false);
                if (MainLevelScene.PlayerSc.CurrentWeapon)
                {
                    curEquippedEID = MainLevelScene.PlayerSc.CurrentWeapon.EquipmentID;
                    EquippedEDteailPanel.DetailBoxList[0].gameObject.SetActive(true);
                    m_curEquippedWpDetailBoxIndex = MainLevelScene.PlayerSc.CurrentWeaponIndex;
                }
                break;
        }
        // Both branches fill and compare the same way. When nothing is equipped for that type (id
        // 0), ShowAllPositive is also called on the loot panel.
        if (curEquippedEID != 0)
        {
            EquippedEDteailPanel.gameObject.SetActive(true);
            EquippedEDteailPanel.ShowEqDetailInfo(curEquippedEID, theButton.EType);
            EDetailPanel.CompareProperty(curEquippedEID,theButton.EType);
        }
        else
        {
            EquippedEDteailPanel.gameObject.SetActive(true);
            EquippedEDteailPanel.ShowEqDetailInfo(curEquippedEID, theButton.EType);
            EDetailPanel.CompareProperty(curEquippedEID, theButton.EType);
            EDetailPanel.ShowAllPositive(theButton.EType);
        }
        // Every other button gets its lock image shown while one item's details are open;
        // CloseELootDetailInfo hides all of them again.
        for (int i = 0; i < CurrentELootList.Count; i++)
        {
            if (CurrentELootList[i]!=theButton)
            {
                CurrentELootList[i].ChosenLockImg.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 关闭ELoot按钮的详细信息
    /// </summary>
    /// <param name="theButton"></param>
    public void CloseELootDetailInfo(ELootButton theButton)
    {
        for (int i = 0; i < CurrentELootList.Count; i++)
        {
            CurrentELootList[i].ChosenLockImg.gameObject.SetActive(false);
        }
        EDetailPanel.CleanDetailPanel();
        EDetailPanel.gameObject.SetActive(false);
        EquippedEDteailPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// 选择想要的ELoot按钮后
    /// </summary>
    /// <param name="chosenOne"></param>
    public void AfterChoseELoot(ELootButton chosenOne)
    {
        // Every button except the chosen one is abandoned, and the sell button is disabled so the
        // batch cannot also be sold.
        for (int i = 0; i < CurrentELootList.Count; i++)
        {
            if (CurrentELootList[i]!=chosenOne)
            {     
                CurrentELootList[i].OnBeAbandoned();
            }
        }
        EquipSellButton.ToggleInteractPermit(false);
        // The panel closes 0.65 seconds after the choice by setting the Close bool on the panel
        // animator.
        StartCoroutine(DelayCloseELootPanel(0.65f));
        AudioManager.AudioMngIns.PlayLootGetSE(LootManager.ClassOfLoot.Equipment,m_CurLootBox.transform.position);
    }
    private IEnumerator DelayCloseELootPanel(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        TotalELootUIAnim.RelAnim.SetBool("Close",true);
    }

    /// <summary>
    /// 显示装备出售确认面板
    /// </summary>
    private void ShowSellConfirmPanel()
    {
        SellConfirmPanel.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// 关闭装备回收确认面板
    /// </summary>
    private void CloseSellConfirmPanel()
    {
        SellConfirmPanel.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// 回收这些装备
    /// </summary>
    private void SellLoot()
    {
        //为Player增加金钱，这些Loot消失
        CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SyntheticMetal,m_sellSMReward);
        // The two floating currency texts get separate random offsets above the box. Synthetic
        // metal goes at x 0 to 1 and y 1.5 to 2. Secret data goes at x -1 to 0 and y 0.5 to 1.
        Vector3 posToSpawnSMChangeText = m_CurLootBox.transform.position + new Vector3(Random.Range(0f, 1f), Random.Range(1.5f, 2f), 0);
        BattleInfoShowMng.BIMInstance.SpawnCurrencyChangeInfo(CurrencyMng.TypeOfCurrency.SyntheticMetal,m_sellSMReward,posToSpawnSMChangeText);
        CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData, m_sellSDReward);
        posToSpawnSMChangeText = m_CurLootBox.transform.position + new Vector3(Random.Range(-1f, 0f), Random.Range(.5f, 1f), 0);
        BattleInfoShowMng.BIMInstance.SpawnCurrencyChangeInfo(CurrencyMng.TypeOfCurrency.SecrectData, m_sellSDReward, posToSpawnSMChangeText);
        EquipSellButton.ToggleInteractPermit(false);
        // Drop permission is restored for every sold id, and the destroy effect is spawned, before
        // ClearCurELootList empties the list this loop reads.
        for (int i=0;i< CurrentELootList.Count; i++)
        {
            LootManager.LootMngIns.RecoverGearDropPermission(CurrentELootList[i].MyEquipmentID);
            CurrentELootList[i].SpawnOnDestroyedEffect();
        }
        ClearCurELootList();
        CloseSellConfirmPanel();
        // Selling ends with the Recycle animator bool instead of Close.
        TotalELootUIAnim.RelAnim.SetBool("Recycle",true);
    }

    /// <summary>
    /// 翻动提示栏滚轮
    /// 需要用按钮实现功能，游戏手柄的右侧扳机
    /// direction为是否往上
    /// </summary>
    /// <param name="direction"></param>
    public void ScrollLootItem(int direction)
    {
        // The position moves by ScrollDis in content pixels, converted to a normalized step.
        // Example: ScrollDis 120 and a content height of 1200 change it by 0.1 per call. The sign
        // of direction sets the way.
        SR_LootInforPanel.verticalNormalizedPosition += direction * (ScrollDis / SR_LootInforPanel.content.rect.height);
    }

    #region IUISwitchModule
    /// <summary>
    /// The module switch hooks do nothing here. Only GetName gives a value, the GameObject's name.
    /// </summary>
    public void OnEnterThisModule()
    {
    }

    public void OnLeaveThisModule()
    {
    }

    string IUIModuleSwitcher.GetName()
    {
        return name;
    }

    void IUIModuleSwitcher.ChangeToControllerMode(bool activeModule)
    {
    }

    void IUIModuleSwitcher.ChangeToKeyboradNMouseMode(bool activeModule)
    {
    }

    #endregion


    /// <summary>
    /// Holds the price array last returned by GetGearRecyclePrice, which OpenELootList reassigns
    /// for every id.
    /// </summary>
    protected int[] m_RewardRes=new int[2];
}

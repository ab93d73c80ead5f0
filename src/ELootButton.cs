/*
 * Base button for one equipment choice in the loot menu. It stores the equipment ID, derives the
 * gear type from it, and routes every Unity selection, pointer and submit event into three virtual
 * hooks: PEnter, PExit and ConfirmButtonClick. By default these open or close the loot detail
 * panel, and on confirm they generate the gear into the lab, report the choice to LootInfoListMng
 * and play a vanish effect. OnSpawned has to run before any effect is spawned, because it caches
 * ButtonRectTrans, whose layout those effects copy. ToggleInteractPermit is the one gate that both
 * blocks later events and clears the hover highlight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PathologicalGames;

//进入游戏界面时出现的三选一菜单中武器按钮脚本
public class ELootButton : CustomButton
{
    //持有物品ID，用来正确生成物品
    [HideInInspector]
    public int MyEquipmentID;
    //对应RectTransform块
    [HideInInspector]
    public RectTransform ButtonRectTrans;

    //持有物品类型说明
    [Header("LootE Box")]
    public Equipment.EquipmentType EType;

    #region LootE
    protected Player ThePlayer;

    protected LootInfoListMng MyInfoMng;

    protected WeaponDataForUI MyWeaponData;

    protected ArmorDataForUI MyArmorData;

    protected EngineDataForUI MyEngineData;

    protected CoreDataForUI MyCoreData;

    protected WeaponDataForUI ComparedWData;

    protected ArmorDataForUI ComparedAData;

    protected EngineDataForUI ComparedEData;

    protected CoreDataForUI ComparedCData;

    //可进行比较的对应部件已存在
    [HideInInspector]
    public bool ExistDataToCompare;

    [Tooltip("被弃选时的Icon")]
    public GameObject AbandonedIcon;

    [Tooltip("装备图标用Image控件")]
    public Image IconImage;

    [Tooltip("三选一用锁定图标")]
    public Image ChosenLockImg;

    public WeaponDataForUI GetWeaponData => MyWeaponData;
    public ArmorDataForUI GetArmorData => MyArmorData;
    public EngineDataForUI GetEngineData => MyEngineData;
    public CoreDataForUI GetCoreData => MyCoreData;

    #endregion

    //从对象池中取出时执行，重置状态
    public void OnSpawned(SpawnPool pool)
    {
        AbandonedIcon.SetActive(false);
        ChosenLockImg.gameObject.SetActive(false);
        ToggleInteractPermit(true);

        // ButtonRectTrans is cached only here, so the effects spawned from OnBeChosen and
        // SpawnOnDestroyedEffect depend on the button having come from the pool.
        ButtonRectTrans = GetComponent<RectTransform>();
    }

    //初始化对应内容
    public virtual void InitLootButton(int EID)
    {
        MyInfoMng = LootManager.LootMngIns.LootInfoMng;
        ThePlayer = LootManager.LootMngIns.ThePlayer;
        MyEquipmentID = EID;
        // The type comes from the first decimal digit of the ID, so ID 2107 gives "2" and Armor. A
        // leading digit outside 1–4, or the "-" of a negative ID, matches no case and leaves EType
        // as it was.
        string mType = EID.ToString().Substring(0, 1);
        switch (mType)
        {
            case "1":
                EType = Equipment.EquipmentType.Weapon;
                break;

            case "2":
                EType = Equipment.EquipmentType.Armor;
                break;

            case "3":
                EType = Equipment.EquipmentType.Engine;
                break;

            case "4":
                EType = Equipment.EquipmentType.Core;
                break;
        }

        IconImage.enabled = true;
        IconImage.sprite = IconManager.GetEquipIcon(EID);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);

        // The base handling always runs first; the hook fires only when the button is active and
        // interactable, so a locked slot still gets Unity's own selection state but opens no
        // detail panel.
        if (!this.IsActive() || !this.IsInteractable())
        {
            return;
        }

        PointerFunc_PEnter();
    }

    public override void Select()
    {
        base.Select();

        if (!this.IsActive() || !this.IsInteractable())
        {
            return;
        }

        PointerFunc_PEnter();
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        base.OnPointerEnter(eventData);

        if (!this.IsActive() || !this.IsInteractable())
        {
            return;
        }

        PointerFunc_PEnter();
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        base.OnPointerExit(eventData);

        // A button that was locked while hovered skips PExit here; ToggleInteractPermit clears its
        // highlight instead.
        if (!this.IsActive() || !this.IsInteractable())
        {
            return;
        }

        PointerFunc_PExit();
    }

    public override void OnSubmit(BaseEventData eventData)
    {
        base.OnSubmit(eventData);

        if (!this.IsActive() || !this.IsInteractable())
        {
            return;
        }

        PointerFunc_ConfirmButtonClick();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        base.OnPointerClick(eventData);

        if (!this.IsActive() || !this.IsInteractable())
        {
            return;
        }

        // Mouse click and submit both end in the same confirm hook, so subclasses override only
        // PointerFunc_ConfirmButtonClick.
        PointerFunc_ConfirmButtonClick();
    }

    //弱泛型接口

    public virtual void PointerFunc_PEnter()
    {
        //鼠标进入对应物品时打开对应信息面板
        MyInfoMng.ShowELootDetailInfo(this);
    }

    public virtual void PointerFunc_PExit()
    {
        //鼠标离开对应按钮时关闭信息面板
        MyInfoMng.CloseELootDetailInfo(this);
    }

    public virtual void PointerFunc_ConfirmButtonClick()
    {
        OnBeChosen();
    }

    //被选中时，生成对应装备物品，销毁原本界面物体
    public virtual void OnBeChosen()
    {
        // The button is locked first, so a repeated submit cannot generate the gear twice.
        ToggleInteractPermit(false);

        Equipment relG = MainLevelScene.Instance.GenerateEquipmentByID(MyEquipmentID);
        if (relG)
        {
            MachineLabUI.Instance.AddRecycledEquipment(relG, true);
            relG.BeHidden(1);
        }

        // The choice is reported before the tutorial check and the effect, while the icon is still
        // shown.
        MyInfoMng.AfterChoseELoot(this);
        //及时生成，给予装备完整的初始化时间，确保后续判定正常进行
        if (MainLevelScene.Instance.GamePart == MainLevelScene.PartOfGame.InTutorial)
        {
            CheckForTutorial();
        }

        //生成后变为不可再选状态，添加生成消失效果
        IconImage.enabled = false;
        // The effect goes under the button's parent and copies the button's offsets, position and
        // unit scale, so it covers the same rectangle.
        RectTransform chosenEffect = MainLevelScene.Instance.UIPool.Spawn(LootManager.LootMngIns.LootInfoMng.RecycleEffect).GetComponent<RectTransform>();
        chosenEffect.SetParent(transform.parent);
        chosenEffect.offsetMin = ButtonRectTrans.offsetMin;
        chosenEffect.offsetMax = ButtonRectTrans.offsetMax;
        chosenEffect.position = ButtonRectTrans.position;
        chosenEffect.localScale = Vector3.one;
    }

    //被放弃后按钮变为灰色X，失去交互可能，将可能掉落装备权限还原
    public void OnBeAbandoned()
    {
        ToggleInteractPermit(false);
        if (ChosenLockImg)
        {
            ChosenLockImg.gameObject.SetActive(false);
        }
        AbandonedIcon.SetActive(true);

        // The ID is handed back to LootManager through RecoverGearDropPermission, restoring the
        // drop permission for this gear.
        LootManager.LootMngIns.RecoverGearDropPermission(MyEquipmentID);
    }

    public void SpawnOnDestroyedEffect()
    {
        RectTransform destroyEffect = MainLevelScene.Instance.UIPool.Spawn(LootManager.LootMngIns.LootInfoMng.DestroyEffect).GetComponent<RectTransform>();
        // Parenting to the button with a zero local position centres the effect on it. Moving it
        // to the button's parent afterwards keeps that world position, because SetParent keeps the
        // world position by default, and the effect no longer follows the button.
        destroyEffect.SetParent(ButtonRectTrans);
        destroyEffect.localScale = Vector3.one;
        destroyEffect.localPosition = Vector3.zero;
        destroyEffect.SetParent(ButtonRectTrans.parent);
    }

    //游戏初始部分专用检查
    protected void CheckForTutorial()
    {
        // Both machine-lab phases check against the range room; every other phase does nothing.
        switch (TutorialManager.TutorialMngIns.TutorialPhase)
        {
            case TutorialManager.PhaseOfTutorial.LootWeapons:
                TutorialManager.TutorialMngIns.MyWareHouse.CheckIfGotAllGears(MyEquipmentID);
                break;

            case TutorialManager.PhaseOfTutorial.MLab_AC:
                TutorialManager.TutorialMngIns.MyRangeRoom.CheckIfGetTheGear(MyEquipmentID);
                break;

            case TutorialManager.PhaseOfTutorial.MLab_E:
                TutorialManager.TutorialMngIns.MyRangeRoom.CheckIfGetTheGear(MyEquipmentID);
                break;
        }
    }

    public virtual void ToggleInteractPermit(bool toggle)
    {
        interactable = toggle;
        // Locking also clears the hover highlight, because a non-interactable button no longer
        // gets the exit hook that would clear it.
        if (!toggle)
        {
            ChangeButtonState(TARGET_STATE.ON_ENTER, false);
        }
    }

    //用列表而不是声明多个string省空间，考虑到事件驱动不会调用太频繁，可以省区临时分配的开销
    protected List<string> DetailInfoData = new List<string>();
}

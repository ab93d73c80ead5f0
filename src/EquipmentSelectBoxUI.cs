/*
 * Acts as one inventory slot button in the machine lab storage area. InitStoredE binds an
 * Equipment, derives the slot's UI type and loads the icon, and ClearStoredE empties the slot
 * again. Select, hover and exit events are passed to the MachineLabUI singleton only while its
 * CanAct and CanSubPageUIWork flags both hold; deselect is passed on unconditionally.
 */
using System;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class EquipmentSelectBoxUI : CustomButton
{
    [Header("储存区的装备选择框")]
    [HideInInspector] public bool IsActived;

    [Tooltip("该装备栏序号")]
    public int SelfIndex;

    [HideInInspector] public Equipment StoredEquipment;

    [HideInInspector] public int EID;
    public MachineLabUI.UIEquipmentType EType;

    public GameObject NewItemMark;

    [HideInInspector] public Image EImage;

    public Action<EquipmentSelectBoxUI> OnSelectEvent;


    protected RectTransform m_Rect;

    [Tooltip("")]
    public Image ActionProcess;


    public RectTransform RectTrans => m_Rect;

    public void InitStoredE(Equipment e)
    {
        // A null argument leaves the slot's previous contents untouched; ClearStoredE is what
        // empties a slot.
        if (e == null) return;
        StoredEquipment = e;
        EID = StoredEquipment.EquipmentID;
        // The icon path is built from the type folder and the ID, e.g. a Weapon with EID 12 loads
        // "EquipIcon/Weapon/12" under the icon root; an unlisted type keeps the previous EType and
        // has no type folder.
        var rootPath = IconManager.IconRootResURL + "EquipIcon/";
        switch (e.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Weapon:
                EType = MachineLabUI.UIEquipmentType.Weapon;
                rootPath += "Weapon/";
                break;
            case Equipment.EquipmentType.Armor:
                EType = MachineLabUI.UIEquipmentType.Armor;
                rootPath += "Armor/";
                break;
            case Equipment.EquipmentType.Engine:
                EType = MachineLabUI.UIEquipmentType.Engine;
                rootPath += "Engine/";
                break;
            case Equipment.EquipmentType.Core:
                EType = MachineLabUI.UIEquipmentType.Core;
                rootPath += "Core/";
                break;
            default:
                break;
        }

        var EIcon = Resources.Load<Sprite>(rootPath + EID);
        // A missing sprite yields a null load result, so the generic icon is shown instead.
        EImage.sprite = EIcon ? EIcon : IconManager.GenIcon;
        // m_Rect is only assigned here, so RectTrans stays null until the first non-null
        // InitStoredE call.
        m_Rect = GetComponent<RectTransform>();
    }

    public void ClearStoredE()
    {
        StoredEquipment = null;
        EID = 0;
        EImage.sprite = null;
        // The All type marks the slot as holding nothing.
        EType = MachineLabUI.UIEquipmentType.All;
    }

    public void ActiveBox(bool b)
    {
        IsActived = b;
        gameObject.SetActive(b);
    }

    public void ChangeChildSort(int index)
    {
        transform.SetSiblingIndex(index);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (!IfMachineLabCanWork()) return;

        base.Select();
        // The flag is false for a real selection and true for the hover call in
        // PointerFunc_PEnter.
        MachineLabUI.Instance.OnSelectEleOfInventory(this, false);

        // 调用
        OnSelectEvent?.Invoke(this);
    }

    public override void OnDeselect(BaseEventData eventData)
    {
        // Deselect has no CanAct guard, so the lab always hears that the selection was lost.
        base.OnDeselect(eventData);

        MachineLabUI.Instance.OnDeselectInventoryItem();

        ActionProcess.gameObject.SetActive(false);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!IfMachineLabCanWork()) return;

        base.OnPointerEnter(eventData);
        PointerFunc_PEnter();
    }

    protected void PointerFunc_PEnter()
    {
        MachineLabUI.Instance.OnSelectEleOfInventory(this, true);
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!IfMachineLabCanWork()) return;

        base.OnPointerExit(eventData);
        PointerFunc_PExit();
    }

    protected void PointerFunc_PExit()
    {
        MachineLabUI.Instance.EquipGearPanle.OnLostFocusOnInventoryEle();
        // The ActionProcess indicator is hidden on both exit and deselect.
        ActionProcess.gameObject.SetActive(false);
    }

    public void ToggleNewMark(bool flag)
    {
        NewItemMark.SetActive(flag);
    }

    protected bool IfMachineLabCanWork() => MachineLabUI.Instance.CanAct && MachineLabUI.Instance.CanSubPageUIWork;

}

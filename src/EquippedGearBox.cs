/*
 * Displays one equipped gear slot in the machine lab as a CustomButton. AssignEquipment stores the
 * equipment's ID, reference and type, then sets the slot icon; ClearProperty empties the slot
 * again. Pointer enter/exit and selection forward to MachineLabUI.Instance, but only while the lab
 * can act and, for selection, the game is not paused. BanActionForSec toggles the ActCD flag for a
 * timed cooldown that other code can check.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class EquippedGearBox : CustomButton
{
    [Header("线框图装备UI")]
    public Equipment.EquipmentType EType;
    [Tooltip("线框图编号")]
    public int WireBoxIndex;
    public int EID;

    public Image EImage;

    [Tooltip("新物品标记")]
    public GameObject NewMark;

    [HideInInspector]
    public Equipment RelativeE;

    protected List<string> tempList = new List<string>();
    protected List<float> tempValueList = new List<float>();

    protected WeaponDataForUI tempWD;
    protected ArmorDataForUI tempAD;
    protected EngineDataForUI tempED;
    protected CoreDataForUI tempCD;


    [HideInInspector]
    //用来控制冷却的一个bool变量
    public bool ActCD;
    /// <summary>
    /// Cooldown length in seconds; BanActionForSec takes its time as a parameter, so this value
    /// only applies where a caller passes it.
    /// </summary>
    protected float BanActionTime = 1.5f;

    [Tooltip("")]
    public Image ActionProcess;



    public void AssignEquipment(Equipment e)
    {
        EID = e.EquipmentID;
        RelativeE = e;
        EType = e.TypeOfEquipment;
        // Type must be set before the icon lookup, since GetEqIcon picks the resource folder by
        // EType.
        GetEqIcon();
    }

    public IEnumerator BanActionForSec(float time)
    {
        // ActCD stays true for the given seconds of scaled time (WaitForSeconds), then clears.
        ActCD = true;
        yield return new WaitForSeconds(time);
        ActCD = false;
    }

    protected void GetEqIcon()
    {
        var tempURL = IconManager.IconRootResURL + "EquipIcon/";
        switch (EType)
        {
            case Equipment.EquipmentType.Weapon:
                tempURL += "Weapon/";
                break;

            case Equipment.EquipmentType.Armor:
                tempURL += "Armor/";
                break;

            case Equipment.EquipmentType.Engine:
                tempURL += "Engine/";
                break;

            case Equipment.EquipmentType.Core:
                tempURL += "Core/";
                break;
        }


        // The Resources lookup uses the folder for the type plus the ID as the file name; a
        // missing sprite falls back to IconManager.GenIcon.
        var ICON = Resources.Load<Sprite>(tempURL + EID.ToString());
        if (ICON)
        {
            EImage.sprite = ICON;
            EImage.enabled = true;
        }
        else
        {
            ICON = IconManager.GenIcon;
            EImage.sprite = ICON;
            EImage.enabled = true;
        }

        EImage.enabled = true;

        //**********dynamic icon load version
        EImage.sprite = IconManager.GetEquipIcon(EID);
    }

    public void ClearProperty()
    {
        tempList.Clear();
        tempValueList.Clear();

        // ID 0 marks an empty slot; the image is hidden as well as cleared.
        EID = 0;
        RelativeE = null;
        EImage.sprite = null;
        EImage.enabled = false;
    }

    public void RefreshArmorData()
    {
        tempValueList.Clear();
        tempAD = MachineLabUI.Instance.EquipGearPanle.ArmorUIDataDic[EID];
        // Stores structure as a 0–1 fraction: 30 of 120 gives 0.25. The list is cleared first, so
        // it holds only this value.
        tempValueList.Add((float)tempAD.CurrentStructValue / (float)tempAD.MaxStructValue);
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (!IfMachineLabCanWork())
            return;


        // Hover is ignored entirely while the lab is busy, including the base button's visual
        // change.
        base.OnPointerEnter(eventData);
        PointerFunc_PEnter();
    }

    public override void Select()
    {
        // Unlike OnSelect, the base selection runs before the gate, so the button can become
        // selected without notifying MachineLabUI.
        base.Select();
        if (!MachineLabUI.Instance.CanAct || MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.OnPause)
            return;


        MachineLabUI.Instance.OnSelectEquippedEBox(this, false);
    }

    public override void OnSelect(BaseEventData eventData)
    {
        if (!MachineLabUI.Instance.CanAct || MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.OnPause)
            return;


        base.OnSelect(eventData);


        MachineLabUI.Instance.OnSelectEquippedEBox(this, false);
    }

    protected void PointerFunc_PEnter()
    {
        // Passes true for pointer-driven focus, while both selection paths pass false, so
        // MachineLabUI can tell mouse hover from controller selection.
        MachineLabUI.Instance.OnSelectEquippedEBox(this, true);
        IfHasBeenChosen = true;
        MachineLabUI.Instance.LastSelectedEBUI = this;
    }

    public override void OnPointerExit(PointerEventData eventData)
    {
        if (!IfMachineLabCanWork())
            return;

        base.OnPointerExit(eventData);
        PointerFunc_PExit();
    }

    protected void PointerFunc_PExit()
    {
        MachineLabUI.Instance.OnLostFocusOnEquippedBox();
    }

    public void CancelSelectedState()
    {
        // Clears both the hover and chosen visual states without touching the event-system
        // selection.
        ChangeButtonState(TARGET_STATE.ON_ENTER, false);
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
    }

    public void ToggleNewMark(bool flag)
    {
        NewMark.SetActive(flag);
    }


    public virtual bool IfMachineLabCanWork()
    {
        // Virtual so a subclass can use a different gate; the default requires both the lab and
        // its sub-page to accept input.
        return MachineLabUI.Instance.CanAct && MachineLabUI.Instance.CanSubPageUIWork;
    }
}

/*
 * Loot button that, after initialization, keeps the equipped chip box for its ability ID.
 * Confirming it swaps that chip in through the player info manager and shows the abandoned icon.
 */
using UnityEngine;

public class ChipPAbReviewButton : PAbLootButton
{
    [HideInInspector]
    public BasicTalentPAbBoxUI RelativeChipPAbBox;
    
    public override void InitLootPAbButton(int ID)
    {
        base.InitLootPAbButton(ID);
        
        // RelativePAbID is read after the base initialization, so this lookup must stay after that
        // call.
        RelativeChipPAbBox = PAbPoolMng.EquipedChipPAbDict[RelativePAbID];
    }

    //替换此拾取的词缀
    public override void PointerFunc_ConfirmButtonClick()
    {
        MyInfoMng.ChooseChipInsteadPlayersChip(RelativeChipPAbBox);
        AbandonedIcon.gameObject.SetActive(true);
    }

    /// <summary>
    /// Clears the enter and chosen states and hides the abandoned icon that a confirm click turned
    /// on.
    /// </summary>
    public void OnDespawned()
    {
        ChangeButtonState(TARGET_STATE.ON_ENTER,false);
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN,false);
        if (AbandonedIcon.activeInHierarchy)
        {
            AbandonedIcon.gameObject.SetActive(false);
        }
    }
}

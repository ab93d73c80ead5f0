/*
 * Relays animation events to the linked ER101Facility and its NPC, robbing or talking about a
 * reward only when the NPC's decided act matches, then lowering the door and sprite sort orders.
 */
using UnityEngine;

public class ER101FacilityAnimEvent : MonoBehaviour
{
    public ER101Facility MyFaciclity;

    public void DoRobIfDecided()
    {
        if(MyFaciclity.MyNPC.DecideActType == NPCStrangeEngineer.TypeOfDecidedAct.RobEquipment)
        {
            MyFaciclity.MyNPC.RobTheEquipment();
        }
    }

    public void OnWorkAnimCompleted()
    {
        if (MyFaciclity.MyNPC.DecideActType == NPCStrangeEngineer.TypeOfDecidedAct.GiveReward)
        {
            MyFaciclity.MyNPC.TalkAboutReward();
        }
        // A sorting order of -1 draws the door below sprites at order 0 or higher.
        MyFaciclity.DoorPart.sortingOrder =-1;
    }
    public void OnSinkFinished()
    {
        MyFaciclity.ToggleRenderSort(false);
        MyFaciclity.UpdateSpriteRenderSort(-1);
    }
}

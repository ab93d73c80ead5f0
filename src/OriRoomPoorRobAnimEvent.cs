/*
 * Forwards the cabin falling-sound and cabin landing animation events to the linked
 * OriginDungRoom.
 */
using UnityEngine;

public class OriRoomPoorRobAnimEvent : GizmosAnimEvent
{
    public OriginDungRoom MyOriRoom;


    public void PlayCabinFallingSE()
    {
        MyOriRoom.PlayCabinFallingSE();
    }
    public void StartOriRoomCabinShow()
    {
        MyOriRoom.ShowCabinLand();
    }


}

/*
 * Trigger volume that starts the move into the linked room when the player's collision detector
 * enters it. It does nothing until InitExitTriggerArea supplies its owning area.
 */
using UnityEngine;

public class RoomExitTriggerArea : MonoBehaviour
{
    protected RoomNewArea MyRoomArea;

    public void InitExitTriggerArea(RoomNewArea roomNewArea) {
        MyRoomArea = roomNewArea;
    }

    #region unity触发器
    protected void OnTriggerEnter(Collider other) {
        // Only colliders on layer 10 are handled; the player is read from their
        // AvaSelfCollDetecter.
        if(other.gameObject.layer == 10) {
            if (MyRoomArea == null) { return; }
            Player pl = other.gameObject.GetComponent<AvaSelfCollDetecter>().MyPlayer;
            if (pl == null) { return; }
            StartCoroutine(MyRoomArea.TransportIntoLinkedRoom(pl));
        }
    }

    protected void OnTriggerExit(Collider other) {
        
    }
    #endregion
}

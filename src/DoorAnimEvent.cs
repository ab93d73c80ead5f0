/*
 * Forwards door open and close completion, sound and visual-effect animation events to
 * RelativeDoor, which is hidden from the inspector and so is set by other code.
 */
using UnityEngine;

public class DoorAnimEvent:MonoBehaviour
{
    [HideInInspector] public Door RelativeDoor;

    public void WhenFinishOpen()
    {
        RelativeDoor.WhenFinishOpen();
    }

    public void WhenFinishClose()
    {
        RelativeDoor.WhenFinishClose();
    }

    public void PlayDoorOpenSFX()
    {
        // Only the open-sound event checks for a missing door; it logs a message and returns.
        if (!RelativeDoor)
        {
            Debug.Log("relative door not exist");
            return;
        }
        RelativeDoor.PlayDoorOpenSFX();
    }

    public void PlayDoorCloseSFX()
    {
        RelativeDoor.PlayDoorCloseSFX();
    }

    public void PlayDoorOpenVFX()
    {
        RelativeDoor.PlayDoorOpenVFX();
    }

    public void PlayDoorCloseVFX()
    {
        RelativeDoor.PlayDoorCloseVFX();
    }

}

/*
 * Relays landing-effect, door-smoke, direct door-open and door-sound animation events to the cabin
 * set in MyCabin.
 */
using UnityEngine;

public class OriRoomCabinAnimEvent : MonoBehaviour
{
    public OriRoomCabin MyCabin;

    public void SpawnLandEffect()
    {
        MyCabin.SpawnLandEffect();
    }

    public void SpawnDoorSmoke()
    {
        MyCabin.SpawnDoorSmoke();
    }

    public void OnDoorOpenComplete()
    {
    }

    public void DirOpenDoor()
    {
        MyCabin.DirOpenDoor();
    }

    public void PlayDoorOpenSE()
    {
        MyCabin.PlayDoorOpenSE();
    }

}

/*
 * Relays landing-effect, door-smoke, door-open-complete and door-sound animation events to the
 * cabin set in MyCabin.
 */
using UnityEngine;

public class BossRoomCabinAnimEvent : MonoBehaviour
{
    public BossRoomCabin MyCabin;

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
        MyCabin.OnDoorOpenComplete();
    }

    public void PlayDoorOpenSE()
    {
        MyCabin.PlayDoorOpenSE();
    }
}

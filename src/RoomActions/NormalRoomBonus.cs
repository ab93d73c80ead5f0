/*
 * Adds no members and behaves as its RActSpawnLoot base, as a separate component type.
 */
using UnityEngine;

namespace RoomActions
{
    public class NormalRoomBonus : RActSpawnLoot
    {
    }
}

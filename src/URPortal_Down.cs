/*
 * An UnderRoomPortal subtype with no members of its own, inheriting all portal behaviour.
 */
using UnityEngine;
using static UnderRoomPortal;

public class URPortal_Down : UnderRoomPortal
{

}

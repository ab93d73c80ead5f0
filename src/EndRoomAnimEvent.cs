/*
 * Holds a reference to the end room for animation events.
 */
using UnityEngine;

public class EndRoomAnimEvent : MonoBehaviour
{
    [Tooltip("")]public EndRoom RelEndRoom;
}

/*
 * Lists three states, OFF, TYPING and PAUSED; OFF is 0, so a new STATE field starts OFF.
 */
using UnityEngine;

public enum STATE
{
    OFF,
    TYPING,
    PAUSED
}

/*
 * A boss animation-event type that adds nothing to BossAnimEvent.
 */
using UnityEngine;

public class AXBatteryAnimEvent : BossAnimEvent
{
    
}

/*
 * Declares no members of its own beyond those EnemyAnimEvent provides.
 */
using UnityEngine;
public class RobZombieR0AnimEvent : EnemyAnimEvent
{
}

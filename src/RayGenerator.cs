/*
 * Adds nothing to BasicTrap; all behavior comes from the base class.
 */
using UnityEngine;

public class RayGenerator : BasicTrap
{
    
}

/*
 * Declares a launch action that adds nothing to AbActLaunchProByFallout.
 */
using UnityEngine;

public class AbActLaunchRandomPro : AbActLaunchProByFallout
{

}

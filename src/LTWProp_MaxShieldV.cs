/*
 * Declares a long-term property passive with no members beyond LTWPropertyPAb's.
 */
using UnityEngine;

public class LTWProp_MaxShieldV : LTWPropertyPAb
{
}

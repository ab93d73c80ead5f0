/*
 * An empty subclass that inherits all of RangeEffectPro's trigger-hit behaviour unchanged.
 */
using UnityEngine;

public class CastedRangeEffectPro : RangeEffectPro
{
}

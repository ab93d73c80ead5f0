/*
 * Declares a LocalPrefabTPAb subtype that adds no members of its own.
 */
using UnityEngine;


public class LocalPAbAddTimelessBuff : LocalPrefabTPAb
{
}

/*
 * Declares two LocalPrefabTPAb subtypes, and neither adds members of its own.
 */
using PathologicalGames;
using UnityEngine;


public class LocPrePAbAddBuff : LocalPrefabTPAb
{
}


public class LocPrePAbLaunchPro : LocalPrefabTPAb
{
}

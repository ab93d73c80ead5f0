/*
 * Holds wreckage base points set in the inspector and a hidden list of spawned wreckage, adding no
 * behavior to BasicBossRoom.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// GKK36残骸类型的房间
/// </summary>
public class GKK36BossRoom : BasicBossRoom
{
    [Tooltip("GKK36残骸基础点位")]
    public List<Transform> WreckageBaseTransList;
    [HideInInspector]
    public List<GKK36Wreckage> SpawnedWreckageList = null;
}

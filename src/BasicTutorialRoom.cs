/*
 * Holds the tutorial NPC, its standing positions and the floor guide bricks for a tutorial room.
 */
using System.Collections.Generic;
using UnityEngine;
public class BasicTutorialRoom : DungeonRoom
{
    [HideInInspector] public TutorialNPC TutorialRob;
    [Header("TutorialRoom")]
    [Tooltip("NPC站位list")] public List<Transform> TutoNPCStandPosList;
    [Tooltip("地面引导砖块List")] public List<EffectAnimObj> TutorialGuideBrickList = new List<EffectAnimObj>();
}

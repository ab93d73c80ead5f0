using UnityEngine;
using Pathfinding;
using UnityEngine.Rendering.Universal;
using DG.Tweening;
using UnityEngine.Events;
using Rewired;
using PublicDataCarrier;

public class MechanicE : Enemy
{
    
}

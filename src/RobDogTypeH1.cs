/*
 * Declares an enemy type that adds nothing to the base Enemy.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using Rewired;

public class RobDogTypeH1 : Enemy
{

 
    
}

using UnityEngine;
using Weapon;
using UnityEngine.AI;

/// <summary>
/// Empty base for gizmo movement; Start and Update do nothing.
/// </summary>
public class GizmosAct_BasicMovement : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}

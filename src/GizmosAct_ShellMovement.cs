/*
 * Shell movement component whose empty Start and Update add no behaviour.
 */
using UnityEngine;
using Weapon;

public class GizmosAct_ShellMovement : GizmosAct_BasicMovement
{
    void Start()
    {

    }
    void Update()
    {

    }
}

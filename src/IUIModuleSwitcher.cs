/*
 * A UI module reports its name, reacts to entering and leaving, and switches between controller
 * and keyboard-and-mouse input.
 */
using System;
using UnityEngine;

public interface IUIModuleSwitcher
{
    String GetName();

    void OnLeaveThisModule();

    void OnEnterThisModule();

    void ChangeToControllerMode(bool activeModule);

    void ChangeToKeyboradNMouseMode(bool activeModule);
}

/*
 * Weapon whose overheat and open-animation-exit overrides only call the BasicWeapon versions.
 */
using UnityEngine;
using UnityEngine.Events;

using PathologicalGames;
using Sirenix.OdinInspector;

public class TutorialWeapon : Weapon.BasicWeapon
{
    protected override void FuncOnEnterOverHeat()
    {
        base.FuncOnEnterOverHeat();
    }


    public override void ExitOpenAnimation()
    {
        base.ExitOpenAnimation();
    }
}

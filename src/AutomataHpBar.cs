/*
 * Registers this hp bar on its Automata after base setup and forces the Automata bar type.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AutomataHpBar : BehavAvaHPBar
{
    public override void InitBehavAvaHPBar(BehavAvatar ava) {
        base.InitBehavAvaHPBar(ava);
        MyAm.MyHPBar = this;
        HpBarTotalType = TotalTypeOfHpBar.Automata;
    }
}

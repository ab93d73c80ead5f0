/*
 * Routes hooks from an automaton's animations to the automaton and its abilities. AssignAutomata
 * must run before any other method, because every other method dereferences RelativeAm.
 * AssignAutomata stores the automaton and caches its body Animator. It also caches the weapon
 * Animator, but only for an independent-weapon body that has a weapon object. The index-based
 * hooks look up an action or ability by position and skip indices past the end of their list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixeye.Unity;
using UnityEngine;
public class AutomataAnimEvent : MonoBehaviour
{
    [Foldout("执行技能相关", true)]
    [Tooltip("与动画事件相关的action（要被执行或停止）")]
    public List<BasicAbAction> AbActListRelatedWithAnimEvent = new List<BasicAbAction>();

    [HideInInspector]
    public Automata RelativeAm;
    protected Animator BodyAnim;
    protected Animator IndieWeaponAnim;

    public void AssignAutomata(Automata am)
    {
        RelativeAm = am;

        if (RelativeAm.BodyStruct == BasicAvatar.StructOfBody.WithIndieWeapon && RelativeAm.IndieWeaponObj)
        {
            IndieWeaponAnim = RelativeAm.IndieWeaponObj.MyAnimator;
        }
        BodyAnim = RelativeAm.BodySprite.GetComponent<Animator>();
    }

    public void ExeAbActByIndex(int actIndex)
    {
        // The index must be below Count. For example, with 2 actions, index 2 gives 2 < 3, so the
        // method returns without touching the list.
        if (AbActListRelatedWithAnimEvent.Count < actIndex + 1)
        {
            return;
        }
        // The action is handed to its owning ability through RelativeAmAb rather than run
        // directly.
        AbActListRelatedWithAnimEvent[actIndex].RelativeAmAb.ExecuteAssignedMyAct(AbActListRelatedWithAnimEvent[actIndex]);
    }

    public void FailureAbActByIndex(int actIndex)
    {
        if (AbActListRelatedWithAnimEvent.Count < actIndex + 1)
        {
            return;
        }
        AbActListRelatedWithAnimEvent[actIndex].RelativeAmAb.FailAssignedMyAct(AbActListRelatedWithAnimEvent[actIndex]);
    }

    public void EndAbilityByAbIndex(int AbSort)
    {
        if (RelativeAm.MyAbilityList.Count < AbSort + 1)
        {
            return;
        }
        RelativeAm.MyAbilityList[AbSort].EndAbility();
    }

    public void OnCallOutEnd()
    {
        RelativeAm.OnCallOutAnimEnd();
    }


    public void OnEnterDeath()
    {
        RelativeAm.OnEnterDeath();
    }

    public void OnEndDeath()
    {
        RelativeAm.OnEndDeath();
    }

}

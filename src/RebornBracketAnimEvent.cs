/*
 * Lets animation events on the reborn bracket effect call into the AbActPlayerReborn set by
 * AssignObj; each event method needs that assignment first.
 */
using UnityEngine;

public class RebornBracketAnimEvent : EffectAnimEvent
{
    [HideInInspector]
    public AbActPlayerReborn PlayerRebornAct;

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    public void AssignObj(AbActPlayerReborn abAct)
    {
        PlayerRebornAct = abAct;
    }

    public void OnBracketLand()
    {
        PlayerRebornAct.OnBracketLand();
    }

    public void OnCompleteHealing()
    {
        PlayerRebornAct.CompleteHealing();
    }

    public void OnRecycleBracket()
    {
        PlayerRebornAct.RecycleBracket();
    }
}

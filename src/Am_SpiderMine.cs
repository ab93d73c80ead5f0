/*
 * Tracks which of two modes a spider mine automaton is in, resets it to Spider each time it gets
 * ready to work, and lets callers test or switch the mode by integer index, where 1 is Spider and
 * 2 is InGround.
 */
using UnityEngine;

public class Am_SpiderMine : Automata
{
    public enum StateOfSpiderMine
    {
        Spider = 1, InGround = 2
    }
    [HideInInspector] public StateOfSpiderMine SpiderMineState;

    protected override void GetReadyToWork()
    {
        base.GetReadyToWork();
        SpiderMineState = StateOfSpiderMine.Spider;
    }

    public override bool CheckSpecificStateByIndex(int index)
    {
        if((int)SpiderMineState == index)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override void ChangeCurSpecStateByIndex(int index)
    {
        switch(index)
        {
            case 1:
                SpiderMineState = StateOfSpiderMine.Spider;
                break;
            case 2:
                SpiderMineState = StateOfSpiderMine.InGround;
                break;
        }
    }
}

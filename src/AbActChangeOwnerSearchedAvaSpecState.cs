/*
 * Turns the owner's searched targets into a list of avatar components and switches each of them to
 * a chosen special state. The owner is the enemy if there is one, otherwise the automata.
 * CheckSpecificExtraCond rebuilds TargetBehavAvaList from the owner's SearchedTargetObjList, and
 * ExecuteAction works only on that list, so the check must run first.
 */
using ExcelDataReader;
using UnityEngine;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

public class AbActChangeOwnerSearchedAvaSpecState : BasicAbAction
{

    [Tooltip("要改变的目标特殊状态")]
    public BehavAvatar.TagOfSpecState TargetSpecState;

    public List<BehavAvatar> TargetBehavAvaList = new List<BehavAvatar>();

    [Tooltip("是否立刻重启目标ava的行为树")]
    public bool IfRestartTargetAvaBT = true;

    protected BehavAvatar myBehavAvaOwner;

    protected override bool CheckSpecificExtraCond()
    {

        bool res = false;

        if(MyEnemy)
        {
            myBehavAvaOwner = MyEnemy;
        }
        else if(MyAutomata)
        {
            myBehavAvaOwner = MyAutomata;
        }

        // Cleared on every check so that targets from an earlier run never carry over.
        TargetBehavAvaList.Clear();

        if(myBehavAvaOwner)
        {

            for(int i = 0;i < myBehavAvaOwner.SearchedTargetObjList.Count;i ++)
            {

                var temp = myBehavAvaOwner.SearchedTargetObjList[i].GetComponent<BehavAvatar>();
                // Searched objects without a BehavAvatar component are skipped.
                if(temp)
                {
                    TargetBehavAvaList.Add(temp);
                }
            }

            if(TargetBehavAvaList.Count > 0)
            {
                res = true;
            }

        }

        return res;
    }

    protected override void ExecuteAction()
    {

        for(int i = 0;i < TargetBehavAvaList.Count;i ++)
        {
            // The enum value is cast to its integer, which is used as the state index.
            TargetBehavAvaList[i].ChangeCurSpecStateByIndex((int)TargetSpecState);

            if(IfRestartTargetAvaBT)
            {
                TargetBehavAvaList[i].RestartMyBT();
            }

        }

    }

}

/*
 * Enemy-side damage-over-time buff that refreshes the enemy's HP bar stack tips and flame DoT
 * record whenever it starts or stacks, reports each hop and its ending to the owning player, and
 * clears the tips when it ends.
 */
using UnityEngine;

//这个buff脚本用于一切玩家角色施加给敌人角色的持续伤害效果，只能挂在敌对角色物体上
public class DotFromPlayer : DurationBuff
{
    protected override void ExtraFuncOnStartBuff() {
        base.ExtraFuncOnStartBuff();
        if (TargetEnemy) {
            if (TargetEnemy.MyHPBar) { TargetEnemy.MyHPBar.UpdateDotLayerTips(CurSuperposTimes); }
            TargetEnemy.UpdateMyFlameDotInfo(this);
        }
    }

    /// <summary>
    /// Both totals multiply the per-hop value rounded to an integer by the stack count and by whole
    /// hops. For example, 2.6 per hop with 2 stacks, a 5 s span and a 1 s break gives 3*2*5 = 30.
    /// With 2.5 s left, the int cast truncates to 2 hops, so RemainValue is 12.
    /// </summary>
    public override void CalculateCurRemainValue() {
        TotalValue = Mathf.RoundToInt(ValuePerHop) 
            * CurSuperposTimes * (int)((FinishTime - FirstStartTime) / BreakTime);
        RemainValue = CurSuperposTimes * Mathf.RoundToInt(ValuePerHop) 
            * (int)((FinishTime - Time.time) / BreakTime);
    }

    protected override void PerHopEffect() {
        base.PerHopEffect();
        if (MyPlayerOwner) {
            MyPlayerOwner.TriggerOnFlameDotPerHop(TargetEnemy);
        }
    }

    protected override void ExtraFuncOnSuperpos() {
        base.ExtraFuncOnSuperpos();
        if (TargetEnemy) {
            if (TargetEnemy.MyHPBar) { TargetEnemy.MyHPBar.UpdateDotLayerTips(CurSuperposTimes); }
            TargetEnemy.UpdateMyFlameDotInfo(this);
        }
    }

    public override void EndTheBuffWork(TypeOfEnding endingType) {
        base.EndTheBuffWork(endingType);
        if (MyPlayerOwner) {
            MyPlayerOwner.TriggerOnFlameDotEnd(TargetEnemy);
        }//仅为事件服务
        if (TargetEnemy) {
            if (TargetEnemy.MyHPBar) { TargetEnemy.MyHPBar.RemoveAllDotTip(); }
            TargetEnemy.OnMyFlameDotEnd();
        }
    }
}

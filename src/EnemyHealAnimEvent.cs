/*
 * Relays the heal and heal-end animation events to the assigned self-heal action.
 */
using UnityEngine;

public class EnemyHealAnimEvent : MonoBehaviour
{
    [Tooltip("")]public Enemy RelativeEnemy;
    [Tooltip("自我修复技能")]public AbActEnemyGetHeal SelfHeal;

    public void ExecuteHealAct()
    {
        SelfHeal.HealFun();
    }

    public void EndHealAct()
    {
        SelfHeal.OnEndFun();
    }

}

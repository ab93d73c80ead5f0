/*
 * Declares DelyAtk as an EnemyNormalAtk subclass that adds no members.
 */
using UnityEngine;

namespace EnemyAbility
{
    public class DelyAtk : EnemyNormalAtk //延迟攻击
    {
    }
}

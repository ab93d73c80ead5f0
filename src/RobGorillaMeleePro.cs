/*
 * A NonSpritePro subtype that only adds a field selecting one of four gorilla melee attack kinds.
 */
using Projectile;
using UnityEngine;

public class RobGorillaMeleePro : NonSpritePro
{
    public enum TypeOfGorillaMelee
    {
        Swoop,
        Swing01,
        Swing02,
        RotateDash,
    }

    [Header("猩猩近战攻击")]
    [Tooltip("猩猩近战攻击的种类")]
    public TypeOfGorillaMelee GorillaMeleeType;
}

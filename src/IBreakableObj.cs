/*
 * Defines an object that damage can break: it exposes damage-source limits and gizmo type, takes
 * damage, and steps its break progress.
 */
using UnityEngine;

public interface IBreakableObj
{
    BreakAbleGizmos.TypeOfDmgSourceLim CurDmgSourceLim { get; }
    BasicGizmos.TotalTypeOfGiz CurGizmosTotalType { get; }

    void BreakActionByDmg(int breakProgIndex);

    void TakeDamage(int actualDmg);

    void BrokenOnce();
}

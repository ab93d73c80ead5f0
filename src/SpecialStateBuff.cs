/*
 * Grants the target one of three special states: invincible, unstoppable or ignoring forced
 * movement. Each state has a per-target list that works as a reference count. Starting the buff
 * adds it once to the matching list and sets the flag. Ending removes it and clears the flag only
 * when no other buff of that type remains in the list. The state type and duration come either
 * from the caller's arguments or from the source buff's own SpecialStateBuff component.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpecialStateBuff : Buff
{
    /// <summary>
    /// Each value selects both a flag on the target avatar and the list that tracks the buffs
    /// holding it.
    /// </summary>
    public enum TypeOfSpecialState {
        Invincible,
        UnStoppable,
        IgnoreForceMove
    }

    //基本属性
    public TypeOfSpecialState SpecialStateType;

    //公共方法
    public override void ChangeBuffProperty<T>(T sourceObj, TypeOfSpecialState ssType, float durationTime) {
        // When IfGetPropertyFromOwner is false the arguments are ignored, and both values are
        // copied from the SpecialStateBuff on SourceBuffPreSc.
        base.ChangeBuffProperty(sourceObj, ssType, durationTime);
        
        if (IfGetPropertyFromOwner) {
            SpecialStateType = ssType;
            DurationTime = durationTime;
        }
        else {
            var sourceSBuff = SourceBuffPreSc.GetComponent<SpecialStateBuff>();
            SpecialStateType = sourceSBuff.SpecialStateType;
            DurationTime = sourceSBuff.DurationTime;
        }
        // A zero or negative duration falls back to half a second.
        if (DurationTime <= 0f) { DurationTime = 0.5f; }
    }

    public override void StartTheBuff() {
        base.StartTheBuff();
        switch (SpecialStateType) {
            case TypeOfSpecialState.Invincible:
                // The Contains check keeps a buff from being counted twice if StartTheBuff runs
                // again.
                if (! TargetAvatar.MyInvincibleBuffList.Contains(this)) {
                    TargetAvatar.MyInvincibleBuffList.Add(this);
                }
                break;
            case TypeOfSpecialState.UnStoppable:
                if (! TargetAvatar.MyUnstoppableBuffList.Contains(this)) {
                    TargetAvatar.MyUnstoppableBuffList.Add(this);
                }
                break;
            case TypeOfSpecialState.IgnoreForceMove:
                if (! TargetAvatar.MyIgnoreFMBuffList.Contains(this)) {
                    TargetAvatar.MyIgnoreFMBuffList.Add(this);
                }
                break;
        }
        UpdateTargetAvaProperty();
    }

    public override void UpdateTargetAvaProperty() {
        switch (SpecialStateType) {
            case TypeOfSpecialState.Invincible :
                TargetAvatar.Invincible = true;
                break;
            case TypeOfSpecialState.UnStoppable:
                TargetAvatar.UnStoppable = true;
                break;
            case TypeOfSpecialState.IgnoreForceMove:
                TargetAvatar.IgnoreForceMovement = true;
                break;
        }
        
    }

    public override void EndTheBuffWork(TypeOfEnding endingType) {
        base.EndTheBuffWork(endingType);
        // If the target is already gone, the lists and flags are left untouched.
        if (! TargetAvatar) { return; }

        switch (SpecialStateType) {
            case TypeOfSpecialState.Invincible:
                if ( TargetAvatar.MyInvincibleBuffList.Contains(this) ) {
                    TargetAvatar.MyInvincibleBuffList.Remove(this);
                }
                break;
            case TypeOfSpecialState.UnStoppable:
                if ( TargetAvatar.MyUnstoppableBuffList.Contains(this) ) {
                    TargetAvatar.MyUnstoppableBuffList.Remove(this);
                }
                break;
            case TypeOfSpecialState.IgnoreForceMove:
                if ( TargetAvatar.MyIgnoreFMBuffList.Contains(this) ) {
                    TargetAvatar.MyIgnoreFMBuffList.Remove(this);
                }
                break;
        }
        // This must run after the removal above, because it reads the remaining list count to
        // decide whether the flag can be cleared.
        RecoverTargetAvaProperty();
    }

    public override void RecoverTargetAvaProperty() {
        int restTypeSameCount = 0;
        switch (SpecialStateType) {
            case TypeOfSpecialState.Invincible :
                restTypeSameCount = TargetAvatar.MyInvincibleBuffList.Count;
                // Logs the name of each invincible buff still on the target.
                for (int i = 0; i < TargetAvatar.MyInvincibleBuffList.Count; i ++ ) {
                    Debug.Log("invi buff : " + TargetAvatar.MyInvincibleBuffList[i].gameObject.name);
                }
                break;
            case TypeOfSpecialState.UnStoppable:
                restTypeSameCount = TargetAvatar.MyUnstoppableBuffList.Count;
                break;
            case TypeOfSpecialState.IgnoreForceMove:
                restTypeSameCount = TargetAvatar.MyIgnoreFMBuffList.Count;
                break;
        }

        // Example: two invincible buffs overlap. When the first ends the list still holds one, so
        // Invincible stays true until the second ends and the count reaches zero.
        if (restTypeSameCount == 0) {
            switch (SpecialStateType) {
                case TypeOfSpecialState.Invincible :
                    TargetAvatar.Invincible = false;
                    break;
                case TypeOfSpecialState.UnStoppable:
                    TargetAvatar.UnStoppable = false;
                    break;
                case TypeOfSpecialState.IgnoreForceMove:
                    TargetAvatar.IgnoreForceMovement = false;
                    break;
            }
        }
    }
}

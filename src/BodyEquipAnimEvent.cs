/*
 * Forwards animation hooks from a body equipment item to its active ability, its listed actions
 * and its footstep sounds. InitAnimEvent must run before any hook. The skill-end and form-switch
 * hooks call straight into the equipment's active ability. The index-based hooks pick an action or
 * a sound prefab by position and return quietly when the index is out of range.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixeye.Unity;
using UnityEngine;
/// <summary>
/// 身体装备通用的动画事件
/// </summary>
public class BodyEquipAnimEvent : MonoBehaviour
{
    [HideInInspector]
    public BodyEquipment RelativeBE;

    protected BasicEngine MyEngine;

    protected BasicArmor MyArmor;

    [Foldout("动画事件中的act执行相关", true)]
    [Tooltip("在动画事件中要被执行的act")]
    public List<BasicAbAction> ToExeAbActList = new List<BasicAbAction>();

    [Foldout("通用音效相关", true)]
    [Tooltip("行走脚步音效")]
    public List<GameObject> WalkStepSFXPreList;

    public virtual void InitAnimEvent(BodyEquipment be)
    {
        RelativeBE = be;

        // The as casts yield null instead of throwing when the equipment is not of that type, so
        // code that reads MyEngine or MyArmor has to allow for null.
        MyEngine = RelativeBE as BasicEngine;
        MyArmor = RelativeBE as BasicArmor;
    }

    public void OnEndSkillAnim()
    {
        RelativeBE.MyActiveAbility.OnEndSkillReleaseAnim();
    }

    //处于正向切换形态过程中的开始切换形态的animEvent
    public virtual void OnEnterPositiveSwitch()
    {
        RelativeBE.MyActiveAbility.OnEnterPositiveSwitchAnim();
    }

    //处于正向切换形态过程中的结束切换形态的animEvent（可能是开始处于过渡状态，也有可能是开始处于下一形态）
    public virtual void OnExitPositiveSwitch()
    {
        RelativeBE.MyActiveAbility.OnExitPositiveSwitchAnim();
    }

    //处于逆向切换形态过程中的开始切换形态的animEvent
    public virtual void OnEnterNegativeSwitch()
    {
        RelativeBE.MyActiveAbility.OnEnterNegativeSwitchAnim();
    }

    //处于逆向切换形态过程中的结束切换形态的animEvent（可能是开始处于过渡状态，也有可能是开始处于下一形态）
    public virtual void OnExitNegativeSwitch()
    {
        RelativeBE.MyActiveAbility.OnExitNegativeSwitchAnim();
    }

    //执行和中断技能
    public void ExeAbActByIndex(int sortIndex)
    {
        // For the same list entry, ReadyToExeAction is the start path and FailureAction is the
        // interrupt path.
        if (ToExeAbActList.Count < sortIndex + 1)
        {
            return;
        }
        ToExeAbActList[sortIndex].ReadyToExeAction();
    }

    public void FailAbActByIndex(int sortIndex)
    {
        if (ToExeAbActList.Count < sortIndex + 1)
        {
            return;
        }
        ToExeAbActList[sortIndex].FailureAction();
    }


    public void PlayStepSFXByIndex(int stepSFXIndex)
    {
        if (WalkStepSFXPreList.Count == 0)
        {
            return;
        }
        // With three prefabs, index 3 gives 3 > 2, so the method returns without playing anything.
        if (stepSFXIndex > WalkStepSFXPreList.Count - 1 )
        {
            return;
        }
        AudioManager.PlaySoundEffectWithOverride(WalkStepSFXPreList[stepSFXIndex], transform.position);
    }

}

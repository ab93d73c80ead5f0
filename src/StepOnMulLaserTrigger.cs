/*
 * Multi-laser pad: a step-on while idle swaps to the active sprites and starts a coroutine that
 * readies SubTriggerGroup's ability groups one group at a time, DelyTime seconds apart. An
 * animation event swaps back to idle. Its pillar Animators are switched along with its own and are
 * exposed by index through IIndexAnimPlayer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StepOnMulLaserTrigger : StepOnLaserTrigger,IIndexAnimPlayer
{
    [Header("")]
    [Tooltip("是否逐个触发")]public bool DelyTriggerOneByOne;//是否需要逐个被触发
    [Tooltip("触发间隔")] public float DelyTime;//被触发的间隔
    /// <summary>
    /// Wraps an array so the inspector can show a list of arrays, which Unity cannot serialize
    /// directly.
    /// </summary>
    [Serializable]
    public struct Cont 
    {
        public TrapAbility.BasicTrapAbility[] SubsTriggerGroup;
    }
    public List<Cont> SubTriggerGroup;

    
    
    [Header("")][Tooltip("各柱子动画")] public Animator[] AnimGroup;
    
    
    protected Coroutine m_DelyStart;
    protected override void ToggleAnimator(bool toggle)
    {
        base.ToggleAnimator(toggle);
        for (int i = 0; i < AnimGroup.Length; i++)
        {
            AnimGroup[i].enabled = toggle;
        }
    }

    protected IEnumerator DelyTriggerLaser()
    {
        // Each group's abilities are readied together, then the wait follows. Example: 3 groups
        // with DelyTime 0.5 fire at 0, 0.5 and 1 s, and the coroutine ends at 1.5 s.
        for (int i = 0; i < SubTriggerGroup.Count; i++)
        {
            for (int j = 0; j < SubTriggerGroup[i].SubsTriggerGroup.Length; j++)
            {
                SubTriggerGroup[i].SubsTriggerGroup[j].ReadyToExeTrapAb();    
            }

            yield return new WaitForSeconds(DelyTime);
        }

        m_DelyStart = null;
    }

    protected override void CommonFuncWhenStepOn()
    {
        if (IdleBottom.Length!=0)
        {
            if (IdleBottom[0].activeSelf)
            {
                for (int i = 0; i < IdleBottom.Length; i++)
                {
                    ActiveBottom[i].SetActive(true);
                    IdleBottom[i].SetActive(false);
                }
                // Runs only from the idle state, so a new sequence cannot start until
                // OnTriggerComplete re-arms the pad; the first trap ability is not readied here.
                m_DelyStart = StartCoroutine(DelyTriggerLaser());
            }
            
        }
    }
    
    //Anim事件调用
    public new void OnTriggerComplete()
    {
        if (IdleBottom.Length!=0)
        {
            if (!IdleBottom[0].activeSelf)
            {
                for (int i = 0; i < IdleBottom.Length; i++)
                {
                    ActiveBottom[i].SetActive(false);
                    IdleBottom[i].SetActive(true);
                }
                BaseSprite.transform.localPosition = m_OriLocalPos;
            }
        }
    }

    protected override void WhenPlayerStepOn()
    {
        CommonFuncWhenStepOn();
    }

    protected override void WhenEnemyStepOn()
    {
        CommonFuncWhenStepOn();
    }

    protected override void WhenAutomataStepOn()
    {
        CommonFuncWhenStepOn();
    }
    
    /// <summary>
    /// controllerIndex must be a valid index into AnimGroup.
    /// </summary>
    public void PlayTargetAnim(int controllerIndex ,string clipName)
    {
        AnimGroup[controllerIndex].Play(clipName);
    }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int index,int layerIndex)
    {
        return AnimGroup[index].GetCurrentAnimatorStateInfo(layerIndex);
    }
}

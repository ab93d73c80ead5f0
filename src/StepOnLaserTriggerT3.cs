/*
 * Laser pad variant whose idle/active swap still happens only from idle, but which readies the
 * first trap ability on every step-on and restores the base sprite position on every
 * OnTriggerComplete call.
 */
using UnityEngine;

public class StepOnLaserTriggerT3 : StepOnHammer
{
    [Header("")]
    [Tooltip("待机状态图片")]public GameObject[]  IdleBottom;
    [Tooltip("激活状态图片")]public GameObject[] ActiveBottom;

    protected Vector3 m_OriLocalPos;

    protected override void Start()
    {
        base.Start();
        m_OriLocalPos = BaseSprite.transform.localPosition;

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
                
            }
            
        }
        // Sits outside the idle check, so repeated step-ons while active fire the ability again.
        base.CommonFuncWhenStepOn();
    }

    //Anim事件调用
    public void OnTriggerComplete()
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
                
            }
        }
        
        // Runs even when the pad was already idle or IdleBottom is empty.
        BaseSprite.transform.localPosition = m_OriLocalPos;
    }
    
}

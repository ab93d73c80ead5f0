/*
 * Base class for traps fired by avatars standing on them. While the trap is active, trigger enters
 * and exits are sorted by avatar type through AvaSelfCollDetecter; the player is tracked as one
 * object, automata and enemies as lists. An entry calls the matching WhenXStepOn hook at once, or
 * after TriggerDely through a per-type coroutine. With BreakType, that delayed path also starts a
 * repeating coroutine that calls the hook every TriggerBreak seconds until the last avatar of that
 * type leaves, unless KeepOnWhenAvaLeave is set. QuitWork clears all tracking and coroutine
 * handles.
 */
using System.Collections;
using System.Collections.Generic;
using Pixeye.Unity;
using UnityEngine;

public class StepOnTrap : BasicTrap
{
    /// <summary>
    /// When set, only colliders on layer 19 can trigger or leave the trap.
    /// </summary>
    [Header("")]
    [Tooltip("以BasePoint触发")]public bool TriggerByBasePoint;
    
    [Tooltip("玩家可触发")]public bool CheckPlayer;
    [Tooltip("无人机可触发")]public bool CheckAutomata;
    [Tooltip("敌人可触发")]public bool CheckEnemy;

    /// <summary>
    /// Seconds between entry and the hook; zero calls the hook immediately and never starts the
    /// repeating coroutine.
    /// </summary>
    [Tooltip("触发延迟")]public float TriggerDely;
    
    [Foldout("持续触发型相关参数",true)]
    [Tooltip("持续触发型")] public bool BreakType;
    /// <summary>
    /// Seconds between repeated hook calls when BreakType is set; the first repeat comes
    /// TriggerDely plus TriggerBreak after entry.
    /// </summary>
    [Tooltip("触发间隔")] public float TriggerBreak;//持续触发间隔
    [Tooltip("触发者离开后是否继续触发效果")][Foldout("持续触发型相关参数", false)]public bool KeepOnWhenAvaLeave;
    
    

    protected GameObject m_CatchedPlayer;
    /// <summary>
    /// Lists rather than single slots, so an exit ends the effect only once the last enemy or
    /// automaton of that type has left.
    /// </summary>
    protected List<GameObject> m_CatchedEnemyList = new List<GameObject>();
    protected List<GameObject> m_CatchedAutomataList = new List<GameObject>();

    protected override void Start()
    {
        base.Start();
        // Repetition starts only from the delayed path, so a zero delay is raised to 0.01 s to
        // keep BreakType traps repeating.
        if (BreakType)
        {
            if (TriggerDely == 0)
            {
                TriggerDely = 0.01f;
            }
        }
    }

    public override void OnTriggerEnter(Collider other)
    {
        // Exits are ignored too while inactive, so an avatar that leaves then stays tracked until
        // QuitWork clears the lists.
        if (TrapState != BasicTrap.StateOfTrap.Actived)
        {
            return;
        }
        
        base.OnTriggerEnter(other);
        if (TriggerByBasePoint)
        {
            if (other.gameObject.layer != 19)
            {
                return;
            }

            CheckAvaType(other, true);
        }
        else
        {
            // Without base-point mode, any collider of an avatar counts.
            CheckAvaType(other, true); 
        }
        
    }

    public override void OnTriggerExit(Collider other)
    {
        if (TrapState != BasicTrap.StateOfTrap.Actived)
        {
            return;
        }
        base.OnTriggerExit(other);
        if (TriggerByBasePoint)
        {
            if (other.gameObject.layer != 19)
            {
                return;
            }

            CheckAvaType(other, false);
        }
        else
        {
            CheckAvaType(other, false);
        }
    }

    protected void CheckAvaType(Collider other,bool isEnter)
    {
        // Colliders without an AvaSelfCollDetecter are ignored.
        var avaFlag = other.GetComponent<AvaSelfCollDetecter>();
        if (!avaFlag)
        {
            return;
        }

        switch (avaFlag.RelativeAva.ClassType)
        {
            case BasicAvatar.TypeOfClass.Player:
                if (isEnter)
                {
                    // Only one player object is held; a later player entry replaces it and any
                    // player exit clears it.
                    m_CatchedPlayer = other.gameObject;
                    if (TriggerDely!=0)
                    {
                        // The ??= keeps one pending delay per type, so extra entries during the
                        // wait do not queue more hook calls.
                        m_DelyCoroPlayer ??= StartCoroutine(DelyOnPlayerStepOn());
                    }
                    else
                    {
                        WhenPlayerStepOn();
                        return;
                    }
                }
                else
                {
                    m_CatchedPlayer = null;
                    KillerOnPlayerStepOut();
                    WhenPlayerStepOut();
                    return;
                }

                break;
            case BasicAvatar.TypeOfClass.Automata:
                if (isEnter)
                {
                    // The Contains check keeps an object from being listed twice, so one exit
                    // removes it.
                    if (!m_CatchedAutomataList.Contains(other.gameObject))
                    {
                        m_CatchedAutomataList.Add(other.gameObject);
                    }
                    
                    if (TriggerDely!=0)
                    {
                        m_DelyCoroAutomata ??= StartCoroutine(DelyOnAutomataStepOn());
                    }
                    else
                    {
                        WhenAutomataStepOn();
                        return;
                    }
                }
                else
                {
                    if (m_CatchedAutomataList.Contains(other.gameObject))
                    {
                        m_CatchedAutomataList.Remove(other.gameObject);
                    }
                    // Repetition stops and the step-out hook runs only when the last automaton has
                    // left; otherwise the exit does nothing more.
                    if (m_CatchedAutomataList.Count==0)
                    {
                        KillerOnAutomataStepOut();
                        WhenAutomataStepOut();
                        return;
                    }
                }

                break;
            case BasicAvatar.TypeOfClass.Enemy:
                if (isEnter)
                {
                    if (!m_CatchedEnemyList.Contains(other.gameObject))
                    {
                        m_CatchedEnemyList.Add(other.gameObject);
                    }

                    if (TriggerDely!=0)
                    {
                        m_DelyCoroEnemy ??= StartCoroutine(DelyEnemyStepOn());
                    }
                    else
                    {
                        WhenEnemyStepOn();
                        return;
                    }
                }
                else
                {
                    if (m_CatchedEnemyList.Contains(other.gameObject))
                    {
                        m_CatchedEnemyList.Remove(other.gameObject);
                    }
                    if (m_CatchedEnemyList.Count == 0)
                    {
                        KillerOnEnemyStepOut();
                        WhenEnemyStepOut();
                    }
                }
                break;
        }
        
    }

    public override void QuitWork()
    {
        base.QuitWork();
        m_CatchedPlayer = null;
        m_CatchedAutomataList.Clear();
        m_CatchedEnemyList.Clear();
        
        // StopAllCoroutines does not null the stored handles, so they are cleared by hand;
        // otherwise the ??= checks would never start a coroutine again.
        StopAllCoroutines();
        m_DelyCoroPlayer = null;
        m_DelyCoroAutomata = null;
        m_DelyCoroEnemy = null;
        
        m_BreakCoroPlayer = null;
        m_BreakCoroAutomata = null;
        m_BreakCoroEnemy = null;
    }

   
    //技能指令能力相关
    protected Coroutine m_DelyCoroPlayer;
    protected Coroutine m_DelyCoroAutomata;
    protected Coroutine m_DelyCoroEnemy;
    
    protected IEnumerator DelyOnPlayerStepOn()
    {
        yield return new WaitForSeconds(TriggerDely);
        WhenPlayerStepOn();//主要作用方法
        if (BreakType)
        {
            // Repetition starts only if the avatar is still on the trap or KeepOnWhenAvaLeave is
            // set. Example: TriggerDely 0.5 and TriggerBreak 1 call the hook at 0.5, 1.5 and 2.5 s
            // after entry.
            if (m_CatchedPlayer||KeepOnWhenAvaLeave)
            {
                m_BreakCoroPlayer ??= StartCoroutine(BreakEPlayerOn());
            }
        }

        // Clearing the handle lets the next entry start a fresh delay.
        m_DelyCoroPlayer = null;
    }
    protected IEnumerator DelyOnAutomataStepOn()
    {
        yield return new WaitForSeconds(TriggerDely);
        WhenAutomataStepOn();//主要作用方法
        
        if (BreakType)
        {
            if (m_CatchedAutomataList.Count>0||KeepOnWhenAvaLeave)
            {
                m_BreakCoroAutomata ??= StartCoroutine(BreakEAutomataOn());
            }
        }
        m_DelyCoroAutomata = null;
    }
    protected IEnumerator DelyEnemyStepOn()
    {
        yield return new WaitForSeconds(TriggerDely);
        WhenEnemyStepOn();//主要作用方法

        if (BreakType)
        {
            if (m_CatchedEnemyList.Count>0||KeepOnWhenAvaLeave)
            {
                m_BreakCoroEnemy ??= StartCoroutine(BreakEEnemyOn());
            }
        }
        
        m_DelyCoroEnemy = null;
    }
    
    //持续类
    protected Coroutine m_BreakCoroPlayer;
    protected Coroutine m_BreakCoroAutomata;
    protected Coroutine m_BreakCoroEnemy;
    /// <summary>
    /// Never ends by itself; the KillerOn methods and QuitWork stop it.
    /// </summary>
    protected IEnumerator BreakEPlayerOn()
    {
        while (true)
        {
            yield return new WaitForSeconds(TriggerBreak);
            WhenPlayerStepOn();
        }
        
    }
    protected IEnumerator BreakEAutomataOn()
    {
        while (true)
        {
            yield return new WaitForSeconds(TriggerBreak);
            WhenAutomataStepOn();
        }
        
    }
    protected IEnumerator BreakEEnemyOn()
    {
        while (true)
        {
            yield return new WaitForSeconds(TriggerBreak);
            WhenEnemyStepOn();
        }
    }

    /// <summary>
    /// With KeepOnWhenAvaLeave set this does nothing, so the repetition outlives the avatar's exit.
    /// </summary>
    protected void KillerOnPlayerStepOut()
    {
        if (!KeepOnWhenAvaLeave)
        {
            if (m_BreakCoroPlayer!=null)
            {
                StopCoroutine(m_BreakCoroPlayer);
                m_BreakCoroPlayer = null;
            }
        }
        
    }

    protected void KillerOnAutomataStepOut()
    {
        if (!KeepOnWhenAvaLeave)
        {
            if (m_BreakCoroAutomata!=null)
            {
                StopCoroutine(m_BreakCoroAutomata);
                m_BreakCoroAutomata = null;
            }

            
            
        }
    }
    
    protected void KillerOnEnemyStepOut()
    {
        if (!KeepOnWhenAvaLeave)
        {
            if (m_BreakCoroEnemy!=null)
            {
                StopCoroutine(m_BreakCoroEnemy);
                m_BreakCoroEnemy = null;
            }

        }
    }

    /// <summary>
    /// Empty hooks; subclasses override the ones they need.
    /// </summary>
    protected virtual void WhenPlayerStepOn(){}
    protected virtual void WhenAutomataStepOn(){}
    protected virtual void WhenEnemyStepOn(){}
    protected virtual void WhenPlayerStepOut(){}
    protected virtual void WhenAutomataStepOut(){}
    protected virtual void WhenEnemyStepOut(){}
}

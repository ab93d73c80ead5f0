/*
 * Engine holding settings for a timed skill: start and end effect prefabs, a duration and a
 * projectile launch action.
 */
using UnityEngine;

using PathologicalGames;
using Sirenix.OdinInspector;
using Pixeye.Unity;

public class SingleWheel : BasicEngine
{
    [Foldout("", true)]
    [Tooltip("")]
    public GameObject OnSkillStartEffect;
    [Tooltip("")]
    public GameObject OnSkillEndEffect;
    [Tooltip("")]
    public float SkillLastTime;
    [Tooltip("")]
    public AbActLaunchProByFallout LaunchProAct;
    /// <summary>
    /// Handle for a timer coroutine; nothing in this class starts it.
    /// </summary>
    protected Coroutine m_OnlineTimer;

}

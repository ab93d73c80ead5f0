/*
 * Overload facility that can play its overload animation until it explodes. WhenExplode acts only
 * once: it spawns the explosion effect at the facility's position and disables its sprite and
 * collider.
 */
using UnityEngine;

/// <summary>
/// 怪异工程师事件的过载设施：过载动画中放电，最后爆炸（动画事件见ER102FacilityAnimEvent）
/// </summary>
public class ER102Facility : BasicObj
{
    [Header("ER102")]
    public NPCStrangeEngineer MyEngineer;
    public Animator MyAnimator;
    [Tooltip("过载动画状态名")]
    public string OverloadAnimSName = "Overload";
    [Tooltip("爆炸特效")]
    public GameObject ExplodeEffectPre;
    [HideInInspector]
    public bool HasExploded;

    public void StartOverload()
    {
        // Once the facility has exploded, further overload requests are ignored.
        if (MyAnimator && !HasExploded)
        {
            MyAnimator.Play(OverloadAnimSName, 0, 0f);
        }
    }

    public void WhenExplode()
    {
        if (HasExploded)
        {
            return;
        }
        HasExploded = true;
        if (ExplodeEffectPre)
        {
            Transform effect = MainLevelScene.EffectPool.Spawn(ExplodeEffectPre.transform);
            effect.position = transform.position;
        }
        if (BaseSprite)
        {
            BaseSprite.enabled = false;
        }
        // Disabling the collider takes the wreck out of physics contacts.
        Collider col = GetComponent<Collider>();
        if (col)
        {
            col.enabled = false;
        }
    }
}

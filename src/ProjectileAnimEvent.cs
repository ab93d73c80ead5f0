/*
 * Base animation event component for projectiles that relays lifecycle events to the assigned
 * BasicProjectile: start, attack judgement window, end animation, end, special action, effect
 * spawn and shake. AssignProjectile stores the projectile and its animator, and subclasses
 * override it to find extra components. Every relay dereferences the projectile, so it must be
 * assigned before the animation plays.
 */
using UnityEngine;
using Projectile;
public class ProjectileAnimEvent : MonoBehaviour
{
    [HideInInspector]
    public BasicProjectile RelativeProjectile; //关联的BP类，必须要在动画播放前赋予

    protected Animator ProAnimator;

    public virtual void AssignProjectile(BasicProjectile bp)
    {
        RelativeProjectile = bp;
        ProAnimator = RelativeProjectile.ProjectileAnim;
    }
    // Start is called before the first frame update
    void Start()
    {
        // Refreshes the animator from a projectile assigned before the first frame. When none is
        // set yet, AssignProjectile fills it in later.
        if(RelativeProjectile)
        {
            ProAnimator = RelativeProjectile.ProjectileAnim;
        }
      
    }
  

    /// <summary>
    /// 不同pro进入特殊事件
    /// </summary>
    public void SpecialAction()
    {
        RelativeProjectile.SpecialAction();
    }

    //动画开始
    public void OnProjAnimStart()
    {
        RelativeProjectile.OnProjAnimStart();
    }
    //进入攻击判定阶段
    public void OnAtkJudgeStart()
    {
        RelativeProjectile.OnAtkJudgeStart();
    }
    //攻击判定结束
    public void OnAtkJudgeEnd()
    {
        RelativeProjectile.OnAtkJudgeEnd();
    }
    //进入投射物生命结束阶段
    public void EnterProEndAnim()
    {
        RelativeProjectile.EnterProEndAnim();
    }
    //动画结束
    public void OnProjAnimEnd()
    {
        RelativeProjectile.OnProjAnimEnd();
    }
    /// <summary>
    /// 召唤在投射物特效动画中完成
    /// </summary>
    public void SpawnIndieEffectAnim()
    {
        RelativeProjectile.SpawnIndieEffectAnim();
    }
    /// <summary>
    /// 使当前投射物震动
    /// </summary>
    public void DoProShake()
    {
        RelativeProjectile.DoProShake();
    }
}

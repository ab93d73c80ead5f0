/*
 * Bridges a weapon's animator to its BasicWeapon and fire ability: open, close and fire state
 * events, shell throws, charge and combo events, and indexed ability actions. UpdateWeaponAnimtor
 * must run first, since it finds the weapon on the parent and caches its owner and animator.
 * EndFire also starts a check two frames later that restores idle if the animator is still on the
 * same clip, and OnDisable cancels that check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Weapon;
/// <summary>
/// 武器动更事件类
/// </summary>
public class WeaponAnimEvent : MonoBehaviour
{
    [HideInInspector]
    public BasicAvatar Owner;
    protected Player m_player;
    [HideInInspector]
    public BasicWeapon MyWeapon;
    protected Animator WeaponAnim;
    [Tooltip("在动画事件中要被执行的act")]
    public List<BasicAbAction> ToExeAbActList;
    [Tooltip("开火事件执行前是否检查会进入过热状态")]
    public bool CheckIfOHBeforeFire = false;
    /// <summary>
    /// EndFire records the clip name here, and CheckIfEndFireAnim compares against it to detect a
    /// fire animation that did not leave.
    /// </summary>
    protected string m_LastNameInFire = "";

    protected Coroutine m_CoroEndFireAnim;
    private void OnDisable()
    {
        if(m_CoroEndFireAnim != null)
        {
            StopCoroutine(m_CoroEndFireAnim);
            m_CoroEndFireAnim = null;
        }
    }
    /// <summary>
    /// 更新绑定的动画控制器
    /// </summary>
    public void UpdateWeaponAnimtor()
    {
        // The weapon must sit on the direct parent. GetComponent<Player> gives null when the owner
        // has no Player component.
        MyWeapon = transform.parent.gameObject.GetComponent<BasicWeapon>();
        Owner = MyWeapon.RelativeAvatar;
        WeaponAnim = MyWeapon.EquipmentAnim;
        m_player = Owner.GetComponent<Player>();
    }

    public void ExeAbActBySortIndex(int actIndex)
    {
        // Indexes at or beyond Count are skipped, the same as in FailAbActBySortIndex.
        if (ToExeAbActList.Count < (actIndex + 1))
        {
            return;
        }
        ToExeAbActList[actIndex].ReadyToExeAction();
    }
    public void FailAbActBySortIndex(int actIndex)
    {
        if (ToExeAbActList.Count < (actIndex + 1))
        {
            return;
        }
        ToExeAbActList[actIndex].FailureAction();
    }

    /// <summary>
    /// 执行开火动作
    /// </summary>
    public void ExecuteFireAct()
    {
        // A weapon without a fire ability ignores every fire-related event.
        if (!MyWeapon.MyFireAb)
        {
            return;
        }
        if (CheckIfOHBeforeFire)
        {
            // When enabled, the overheat check runs before ExeFireAct.
            MyWeapon.CheckIfIntoOverheat();
        }
        MyWeapon.MyFireAb.ExeFireAct();
    }

    /// <summary>
    /// 开火动画结束，执行还原动作
    /// </summary>
    public void EndFire()
    {
        
        if (!MyWeapon.MyFireAb)
        {
            return;
        }
        MyWeapon.MyFireAb.OnFireAnimEnd();
        // A pending check from an earlier EndFire is cancelled, so only the latest one is
        // verified.
        if (m_CoroEndFireAnim != null)
        {
            StopCoroutine(m_CoroEndFireAnim);
        }
        // Layer 0 must have a current clip, because element 0 of the returned array is read.
        m_LastNameInFire = WeaponAnim.GetCurrentAnimatorClipInfo(0)[0].clip.name;
        m_CoroEndFireAnim = StartCoroutine(CheckIfEndFireAnim());
        
    }


    protected IEnumerator CheckIfEndFireAnim()
    {
        // It waits two frames so the animator can move off the fire clip before the comparison.
        yield return null;
        yield return null;
        // If the clip is unchanged, for example "Fire" recorded and still "Fire" two frames later,
        // the weapon is forced back to idle.
        if (m_LastNameInFire == WeaponAnim.GetCurrentAnimatorClipInfo(0)[0].clip.name)
        {
            Debug.Log("<color=\"red\"> not jump " + MyWeapon.gameObject.name + ", do rescure </color>");
            MyWeapon.RecoverAnimToIdleState();
        }
        // Clearing the handle lets OnDisable and a later EndFire skip stopping a finished
        // coroutine.
        m_CoroEndFireAnim = null;
    }

    /// <summary>
    /// 进入武器关闭状态
    /// </summary>
    public void EnterWeaponCloseAnim()
    {
        MyWeapon.EnterCloseAnimation();
    }
    /// <summary>
    /// 离开武器关闭状态
    /// </summary>
    public void ExitWeaponCloseAnim()
    {
        MyWeapon.ExitCloseAnimation();
    }
    /// <summary>
    /// 进入武器开启状态
    /// </summary>
    public void EnterWeaponOpenAnim()
    {
        MyWeapon.EnterOpenAnimation();
    }
    /// <summary>
    /// 离开武器开启状态
    /// </summary>
    public void ExitWeaponOpenAnim()
    {
        MyWeapon.ExitOpenAnimation();
    }
    /// <summary>
    /// 进入开火工作状态
    /// </summary>
    public void EnterFireState()
    {
        MyWeapon.EnterFireWorkState();
    }
    /// <summary>
    /// 投掷弹壳，参数为弹壳数
    /// </summary>
    public void ThrowShell(int shellNum)
    {
        MyWeapon.ThrowShell(shellNum);
    }
    /// <summary>
    /// 代表武器处于回退装填中
    /// </summary>
    public void OnFallBackChargeFinished()
    {
        if(!MyWeapon.MyFireAb)
        {
            return;
        }
        MyWeapon.MyFireAb.OnFallBackChargeEnd();

    }
    /// <summary>
    /// 武器完成某蓄能等级的蓄能
    /// </summary>
    /// <param name="lvIndex">完成的等级序号</param>
    public void LvChargeCompleted(int lvIndex)
    {
        if (!MyWeapon.MyFireAb)
        {
            return;
        }
        MyWeapon.MyFireAb.OnLvChargeCompleted(lvIndex);
    }
    
    //判断下一个连击动作是否要播放
    public void JudgeNextComboFlag()
    {
        if (!MyWeapon.MyFireAb)
        {
            return;
        }
        MyWeapon.MyFireAb.JudgeNextComboFlag();
    }

}

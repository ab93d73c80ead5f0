/*
 * Shows how close a body equipment's active ability is to being usable, using a shrinking charge
 * fill and a back image tinted with the active or inactive colour. InitData must run first: it
 * stores the equipment and records whether an active ability exists, and both update paths return
 * at once without one. Outside callers feed UpdateElecChargeRate the current energy and cooldown
 * progress, while Update separately rechecks the ability's release condition every
 * BEAbCheckBreakTime seconds and retints. m_LastFalse makes the ready-tip animation restart only
 * on the first update where the ability becomes ready.
 */
using UnityEngine;
using UnityEngine.UI;
public class BodyEAbBox : BasicUI
{
    [HideInInspector]public BodyEquipment MyBE;
    [HideInInspector]public float AbElecCost=1;
    [Tooltip("")]public Image ElecChargeImage;
    [Tooltip("")]public Image BackImage;
    [HideInInspector]public bool IfHasAAb;
    /// <summary>
    /// Seconds between release-condition rechecks in Update; BEAbCheckPassTime accumulates frame
    /// time toward it.
    /// </summary>
    protected float BEAbCheckBreakTime=0.2f;
    protected float BEAbCheckPassTime;
    private float m_elecRate;
    /// <summary>
    /// True while the ability was not ready on the last update; starting true lets the first ready
    /// update trigger the tip.
    /// </summary>
    protected bool m_LastFalse=true;
    [Tooltip("失活时的alpha 比例")]public Color32 InactiveColor;
    [Tooltip("可用时颜色")]public Color32 ActiveColor;
    [Tooltip("充能完毕提示")]public Animator CoolCompleteTip;
    
    public void InitData(BodyEquipment be)
    {
        IfHasAAb = false;
        MyBE=be;
        if(MyBE.MyActiveAbility)
        {
            IfHasAAb = true;
            AbElecCost = MyBE.MyActiveAbility.SkillElecCostV;
            MyBE.MyActiveAbility.CheckAAbExeCondition();
        }
        else {
            IfHasAAb = false;
        }
        ElecChargeImage.fillAmount=0;
        if(!IfHasAAb)
        {
            ToggleActiveState(false);
        }
    }
    private float _finalRate;
    public void UpdateElecChargeRate(float curElecV, float cdRate)
    {
        if(!IfHasAAb)
            return;
        AbElecCost=MyBE.MyActiveAbility.SkillElecCostV;
        // A zero cost would divide by zero; rate 1 lets the min below follow the cooldown alone.
        if(AbElecCost==0)
            m_elecRate=1;
        else 
            m_elecRate=1-curElecV/AbElecCost;
        _finalRate=1-cdRate;
        // The fill shows the smaller remaining fraction, e.g. cost 10 and energy 4 give 0.6,
        // cdRate 0.7 gives 0.3, so the fill is 0.3.
        _finalRate= m_elecRate<_finalRate?m_elecRate:_finalRate;
        ElecChargeImage.fillAmount=_finalRate;
        if (AbElecCost <= curElecV&&cdRate>=1)
        {
            ElecChargeImage.enabled=false;
            ToggleActiveState(true);
            // Only on the transition to ready; the colour set just above is then overridden by the
            // ability's own release check.
            if(m_LastFalse)
            {
                MyBE.MyActiveAbility.CheckAAbExeCondition();
                // The tip is restarted with Rebind only if its Animator was switched off.
                if(!CoolCompleteTip.enabled)
                {
                    CoolCompleteTip.enabled=true;
                    CoolCompleteTip.Rebind();
                }
                if(MyBE.MyActiveAbility.CanReleaseSkill)
                {
                    ToggleActiveState(true);
                }
                else
                {
                    ToggleActiveState(false);
                }
            }
            m_LastFalse=false;
        }
        else
        {
            ElecChargeImage.enabled=true;
            ToggleActiveState(false);
            m_LastFalse=true;
        }
    }
    public void ToggleActiveState(bool toggle)
    {
        Color32 finalColor=toggle?ActiveColor:InactiveColor;
        BackImage.color=finalColor;
    }
    protected void Update()
    {
        BreakCheckBEAbCondt();
    }
    protected void BreakCheckBEAbCondt()
    {
        if(!IfHasAAb)
            return;
        BEAbCheckPassTime+=Time.deltaTime;
        // Strict comparison, so a check runs on the first frame after more than 0.2 seconds have
        // passed, then the timer resets.
        if(BEAbCheckPassTime>BEAbCheckBreakTime)
        {
            BEAbCheckPassTime=0;
            MyBE.MyActiveAbility.CheckAAbExeCondition();
            if(MyBE.MyActiveAbility.CanReleaseSkill)
            {
                ToggleActiveState(true);
            }
            else
            {
                ToggleActiveState(false);
            }
        }
    }
}

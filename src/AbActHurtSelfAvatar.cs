/*
 * Damages the owning avatar itself, by a fixed amount or by a percentage of its combined current
 * maximum structure and shield. When IfNeedPlayerOwner is set, the check uses the player's
 * ArmorMode maxima. A hit that would kill is refused unless percent damage or the one-HP option is
 * on, in which case the amount is cut to leave one point.
 */
using UnityEngine;

/// <summary>
/// Act: hurt self avatar
/// Parameters: type of dmg, dmgValue of fix, 
/// </summary>
public class AbActHurtSelfAvatar : BasicAbAction
{
    [Tooltip("Cause dmg by fix value")]
    public int DmgValue = 1;
    [Tooltip("")]
    public BasicAvatar.TypeOfDmgOrHeal DmgType;
    [Tooltip("Cause dmg by percent, will left 1hp if dmg over hit")]
    [SerializeField] protected bool m_UsePercentDmg = false;
    [Tooltip("Effect Only When UsePercentDmg TRUE")]
    [SerializeField] protected float m_DmgPercent;
    [SerializeField] protected bool m_Left1HpIfCanCauseDeath;
    protected int m_ActuDmgValue;

    protected override bool CheckSpecificExtraCond()
    {
        bool returnBool = false;
        if (MyAvaOwner)
        {
            if (IfNeedPlayerOwner)
            {
                // e.g. m_DmgPercent 0.3 on maxima of 40 and 25 gives ceil(19.5) = 20.
                m_ActuDmgValue = m_UsePercentDmg ? Mathf.CeilToInt(m_DmgPercent * (MyPlayer.ArmorMode.CurMaxStructV + MyPlayer.ArmorMode.CurMaxShieldV)) : DmgValue;
                
            }
            else
            {
                m_ActuDmgValue = m_UsePercentDmg ? Mathf.CeilToInt(m_DmgPercent * (MyAvaOwner.CurMaxStructV + MyAvaOwner.CurMaxShieldV)) : DmgValue;
            }

            if (!MyAvaOwner.CheckIfCauseDeathByAHurt(DmgType, m_ActuDmgValue))
            {
                returnBool = true;
            }
            else if (m_UsePercentDmg || m_Left1HpIfCanCauseDeath)
            {
                // e.g. shield 5 plus structure 8 gives a cost of 12, leaving 1 in total.
                m_ActuDmgValue = MyAvaOwner.ShieldValue + MyAvaOwner.StructValue - 1;
                returnBool = true;
            }
        }
        return returnBool;
    }

    protected override void ExecuteAction()
    {
        MyAvaOwner.Hurt(MyAvaOwner, DmgType, m_ActuDmgValue, MyAvaOwner.transform.position, true);
    }
}

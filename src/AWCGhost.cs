/*
 * Declares an enemy with tunable stealth cooldown, stealth duration, stealth chance, invincibility
 * buff and stealth movement radius, and overrides the end of a normal attack only to pass it to
 * the base enemy.
 */
using UnityEngine;
using DG.Tweening;

public class AWCGhost : Enemy
{
    
    protected Buff m_invincibleBuff;

    [Tooltip("隐身CD")]
    public float HideCDTime;
    [Tooltip("隐身持续时长")]
    public float HideLastTime;
    [Tooltip("进入隐身的几率")]
    public float EnterHideChance;
    [Tooltip("无敌buff")]
    public Buff InvincibleBuff;
    protected float m_selfRadius;
    [Tooltip("隐身移动范围半径")]
    public float TransferRadius;
    
    
    public GameObject TestMark;
    

    protected Vector3 m_GroundRandomP;
    public override void OnEndNormalAtk()
    {
        base.OnEndNormalAtk();
        
    }
}

/*
 * Runs an enemy that starts as a big form. When its shield is fully broken it moves to a
 * transitional state and restarts its behavior tree, and the tree sets the later little state
 * through ChangeCurSpecStateByIndex. The rigidity and death clips are picked by state, and the
 * transition uses the little clips. Each call to ReduceHealRateAfterArms lowers the shield heal
 * rate of the self-arming heal action, down to a floor, for at most MaxFallCount calls.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using Rewired;
public class TheLittleOne : Enemy
{
    
    /// <summary>
    /// The index methods rely on these explicit integer values.
    /// </summary>
    public enum StateOfTLO
    {
        BigGuy=1,
        DuringBigToLittle=2,
        LittleGuy=3
    }
    #region 字段区
    [Header("LittleOne相关")]
    [Tooltip("")]
    public Collider LittleGuyLogicColl;
    
    public StateOfTLO TLOState;
    
    protected Buff InvinciBuffWhenSwitch;
    
    [Tooltip("自我武装中对应的恢复Act")]
    public AbActGetHealed SelfArmsHealAct;
    
    /// <summary>
    /// Counts the heal rate reductions applied so far, capped at MaxFallCount.
    /// </summary>
    protected int CurArmsSelfCount;
    protected float CurHealRate;

    
    [Tooltip("装甲值恢复 初始比率")]
    public float HealOriRate=0.8f;
    [Tooltip("每次恢复比率 递减量")]
    public float HealRateReduceValue=0.3f;
    [Tooltip("最低恢复比率")]
    public float MinHealRate=0.25f;
    protected int MaxFallCount=3;
    
    
    protected string BigGuyRigiAnimName="RigidityBigGuy";
    protected string LittleGuyRigiAnimName="RigidityLittleGuy";
    protected string BigGuyDeathAnimName="DeathBigGuy";
    protected string LittleGuyDeathAnimName="DeathLittleGuy";
    protected string SwitchToLittleAnimName="SwitchToLittle";
    
    
    [Tooltip("转变成小个子的技能")]
    public EnemyAbility.BasicEnemyAbility Ab_SwitchToLittle;
    [Tooltip("变成小个子技能的加速act")]
    public AbActAddTimelessBuff MoveSpdUpAct;
    protected Buff MoveSpdBuff;
    #endregion

    #region 初始化&App周期
    
    protected override void InitEnemyData()
    {
        base.InitEnemyData();
        TLOState=StateOfTLO.BigGuy;
        CurArmsSelfCount = 0;
        // The starting rate is pushed to the heal action so the first self-arming heals at
        // HealOriRate.
        CurHealRate=HealOriRate;
        SelfArmsHealAct.ShieldHealRate = CurHealRate;
        ChangeBodyIdleAnimSName("Idle_Big");
    }

    #endregion
    
    
    #region 动画相关

    //覆盖僵直动作
    protected override void PlayRigidityAnim()
    {
        MyAnim.SetBool(ExitRigStateBoolName,false);
        switch (TLOState)
        {
            case StateOfTLO.BigGuy:
                MyAnim.Play(BigGuyRigiAnimName,0,0f);
                break;
            // The transitional state already uses the little form's clip.
            case StateOfTLO.DuringBigToLittle:
                MyAnim.Play(LittleGuyRigiAnimName,0,0f);
                break;
            case StateOfTLO.LittleGuy:
                MyAnim.Play(LittleGuyRigiAnimName,0,0f);
                break;
        }
    }
    
    //覆写死亡动作
    protected override void PlayDeathAnim()
    {
       
        switch (TLOState)
        {
            case StateOfTLO.BigGuy:
                MyAnim.Play(BigGuyDeathAnimName,0,0f);
                break;
            // As with rigidity, the transitional state plays the little form's death.
            case StateOfTLO.DuringBigToLittle:
                MyAnim.Play(LittleGuyDeathAnimName,0,0f);
                break;
            case StateOfTLO.LittleGuy:
                MyAnim.Play(LittleGuyDeathAnimName,0,0f);
                break;
        }
        
    }

    #endregion

    #region 寻路&移动

    #endregion

    #region 装甲&护盾相关

    //装甲清零
    protected override void OnShieldTotallyBroken()
    {
        base.OnShieldTotallyBroken();
        // Only the transitional state is set here; LittleGuy is reached through
        // ChangeCurSpecStateByIndex.
        TLOState=StateOfTLO.DuringBigToLittle;
        RestartMyBT();
    }
    
  
    
    #endregion
    
    
    #region 状态Represent相关
    public void ReduceHealRateAfterArms()
    {
        // Once the count reaches MaxFallCount, further calls change nothing.
        if (CurArmsSelfCount + 1 <= MaxFallCount)
        {
            CurArmsSelfCount++;
            // With the defaults, the first call gives 0.8 - 0.3 = 0.5, the second gives 0.2, which
            // is raised to 0.25, and the third gives -0.1, which is also raised to 0.25.
            CurHealRate = HealOriRate - HealRateReduceValue * CurArmsSelfCount;
            if (CurHealRate < MinHealRate)
            {
                CurHealRate = MinHealRate;
            }

            // Only the heal action's rate decides how much the next self-arming restores.
            SelfArmsHealAct.ShieldHealRate = CurHealRate;
        }
    }

    #endregion

    public override bool CheckSpecificStateByIndex(int index)
    {
        if ((int)TLOState==index)
        {
            return true;
        }

        return false;
    }


    public override void ChangeCurSpecStateByIndex(int index)
    {
        // Unknown indices are ignored.
        switch (index)
        {
            case (int)StateOfTLO.BigGuy:
                TLOState = StateOfTLO.BigGuy;
                break;

            case (int)StateOfTLO.DuringBigToLittle:
                TLOState=StateOfTLO.DuringBigToLittle;
                break;
            
            case (int)StateOfTLO.LittleGuy:
                TLOState=StateOfTLO.LittleGuy;
                break;
        }
    }
}

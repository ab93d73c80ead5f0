/*
 * Runs a fire dog enemy that starts in the ranged state and, once damage brings its combined
 * shield and structure down to IntoSuicideHPRate of the maximum, moves to the changing state and
 * restarts its behavior tree. The behavior tree reads and sets the state through
 * CheckSpecificStateByIndex and ChangeCurSpecStateByIndex, using the enum's integer values. The
 * rigidity animation clip is chosen from the same state.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;

/// <summary>
/// 火系狗子类型敌人，拥有远程和自爆两种状态
/// </summary>
public class FireDog : Enemy
{
    /// <summary>
    /// The index methods match these explicit integer values, not their declaration order, so
    /// IN_CHANGINIG is 3 even though it is declared second.
    /// </summary>
    public enum DOG_STATE
    {
        RANGE_TYPE = 1, 
        IN_CHANGINIG = 3,
        SUICIDE_TYPE = 2
    }

    [Tooltip("")]     
    public float IntoSuicideHPRate=0.5f;
    
    protected int m_TotalHP;
    
    
    
    protected string m_SuicideIdle="SuicideIdle";
    
    protected string m_AnimName_NoramlRig="RigidityState";
    protected string m_AnimName_SuicideRig="RigidityState_Suicide";
    protected DOG_STATE m_DogState = DOG_STATE.RANGE_TYPE;

    protected override void InitEnemyData()
    {
        base.InitEnemyData();
        m_DogState = DOG_STATE.RANGE_TYPE;
        // This is the denominator for the health ratio in Hurt; the division is done in float, so
        // a total of zero yields Infinity or NaN, the comparison fails, and the dog never
        // switches.
        m_TotalHP = MaxShieldValue + MaxStructValue;
        ChangeBodyIdleAnimSName("Idle");
    }

    /// <summary>
    /// An index with no matching state leaves m_DogState unchanged.
    /// </summary>
    public override void ChangeCurSpecStateByIndex(int index)
    {
        switch (index)
        {
            case (int)DOG_STATE.RANGE_TYPE:
                m_DogState=DOG_STATE.RANGE_TYPE;
                break;
            case (int)DOG_STATE.SUICIDE_TYPE:
                m_DogState=DOG_STATE.SUICIDE_TYPE;
                break;
            case (int)DOG_STATE.IN_CHANGINIG:
                m_DogState=DOG_STATE.IN_CHANGINIG;
                break;
        }
    }

  
    
    public override bool CheckSpecificStateByIndex(int index)
    {
        if ((int)m_DogState==index)
        {
            return true;
        }

        return false;
    }

    //覆写僵直动作
    protected override void PlayRigidityAnim()
    {
        MyAnim.SetBool(ExitRigStateBoolName,false);
        switch (m_DogState)
        {
            case DOG_STATE.RANGE_TYPE:
                MyAnim.Play(m_AnimName_NoramlRig,0,0f);
                break;

            case DOG_STATE.SUICIDE_TYPE:
            // The changing state shares the suicide rigidity clip.
            case DOG_STATE.IN_CHANGINIG:
                MyAnim.Play(m_AnimName_SuicideRig,0,0f);
                break;
        }
    }
    
    public override void Hurt<T>(T sourceObj, BasicAvatar.TypeOfDmgOrHeal dmgVType, int damage, Vector3 causeDmgPos,bool ifTriggerPAb)
    {
        base.Hurt<T>(sourceObj,dmgVType,damage,causeDmgPos,ifTriggerPAb);
        // For example, with a total of 100 and a rate of 0.5, a hit that leaves 50 gives 0.5 >=
        // 0.5 and starts the change; the RANGE_TYPE check makes this fire only once.
        if (m_DogState==DOG_STATE.RANGE_TYPE&&IntoSuicideHPRate>=(ShieldValue+StructValue)*1f/m_TotalHP)
        {
            m_DogState=DOG_STATE.IN_CHANGINIG;
            RestartMyBT();
        }
    }
}

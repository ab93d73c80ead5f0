/*
 * Tracks a medical robot's healing power: it is Ready on each spawn, becomes OutOfPower when the
 * heal wave finishes and returns to Ready when charging finishes, with animation or ability events
 * calling the two callbacks. The behavior tree queries the state by integer index.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using Rewired;
public class MedicalRob01 : Enemy
{
 
    
    public enum StateOfMedicalPower
    {
        Ready=1, 
        InCharge = 2,
        OutOfPower =3
    }
    
    public StateOfMedicalPower MedicalPowerState;

    protected override void OnSpawned()
    {
        base.OnSpawned();
        MedicalPowerState=StateOfMedicalPower.Ready;
    }

    protected override void OnDespawned()
    {
        base.OnDespawned();
    }
    
    /// <summary>
    /// The index is compared with the enum value, so index 3 is true only while the robot is
    /// OutOfPower.
    /// </summary>
    public override bool CheckSpecificStateByIndex(int index)
    {
        if ((int)MedicalPowerState==index)
        {
            return true;
        }

        return false;
    }

    
    /// <summary>
    /// 治疗波释放完成事件回调
    /// </summary>
    public void OnFinishHealWave()
    {
        MedicalPowerState=StateOfMedicalPower.OutOfPower;
        
    }

    /// <summary>
    /// 充能完成事件回调
    /// </summary>
    public void OnFinishCharge()
    {
        MedicalPowerState=StateOfMedicalPower.Ready;
    }
    
    
   
}

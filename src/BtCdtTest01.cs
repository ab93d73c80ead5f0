/*
 * Behavior Designer condition that succeeds when this object is within LimitDis of TargetTrans and
 * fails otherwise, logging which.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;


[TaskCategory("Test")]
public class BtCdtTest01 : Conditional
{
    public Transform TargetTrans;
    protected float m_dis;
    public float LimitDis = 3f;

    public override TaskStatus OnUpdate()
    {
        m_dis = Vector3.Distance(transform.position, TargetTrans.position);
        // The test is inclusive: exactly 3 units away with the default LimitDis still passes.
        if(m_dis <= LimitDis)
        {
            Debug.Log("Cdt passed...");
            return TaskStatus.Success;
        }
        else
        {
            Debug.Log("Cdt failed...");
            return TaskStatus.Failure;
        }
    }

}

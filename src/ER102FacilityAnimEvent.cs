/*
 * Forwards animation events to the linked ER102Facility and its engineer; the talk after overload
 * runs as a coroutine on this component.
 */
using UnityEngine;

public class ER102FacilityAnimEvent : MonoBehaviour
{
    public ER102Facility MyFacility;


    /// <summary>
    /// 生成当前特效
    /// </summary>
    public void SpawnCurrentEffect()
    {
        MyFacility.MyEngineer.SpawnCurrentEffect();
    }

    public void WhenExplode()
    {
        MyFacility.WhenExplode();
    }

    public void TalkAfterOverload()
    {
        StartCoroutine(MyFacility.MyEngineer.TalkAfterOverload());
    }
}

/*
 * Makes enemies that enter the trigger fall into a cliff by passing the clamped FallTime and
 * FallSpd to FallIntoCliff. Fall is a coroutine that sinks and shrinks an avatar every frame, then
 * deactivates it and restores its scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cliff : BasicTrap
{
    [Header("悬崖相关")]
    [Tooltip("缩放速度")]
    public float ResizeSpd;

    [Tooltip("下落速度（伪）")]
    public float FallSpd;

    [Tooltip("下落持续时间")]
    public float FallTime = 0;

    [Tooltip("下落烟雾特效")]
    public GameObject SmokeEffect;

    protected override void Start()
    {
        base.Start();
        // Clamps FallTime into 0.5 to 1.5 seconds, so 0 becomes 0.5 and 3 becomes 1.5.
        if(FallTime < 0.5f)
        {
            FallTime = 0.5f;
        }
        else if(FallTime > 1.5f)
        {
            FallTime = 1.5f;
        }
    }
    public override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        // Only layer-19 colliders are checked, and each must carry an AvaSelfCollDetecter.
        if(other.gameObject.layer == 19)
        {
            BasicAvatar otherAva = other.gameObject.GetComponent<AvaSelfCollDetecter>().RelativeAva;
            if(otherAva.ClassType == BasicAvatar.TypeOfClass.Enemy)
            {
                otherAva.FallIntoCliff(FallTime, FallSpd);
            }
        }
    }

    public IEnumerator Fall(BasicAvatar ba)
    {
        ba.SuspendAllBehaviour();
        float _timer = 0;
        while(_timer < FallTime)
        {
            ba.transform.position -= FallSpd * Vector3.up * Time.deltaTime; 
            Vector3 V = ba.transform.localScale - ResizeSpd * Vector3.one * Time.deltaTime;
            // Scale shrinks by ResizeSpd per second, and once x goes negative the whole scale
            // snaps to zero.
            ba.transform.localScale = V.x < 0 ? Vector3.zero : V;
            _timer += Time.deltaTime;
            yield return null;
        }
        ba.gameObject.SetActive(false);
        ba.transform.localScale = Vector3.one;
        if(SmokeEffect)
        {
            MainLevelScene.EffectPool.Spawn(SmokeEffect);
        }
    }
}

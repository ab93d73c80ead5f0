/*
 * Spawns a small pooled explosion at a random offset around this object, drawn four sorting orders
 * above the owner's sprite.
 */
using System;
using UnityEngine;
public class DominatorAnimEvent : BossAnimEvent
{
    [Tooltip("大爆炸前的小爆炸")]
    public GameObject ExtraDeadEffect;
    [Tooltip("")]
    public float ExtraEffectXOffset;
    [Tooltip("")]
    public float ExtraEffectYOffset;

    private Vector3 _exBloomPos;

    private EffectAnimObj _ea;

    public void TriggerSmallExplosion()
    {
        // Each axis is drawn between minus and plus its offset, and z stays 0. For example, an X
        // offset of 0.5 gives an x in [-0.5, 0.5].
        _exBloomPos = new Vector3(UnityEngine.Random.Range(-ExtraEffectXOffset, ExtraEffectXOffset),
            UnityEngine.Random.Range(-ExtraEffectYOffset, ExtraEffectYOffset));

        var effectObj = EffectLoader.GetEffectObj(ExtraDeadEffect.name);
        _ea = MainLevelScene.EffectPool.Spawn(effectObj).GetComponent<EffectAnimObj>();

        _ea.AssignSpriteRenderSort(Owner.BaseSprite.sortingOrder + 4);
        _ea.transform.position = transform.position + _exBloomPos;
    }
}

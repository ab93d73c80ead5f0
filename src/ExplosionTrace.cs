/*
 * Scorch-mark effect that fades in over 0.2 s to a random or full alpha. It holds for
 * FullAlphaLastTime seconds, fades to zero over DisappearTime, and then removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;

public class ExplosionTrace : EffectAnimObj
{
    [Header("爆炸痕迹相关")]
    [Tooltip("最大初始透明度")]
    public float MaxDefAlpha = 1;

    [Tooltip("最小初始透明度")]
    public float MinDefAlpha = 1;

    [Tooltip("满透明度持续时间")]
    public float FullAlphaLastTime = 5;

    [Tooltip("消散过程时间")]
    public float DisappearTime = 1.5f;

    [Tooltip("是否随机初始透明度")]
    public bool RandomAlphaEffect;

    public override void OnSpawned(SpawnPool pool)
    {
        base.OnSpawned(pool);
        // With RandomAlphaEffect off, the target alpha is 1 whatever MinDefAlpha and MaxDefAlpha
        // hold.
        MySprite.GetComponent<SpriteRenderer>().DOFade(RandomAlphaEffect? Random.Range(MinDefAlpha, MaxDefAlpha):1, 0.2f);
        StartCoroutine( DelayToDisappear());
    }

    protected IEnumerator DelayToDisappear()
    {
        yield return new WaitForSeconds(FullAlphaLastTime);
        MySprite.GetComponent<SpriteRenderer>().DOFade(0,DisappearTime).OnComplete(()=> 
        {
            DisappearSelf();
        }) ;
    }
}

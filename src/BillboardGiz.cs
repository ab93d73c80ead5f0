/*
 * After base setup, plays a random animator state named by its index, from 0 up to RandomAnimNum
 * minus one.
 */
using UnityEngine;

/// <summary>
/// 广告牌
/// </summary>
public class BillboardGiz : BasicGizmos
{
    /// <summary>
    /// 随机动画数量
    /// </summary>
    [Tooltip("随机动画数量")]
    public int RandomAnimNum;

    protected override void Start()
    {
        base.Start();
        int index = UnityEngine.Random.Range(0, RandomAnimNum);
        GizAnimator.Play(index + "", 0, 0);
    }
}

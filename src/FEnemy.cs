/*
 * Enemy subtype that throws flame tentacle projectiles at its current target and restyles its
 * barrel. SetBarrelObjStyle sets the barrel tint and up to three glow layers, whose alpha comes
 * from the given strengths. ThrowFirSingleFlameTentacleToTarget spawns one projectile from the
 * enemy projectile pool, aims it, and counts the throw in CurStateFinishCount.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// F型敌人：警戒后投掷火焰触手，炮管外观随状态变化
/// </summary>
public class FEnemy : Enemy
{
    [Header("FEnemy")]
    [Tooltip("火焰触手子弹预制体")]
    public GameObject FlameTentaclePre;
    [Tooltip("投掷点(空则为自身位置)")]
    public Transform ThrowPos;
    [Tooltip("炮管图片")]
    public SpriteRenderer BarrelRender;
    [Tooltip("炮管的三层光晕图片")]
    public List<SpriteRenderer> BarrelGlowRenders = new List<SpriteRenderer>();

    [HideInInspector]
    public bool FirstEnterAlertThrowState = true;
    [HideInInspector]
    public int CurStateFinishCount;
    [HideInInspector]
    public bool IsFirstEnterFire = true;

    /// <summary>
    /// 设置炮管样式：首次开火标记、炮管颜色、三层光晕的强度与颜色
    /// </summary>
    public void SetBarrelObjStyle(bool firstEnterFire, Color barrelColor, float glowV01, float glowV02, float glowV03, Color glow01, Color glow02, Color glow03)
    {
        IsFirstEnterFire = firstEnterFire;
        if (BarrelRender)
        {
            BarrelRender.color = barrelColor;
        }
        float[] values = { glowV01, glowV02, glowV03 };
        Color[] colors = { glow01, glow02, glow03 };
        // Glow renderers past the third are left unchanged; with fewer than three, only the
        // existing ones are styled.
        for (int i = 0; i < BarrelGlowRenders.Count && i < 3; i++)
        {
            if (BarrelGlowRenders[i])
            {
                Color c = colors[i];
                // The strength is clamped into alpha, so 1.4 becomes fully opaque and -0.2
                // invisible.
                c.a = Mathf.Clamp01(values[i]);
                BarrelGlowRenders[i].color = c;
            }
        }
    }

    /// <summary>
    /// 朝当前目标投掷一枚火焰触手
    /// </summary>
    public void ThrowFirSingleFlameTentacleToTarget()
    {
        if (FlameTentaclePre == null || CurrentTarget == null)
        {
            return;
        }
        Vector3 pos = ThrowPos ? ThrowPos.position : transform.position;
        Transform pro = MainLevelScene.Instance.EnermyProjectilePool.Spawn(FlameTentaclePre.transform);
        pro.position = pos;
        Projectile.BasicProjectile bp = pro.GetComponent<Projectile.BasicProjectile>();
        if (bp)
        {
            bp.InitDataByEnemy(this, null);
            // The direction runs from the throw point to where the target is at this moment.
            bp.SetTowardVec(CurrentTarget.transform.position - pos);
        }
        // This line is not reached when the prefab or target is missing, so only real throws are
        // counted.
        CurStateFinishCount++;
    }
}

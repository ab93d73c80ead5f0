/*
 * Extends the effect-spawning action so that the spawned object becomes a warning area that fills
 * over time. After the base spawns SpawnedEffect, its SkillAreaEffect gets the shape and timing
 * values, is refreshed and starts filling. Suspension or failure makes it disappear.
 */
using ExcelDataReader;
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Pixeye.Unity;

public class AbActShowWarnAreaEffect : AbActSpawnEffectObj
{

    [Header("生成警戒区域特效")]
    [Tooltip("区域几何类型")]
    public SkillAreaEffect.TypeOfSkillArea WarnAreaType;

    [Tooltip("填充所需时间")]
    public float TimeForFill = 1f;

    [Foldout("圆形填充型", true)]
    [Tooltip("圆形目标半径")]
    public float CircleTargetRadius = 1f;  

    [Foldout("矩形Tile型(固定填充width方向)", true)]
    [Tooltip("矩形目标宽度（X轴长度）")]
    public float RectTargetWidth = 1f;  

    [Foldout("矩形Tile型(固定填充width方向)", false)]
    [Tooltip("矩形目标高度（Y轴长度）")]
    public float RectTargetHeight = 1f;


    protected SkillAreaEffect SpawnedWarnEffect = null;

    protected override void ExecuteAction()
    {

        base.ExecuteAction();

        SpawnedWarnEffect = SpawnedEffect.GetComponent<SkillAreaEffect>();

        // All three size values are copied, whichever area type is chosen.
        SpawnedWarnEffect.SkillAreaType = WarnAreaType;
        SpawnedWarnEffect.RectTargetWidth = RectTargetWidth;
        SpawnedWarnEffect.RectTargetHeight = RectTargetHeight;
        SpawnedWarnEffect.CircleTargetRadius = CircleTargetRadius;
        SpawnedWarnEffect.TimeForFill = TimeForFill;

        SpawnedWarnEffect.RefreshAreaData();

        SpawnedWarnEffect.StartToFillArea();


    }

    public override void FailureAction()
    {

        if(SpawnedWarnEffect)
        {
            SpawnedWarnEffect.DisappearSelf();
            // Clearing the reference makes a later suspend or failure call do nothing instead of
            // dismissing the effect twice.
            SpawnedWarnEffect = null;
        }  

    }

    public override void SuspendAction()
    {
        if(SpawnedWarnEffect)
        {
            SpawnedWarnEffect.DisappearSelf();
            SpawnedWarnEffect = null;
        }  

    }
}

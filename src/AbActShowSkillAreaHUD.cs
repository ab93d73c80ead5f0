/*
 * Builds on the effect spawner. After the base spawns its effect, it sets up that object's
 * SkillAreaEffect as a circle or rectangle area, can start its timed fill, and can also spawn a
 * cursor marker. Each frame the marker follows the virtual cursor, kept inside the radius for
 * circle areas. Failure and suspension despawn both objects instead of running the base cleanup.
 */
using UnityEngine;
using Pixeye.Unity;

//generate skillAreaEffect
public class AbActShowSkillAreaHUD : AbActSpawnEffectObj
{
    [Header("生成技能范围 特效")]

    [Tooltip("区域几何类型")]
    public SkillAreaEffect.TypeOfSkillArea WarnAreaType;

    [Tooltip("是否进行自动填充")]
    public bool IfAutoFill;

    [Tooltip("填充所需时间")]
    public float TimeForFill = 1;

    [Tooltip("圆形目标半径")]
    [Foldout("圆形填充型", true)]
    public float CircleTargetRadius=1;

    [Tooltip("矩形目标宽度（X轴长度）")]
    [Foldout("矩形Tile型(固定填充width方向)", true)]
    public float RectTargetWidth = 1;

    [Tooltip("矩形目标高度（Y轴长度）")]
    [Foldout("矩形Tile型(固定填充width方向)")]
    public float RectTargetHeight = 1;


    [Tooltip("是否设置光标的指示器")]
    [Foldout("光标相关",true)]
    public bool IfSetCursorHUD;//是否设置光标指示器

    [Tooltip("光标指示特效prefab")]
    public GameObject CursorEffectPre;

    protected SkillAreaEffect SpawnedAreaEffect;


    [HideInInspector]
    public EffectAnimObj SpawnedCursorEffect;

    protected Vector3 CursorWorldPos;
    protected Vector3 CursorEffectFollowPos;
    protected Vector3 Vec_CenterToCursor;


    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        SpawnedAreaEffect = SpawnedEffect.GetComponent<SkillAreaEffect>();
        SpawnedAreaEffect.SkillAreaType = WarnAreaType;
        SpawnedAreaEffect.RectTargetWidth = RectTargetWidth;
        SpawnedAreaEffect.RectTargetHeight = RectTargetHeight;
        SpawnedAreaEffect.CircleTargetRadius = CircleTargetRadius;
        SpawnedAreaEffect.TimeForFill = TimeForFill;

        SpawnedAreaEffect.RefreshAreaData();
        if (IfAutoFill)
        {
            SpawnedAreaEffect.StartToFillArea();
        }

        if(IfSetCursorHUD)
        {
            // An effect registered under the prefab's name is used first, with the prefab itself
            // as fallback. The marker is parented under the pool, starts at the avatar owner's
            // position and gets sort order 550.
            var ActualPrefab = EffectLoader.GetEffectObj(CursorEffectPre.name);
            ActualPrefab = ActualPrefab ? ActualPrefab : CursorEffectPre;
            SpawnedCursorEffect = MainLevelScene.EffectPool.Spawn(ActualPrefab).GetComponent<EffectAnimObj>();
            SpawnedCursorEffect.transform.SetParent(MainLevelScene.EffectPool.transform);
            SpawnedCursorEffect.transform.position = MyAvaOwner.transform.position;

            SpawnedCursorEffect.AssignSpriteRenderSort(550);
        }
    }

    protected override void Update()
    {
        base.Update();

        if(SpawnedCursorEffect)
        {
            UpdateCursorEffectPos();
        }
    }

    protected void UpdateCursorEffectPos()
    {
        CursorWorldPos = VirtualCursorManager.VCursorMngIns.GetCursorCurrentWorldPos();

        switch (WarnAreaType)
        {
            case SkillAreaEffect.TypeOfSkillArea.Rect:
                CursorEffectFollowPos = CursorWorldPos;
                break;
            case SkillAreaEffect.TypeOfSkillArea.Circle:
                Vec_CenterToCursor=CursorWorldPos - SpawnedAreaEffect.transform.position;
                // The circle case keeps the marker on the rim: with center (0,0), radius 2 and
                // cursor (3,4), the offset has length 5, so the marker sits at (0.6,0.8)*2 =
                // (1.2,1.6). Rect areas follow the cursor freely.
                if(Vec_CenterToCursor.magnitude>CircleTargetRadius)
                {
                    CursorEffectFollowPos = SpawnedAreaEffect.transform.position+
                        Vec_CenterToCursor.normalized*CircleTargetRadius;
                }
                else
                {
                    CursorEffectFollowPos = CursorWorldPos;
                }
                break;
        }

        // Z is set to 0 so the marker stays on the 2D plane.
        CursorEffectFollowPos = new Vector3(CursorEffectFollowPos.x, CursorEffectFollowPos.y, 0);
        SpawnedCursorEffect.transform.position = CursorEffectFollowPos;
    }

    /// <summary>
    /// The base is not called, so the base's despawn options and its stop of aim tracking are not
    /// applied here.
    /// </summary>
    public override void FailureAction()
    {
        CleanAreaEffect();
    }

    public override void SuspendAction()
    {
        CleanAreaEffect();
    }

    protected void CleanAreaEffect()
    {
        // Each reference is cleared after despawning, so a second call does nothing.
        if(SpawnedAreaEffect)
        {
            SpawnedAreaEffect.DisappearSelf();
            SpawnedAreaEffect = null;
        }

        if (SpawnedCursorEffect)
        {
            SpawnedCursorEffect.DisappearSelf();
            SpawnedCursorEffect = null;
        }
    }
}

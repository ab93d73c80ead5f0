/*
 * Pickup that heals the player by a share of max shield, max structure or both, depending on
 * PackageHealType. It then spawns a heal effect on the player and returns itself to the
 * interaction pool.
 */
using UnityEngine;

public class RepairPackage : InteractiveObj
{
    [Header("修复包")]
    [Tooltip("修复类型")]
    public BasicAvatar.TypeOfDmgOrHeal PackageHealType;

    [Tooltip("总生命值治疗百分比")]
    public float TotalHealRate;//总生命值 Shield+Struct

    [Tooltip("结构值治疗百分比")]
    public float StructHealRate;//结构值Struct

    [Tooltip("装甲值治疗百分比")]
    public float ShieldHealRate;//装甲值Shield


    protected int actualHealValue;

    [Tooltip("治疗特效")]
    public GameObject HealEffectPre;

    [Tooltip("")]
    public SpriteRenderer EffectSprite;//子物体特效图
    public override void ActualInteractFunc()
    {
        base.ActualInteractFunc();
        switch (PackageHealType)
        {
            case BasicAvatar.TypeOfDmgOrHeal.Normal:
                // Example: max shield 100, max structure 200 and TotalHealRate 0.25 give
                // RoundToInt(75) = 75. Types other than the three listed keep the last computed
                // value.
                actualHealValue = Mathf.RoundToInt((RelativePlayer.MaxShieldValue + RelativePlayer.MaxStructValue) * TotalHealRate);
                break;
            case BasicAvatar.TypeOfDmgOrHeal.OnlyShield:
                actualHealValue = Mathf.RoundToInt(RelativePlayer.MaxShieldValue * ShieldHealRate);
                break;
            case BasicAvatar.TypeOfDmgOrHeal.OnlyStruct:
                actualHealValue = Mathf.RoundToInt(RelativePlayer.MaxStructValue * StructHealRate);
                break;
        }
        RelativePlayer.BeHealed(this.gameObject, PackageHealType, actualHealValue);
        RelativePlayer.SpawnEffectAtSpecificPos(HealEffectPre, RelativePlayer.VEffectTrans_Center.position, BasicAvatar.TypeOfEffectRenderSort.CoverOwner, false);
        this.ToggleOutLine(false);
        StopCoroutine(EnterCD());
        // The cooldown flag is cleared before the instance goes back to the pool.
        IsInCD = false;
        MainLevelScene.Instance.InteractObjPool.Despawn(this.transform);
    }

    public override void UpdateSpriteRenderSort(int orderinlayer)
    {
        if (EffectSprite) 
        {
            // The passed order is not used; the effect is placed one above BaseSprite's current
            // order.
            EffectSprite.sortingOrder = BaseSprite.sortingOrder + 1;
        }
        
    }
}

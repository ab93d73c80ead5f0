/*
 * Animation hooks for a boss. Most of them forward to RelBoss: stage build completion, a fake
 * death effect, a caution effect and the camera shake toggles. It also spawns pooled small
 * explosions at placed positions and plays an entry sound.
 */
using UnityEngine;
public class InquisitorAnimEvent : BossAnimEvent
{
    [Tooltip("死亡时小爆炸预制体")]
    public GameObject SmallExplosion;
    [Tooltip("小爆炸生成位置")]
    public Transform[] PosGroup;

    public Inquisitor RelBoss;

    [Tooltip("")]
    public GameObject EnterSE;

    #region AnimEvent

    public void OnStageMainBuildComplete()
    {
        RelBoss.OnStageMainBuildComplete();
    }

    public void TriggerFakeDeathEffect()
    {
        RelBoss.TriggerFakeDeathEffect();
    }
    public void TriggerScreenMask()
    {
        RelBoss.TriggerCautionEffect();
    }
    /// <summary>
    /// posIndex selects an entry of PosGroup, so it must be below the array length. The explosion
    /// is drawn one sorting order above the boss sprite, and the prefab itself is used when the
    /// loader has no match for its name.
    /// </summary>
    public void TriggerSmallExplosion(int posIndex)
    {
        var effectObj = EffectLoader.GetEffectObj(SmallExplosion.name);
        var explosion = MainLevelScene.EffectPool.Spawn(effectObj ? effectObj : SmallExplosion);
        explosion.transform.position = PosGroup[posIndex].position;
        explosion.GetComponent<EffectAnimObj>().AssignSpriteRenderSort(RelBoss.BaseSprite.sortingOrder + 1);
    }
    public void TriggerCameraShake()
    {
        RelBoss.ToggleCameraShake(true);
    }
    public void OffCameraShake()
    {
        RelBoss.ToggleCameraShake(false);
        RelBoss.ToggleSmallCameraShake(false);
    }
    public void TriggerSmallCameraShake()
    {
        RelBoss.ToggleSmallCameraShake(true);
    }
    public void PlayEnterSE()
    {
        AudioManager.PlaySoundEffectWithOverride(EnterSE, transform.position);
    }
    #endregion
}

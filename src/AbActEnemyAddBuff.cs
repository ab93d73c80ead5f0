/*
 * Adds the buff through the base action, then may spawn a pooled effect at EffectSpawnPos that
 * draws above the owning enemy.
 */
using UnityEngine;


public class AbActEnemyAddBuff : AbActAddOneBuff
{
    [Header("特效相关")]
    [Tooltip("添加buff时现实的特效（如果有需要的话")]
    public GameObject AddEffect;

    [Tooltip("特效生成位置")]
    public Transform EffectSpawnPos;

    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        if (AddEffect)
        {
            GameObject AppoItem = EffectLoader.GetEffectObj(AddEffect.name);
            // Uses the effect loaded under the prefab's name when there is one. Otherwise it falls
            // back to the assigned prefab itself.
            AppoItem = AppoItem ? AppoItem : AddEffect;
            Transform AddEffectTran = MainLevelScene.EffectPool.Spawn(AppoItem);
            AddEffectTran.position = EffectSpawnPos.position;
            EffectAnimObj AppoEffectAnim = AddEffectTran.GetComponent<EffectAnimObj>();
            // For example, an enemy sprite at order 5 gives the effect order 15, which keeps it
            // drawn in front of the enemy.
            AppoEffectAnim.MySprite.sortingOrder = MyEnemy.BaseSprite.sortingOrder + 10;
        }
    }
}

/*
 * Picks a centre enemy during the check according to CenterTargetType and keeps it in
 * m_centerEnemy for execution. Each case passes only when its source is present. On execution, the
 * spread effect is spawned on that enemy and given the number of layers per spread.
 */
using UnityEngine;

public class AbActSpreadDotToRoundEnemy : BasicAbAction
{
    /// <summary>
    /// 不同的中心对应不同的写法...
    /// </summary>
    public enum TypeOfCenter
    {
        EnemyHurtByDot = 0,
        ProHitted = 1,
        EnemyKilled = 2,
    }
    /// <summary>
    /// 单次扩散叠加层数
    /// </summary>
    [Tooltip("单次扩散叠加层数")]
    public int SupLayersPerSpread=1;

    /// <summary>
    /// 扩散特效（）
    /// </summary>
    [Header("给受Dot影响的敌人 周围的敌人加上Dot")]
    [Tooltip("扩散特效 Pre")]
    public GameObject SpreadEffectPre;

    [Tooltip("")]
    public TypeOfCenter CenterTargetType = TypeOfCenter.EnemyHurtByDot;

    /// <summary>
    /// 扩散的中心
    /// </summary>
    private Enemy m_centerEnemy;

    protected override bool CheckSpecificExtraCond()
    {
        bool _return = false;
        switch (CenterTargetType)
        {
            case TypeOfCenter.EnemyHurtByDot:
                if (EnemyHurtByDot != null)
                {
                    _return = true;
                    m_centerEnemy = EnemyHurtByDot;
                }
                break;
            case TypeOfCenter.ProHitted:
                if (AvaOwnerAtked)
                {
                    m_centerEnemy = AvaOwnerAtked as Enemy;
                    _return = true;
                }
                break;
            case TypeOfCenter.EnemyKilled:
                if (EnemyWhoPlayerKilled)
                {
                    m_centerEnemy = EnemyWhoPlayerKilled;
                    _return = true;
                }
                break;

        }
        return _return;
    }

    protected override void ExecuteAction()
    {
        // 生成特效
        SpawnEffectAttachtoAvaPos(SpreadEffectPre, m_centerEnemy, 1, TypeOfEffectRenderSort.CoverOwner);
        // Reparenting under the enemy's AttachedStuffTrans and moving the effect onto the enemy
        // makes it follow that enemy.
        m_SpawnedEffectObj.transform.parent = m_centerEnemy.AttachedStuffTrans;
        m_SpawnedEffectObj.transform.position = m_centerEnemy.transform.position;
        // The layer count reaches the effect through its SpreadDotEffect component.
        m_SpawnedEffectAnim.GetComponent<SpreadDotEffect>().GetRelativeData(SupLayersPerSpread);


    }
}

/*
 * An edge-of-screen pointer bound to one enemy that saves the starting OffsetValue before setup
 * and restores it on despawn, so pooled reuse starts from that offset.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
public class EnemyPosTip : GenPosTip {

    protected Enemy RelativeEnemy;
    public RectTransform Rect;
    protected float m_OriOffSet;
    public void InitEnemyPosTip(Enemy enemy)
    {
        m_OriOffSet = OffsetValue;
        InitGenPosTip(enemy.gameObject);
        RelativeEnemy=enemy;
        RelativeEnemy.MyPosTip=this;
        UpdateScale();
    }
    protected override void UpdateScale()
    {
        base.UpdateScale();
    }
    public override void OnDespawned()
    {
        base.OnDespawned();
        OffsetValue = m_OriOffSet;
    }
}

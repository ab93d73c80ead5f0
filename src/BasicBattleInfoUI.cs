/*
 * A pooled battle-info UI element. It records its pool when spawned, takes the battle-info manager
 * and a uniform scale when initialised, and then places itself over a world transform.
 * FollowAWorldPos does nothing until InitBattleInfoUI has set MyMng.
 */
using PathologicalGames;
using UnityEngine;

/// <summary>
/// 战斗信息UI基类（伤害数字、血条、位置提示等）：由 BattleInfoShowMng 从UI对象池生成
/// </summary>
public class BasicBattleInfoUI : MonoBehaviour
{
    [HideInInspector] public SpawnPool UIPool;
    [HideInInspector] public BattleInfoShowMng MyMng;

    public virtual void OnSpawned(SpawnPool pool)
    {
        UIPool = pool;
    }

    public virtual void OnDespawned()
    {
    }

    /// <summary>
    /// 生成后由管理器初始化：记录管理器并按给定比例缩放
    /// </summary>
    public void InitBattleInfoUI(float scale)
    {
        MyMng = BattleInfoShowMng.BIMInstance;
        transform.localScale = Vector3.one * scale;
    }

    /// <summary>
    /// 将自身放到世界坐标对应的UI位置
    /// </summary>
    public void FollowAWorldPos(Transform worldTrans)
    {
        if (MyMng == null || worldTrans == null || transform.parent == null)
        {
            return;
        }
        // The manager converts the world position into a local position under this element's
        // parent, so the result only holds relative to that parent.
        transform.localPosition = MyMng.ConvertWPosToUIScreenLPos(transform.parent, worldTrans.position);
    }
}

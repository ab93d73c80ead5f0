/*
 * Connects a parry window to a Player: StartSuperDefendJudge registers the helper with the player,
 * and StopSuperDefendJudge unregisters it, resets the pass flag and drops every event subscriber.
 * A successful parry raises SuperDefendEvent with the projectile's direction and position.
 */
using UnityEngine;

/// <summary>
/// 盾反判定协助者：判定期间登记到玩家身上，玩家被子弹命中时免疫该次伤害并发出盾反事件
/// </summary>
public class SuperDefendHelper : MonoBehaviour
{
    public delegate void SuperDefendHandle(Vector3 hitFromVec, Vector3 hitPos);
    public event SuperDefendHandle SuperDefendEvent;

    [HideInInspector]
    public bool IfPassCondThisTime;
    protected Player m_Player;
    protected bool m_IsJudging;

    public void StartSuperDefendJudge(Player player)
    {
        m_Player = player;
        m_IsJudging = true;
        player.AddNewSuperDefendHelper(this);
    }

    public void StopSuperDefendJudge()
    {
        m_IsJudging = false;
        IfPassCondThisTime = false;
        if (m_Player)
        {
            m_Player.RemoveSuperDefendHelper(this);
        }
        m_Player = null;
        SuperDefendEvent = null;
    }

    public void CheckIfPassCondition()
    {
        // Passes only while judging, with a player assigned whose total state is Alive; the result
        // stays stored until the next check or stop.
        IfPassCondThisTime = m_IsJudging && m_Player && m_Player.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Alive;
    }

    //盾反成功：以子弹飞来方向与位置发出事件
    public void ExecuteRelativeFunc(Projectile.BasicProjectile pro)
    {
        // Without a projectile, the hit position falls back to the player's position and the
        // direction is zero.
        Vector3 hitPos = pro ? pro.transform.position : m_Player.transform.position;
        Vector3 hitFromVec = pro ? pro.transform.right : Vector3.zero;
        if (SuperDefendEvent != null)
        {
            SuperDefendEvent(hitFromVec, hitPos);
        }
    }
}

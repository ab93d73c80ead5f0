/*
 * Projectile add-on that, between its bloom and collapse callbacks, pulls nearby living avatars
 * toward its centre on each physics step and ends the projectile on collapse.
 */
using UnityEngine;

/// <summary>
/// 引力装置：主体绽放完成后把范围内的角色拉向中心，黑洞坍缩时结束发射物
/// </summary>
public class GravityDevice : MonoBehaviour
{
    [Tooltip("吸引半径")]
    public float PullRadius = 4f;
    [Tooltip("吸引速度")]
    public float PullSpeed = 3f;
    [Tooltip("吸引的层级")]
    public LayerMask PullLayer = ~0;

    protected Projectile.BasicProjectile m_Pro;
    protected bool m_IsPulling;

    protected void OnEnable()
    {
        m_Pro = GetComponent<Projectile.BasicProjectile>();
        // Pulling is reset here, so every enable starts without pulling until the bloom callback
        // arrives.
        m_IsPulling = false;
    }

    //主体绽放完成，开始吸引
    public void OnMainBloomFinish()
    {
        m_IsPulling = true;
    }

    //黑洞坍缩，停止吸引并结束发射物
    public void OnBlackHoleCollapse()
    {
        m_IsPulling = false;
        if (m_Pro)
        {
            m_Pro.EnterTheEndOfPro(Projectile.BasicProjectile.TypeOfProEndLife.Naturally);
        }
    }

    protected void FixedUpdate()
    {
        if (!m_IsPulling)
        {
            return;
        }
        // The box uses PullRadius as its half size, a square 2R wide, and the distance check below
        // trims it to a circle in the XY plane. For example, with R 4, an avatar offset by (3, 3)
        // is inside the box but 4.24 away, so it is not pulled.
        Collider[] cols = Physics.OverlapBox(transform.position, Vector3.one * PullRadius, Quaternion.identity, PullLayer);
        for (int i = 0; i < cols.Length; i++)
        {
            BasicAvatar ava = cols[i].GetComponent<BasicAvatar>();
            if (ava == null || (m_Pro && ava == m_Pro.RelativeAvatar) || ava.AvatarTotalState == BasicAvatar.TotalStateOfAvatar.Dead)
            {
                continue;
            }
            Vector3 dir = transform.position - ava.transform.position;
            dir.z = 0;
            // Avatars within 0.1 units of the centre are left alone, because their direction would
            // be close to zero.
            if (dir.sqrMagnitude > 0.01f && dir.magnitude <= PullRadius)
            {
                ava.BeForcedKeepMoving(dir.normalized, PullSpeed);
            }
        }
    }
}

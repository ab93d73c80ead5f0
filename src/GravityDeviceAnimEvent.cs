/*
 * Projectile animation events for a gravity device. Bloom finish and black-hole collapse go to the
 * GravityDevice component on the assigned projectile, and the two hide events deactivate this
 * object and clear its End flag.
 */
using UnityEngine;

public class GravityDeviceAnimEvent : ProjectileAnimEvent
{
    protected GravityDevice m_GD;

    public override void AssignProjectile(Projectile.BasicProjectile bp)
    {
        base.AssignProjectile(bp);
        // The lookup depends on RelativeProjectile, which the base call has just stored.
        m_GD = RelativeProjectile.GetComponent<GravityDevice>();
    }


    public void OnBloomFinish()
    {
        m_GD.OnMainBloomFinish();
    }


    public void HideHorizonSp()
    {
        this.gameObject.SetActive(false);
        this.gameObject.GetComponent<Animator>().SetBool("End", false);

    }
    public void HideSmokeEffect()
    {
        this.gameObject.SetActive(false);
        this.gameObject.GetComponent<Animator>().SetBool("End", false);

    }
    //执行引力中心黑洞的坍缩
    public void OnCollapse()
    {
        m_GD.OnBlackHoleCollapse();
    }
}

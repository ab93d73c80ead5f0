/*
 * A warden pillar automaton that links to one other pillar with a beam projectile and can be
 * linked by one pillar in turn, forming a doubly-referenced pair. Once its call-out ends it asks
 * the AAb_Warden controller to check links and may fire an EMP. On death it cancels both
 * directions of its links before telling the controller, and despawning clears the link fields for
 * reuse.
 */
using Projectile;
using Sirenix.OdinInspector;
using UnityEngine;

public class WardenPillar : Automata
{
    [HideInInspector] public BodyEqAAb.AAb_Warden WardenAAb;

    /// <summary>
    /// Forward link (pillar this one beams to) and back link (pillar beaming to this one);
    /// LinkTheWp and CancelTheLink keep the two sides in step.
    /// </summary>
    [HideInInspector] public WardenPillar WpWhichILink;
    [HideInInspector] public WardenPillar WpWhichLinkMe;

    protected float relativeDis;
    protected Vector3 relativeVec;

    [HideInInspector] public BasicProjectile RelativeCurrentPro;


    [Header("WardenPillar")]
    [Tooltip("电流AbAct")]
    public AbActAmLaunchPro CurrentProAct;

    [Tooltip("EMP AbAct")]
    public AbActAmLaunchPro EMPAct;


    protected override void OnDespawned()
    {
        base.OnDespawned();
        WpWhichILink = null;
        WpWhichLinkMe = null;
    }

    public override void InitAutomata<T>(T summoner)
    {
        base.InitAutomata(summoner);
        WardenAAb = RelativeBEAAb.GetComponent<BodyEqAAb.AAb_Warden>();
    }



    /// <summary>
    /// 将自身与参数中的WardenPillar连接，并传入两者的距离distance
    /// </summary>
    public void LinkTheWp(WardenPillar targetWP, float distance)
    {
        // The beam is placed at the midpoint and stretched to the passed distance. Example:
        // pillars at (0,0) and (4,0) with distance 4 put it at (2,0) with sprite size (4,1) and
        // box size (4,0.5).
        WpWhichILink = targetWP;
        WpWhichILink.WpWhichLinkMe = this;
        relativeDis = distance;
        relativeVec = targetWP.transform.position - transform.position;

        CurrentProAct.ReadyToExeAction();
        if (CurrentProAct.SpawnedPro)
        {
            RelativeCurrentPro = CurrentProAct.SpawnedPro;
            RelativeCurrentPro.transform.position = new Vector3((transform.position.x + WpWhichILink.transform.position.x) / 2, (transform.position.y + WpWhichILink.transform.position.y) / 2, 0);
            RelativeCurrentPro.SetTowardVec(relativeVec);
            RelativeCurrentPro.MySpriteRenderer.size = new Vector2(relativeDis * 1f, 1);
            RelativeCurrentPro.MyNormalCollider.GetComponent<BoxCollider>().size = new Vector2(relativeDis , 0.5f);
        }
    }

    /// <summary>
    /// 取消与自身连接的大炮，包括它物理上指向的单位和指向自身的单位
    /// </summary>
    public void CancelTheLink()
    {
        // The target's back link is cleared only if it still points here; each pillar despawns
        // only the beam it spawned itself.
        if (WpWhichILink)
        {
            DespawnCurrentPro();
            if (WpWhichILink.WpWhichLinkMe == this) WpWhichILink.WpWhichLinkMe = null;
            WpWhichILink = null;
        }
        if (WpWhichLinkMe)
        {
            WpWhichLinkMe.DespawnCurrentPro();
            WpWhichLinkMe.WpWhichILink = null;
            WpWhichLinkMe = null;
        }
    }

    /// <summary>
    /// 回收自身指向的那一个大炮
    /// </summary>
    public void DespawnCurrentPro()
    {
        // Ends the beam naturally and drops the reference so a second call does nothing.
        if (RelativeCurrentPro)
        {
            RelativeCurrentPro.EnterTheEndOfPro(BasicProjectile.TypeOfProEndLife.Naturally);
            RelativeCurrentPro = null;
        }
    }


    #region 行为树相关
    protected override void GetReadyToWork()
    {
        base.GetReadyToWork();

    }

    public override void EnterDyingInLogic()
    {
        base.EnterDyingInLogic();
        // Links are cancelled before the controller hears of the death, so it sees this pillar
        // already unlinked.
        CancelTheLink();
        WardenAAb.WhenPillarAmDeath(this);
    }

    protected override void OnCallOutAnimEndFunc()
    {
        base.OnCallOutAnimEndFunc();
        // An EMP is fired only when the controller's DealEMPOnPlacedFlag is set.
        WardenAAb.CheckPillarLink(this);
        if(WardenAAb.DealEMPOnPlacedFlag)
        {
            EMPAct.ReadyToExeAction();
        }
    }
    #endregion
}

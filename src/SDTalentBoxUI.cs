/*
 * Talent box UI that only uses its base install behaviour.
 */
using UnityEngine;

public class SDTalentBoxUI : BasicTalentPAbBoxUI
{
    public override void InstallMyPAbToPlayer()
    {
        base.InstallMyPAbToPlayer();
    }


}

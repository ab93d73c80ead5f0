/*
 * Test talent box whose Inspector fields hold projectile, buff and buff-layer settings; install
 * runs the base install, then copies the projectile settings into a new
 * AbActLaunchProjectile.AbProData.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
public class TalentPAbTestBox : BasicTalentPAbBoxUI
{
    [Header("测试用天赋 属性")]
    [Tooltip("发射物prefab")] public GameObject ProPrefab;
    [Tooltip("发射物初始伤害")] public int ProDmg;
    [Tooltip("发射物初始速度")] public float ProSpd;
    [Tooltip("...生命时间")] public float ProLifeTime;
    [Tooltip("...暴击几率")] public float ProCritChance = 0f;
    [Tooltip("...击退力度")] public float ProHitBackForceV = 0f;
    [Tooltip("...击退时间")] public float ProHitBackTime = 0f;

    public float TrackRotateSpd = 0f;
    public float TrackDelayTime = 0f;

    public GameObject AmPrefab;

    [Header("Buff 相关")]
    public Buff BuffPre;
    public float EffectValue;//例如伤害增益10点
    public float LastTime;
    public float BreakTime;
    public int MaxSupLayers;

    public Buff BuffPre02;
    public float EffectValue02;//例如伤害增益10点

    public List<Buff> LTWBuffPreList;
    public List<float> EffectVList;
    public int MaxLTWBuffLayers;

    public override void InstallMyPAbToPlayer()
    {
        base.InstallMyPAbToPlayer();
        // Field names differ between the two sides: ProHitBackForceV goes to ProHitForceV and
        // ProHitBackTime to ProHitTime.
        var laParam = new AbActLaunchProjectile.AbProData();
        laParam.ProDmg = ProDmg;
        laParam.ProSpd = ProSpd;
        laParam.ProLifeTime = ProLifeTime;
        laParam.ProCritChance = ProCritChance;
        laParam.ProHitForceV = ProHitBackForceV;
        laParam.ProHitTime = ProHitBackTime;
    }

    public override void UninstallMyPAbFromPlayer()
    {
        base.UninstallMyPAbFromPlayer();
    }

}

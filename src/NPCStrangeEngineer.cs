/*
 * NPC whose choice for an encounter is made at random on activation: rob the player or reward
 * them. RobTheEquipment, TalkAboutReward, SpawnCurrentEffect and TalkAfterOverload are public
 * actions run from elsewhere. SayDialog switches the starting dialogue by index and starts
 * talking. Ending a conversation for the first time starts the room's work and overload
 * facilities.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// 怪异工程师：激活时决定抢走玩家装备或给予奖励，对话结束后启动所在房间的设施（加工或过载）
/// </summary>
public class NPCStrangeEngineer : BasicNPC
{
    public enum TypeOfDecidedAct
    {
        RobEquipment,
        GiveReward,
    }

    [Header("怪异工程师")]
    [HideInInspector]
    public TypeOfDecidedAct DecideActType;
    [Tooltip("给予奖励的概率")]
    public float RewardChance = 0.5f;
    public ER101Facility WorkFacility;
    public ER102Facility OverloadFacility;
    [Tooltip("放电特效")]
    public GameObject CurrentEffectPre;
    [Tooltip("放电特效位置")]
    public Transform CurrentEffectPos;
    [Tooltip("奖励对话在对话组中的序号")]
    public int RewardDialogIndex = 1;
    [Tooltip("过载后对话在对话组中的序号")]
    public int OverloadDialogIndex = 2;
    [Tooltip("过载后开口前的等待")]
    public float TalkDelayAfterOverload = 0.5f;
    //设施只在第一次对话结束后启动，之后的奖励/过载对话不再重启
    protected bool m_HasStartedFacility;

    public override void ActiveNPC()
    {
        base.ActiveNPC();
        // Random.value lies in [0,1], so a RewardChance of 0.5 rewards about half the time; 0 or
        // below always robs and above 1 always rewards.
        DecideActType = Random.value < RewardChance ? TypeOfDecidedAct.GiveReward : TypeOfDecidedAct.RobEquipment;
    }

    public override void OnTalkEnd()
    {
        // Base handling runs after every conversation; only the facility start is guarded.
        base.OnTalkEnd();
        if (m_HasStartedFacility)
        {
            return;
        }
        m_HasStartedFacility = true;
        if (WorkFacility)
        {
            WorkFacility.StartWork();
        }
        if (OverloadFacility)
        {
            OverloadFacility.StartOverload();
        }
    }

    //抢走玩家的备用武器，没有则抢走核心
    public void RobTheEquipment()
    {
        Player p = MainLevelScene.PlayerSc;
        if (p == null)
        {
            return;
        }
        // Prefers the unused weapon, falls back to the core, and does nothing if both are missing.
        Equipment target = p.UnuseWeapon ? (Equipment)p.UnuseWeapon : p.CoreMode;
        if (target)
        {
            p.TakenAwayEquipment(target);
        }
    }

    //奖励：修满玩家结构值，并说出奖励对话
    public void TalkAboutReward()
    {
        Player p = MainLevelScene.PlayerSc;
        if (p && p.ArmorMode)
        {
            p.ArmorMode.SetArmorFullStruct();
        }
        SayDialog(RewardDialogIndex);
    }

    public void SpawnCurrentEffect()
    {
        if (CurrentEffectPre == null)
        {
            return;
        }
        Transform effect = MainLevelScene.EffectPool.Spawn(CurrentEffectPre.transform);
        // Falls back to the NPC's own position when no effect position is set.
        effect.position = CurrentEffectPos ? CurrentEffectPos.position : transform.position;
    }

    public IEnumerator TalkAfterOverload()
    {
        // A coroutine: nothing is said unless it is started with StartCoroutine.
        yield return new WaitForSeconds(TalkDelayAfterOverload);
        SayDialog(OverloadDialogIndex);
    }

    protected void SayDialog(int index)
    {
        // A missing dialogue group or an out-of-range index is ignored without a message.
        if (DialogGroup != null && index >= 0 && index < DialogGroup.Length)
        {
            ChangeStartDialog(index);
            StartMyDialogue();
        }
    }
}

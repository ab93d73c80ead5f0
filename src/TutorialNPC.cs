/*
 * Runs a tutorial guide NPC that holds a dialogue graph for each tutorial step as a field,
 * switches its opening dialogue between the main entry graph and the manual check graph, and falls
 * asleep after a number of idle ticks.
 */
using GraphSpace;
using UnityEngine;

public class TutorialNPC : BasicNPC
{
    /// <summary>
    /// Counts AddupZ calls since the last talk ended or the last fall into sleep.
    /// </summary>
    protected int m_ZCount;
    public int TimeToSleep = 5;

    [Header("")]
    public DialogueGraph MainEnter;
    [Header("")]
    public DialogueGraph CheckManual;

    public DialogueGraph PhaseStartTalk_BaseIntro;
    public DialogueGraph PhaseEndTalk_BaseIntro;
    public DialogueGraph OnEnterWarehouseFirstly;
    public DialogueGraph DelayFuncOnLootAllWeapons;
    public DialogueGraph PhaseStartTalk_MLab;
    public DialogueGraph CheckIfEquippedWeaponsOnExitMLab;
    [Header("")]
    public DialogueGraph PhaseStartTalk_Combat01;
    public DialogueGraph OnEnterRangeRoomInCombat01P;
    public DialogueGraph FailBattle1;
    [Header("")]
    public DialogueGraph DropArmorAndCoreLootBox;
    public DialogueGraph ShowTutorBook_Transport;
    public DialogueGraph PhaseStartTalk_Combat02;
    public DialogueGraph EnginePartInto;
    public DialogueGraph DropEngineLootBox; 
    public DialogueGraph OnPlayerEnterRoomMLab_AC;
    public DialogueGraph FailBattle2;

    [Header("")]
    public DialogueGraph PhaseStartTalk_Combat03;
    public DialogueGraph DealAfterTransportToTrapRoomEnter;
    public DialogueGraph DealAfterTransportToTrapRoomStartMission;
    public DialogueGraph DealAfterTransportToTrapRoomTryAgain;

    [Header("")]
    public DialogueGraph EnterLv4Tut;
    public DialogueGraph TalentOpenTip;
    public DialogueGraph StartLv4Battle;
    public DialogueGraph StartLv4BattleRetry;
    public DialogueGraph Lv4Intro;

    [Header("")]
    public DialogueGraph FinalEnd;

    /// <summary>
    /// Start dialogue ID 0 in MainEnter, the counterpart of ConvertToIdleTalkNode.
    /// </summary>
    public void RecoverOriginTalkStartNode()
    {
        RelDialogueGraph = MainEnter;
        m_StartDialogID = 0;
    }

    /// <summary>
    /// Start dialogue ID 1 in CheckManual.
    /// </summary>
    public void ConvertToIdleTalkNode()
    {
        RelDialogueGraph = CheckManual;
        m_StartDialogID = 1;
    }

    /// <summary>
    /// Ending a talk wakes the NPC and restarts the sleep count.
    /// </summary>
    public override void OnTalkEnd()
    {
        base.OnTalkEnd();
        m_ZCount = 0;
        MyAnimator.SetBool("Sleep", false);
    }
    public void AddupZ()
    {
        m_ZCount++;
        // With TimeToSleep 5, the fifth call sets Sleep and the count starts over from 0.
        if(m_ZCount >= TimeToSleep)
        {
            MyAnimator.SetBool("Sleep", true);
            m_ZCount = 0;
        }
    }

}

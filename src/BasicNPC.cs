/*
 * Base behaviour for an interactable NPC. ActiveNPC and InactiveNPC move it between Idle and
 * Inactive, and each call switches the animator, render sorting and interaction permission
 * together. An interaction is accepted only when no UI module is open. It starts the NPC's
 * dialogue graph through DialogManager and can turn the body toward the player and raise the talk
 * animator bool. OnTalkEnd lowers that bool and restores camera follow a quarter second later.
 * Midway saves store the state, the auto-talk flag and the start dialog index, and restoring the
 * index picks the graph from DialogGroup.
 */
using GraphSpace;
using MMMobile;
using UnityEngine;
using UnityEngine.Serialization;


public class BasicNPC : InteractiveObj,IMidwaySaveable
{
    #region GameSaver
    /// <summary>
    /// Snapshot of the three values a midway save keeps for an NPC; ExtractMidway builds it and
    /// ResetMidway reads it back.
    /// </summary>
    [System.Serializable]
    public class BasicNPCSaveData
    {
        public TotalStateOfNPC TotalState;
        public bool IfAutoEnterTalkAnim;
        public int StartDialog;

        public BasicNPCSaveData(BasicNPC _npc)
        {
            // With a missing NPC the fields keep their defaults: Inactive state, false flag and
            // dialog index 0.
            if (!_npc) return;
            TotalState = _npc.NPCTotalState;
            IfAutoEnterTalkAnim = _npc.IfAutoEnterTalkAnim;
            StartDialog = _npc.m_StartDialogID;
        }
    }

    public override SaveDataContainer ExtractMidway()
    {
        return new SaveDataContainer(new BasicNPCSaveData(this));
    }

    /// <summary>
    /// Base state is restored first, then this class's fields. The saved index goes through
    /// ChangeStartDialog, so an index outside DialogGroup leaves RelDialogueGraph as it is.
    /// m_StartDialogID still takes the saved value either way.
    /// </summary>
    public override void ResetMidway(SaveDataContainer _container)
    {
        base.ResetMidway(_container);
        BasicNPCSaveData basicData = _container.Unbox<BasicNPCSaveData>();
        NPCTotalState=basicData.TotalState;
        IfAutoEnterTalkAnim = basicData.IfAutoEnterTalkAnim;
        ChangeStartDialog(basicData.StartDialog);
        m_StartDialogID = basicData.StartDialog;
    }

    /// <summary>
    /// Adds nothing to the base redo; the NPC fields are only reapplied by ResetMidway.
    /// </summary>
    public override void RedoMidway(SaveDataContainer _container)
    {
        base.RedoMidway(_container);
    }
    #endregion
    /// <summary>
    /// NPC对交互效果的共用
    /// </summary>
    public enum TotalStateOfNPC
    {
        Inactive,//不可交互
        Idle,//可激活
        Dialogue,//对话中
    }
    [Header("NPC")]
    public TotalStateOfNPC NPCTotalState=TotalStateOfNPC.Inactive;
    [HideInInspector]
    public Player MyPlayer;
    /// <summary>
    /// Filled by AssignRelativeRoom from a component on the assigned room; it stays null when that
    /// room has no UnderRoom.
    /// </summary>
    protected UnderRoom MyUnderRoom;//要处于地下室的话

    [Tooltip("交互时是否播放通用交互音效")]
    public bool CommonInterSEWhenInter=true;
    #region 根据Player位置进行反转相关
    [Tooltip("整体翻转部分")]
    public Transform EntirePart;
    [Tooltip("对话时是否面向玩家")]
    public bool IfFaceToPlayerWhenTalk = false;
    [Tooltip("是否总朝向玩家")]
    public bool AlwaysFaceToPlayer = false;
    #endregion
    #region 交互相关
    [Tooltip("Animator")]
    public Animator MyAnimator;

    [Tooltip("交互后是否会自动进入交谈动画")]
    public bool IfAutoEnterTalkAnim=true;

    [Tooltip("")]
    public Collider CheckCollider;
    #endregion
    #region 对话相关
    [Tooltip("")]
    public DialogueGraph RelDialogueGraph;
    [Tooltip("需要切换RelDialogueGraph的对话图组")]
    public DialogueGraph[] DialogGroup;
    [Tooltip("")]
    public Sprite DialogIcon;
    /// <summary>
    /// Index into DialogGroup that is saved and restored; within this class it is written only in
    /// ResetMidway.
    /// </summary>
    protected int m_StartDialogID;
    #endregion
    /// <summary>
    /// Name of the Animator bool parameter that EnterTalkingAnim sets and ExitTalkingAnim clears.
    /// </summary>
    protected string m_talkAnimBool="Talk";
    protected Vector3 m_ToPlayerVec;
    /// <summary>
    /// Written by CheckPlayerSide and read right after by FaceToPlayer.
    /// </summary>
    protected TypeOfPlayerSide PlayersideType;//PlayerNPC interactive face to which side

    protected enum TypeOfPlayerSide
    {
        OnPlayerLeft,
        OnPlayerRight,
    }
    
    #region 地图匹配
    public override void AssignRelativeRoom(DungeonRoom room)
    {
        base.AssignRelativeRoom(room);
        MyUnderRoom = RelativeDungRoom.GetComponent<UnderRoom>();
    }
    #endregion
    #region NPC状态相关方法
    public virtual void InitTheNPC()
    {
        // Leaves the animator off until ActiveNPC turns it back on.
        MyAnimator.enabled = false;
    }

    /// <summary>
    /// non real active if MyUnderRoom wasn't appeared by mini map
    /// </summary>
    public virtual void ActiveNPC()
    {
        // Besides setting Idle, this captures the scene's player; CheckPlayerSide does nothing
        // until MyPlayer is set here.
        EnableAnimator(true);
        NPCTotalState = TotalStateOfNPC.Idle;
        MyPlayer = MainLevelScene.PlayerSc;
        ToggleRenderSort(true);
        ToggleInteractPermit(true, gameObject);
    }

    public virtual void InactiveNPC()
    {
        // The state changes first, so Update stops turning the NPC toward the player from the next
        // frame.
        NPCTotalState = TotalStateOfNPC.Inactive;
        EnableAnimator(false);
        ToggleRenderSort(false);
        ToggleInteractPermit(false, gameObject);
    }

    /// <summary>
    /// Virtual so subclasses can switch more than the single Animator when the NPC is activated or
    /// deactivated.
    /// </summary>
    protected virtual void EnableAnimator(bool toggle)
    {
        MyAnimator.enabled = toggle;
    }
    #endregion

    #region 交互接口实现
    public override void ActualInteractFunc()
    {
        // Nothing runs, not even the base interaction, when UIManager is missing or any UI module
        // other than Null is current.
        if (!UIManager.UIMInstance||UIManager.UIMInstance.CurUITotalModule!=UIManager.TotalModuleOfUI.Null)return;
        base.ActualInteractFunc();
        StartMyDialogue();
        if(CommonInterSEWhenInter)AudioManager.PlaySoundEffectWithOverride(AudioManager.AudioData.CommonNPCInteractive);
    }
    #endregion
    #region 对话相关
    /// <summary>
    /// 开始这个NPC的对话
    /// </summary>
    public virtual void StartMyDialogue()    
    {
        // Facing and the talk animation are applied here whether or not a dialog is already
        // running, and again below once StartNPCDialog has been called.
        if (IfFaceToPlayerWhenTalk)
        {
            FaceToPlayer();
        }
        if (IfAutoEnterTalkAnim)
        {
            EnterTalkingAnim();
        }
        //根据RelDialogueGraph开始对话
        if (!DialogManager.IsInDialog)
        {
            // The icon overload is used only when DialogIcon is assigned.
            if (DialogIcon)
                DialogManager.StartNPCDialog(RelDialogueGraph, this, DialogIcon);
            else
                DialogManager.StartNPCDialog(RelDialogueGraph, this);
            if (IfFaceToPlayerWhenTalk)
            {
                FaceToPlayer();
            }

            if (IfAutoEnterTalkAnim)
            {
                EnterTalkingAnim();
            }
        }
        
    }

    /// <summary>
    /// Empty hook for subclasses; the base class has nothing to stop.
    /// </summary>
    public virtual void StopMyDialogue()
    {
    }
    #endregion
    protected override void Update()
    {
        base.Update();
        // Continuous facing happens only while Idle and only when AlwaysFaceToPlayer is set;
        // IfFaceToPlayerWhenTalk is handled separately at dialogue start.
        if (NPCTotalState == TotalStateOfNPC.Idle)
        {
            if (AlwaysFaceToPlayer)
            {
                FaceToPlayer();
            }
        }
    }
    #region NPC背对玩家
    protected void CheckPlayerSide()
    {
        // Without a player the previous PlayersideType stays and FaceToPlayer reuses it.
        if(MyPlayer==null)return;
        m_ToPlayerVec = (MyPlayer.transform.position - transform.position).normalized;
        // Only the horizontal sign counts. Example: NPC at x=3 and player at x=5 gives a direction
        // of (1,0,0) and a dot of 1, so OnPlayerRight. A player at exactly the same x gives a dot
        // of 0 and also counts as right.
        if (Vector3.Dot(m_ToPlayerVec, Vector3.right) >= 0)
        {
            PlayersideType = TypeOfPlayerSide.OnPlayerRight;
        }
        else
        {
            PlayersideType = TypeOfPlayerSide.OnPlayerLeft;
        }
    }
    protected virtual void FaceToPlayer()
    {
        CheckPlayerSide();
        // Player to the right uses index 0 (scale x = 1). Player to the left uses index 1 (scale x
        // = -1).
        switch (PlayersideType)
        {
            case TypeOfPlayerSide.OnPlayerLeft:
                FlipNPCBody(1);
                break;
            case TypeOfPlayerSide.OnPlayerRight:
                FlipNPCBody(0);
                break;
        }
    }
    /// <summary>
    /// 0-朝右
    /// 1-朝左
    /// </summary>
    /// <param name="index"></param>
    public virtual void FlipNPCBody(int index)
    {
        // Without an EntirePart, facing requests are ignored. Any index other than 0 mirrors the
        // body.
        if (EntirePart == null) return;
        if (index == 0)
        {
            EntirePart.localScale=new Vector3(1,1,1);
        }
        else
        {
            EntirePart.localScale=new Vector3(-1,1,1);
        }
    }

    #endregion
    /// <summary>
    /// Deactivating the GameObject also stops Update, so no facing or interaction happens until
    /// something re-enables it.
    /// </summary>
    public virtual void HideNPC()
    {
        InactiveNPC();
        gameObject.SetActive(false);
        ToggleOutLine(false);
    }
    #region 交互状态相关
    protected virtual void EnterTalkingAnim()
    {
        MyAnimator.SetBool(m_talkAnimBool,true);
    }

    protected virtual void ExitTalkingAnim()
    {
        // Invoke finds AbleController by its name string, so renaming that method makes this call
        // silently do nothing. Camera follow comes back 0.25 seconds after the talk bool is
        // cleared.
        Invoke("AbleController",.25f);
        MyAnimator.SetBool(m_talkAnimBool,false);
    }

    protected void AbleController()
    {
        // Releases camera follow with this GameObject as the requester, the same argument the loot
        // and upgrade code pass when they lock and unlock it.
        MainLevelScene.Instance.ToggleCameraFollow(true,gameObject);
    }
    #endregion

    #region Dialog相关
    /// <summary>
    /// Hook for the end of this NPC's dialogue; the base version only leaves the talk animation.
    /// </summary>
    public virtual void OnTalkEnd()
    {
        ExitTalkingAnim();
    }

    protected virtual void ChangeStartDialog(int id)
    {
        // A null group or an out-of-range id keeps the current graph. Example: with 3 graphs, id 3
        // or -1 changes nothing.
        if (DialogGroup == null || id < 0 || id >= DialogGroup.Length) return;
        RelDialogueGraph = DialogGroup[id];
    }
    

    #endregion

}

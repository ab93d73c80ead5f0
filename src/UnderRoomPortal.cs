/*
 * A paired room portal that carries the player to its partner portal. AssignRelativeRoom hides
 * portals in normal rooms, and BuildLinkWithRelativeRoom takes the partner from the linked room.
 * Interaction is allowed only in Idle with a partner set. It runs DelayTransportPlayer, which
 * freezes camera and input, plays effects and sounds, opens the partner and moves the player to
 * its ArriveTrans before restoring control. The main animator and the optional sub-part animator
 * receive the same Open and Close flags.
 */
using BehaviorDesigner.Runtime.Tasks;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnderRoomPortal : InteractiveObj
{ 
    public enum OwnerOfPortal
    {
        NormalRoom,
        UnderRoom,
    }
    /// <summary>
    /// Set by AssignRelativeRoom from the class of the assigned room.
    /// </summary>
    public OwnerOfPortal PortalOwnerType;

    public enum StateOfTP
    {
        Closed,
        Opening,
        Idle,
    }
    /// <summary>
    /// OpenThePortal ignores calls in Idle, and CheckInteractCondition accepts only Idle.
    /// </summary>
    public StateOfTP TPState;

    [SerializeField] protected SpriteRenderer m_PortalSubPartSprite;
    [SerializeField] protected Animator m_PortalSubPartAnim;

    /// <summary>
    /// Partner taken from the linked room; interaction stays off while it is missing.
    /// </summary>
    protected UnderRoomPortal m_LinkedPortal;

    public DungeonRoom LinkedRoom { get;protected set; }

    [Tooltip("是否使用通用传送特效")]
    public bool UseGenEffect;

    [Tooltip("")]
    public GameObject TransportEffectPre;
    protected EffectAnimObj TransportEffect;
    
    [Tooltip("玩家被传送到达的位置")]
    public Transform ArriveTrans;

    //指示该跳转门是否已经被使用，值由其他脚本赋予
    [HideInInspector]public bool IfSetInUse;

    [Header("出现特效")]
    [Tooltip("首次出现前生成特效")]
    [SerializeField] protected GameObject ActiveEffect;

    public override void Initial()
    {
        base.Initial();
        // The main animator's object must carry a URPortalAnimEvent, which receives this portal as
        // its owner.
        MainSpAnimator.GetComponent<URPortalAnimEvent>().MyPortal=this;
    }

    public override void AssignRelativeRoom(DungeonRoom room)
    {
        base.AssignRelativeRoom(room);

        // Normal-room portals start hidden and Closed until OpenThePortal runs, under-room portals
        // keep their current state, and other room classes change nothing.
        switch (RelativeDungRoom.RoomClass)
        {
            case DungeonRoom.ClassOfRoom.Normal:
                PortalOwnerType = OwnerOfPortal.NormalRoom;
                SetPortalInactive();
                break;
            case DungeonRoom.ClassOfRoom.UnderRoom:
                PortalOwnerType = OwnerOfPortal.UnderRoom;
                break;
            default:
                break;
        }
    }
    public void SetPortalInactive()
    {
        this.gameObject.SetActive(false);
        MainSpAnimator.enabled = false;
        TPState = StateOfTP.Closed;
    }
    public void OpenThePortal()
    {
        //如果位于待机状态，开启会有BUG
        if (TPState == StateOfTP.Idle)
            return;
        // Object and animator are enabled again here because SetPortalInactive turned both off.
        MainSpAnimator.enabled = true;
        this.gameObject.SetActive(true);
        MainSpAnimator.SetBool("Open", true);
        MainSpAnimator.SetBool("Close", false);

        if (m_PortalSubPartAnim)
        {
            m_PortalSubPartAnim.SetBool("Open", true);
            m_PortalSubPartAnim.SetBool("Close", false);
        }

        TPState = StateOfTP.Opening;
    }

    public virtual void BuildLinkWithRelativeRoom(DungeonRoom linkedRoom)
    {
        LinkedRoom = linkedRoom;
        // Reads the linked room's URPortal, so a null one there leaves this portal unable to
        // interact.
        m_LinkedPortal = LinkedRoom.URPortal;
    }

    protected override bool CheckInteractCondition()
    {
        if (TPState == StateOfTP.Idle && m_LinkedPortal)
        {
            return true;
        }
        return false;
    }

    public override void ActualInteractFunc()
    {
        base.ActualInteractFunc();

        // The coroutine's waits add up to 0.5 + 0.5 + 0.2 = 1.2 s plus one frame before control
        // returns.
        StartCoroutine(DelayTransportPlayer());
    }

    protected virtual IEnumerator DelayTransportPlayer()
    {
        // A static flag raised for the whole transport and lowered only at its end.
        MainLevelScene.PlayerOnTransport = true;
        //开启黑色遮罩
        LinkedRoom.ToggleRoomMask(false);

        MainLevelScene.Instance.ToggleCameraFollow(false, this.gameObject);
        MainLevelScene.Instance.TogglePlayerActionPermit(false, gameObject);

        //特效1
        SpawnTPEffect();

        //玩家层级变更
        RelativePlayer.MoveOutRenderSort();

        MainLevelScene.PlayerSc.OnPlayerLeaveCurRoom();

        //音效
        AudioManager.AudioMngIns.PlayTransportAwaySE(this.transform.position);
        
        yield return new WaitForSeconds(0.5f);

        //传送
        RelativePlayer.ResetMyCameraPos(m_LinkedPortal.ArriveTrans.position);
        m_LinkedPortal.OpenThePortal();
        yield return new WaitForSeconds(0.5f);
        RelativePlayer.AssignNewPosition(m_LinkedPortal.ArriveTrans.position);
        // Waits one frame after moving the player, so the second effect spawns at the player's new
        // position at the destination.
        yield return null;

        //特效2
        SpawnTPEffect();

        //层级恢复
        RelativePlayer.MoveInRenderSort();
        // Both transport sounds play at this portal's position, not at the partner's.
        AudioManager.AudioMngIns.PlayTransportArriveSE(this.transform.position);

        yield return new WaitForSeconds(0.2f);

        //交互恢复
        MainLevelScene.Instance.ToggleCameraFollow(true, this.gameObject);
        MainLevelScene.Instance.TogglePlayerActionPermit(true, gameObject);

        // Runs after control is restored; by default it tells the linked room the player entered,
        // and subclasses may override it.
        FuncAfterTransport();

        MainLevelScene.PlayerOnTransport = false;
    }

    protected void SpawnTPEffect()
    {
        if (UseGenEffect)
        {
            // The generic effect takes priority when UseGenEffect is set; with neither option,
            // nothing spawns and TransportEffect keeps its previous value.
            TransportEffect = MainLevelScene.EffectPool.Spawn(DataPreLoad.GenTransportEffect).GetComponent<EffectAnimObj>();
            TransportEffect.transform.position = RelativePlayer.transform.position;
        }
        else if(TransportEffectPre)
        {
            // Looks up a loaded effect by the prefab's name and falls back to the prefab itself
            // when the lookup returns nothing.
            var _pathCov = EffectLoader.GetEffectObj(TransportEffectPre.name);
            //pathologicalGames与编辑器关系不大
            _pathCov = _pathCov ? _pathCov : TransportEffectPre;
            TransportEffect = MainLevelScene.EffectPool.Spawn(_pathCov).GetComponent<EffectAnimObj>();
            TransportEffect.transform.position = RelativePlayer.transform.position;
        }
    }

    protected virtual void FuncAfterTransport()
    {
        LinkedRoom.OnPlayerEnterRoom();
    }

    public virtual void ClosePortal()
    {
        // Disables interaction and sets TPState to Closed, so a later OpenThePortal call is no
        // longer ignored.
        ToggleInteractPermit(false, this.gameObject);
        MainSpAnimator.SetBool("Close",true);

        if (m_PortalSubPartAnim)
        {
            m_PortalSubPartAnim.SetBool("Close", true);
        }
        TPState = StateOfTP.Closed;
    }

    public override void UpdateSpriteRenderSort(int _orderinlayer)
    {
        base.UpdateSpriteRenderSort(_orderinlayer);
        if (m_PortalSubPartSprite)
        { 
            // The sub-part draws one order above the main sprite, e.g. 10 gives 11.
            m_PortalSubPartSprite.sortingOrder = _orderinlayer+1;
        }
    }

    /// <summary>
    /// Does nothing here; being virtual, subclasses can supply their own behaviour.
    /// </summary>
    public virtual void ClosePosTip()
    {

    }

    public void EnterIdleState()
    {
        // Enables interaction and clears Open; in Idle, further OpenThePortal calls are ignored
        // until ClosePortal runs.
        ToggleInteractPermit(true, this.gameObject);
        MainSpAnimator.SetBool("Open",false);

        if (m_PortalSubPartAnim)
        {
            m_PortalSubPartAnim.SetBool("Open", false);
        }
        TPState = StateOfTP.Idle;
    }

    public void EnterClosedState()
    {
        // Only clears the Close flags; TPState and interaction stay as ClosePortal left them.
        MainSpAnimator.SetBool("Close",false);
        if (m_PortalSubPartAnim)
        {
            m_PortalSubPartAnim.SetBool("Close", false);
        }
    }
}

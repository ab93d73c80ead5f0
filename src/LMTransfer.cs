/*
 * Minimap button that teleports the player to the transport machine of its dungeon room. InitData
 * receives the minimap room and caches that room's machine, if any. Button_OnClick checks in turn
 * the game state, player action bans, whether a machine exists and whether it can be interacted
 * with. Only when the machine is Arrived or Idle does it notify the minimap manager, start the
 * transport and hide the outline.
 */
using UnityEngine;

public class LMTransfer : MonoBehaviour
{
    //-------------------------小地图传送器--------------------------//
    protected RectTransform MyRect;

    [Tooltip("轮廓线图")]
    public GameObject OutlineImage;

    [HideInInspector]
    public LittleMapRoom RelativeLMRoom;
    
    //--------------------依附的传送器--------------------------//
    protected TransportMachine MyTPM;
    
    void Start()
    {
        MyRect = gameObject.GetComponent<RectTransform>();
        // The outline starts hidden, and a successful click hides it again.
        OutlineImage.SetActive(false);
    }

    /// <summary>
    /// 由生成地图的管理器生成，初始化数据
    /// </summary>
    /// <param name="lmr"></param>
    public void InitData(LittleMapRoom lmr)
    {
        RelativeLMRoom = lmr;
        
        // When the room has no machine, MyTPM stays unset and every click returns early.
        if (RelativeLMRoom.RelativeDungRoom.MyTPM)
        {
            MyTPM = RelativeLMRoom.RelativeDungRoom.MyTPM;
        }
        
    }

    /// <summary>
    /// 按钮事件——点击时将玩家传到对应传送点
    /// </summary>
    public void Button_OnClick()
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
        //--适用情引起的交互限制--//
        if (MainLevelScene.PlayerSc.PlayerTotalActPermitState == Player.PlayerTotalActPermit.BanAll && !MainLevelScene.PlayerSc.IsBanActByMap)
        {
            return;
        }
        
        //--不存在传送器--//
        if (MyTPM == null)
        {
            return;
        }

        if (!MyTPM.CanInteract)
        {
            return;
        }

        // 只有Arrived或Idle状态是可点击就传送的
        if (MyTPM.TPState == TransportMachine.StateOfTP.Arrived || MyTPM.TPState == TransportMachine.StateOfTP.Idle)
        {
            // 选中计数
            UIManager.UIMInstance.LMapManager.OnTransport();
            
            MainLevelScene.Instance.StartTranspotToTPM(MyTPM);

            OutlineImage.SetActive(false);
            
        }
        
    }

    /// <summary>
    /// 是否能够传送关键代码部分
    /// </summary>
    /// <param name="targetState"></param>
    public void ChangeTPMState(TransportMachine.StateOfTP targetState)
    {
        // Only Idle is written to the machine; Arrived leaves its state as it is, and other values
        // are ignored. Passing Idle requires MyTPM to be set.
        switch (targetState)
        {
            case TransportMachine.StateOfTP.Arrived:
                break;
            case TransportMachine.StateOfTP.Idle:
                MyTPM.TPState = targetState;
                break;
        }
    }
}

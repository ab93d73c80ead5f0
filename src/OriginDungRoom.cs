/*
 * Starting room where the player arrives. StartOriRoomShow either shows the small robot when one
 * is assigned, or starts a coroutine. That coroutine plays the falling sound after one frame,
 * waits one second, then activates the cabin and starts its fall coroutine. The NPC list is
 * initialised during room data setup and toggled on enter and exit. Entering also grants the
 * out-of-combat speed buff when the player has the clear-speed feature and no such buff is
 * recorded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 *功能：初始房间的管理
 */
public class OriginDungRoom : DungeonRoom
{
    [Header("OriginRoom")]
    [Tooltip("空投舱")]
    public OriRoomCabin PlayerCabin;
    [Tooltip("小机器人")]
    public GameObject PoorRobot;
    [Tooltip("空投舱降落中音效")]
    public GameObject CabinFallingSEPre;
    [Tooltip("空投舱砸地音效")]
    public GameObject CabinLandSEPre;

    [Tooltip("")]
    [SerializeField] protected bool m_PlayFallingSFX = true;

    [Tooltip("")]
    public List<BasicNPC> RelativeNPCList;

    [Tooltip("")]
    [SerializeField] protected Transform m_DropCenter;
    public Transform DropCenter { get => m_DropCenter; }
    [SerializeField]
    [Tooltip("死亡改造生成掉落箱的基础位置")]
    protected Transform[] m_DeathReturnBoxDropPosGroup;
    public Transform[] DeathReturnBoxDropPosGroup { get => m_DeathReturnBoxDropPosGroup; }

    protected override void OnSpawned()
    {
        base.OnSpawned();
        RoomClass = ClassOfRoom.Origin;
        ToggleRoomMask(false);
    }

    protected override void InitWhenSpawned()
    {
        base.InitWhenSpawned();
    }

    public override void InitRoomData()
    {
        base.InitRoomData();
        for (int _i = 0; _i < RelativeNPCList.Count; _i++)
        {
            RelativeNPCList[_i].InitTheNPC();
            RelativeNPCList[_i].AssignRelativeRoom(this);
        }
    }

    public virtual void StartOriRoomShow()
    {
        //没有小机器人的话就说需要飞船降落动画
        if (PoorRobot == null)
        {
            StartCoroutine(DelyWithFallSE());
        }
        else
        {
            PoorRobot.SetActive(true);
        }
        ToggleRoomMask(false);
    }

    /// <summary>
    /// Plays the same guarded sound as DelyWithFallSE, but can be called on its own without the
    /// landing sequence.
    /// </summary>
    public void PlayCabinFallingSE()
    {
        if (m_PlayFallingSFX)
        {
            AudioManager.PlaySoundEffectWithOverride(CabinFallingSEPre, PlayerCabin.transform.position);
        }
    }

    protected IEnumerator DelyWithFallSE()
    {
        // One frame passes before the sound. The cabin then lands one second after the sound
        // starts, so the whole intro takes a frame plus 1 s.
        yield return null;
        if (m_PlayFallingSFX)
        {
            AudioManager.PlaySoundEffectWithOverride(CabinFallingSEPre, PlayerCabin.transform.position);
        }
        yield return new WaitForSeconds(1f);
        ShowCabinLand();
    }

    //展示飞船下降动画
    public void ShowCabinLand()
    {
        PlayerCabin.gameObject.SetActive(true);
        // StartFallCabin runs as a coroutine owned by this room, so it stops if this room's object
        // is deactivated.
        StartCoroutine(PlayerCabin.StartFallCabin());
    }


    public override void OnPlayerEnterRoom()
    {
        base.OnPlayerEnterRoom();
        for (int _i = 0; _i < RelativeNPCList.Count; _i++)
        {
            RelativeNPCList[_i].ActiveNPC();
        }
        // The shared BuffPrefabBase slot is the single record of the speed buff. It is filled only
        // when empty, so repeated entries do not stack buffs, and UnderRoom empties it when it
        // removes the buff.
        if (MainLevelScene.PlayerSc.SpdUpAfterClear && BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff == null)
        {
            BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff = ThePlayer.SpawnAndAssignBuff<Player>(OutBattleSpdBuffPre, ThePlayer, OutBattleSpdBuffV);
            ThePlayer.CheckBuffAndAdd(BuffPrefabBase.Instance.m_SpawnedOutBattleSpdBuff);
        }
    }

    public override void OnExitRoom()
    {
        base.OnExitRoom();
        for (int _i = 0; _i < RelativeNPCList.Count; _i++)
        {
            RelativeNPCList[_i].InactiveNPC();
        }
    }


    public void PlayPreHeatBGM()
    {
        AudioManager.AudioMngIns.PlayAssignedBGM(AudioManager.TypeOfBGM.BornPlace, AudioManager.TypeOfBGMLinkUp.Immediately);
    }
}

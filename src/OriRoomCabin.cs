/*
 * Plays the landing cabin that brings the player into the origin room. StartFallCabin triggers the
 * fall. SpawnLandEffect, called from the Animator, then starts OpenCabinDoor, which places the
 * player at the birth point and opens the door after a delay. WaitForDoorOpened then hands control
 * to the level as the in-dungeon stage. DirOpenDoor skips the fall and opens at once. The timing
 * constants add up to TotalPlayerEnterDungeonTimeCost for callers that wait for the whole
 * sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OriRoomCabin : BasicGizmos
{
    [Header("Cabin")]
    [Tooltip("OriginRoom")]
    public OriginDungRoom MyOriRoom;
    [Tooltip("本体Animator")]
    public Animator BodyAnim;
    [Tooltip("门animator")]
    public Animator DoorAnim;
    [Tooltip("门Sprite")]
    public SpriteRenderer DoorSp;
    [Tooltip("底部图片")]
    public GameObject BottomSprite;
    [Tooltip("底部碎石01")]
    public GameObject LandRock01;
    [Tooltip("底部碎石02")]
    public GameObject LandRock02;
    [Tooltip("降落烟尘01")]
    public GameObject LandSmokeEffect01;
    [Tooltip("降落烟尘02")]
    public GameObject LandSmokeEffect02;
    [Tooltip("门打开烟尘")]
    public GameObject DoorSmokeEffect;
    [Tooltip("门烟尘位置")]
    public Transform DoorSmokeTrans;
    [Tooltip("Player出生位置")]
    public Transform PlayerBornTrans;
    [Tooltip("天光")]
    public GameObject RoofLight;
    [Tooltip("")]
    public bool ChangeStartPos = true;
    [Tooltip("")]
    public GameObject DoorOpenSE;
    [SerializeField]
    protected bool m_CabinLandSEPreOverride;
    [SerializeField]
    protected GameObject m_CabinLandSEPreOverridePre;

    #region 计时器参数
    protected const float m_BeforeStartFall = 0.1f;
    protected const float m_WaitOpenDoor = 1.2f;
    protected const float m_DoorOpenComplete = 0.8f;
    /// <summary>
    /// 0.1 + 1.2 + 0.8 + 0.2 = 2.3 seconds; none of the coroutines here waits on the extra 0.2.
    /// </summary>
    public const float TotalPlayerEnterDungeonTimeCost = m_BeforeStartFall + m_WaitOpenDoor + m_DoorOpenComplete + 0.2f;
    #endregion

    protected Player ThePlayer;

    #region 运行期间逻辑
    private void Awake() {
        BottomSprite.SetActive(false);
        if (ChangeStartPos) {
            // Raises the cabin body 9.5 units so the fall starts above the room; SpawnLandEffect
            // resets it to zero.
            BodyAnim.gameObject.transform.localPosition = new Vector3(0, 9.5f, 0);
        }
        DoorAnim.gameObject.SetActive(false);
        // The door sprite stays at 505 until WaitForDoorOpened drops it to -1.
        DoorSp.sortingOrder = 505;
        ThePlayer = MainLevelScene.PlayerSc;
    }


    #region 降落流程
    #region 降落
    public IEnumerator StartFallCabin() {
        // The room's enter logic runs before the 0.1 s delay and the fall trigger.
        MyOriRoom.OnPlayerEnterRoom();
        yield return new WaitForSeconds(m_BeforeStartFall);
        BodyAnim.SetTrigger("Fall");
        if (!m_CabinLandSEPreOverride) {
            // Without the override flag, the room's landing sound overwrites the serialised prefab
            // and stays in that field.
            m_CabinLandSEPreOverridePre = MyOriRoom.CabinLandSEPre;
        }
        AudioManager.PlaySoundEffectWithOverride(m_CabinLandSEPreOverridePre, transform.position);
        if (ChangeStartPos) {
            // The camera shakes only when the cabin actually starts raised.
            MainLevelScene.Instance.MainCamControl.DoCameraShake(Vector2.one, 40, 0.3f, 8, 0.3f);
        }
    }
    #endregion
    #region 开门
    public IEnumerator OpenCabinDoor() {
        // The player is placed and the bottom sprite shown before the 1.2 s wait for the door.
        ThePlayer.AssignNewPosition(PlayerBornTrans.position);
        ThePlayer.AssignAvaToward(BasicAvatar.CharacterToward.Left);
        ThePlayer.MoveInRenderSort();
        BottomSprite.SetActive(true);
        yield return new WaitForSeconds(m_WaitOpenDoor);
        BodyAnim.SetTrigger("OpenDoor");
        DoorAnim.gameObject.SetActive(true);
        // Started as a separate coroutine, so OpenCabinDoor ends without waiting for it.
        StartCoroutine(WaitForDoorOpened());
    }
    #endregion
    #region  门开阖后启用主角入场
    public IEnumerator WaitForDoorOpened() {
        yield return new WaitForSeconds(m_DoorOpenComplete);
        DoorSp.sortingOrder = -1;
        // The second argument is true only when the generator's current level index is 1.
        MainLevelScene.Instance.OnCompletePlayerStage(MainLevelScene.PartOfGame.InDungeon, MMDungeonGenerator.MMDGIns.CurLevelIndex == 1, true);
    }
    #endregion
    #region Animator呼出函数
    public void SpawnLandEffect() {
        RoofLight.SetActive(true);
        BodyAnim.gameObject.transform.localPosition = Vector3.zero;
        LandRock01.SetActive(true);
        LandRock02.SetActive(true);
        MainLevelScene.EffectPool.Spawn(LandSmokeEffect01).position = transform.position;
        MainLevelScene.EffectPool.Spawn(LandSmokeEffect02).position = transform.position;
        // The door sequence begins at the landing moment.
        StartCoroutine(OpenCabinDoor());
    }

    public void SpawnDoorSmoke() {
        MainLevelScene.EffectPool.Spawn(DoorSmokeEffect).position = DoorSmokeTrans.position;
        MyOriRoom.PlayPreHeatBGM();
    }
    #endregion
    #endregion

    #region 直降
    public void DirOpenDoor() {
        ThePlayer.AssignNewPosition(PlayerBornTrans.position);
        ThePlayer.AssignAvaToward(BasicAvatar.CharacterToward.Left);
        ThePlayer.MoveInRenderSort();
        BodyAnim.SetTrigger("OpenDoor");
        DoorAnim.gameObject.SetActive(true);
        StartCoroutine(WaitForDoorOpened());
        // In the falling path SpawnDoorSmoke plays the pre-heat music, so this shortcut plays it
        // directly.
        MyOriRoom.PlayPreHeatBGM();
    }
    #endregion

    public void PlayDoorOpenSE() {
        if(DoorOpenSE) {
            AudioManager.PlaySoundEffectWithOverride(DoorOpenSE, transform.position);
        }
    }
    #endregion 运行期间逻辑
}

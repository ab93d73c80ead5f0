/*
 * Runs the cabin that appears in a boss room once the boss is beaten. The cabin starts hidden
 * above its spot, drops in, lands with rubble, smoke and a camera shake, opens its door, and then
 * lets the player move on. StartFallCabin fires the "Fall" trigger. SpawnLandEffect marks
 * touchdown and chains OpenCabinDoor into WaitForDoorOpened, which ends the dungeon stage.
 * Interacting with the landed cabin either sends the player back to the birth place or loads the
 * next level, chosen by the current level number.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 通用的BOSS胜利后房间的回收舱
/// </summary>
public class BossRoomCabin : InteractiveObj
{
    [Header("Cabin")]
    [Tooltip("OriginRoom")]
    public GameObject SE_CabinLand;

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
    [Tooltip("天光")]
    public GameObject RoofLight;

    [Tooltip("要生成的新关卡的序号(该序号会被房间定义的序号覆盖)")]
    public int NextLvIndex;

    [Tooltip("回复玩家至最佳状态")]
    public bool RecoverToBest = true;

    [Tooltip("")]
    public GameObject ToNextLevelTip;
    [Tooltip("")]
    public GameObject DoorOpenSE;
    private void Awake()
    {
        // The floor sprite stays hidden until OpenCabinDoor runs after touchdown.
        BottomSprite.SetActive(false);

        // The lift-and-hide setup runs only for cabins that have a door animator; without one the
        // body stays where it was placed.
        if (DoorAnim)
        {
            // Starts the body 9.5 units above its spot; SpawnLandEffect puts it back at zero on
            // touchdown.
            BodyAnim.gameObject.transform.localPosition = new Vector3(0, 9.5f, 0);
            DoorAnim.gameObject.SetActive(false);
            // Sorting order 505 draws the door in front while the cabin lands; WaitForDoorOpened
            // lowers it to -1 once the door is open.
            DoorSp.sortingOrder = 505;
        }
    }
    
    /// <summary>
    /// 协程：开始飞船降落
    /// </summary>
    /// <returns></returns>
    public IEnumerator StartFallCabin()
    {
        // The fall trigger fires 1.3 s after this coroutine starts.
        yield return new WaitForSeconds(1.3f);
        BodyAnim.SetTrigger("Fall");
        if (DoorAnim)
        {
            // Sound and camera shake happen only with a door animator, matching the lifted start
            // set in Awake.
            AudioManager.PlaySoundEffectWithOverride(SE_CabinLand, this.transform.position);
            MainLevelScene.Instance.MainCamControl.DoCameraShake(Vector2.one, 40f, 0.3f, 8, 0.3f);
        }
    }
    /// <summary>
    /// 开始执行动画  以门为主
    /// </summary>
    /// <returns></returns>
    public IEnumerator OpenCabinDoor()
    {
        // Timing from touchdown: the OpenDoor trigger fires at 1.2 s, and WaitForDoorOpened ends
        // the stage 0.8 s later, so 2.0 s after landing.
        BottomSprite.SetActive(true);
        yield return new WaitForSeconds(1.2f);
        BodyAnim.SetTrigger("OpenDoor");
        if (DoorAnim)
        {
            DoorAnim.gameObject.SetActive(true);
        }
        // Started as its own coroutine, so the 0.8 s wait runs separately from this one.
        StartCoroutine(WaitForDoorOpened());
    }
    /// <summary>
    /// 等待门完全打开
    /// </summary>
    /// <returns></returns>
    public IEnumerator WaitForDoorOpened()
    {
        yield return new WaitForSeconds(0.8f);
        if (DoorSp)
        {
            // Lowers the door from 505 to -1, below anything sorted at 0 or higher on the same
            // layer.
            DoorSp.sortingOrder = -1;
        }
        // Reports the in-dungeon part of the stage as complete and passes RecoverToBest through.
        MainLevelScene.Instance.OnCompletePlayerStage(MainLevelScene.PartOfGame.InDungeon, false, RecoverToBest);
    }

    /// <summary>
    /// 改写交互：使用飞船后 生成下一关游戏
    /// </summary>
    public override void ActualInteractFunc()
    {
        // Returning here skips the level loading below, so the player's room link is left as it
        // is.
        if(NextLvIndex == -1)
        {
            MainPauseMenu.InsMenu.BackToBornPlace();
            return;
        }

        // Clears the player's room link before any level loading starts.
        MainLevelScene.PlayerSc.RelativeDungRoom = null;
        // Maps the finished level to the next one: 1 loads LV2, 2 loads LV3 and 3 loads LV4, each
        // with GenerLv and NextLvIndex passed along; level 4 calls GenerLv directly; any other
        // level does nothing beyond clearing the room link.
        switch (MainLevelScene.Instance.CurLevel)
        {
            case 1:
                DataPreLoad.InsPreData.LoadLevelResourcesInBossBattleEnd(DataPreLoad.TARGET_LEVEL.LV2, MainLevelScene.Instance.GenerLv, NextLvIndex);
                break;
            case 2:
                DataPreLoad.InsPreData.LoadLevelResourcesInBossBattleEnd(DataPreLoad.TARGET_LEVEL.LV3, MainLevelScene.Instance.GenerLv, NextLvIndex);
                break;
            case 3:
                DataPreLoad.InsPreData.LoadLevelResourcesInBossBattleEnd(DataPreLoad.TARGET_LEVEL.LV4, MainLevelScene.Instance.GenerLv, NextLvIndex);
                break;
            case 4:
                MainLevelScene.Instance.GenerLv(NextLvIndex);
                break;
        }

    }

    /// <summary>
    /// 触地瞬间的烟雾特效 ->  开门烟雾效果
    /// </summary>
    public void SpawnLandEffect()
    {
        if (RoofLight)
        {
            RoofLight.SetActive(true);
        }
        // Undoes the 9.5-unit lift from Awake, so the body rests at the cabin's origin.
        BodyAnim.gameObject.transform.localPosition = Vector3.zero;
        LandRock01.SetActive(true);
        LandRock02.SetActive(true);

        // Both landing smokes come from the shared effect pool and are placed at the cabin's own
        // position.
        MainLevelScene.EffectPool.Spawn(LandSmokeEffect01).position = this.transform.position;
        MainLevelScene.EffectPool.Spawn(LandSmokeEffect02).position = this.transform.position;

        // Touchdown is what starts the door sequence.
        StartCoroutine(OpenCabinDoor());
    }

    public void SpawnDoorSmoke()
    {
        MainLevelScene.EffectPool.Spawn(DoorSmokeEffect).position = DoorSmokeTrans.position;
    }
    public void OnDoorOpenComplete()
    {
        if (ToNextLevelTip)
        {
            ToNextLevelTip.SetActive(true);
        }
    }
    public void PlayDoorOpenSE()
    {
        if (DoorOpenSE)
        {
            AudioManager.PlaySoundEffectWithOverride(DoorOpenSE, this.transform.position);
        }
    }
}

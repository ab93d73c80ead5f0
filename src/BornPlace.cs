/*
 * Holds the scene anchors for the player's starting area and keeps a list of BasicObj whose render
 * sorting is switched on by InitialOriginPlace and off by OnDespawned. LaunchRocketAndEnterDungeon
 * sets the rocket door's "Launch" flag and blocks player actions and the weapon HUD.
 * OnCompleteLaunchAnim lifts both blocks, so it has to run after a launch.
 */
using System.Collections.Generic;
using UnityEngine;

public class BornPlace : MonoBehaviour
{
	[Tooltip("玩家出生点")] public Transform PlayerBornTrans;
	public GameObject LeftBridgeAnim;
	public GameObject RightBridgeAnim;
	public Animator DoorAnim;
	[Tooltip("解锁天赋NPC 点位")] public Transform UnlockTalentNPCTrans;
	[Tooltip("解锁装备NPC 点位")] public Transform UnlockGearNPCTrans;
	[Tooltip("")] public Transform TechNPCTrans;
	[Tooltip("增强模组npc生成位置")] public Transform EnhanceModNPCTrans;
	[Tooltip("dungeon入口火箭门动画")] public Animator RocketDoorAnim;
	[Tooltip("")] public LevelEntranceTriggerArea TutEnterObj;
	protected List<BasicObj>      NeedRenderSortObjList = new List<BasicObj>();
	/// <summary>
	/// Sorting is switched off before the list is cleared, so the objects still listed get the off
	/// call first.
	/// </summary>
	protected void OnDespawned()
	{
	   ToggleObjRenderSort(false);
	   NeedRenderSortObjList.Clear();
	}

	public void InitialOriginPlace()
	{
	   NeedRenderSortObjList.Clear();
	   ToggleObjRenderSort(true);
	}

	public void UpdateRelativeLayout()
	{
	}

	public void LaunchRocketAndEnterDungeon()
	{
	   RocketDoorAnim.SetBool("Launch", true);
	   MainLevelScene.PlayerSc.TogglePlayerActionPermit(false, this.gameObject);
	   UIManager.UIMInstance.BattleInfoMng.ToggleWeaponRotHUDByGo(false, this.gameObject);
	}

	public void OnCompleteLaunchAnim() 
	{
	   // Both calls pass this GameObject, the same key that LaunchRocketAndEnterDungeon used to
	   // block them.
	   MainLevelScene.PlayerSc.TogglePlayerActionPermit(true, this.gameObject);
	   UIManager.UIMInstance.BattleInfoMng.ToggleWeaponRotHUDByGo(true, this.gameObject);
	}

	public void ToggleObjRenderSort(bool toggle)
	{
	   foreach (var _objRenderSort in NeedRenderSortObjList)
	   {
	         _objRenderSort.ToggleRenderSort(toggle);
	   }
	}

}

/*
 * Loads prefabs, sprites and data assets through Unity Addressables and publishes them as static
 * fields for the rest of the game to read. A single persistent instance starts these loads in
 * Start: some assets are loaded once and kept, while rooms, doors and enemies are reloaded for
 * each dungeon level. Each level load keeps its current Addressables handle and moves the one it
 * replaces into a "last" field, so the older set can be released later. Loads finish
 * asynchronously and leave fields null until then, so callers poll IsDataLoadReadyToEnterDungeon
 * or DungeonResLoadComplete before using them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using Newtonsoft.Json;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;

using UnityEngine;

public class DataPreLoad : MonoBehaviour
{
	/// <summary>
	/// Points to the first instance that ran Awake; any later instance destroys its own GameObject.
	/// </summary>
	[HideInInspector] public static DataPreLoad InsPreData = null;

	/// <summary>
	/// Filled once by coroutines started in Start; nothing in this class reassigns these lists
	/// afterwards.
	/// </summary>
	public static List<GameObject> EquipmentPreList = null;
	public static List<GameObject> UAVPreList = null;
	public static Sprite GenIcon = null;
	public static List<Sprite> TechIconList = null;
	public static List<Sprite> StyleIconList = null;
	public static List<Sprite> GrayStyleIconList = null;
	public static List<Sprite> MechaCGList = null;


	//LOADED BASED ON LEVEL
	protected string m_LabPrefab = "Prefab";
	/// <summary>
	/// Level labels chosen from TARGET_LEVEL. Each level load passes one of these with m_LabPrefab
	/// and a category label as Addressables keys.
	/// </summary>
	protected string m_LabLv1 = "Lv1";
	protected string m_LabLv2 = "Lv2";
	protected string m_LabLv3 = "Lv3";
	protected string m_LabLv4 = "Lv4";
	protected string m_LabTutorial = "TutorialRoom";

	/// <summary>
	/// Category labels for room prefabs; each one is paired with m_LabPrefab in its loader.
	/// </summary>
	protected string m_LabNormalRoom = "NormalRoom";
	protected string m_LabBossRoom = "BossRoom";
	protected string m_LabGenUnderRoom = "GenUnderRoom";
	protected string m_LabOriginRoom = "OriginRoom";
	protected string m_LabLvUnderRoom = "LvUnderRoom";
	protected string m_LabMerchantRoom = "MerchantRoom";
	protected string m_LabBornPlace = "BornPlace";

	/// <summary>
	/// Door labels. Boss doors are loaded once, while normal doors are also keyed by the level
	/// label.
	/// </summary>
	protected string m_LabBossDoor = "BossDoor";
	protected string m_LabNormalDoor = "NormalDoor";

	protected string m_LabEquipment = "Equipment";
	protected string m_LabArmor = "Armor";
	protected string m_LabEngine = "Engine";
	protected string m_LabCore = "Core";
	protected string m_LabWeapon = "Weapon";

	protected string m_LabAudio = "Audio";

	protected string m_LabUAV = "UAV";

	/// <summary>
	/// Sprite category labels, paired with m_LabSprite rather than m_LabPrefab.
	/// </summary>
	protected string m_LabSprite = "Sprite";
	protected string m_LabTechIcon = "TechIcon";
	protected string m_LabStyleIcon = "StyleIcon";
	protected string m_LabGrayStyleIcon = "GrayStyleIcon";
	protected string m_LabMechaCG = "MechaCG";
	protected string m_LabGenIcon = "GenIcon";


	/// <summary>
	/// Enemy labels. m_LabEnemy is combined with a level label in LoadEnemy and with
	/// m_LabCommonLevel in LoadGenUnderRoomEnemy.
	/// </summary>
	protected string m_LabEnemy = "Enemy";
	protected string m_LabCommonLevel = "CommonLevel";

	/// <summary>
	/// Labels for enemy death debris groups; LoadEnemyDeadPieces fills one static list per label.
	/// </summary>
	protected string m_LabDeadPieceBioSmall = "BioSmall";
	protected string m_LabDeadPieceBioLarge = "BioLarge";
	protected string m_LabDeadPieceMacLarge = "MacLarge";
	protected string m_LabDeadPieceMacSmall = "MacSmall";
	protected string m_LabChinaVerEneyDeadPiece = "ChinaVerEneyDeadPiece";

	/// <summary>
	/// Narrower than IsDataLoadReadyToEnterDungeon: it checks only the room and door assets. For
	/// the door arrays, only slot 0 (UP) is tested as a sign that the group has loaded.
	/// </summary>
	public static bool DungeonResLoadComplete
	{
		get
		{
			return NormalRoomList != null
			       && GenUnderRoomGroup != null
			       && BossRoomList != null
			       && OriginRoomPre != null
			       && NormalDoorGroup[0] != null
			       && BossRoomPortal[0] != null;
		}
	}

	/// <summary>
	/// Per-level room prefabs. LoadLevelResources and UnloadLevelResources set these to null, and
	/// the level loaders reassign them.
	/// </summary>
	public static List<GameObject> NormalRoomList = null;
	public static List<GameObject> GenUnderRoomGroup = null;
	public static List<GameObject> BossRoomList = null;
	public static GameObject OriginRoomPre = null;
	public static GameObject MerchantRoomPre = null;
	public static GameObject BornPlacePre = null;
	/// <summary>
	/// Indexed by DOOR_POSITION. LoadNormalDoor fills it from each prefab's Door direction; a
	/// direction with no matching prefab stays null.
	/// </summary>
	public static GameObject[] NormalDoorGroup = new GameObject[4]; //上下左右
	/// <summary>
	/// Indexed by DOOR_POSITION and filled once by LoadBossPortal. GetDoor returns from this array
	/// for any door type other than NormalDoor.
	/// </summary>
	public static GameObject[] BossRoomPortal = new GameObject[4];  //上下左右
	public static GameObject[] Lv1NormalDoorGroup = new GameObject[4];

	//YOU HAVE TO SURE ABOUT THIS ONE
	public static List<GameObject> Lv1NormalRoomList = null;
	/// <summary>
	/// Refers to the same list as BossRoomList whenever boss rooms were loaded with the Lv1 label.
	/// </summary>
	public static List<GameObject> Lv1BossRoomList = null;


	/// <summary>
	/// Enemies under the CommonLevel label, loaded once. EnemyPreList is replaced on each level
	/// load.
	/// </summary>
	public static List<GameObject> FixedEnemyPreList = null;
	public static List<GameObject> EnemyPreList = null;

	/// <summary>
	/// Assigned in Completed callbacks, so each list stays null until its load finishes.
	/// </summary>
	public static List<GameObject> DeadPieceList_BioSmall = null;
	public static List<GameObject> DeadPieceList_BioLarge = null;
	public static List<GameObject> DeadPieceList_MacSmall = null;
	public static List<GameObject> DeadPieceList_MacLarge = null;
	public static List<GameObject> DeadPieceList_ChinaVer = null;

	/// <summary>
	/// Ground death effect lists, filled by the same callback pattern as the dead piece lists.
	/// </summary>
	public static List<GameObject> GroundDeadEffect_BioList = null;
	public static List<GameObject> GroundDeadEffect_MacList = null;
	public static List<GameObject> GroundDeadEffect_MacNBioList = null;

	public static GameObject GenTransportEffect = null;

	/// <summary>
	/// Setters are protected, so only this class and its subclasses assign these;
	/// LoadEventRoomPortal sets them from single-address loads.
	/// </summary>
	public static GameObject UnderRoomPortal_Event_Up { get; protected set; }
	public static GameObject UnderRoomPortal_Event_Down { get; protected set; }
	public static GameObject UnderRoomPortal_Combat_Up { get; protected set; }
	public static GameObject UnderRoomPortal_Combat_Down { get; protected set; }

	#region ===ASYNC LOADER HANDLE===
	//为了异步post away CombatStage
	private AsyncOperationHandle<IList<GameObject>> m_originRoomLoader;
	/// <summary>
	/// Each current/last pair works as a two-slot history. A loader copies the current handle into
	/// "last" before starting a new load, and UnloadLastLoadedResources releases the "last"
	/// handles.
	/// </summary>
	private AsyncOperationHandle<IList<GameObject>> m_lastOriginRoomLoader;
	private AsyncOperationHandle<IList<GameObject>> m_merchantRoomLoader;
	private AsyncOperationHandle<IList<GameObject>> m_lastMerchantRoomLoader;
	private AsyncOperationHandle<IList<GameObject>> m_normalRoomLoader;
	private AsyncOperationHandle<IList<GameObject>> m_lastNormalRoomLoader;
	private AsyncOperationHandle<IList<GameObject>> m_bossRoomLoader;
	private AsyncOperationHandle<IList<GameObject>> m_LastBossRoomLoader;
	private AsyncOperationHandle<IList<GameObject>> m_normalDoorLoader;
	private AsyncOperationHandle<IList<GameObject>> m_lastNormalDoorLoader;

	
	private AsyncOperationHandle<IList<GameObject>> m_enemyLoader;
	private AsyncOperationHandle<IList<GameObject>> m_lastEnemyLoader;
	/// <summary>
	/// Started once in Start and stored, but never shifted into a "last" slot like the level
	/// handles.
	/// </summary>
	private AsyncOperationHandle<IList<GameObject>> genUnderRoomEnemyLoader;
	#endregion

	#region ===QUICK LOAD ENHANCE MODULE RES===
	public static EnhanceModuleDatabase EnhanModuleData = null;
	public static EnhanceModuleUIResources EnhanceUIRes = null;
	/// <summary>
	/// Fire-and-forget load by address. EnhanModuleData stays null until the callback runs, and
	/// IsDataLoadReadyToEnterDungeon waits for it.
	/// </summary>
	protected void LoadEnhanceModuleData()
	{
		var enhanModLoader = Addressables.LoadAssetAsync<EnhanceModuleDatabase>("EnhanceModule/EnhanceModuleDatabase");
		enhanModLoader.Completed += res =>
		{
			EnhanModuleData = res.Result;
		};
	}

	/// <summary>
	/// Same pattern as LoadEnhanceModuleData; EnhanceUIRes is also part of the dungeon readiness
	/// check.
	/// </summary>
	protected void LoadEnhanceModUIData()
	{
		var enhanModLoader = Addressables.LoadAssetAsync<EnhanceModuleUIResources>("EnhanceModule/EnhanceModuleUIResources");
		enhanModLoader.Completed += res =>
		{
			EnhanceUIRes = res.Result;
		};
	}

	public static PAbIconDatabase PAbIconData = null;
	/// <summary>
	/// PAbIconData is assigned when this load completes and is required by
	/// IsDataLoadReadyToEnterDungeon.
	/// </summary>
	protected void LoadPABIconData()
	{
		var palModLoader = Addressables.LoadAssetAsync<PAbIconDatabase>("IconRes/PAbIconData");
		palModLoader.Completed += res =>
		{
			PAbIconData = res.Result;
		};
	}

	public static DeathTradeUIResource DeathTradeRes = null;
	/// <summary>
	/// DeathTradeRes is assigned on completion; it is not among the fields the readiness checks
	/// test.
	/// </summary>
	protected void LoadDeathTradeUIData()
	{
		var deaTraLoader = Addressables.LoadAssetAsync<DeathTradeUIResource>("DeathTradeUIResource");
		deaTraLoader.Completed += res =>
		{
			DeathTradeRes = res.Result;
		};
	}
	#endregion


	/// <summary>
	/// Keeps one loader alive across scene loads, so the static fields are not tied to the scene
	/// that first created it.
	/// </summary>
	private void Awake()
	{
		if (InsPreData == null)
		{
			InsPreData = this;
			DontDestroyOnLoad(gameObject);
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Each load starts immediately and runs in parallel, so completion order is not fixed. The
	/// last steps prepare level 1.
	/// </summary>
	private void Start()
	{
		LoadEffect();
		LoadEnhanceModuleData();
		LoadEnhanceModUIData();
		LoadDeathTradeUIData();
		LoadPABIconData();
		StartCoroutine(LoadEquipment());  //nice
		StartCoroutine(LoadUAV());
		
		StartCoroutine(LoadGenIcon());
		StartCoroutine(LoadStyleIcon());
		StartCoroutine(LoadMechaCG());
		StartCoroutine(LoadGrayStyleIcon());
		StartCoroutine(LoadTechIcon());



		//对于以上固定不变的Assets，我们加上__DontDestroyOnLoad__等
		//对于下列将会随着地牢变化而变化的Assets，我们在进入Pic/地牢/大厅时分别全部加载


		LoadEventRoomPortal();

		//On this bottom, we load the resources at stage 1 and consider it as the the original version



		StartCoroutine(LoadEnemy(m_LabLv1));
		// Dead pieces and the fixed room use Completed callbacks instead of coroutines, so
		// StopAllCoroutines cannot interrupt them.
		LoadEnemyDeadPieces();
		StartCoroutine(LoadGenUnderRoom());
		StartCoroutine(LoadBossPortal());
		LoadFixedRoom();
		StartCoroutine(LoadGenUnderRoomEnemy());
		// LoadLevelResources also starts LoadEnemy with the Lv1 label. Its handle pushes the one
		// started a few lines above into m_lastEnemyLoader.
		LoadLevelResources(TARGET_LEVEL.LV1);
	}

	/// <summary>
	/// Mapped to label strings by LoadLevelResources and LoadLevelResourcesInBossBattleEnd.
	/// </summary>
	public enum TARGET_LEVEL
	{
		TUTORIAL,
		LV1,
		LV2,
		LV3,
		LV4,
	}

	/// <summary>
	/// Turns the enum into a label, then nulls the origin, normal and boss room references so the
	/// readiness checks report false until the new assets arrive. Previous handles are not released
	/// here; they move into the "last" fields when each loader starts.
	/// </summary>
	public void LoadLevelResources(TARGET_LEVEL targetLv)
	{
		string targetLab = "";
		switch (targetLv)
		{
			case TARGET_LEVEL.LV1:
				targetLab = m_LabLv1;
				break;
			case TARGET_LEVEL.LV2:
				targetLab = m_LabLv2;
				break;
			case TARGET_LEVEL.LV3:
				targetLab = m_LabLv3;
				break;
			case TARGET_LEVEL.LV4:
				targetLab = m_LabLv4;
				break;
			case TARGET_LEVEL.TUTORIAL:
				targetLab = m_LabTutorial;
				break;
		}

		OriginRoomPre = null;

		NormalRoomList = null;

		BossRoomList = null;

		// A coroutine runs up to its first yield inside StartCoroutine, so every handle swap
		// happens before this method returns.
		StartCoroutine(LoadOriginRoom(targetLab));
		StartCoroutine(LoadNormalRoom(targetLab));
		StartCoroutine(LoadBossRoom(targetLab));
		StartCoroutine(LoadMerchantRoom(targetLab));
		StartCoroutine(LoadNormalDoor(targetLab));
		StartCoroutine(LoadEnemy(targetLab));
	}

	/// <summary>
	/// IsValid filters out default handles, so calling this before any second load, or twice in a
	/// row, releases nothing extra. The "last" fields are not reset after release.
	/// </summary>
	public void UnloadLastLoadedResources()
	{
		if (m_lastOriginRoomLoader.IsValid())
		{
			Addressables.Release(m_lastOriginRoomLoader);
		}

		if (m_lastNormalRoomLoader.IsValid())
		{
			Addressables.Release(m_lastNormalRoomLoader);
		}

		if (m_LastBossRoomLoader.IsValid())
		{
			Addressables.Release(m_LastBossRoomLoader);
		}

		if (m_lastNormalDoorLoader.IsValid())
		{
			Addressables.Release(m_lastNormalDoorLoader);
		}

		if (m_lastMerchantRoomLoader.IsValid())
		{
			Addressables.Release(m_lastMerchantRoomLoader);
		}

		if (m_lastEnemyLoader.IsValid())
		{
			Addressables.Release(m_lastEnemyLoader);
		}
	}

	/// <summary>
	/// Clears the static references before releasing the current handles, then releases the
	/// previous ones as well. After this, only the fixed, load-once assets remain referenced.
	/// </summary>
	public void UnloadLevelResources()
	{
		OriginRoomPre = null;
		if (m_originRoomLoader.IsValid())
		{
			Addressables.Release(m_originRoomLoader);
		}

		// Clear empties the list object returned by the handle, so any other field that holds the
		// same list sees it emptied too.
		NormalRoomList?.Clear();
		NormalRoomList = null;
		if (m_normalRoomLoader.IsValid())
		{
			Addressables.Release(m_normalRoomLoader);
		}

		BossRoomList?.Clear();
		BossRoomList = null;
		if (m_bossRoomLoader.IsValid())
		{
			Addressables.Release(m_bossRoomLoader);
		}

		// Only slot 0 is reset, which is the slot both readiness checks test.
		NormalDoorGroup[0] = null;
		if (m_normalDoorLoader.IsValid())
		{
			Addressables.Release(m_normalDoorLoader);
		}

		MerchantRoomPre = null;
		if (m_merchantRoomLoader.IsValid())
		{
			Addressables.Release(m_merchantRoomLoader);
		}

		EnemyPreList = null;
		if (m_enemyLoader.IsValid())
		{
			Addressables.Release(m_enemyLoader);
		}

		UnloadLastLoadedResources();
	}

	/// <summary>
	/// Performs the same label mapping as LoadLevelResources, then hands the work to a coroutine so
	/// the level can be torn down over several frames before loading starts. onComplete receives lv
	/// once everything is ready.
	/// </summary>
	public void LoadLevelResourcesInBossBattleEnd(TARGET_LEVEL targetLv, System.Action<int> onComplete, int lv)
	{
		string targetLab = "";
		switch (targetLv)
		{
			case TARGET_LEVEL.LV1:
				targetLab = m_LabLv1;
				break;
			case TARGET_LEVEL.LV2:
				targetLab = m_LabLv2;
				break;
			case TARGET_LEVEL.LV3:
				targetLab = m_LabLv3;
				break;
			case TARGET_LEVEL.LV4:
				targetLab = m_LabLv4;
				break;
			case TARGET_LEVEL.TUTORIAL:
				targetLab = m_LabTutorial;
				break;
		}
		StartCoroutine(DelyStartLoadLevel(onComplete, lv, targetLab));
	}

	/// <summary>
	///     I AM SO SORRY FOR THIS, BUT WE HAVE TO DO SO
	/// </summary>
	protected IEnumerator DelyStartLoadLevel(System.Action<int> onComplete, int lv, string roomLab)
	{
		// Recycles the level, frees unused assets and releases handles, waiting one frame between
		// steps. The new loaders then start only after the old level objects are gone.
		MainLevelScene.Instance.RecycleLevel();
		yield return null;
		Resources.UnloadUnusedAssets();
		yield return null;
		UnloadLevelResources();
		yield return null;
		StartCoroutine(LoadOriginRoom(roomLab));
		StartCoroutine(LoadNormalRoom(roomLab));
		StartCoroutine(LoadBossRoom(roomLab));
		StartCoroutine(LoadMerchantRoom(roomLab));
		StartCoroutine(LoadNormalDoor(roomLab));
		// Started before LoadEnemy, but it yields before its first check, so LoadEnemy's handle is
		// already in place. EnemyPreList was set to null by UnloadLevelResources, so the wait also
		// covers the enemy load.
		StartCoroutine(AllLoadComplete(onComplete, lv));
		StartCoroutine(LoadEnemy(roomLab));
	}

	/// <summary>
	/// Polls once per frame until IsDataLoadReadyToEnterDungeon returns true, waits one more frame,
	/// then calls onComplete.
	/// </summary>
	protected IEnumerator AllLoadComplete(System.Action<int> onComplete, int lv)
	{
		do
		{
			yield return null;
		} while (!IsDataLoadReadyToEnterDungeon());

		yield return null;
		onComplete?.Invoke(lv);
		// Stops every coroutine this component started, including any loader whose field is not
		// part of the readiness check.
		StopAllCoroutines();
	}

	protected IEnumerator LoadOriginRoom(string roomLab)
	{
		// The old current handle becomes "last" before it is overwritten, so
		// UnloadLastLoadedResources can still release it.
		m_lastOriginRoomLoader = m_originRoomLoader;
		m_originRoomLoader = Addressables.LoadAssetsAsync<GameObject>(
			new[] {m_LabPrefab, m_LabOriginRoom, roomLab}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return m_originRoomLoader;
		// Result[0] is taken as the origin room prefab; the load is expected to return at least
		// one asset.
		OriginRoomPre = m_originRoomLoader.Result[0];
	}

	IEnumerator LoadMerchantRoom(string roomLab)
	{
		m_lastMerchantRoomLoader = m_merchantRoomLoader;
		m_merchantRoomLoader = Addressables.LoadAssetsAsync<GameObject>(
			new[] {m_LabPrefab, m_LabMerchantRoom, roomLab}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return m_merchantRoomLoader;
		// Result[0] becomes the merchant prefab. IsDataLoadReadyToEnterDungeon waits on
		// MerchantRoomPre being set.
		MerchantRoomPre = m_merchantRoomLoader.Result[0];
	}

	/// <summary>
	/// Loaded once from Start with only the prefab and category labels, so the result does not
	/// change with the level.
	/// </summary>
	IEnumerator LoadGenUnderRoom()
	{
		var genUnderRoomLoader = Addressables.LoadAssetsAsync<GameObject>(
			new[] {m_LabPrefab, m_LabGenUnderRoom}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return genUnderRoomLoader;
		GenUnderRoomGroup = (List<GameObject>) genUnderRoomLoader.Result;
	}


	/// <summary>
	/// BornPlacePre is set to the first result when the load completes; no handle is kept for it.
	/// </summary>
	protected void LoadFixedRoom()
	{
		var borPlaceLoader = Addressables.LoadAssetsAsync<GameObject>(
			new[] {m_LabPrefab, m_LabBornPlace}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		borPlaceLoader.Completed += res =>
		{
			BornPlacePre = res.Result[0];
		};
	}

	IEnumerator LoadNormalRoom(string roomLab)
	{
		m_lastNormalRoomLoader = m_normalRoomLoader;
		m_normalRoomLoader = Addressables.LoadAssetsAsync<GameObject>(
			new[] {m_LabPrefab, m_LabNormalRoom, roomLab}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return m_normalRoomLoader;
		// Also stored as Lv1NormalRoomList when the label is Lv1. Both fields then refer to the
		// same list.
		NormalRoomList = (List<GameObject>) m_normalRoomLoader.Result;
		if (roomLab == m_LabLv1)
		{
			Lv1NormalRoomList = NormalRoomList;
		}
	}

	IEnumerator LoadBossRoom(string roomLab)
	{
		m_LastBossRoomLoader = m_bossRoomLoader;
		m_bossRoomLoader = Addressables.LoadAssetsAsync<GameObject>(
			new[] {m_LabPrefab, m_LabBossRoom, roomLab}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return m_bossRoomLoader;
		BossRoomList = (List<GameObject>) m_bossRoomLoader.Result;
		if (roomLab == m_LabLv1)
		{
			Lv1BossRoomList = BossRoomList;
		}
	}

	/// <summary>
	/// Loaded once. Each prefab that has a BossRoomDoorPortal goes into the slot matching its
	/// MyDirection; prefabs without the component are skipped. If two prefabs share a direction,
	/// the later one wins.
	/// </summary>
	IEnumerator LoadBossPortal()
	{
		var bossDoorLoader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, m_LabBossDoor}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return bossDoorLoader;

		for (int i = 0; i < bossDoorLoader.Result.Count; i++)
		{
			var bos = bossDoorLoader.Result[i].GetComponent<BossRoomDoorPortal>();
			if (bos)
			{
				var res = bos.MyDirection;
				switch (res)
				{
					case Door.DirOfDoor.Up:
						BossRoomPortal[(int) DOOR_POSITION.UP] = bos.gameObject;
						break;
					case Door.DirOfDoor.Down:
						BossRoomPortal[(int) DOOR_POSITION.DOWN] = bos.gameObject;
						break;
					case Door.DirOfDoor.Left:
						BossRoomPortal[(int) DOOR_POSITION.LEFT] = bos.gameObject;
						break;
					case Door.DirOfDoor.Right:
						BossRoomPortal[(int) DOOR_POSITION.RIGHT] = bos.gameObject;
						break;
				}
			}
		}
	}

	/// <summary>
	/// Same placement as LoadBossPortal, but it reads Door.DoorDirectionType and writes into
	/// NormalDoorGroup. Slots for directions missing from this level keep their previous value.
	/// </summary>
	protected IEnumerator LoadNormalDoor(string lv)
	{
		m_lastNormalDoorLoader = m_normalDoorLoader;
		m_normalDoorLoader = Addressables.LoadAssetsAsync<GameObject>(
			new[] {m_LabPrefab, m_LabNormalDoor, lv}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return m_normalDoorLoader;
		for (int i = 0; i < m_normalDoorLoader.Result.Count; i++)
		{
			var door = m_normalDoorLoader.Result[i].GetComponent<Door>();

			if (door)
			{
				switch (door.DoorDirectionType)
				{
					case Door.DirOfDoor.Up:
						NormalDoorGroup[(int) DOOR_POSITION.UP] = door.gameObject;
						break;
					case Door.DirOfDoor.Down:
						NormalDoorGroup[(int) DOOR_POSITION.DOWN] = door.gameObject;
						break;
					case Door.DirOfDoor.Left:
						NormalDoorGroup[(int) DOOR_POSITION.LEFT] = door.gameObject;
						break;
					case Door.DirOfDoor.Right:
						NormalDoorGroup[(int) DOOR_POSITION.RIGHT] = door.gameObject;
						break;
				}
			}
		}
	}

	/// <summary>
	/// The explicit values 0–3 are the array indexes used by NormalDoorGroup and BossRoomPortal.
	/// </summary>
	public enum DOOR_POSITION
	{
		UP = 0,
		DOWN = 1,
		LEFT = 2,
		RIGHT = 3
	}

	/*EQUIPMENTS*/
	private IEnumerator LoadEquipment()
	{
		// Loads every equipment prefab once; the result list is cast to List and published as
		// EquipmentPreList.
		var normalRoomLoader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, m_LabEquipment}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return normalRoomLoader;
		EquipmentPreList = (List<GameObject>) normalRoomLoader.Result;
	}

	private IEnumerator LoadUAV()
	{
		var uavLoader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, m_LabUAV}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return uavLoader;
		UAVPreList = (List<GameObject>) uavLoader.Result;
	}

	/*Sprite*/
	private IEnumerator LoadGenIcon()
	{
		// GenIcon is the first sprite returned, so the load is expected to return at least one.
		var genIconLoader = Addressables.LoadAssetsAsync<Sprite>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabSprite, m_LabGenIcon}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return genIconLoader;
		GenIcon = genIconLoader.Result[0];
	}

	private IEnumerator LoadTechIcon()
	{
		// TechIconList is ready only after this completes, and the dungeon readiness check waits
		// on it.
		var techIconLoader = Addressables.LoadAssetsAsync<Sprite>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabSprite, m_LabTechIcon}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return techIconLoader;
		TechIconList = (List<Sprite>) techIconLoader.Result;
	}

	private IEnumerator LoadStyleIcon()
	{
		var styleIconLoader = Addressables.LoadAssetsAsync<Sprite>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabSprite, m_LabStyleIcon}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return styleIconLoader;
		StyleIconList = (List<Sprite>) styleIconLoader.Result;
	}

	private IEnumerator LoadGrayStyleIcon()
	{
		// GrayStyleIconList is not tested by IsDataLoadReadyToEnterDungeon, unlike StyleIconList.
		var styleIconLoader = Addressables.LoadAssetsAsync<Sprite>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabSprite, m_LabGrayStyleIcon}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return styleIconLoader;
		GrayStyleIconList = (List<Sprite>) styleIconLoader.Result;
	}

	private IEnumerator LoadMechaCG()
	{
		var styleIconLoader = Addressables.LoadAssetsAsync<Sprite>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabSprite, m_LabMechaCG}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return styleIconLoader;
		MechaCGList = (List<Sprite>) styleIconLoader.Result;
	}

	/*ENEMY*/
	public IEnumerator LoadEnemy(string levelIndex)
	{
		// Shifts the current handle to m_lastEnemyLoader before replacing it. This class starts
		// this coroutine several times for the same or a new level.
		m_lastEnemyLoader = m_enemyLoader;
		m_enemyLoader = Addressables.LoadAssetsAsync<GameObject>(
			new[] {m_LabPrefab, m_LabEnemy, levelIndex}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return m_enemyLoader;
		EnemyPreList = (List<GameObject>) m_enemyLoader.Result;

		// After publishing EnemyPreList, tells the dungeon generator to refresh its enemy prefabs;
		// the null-conditional call skips this if no generator instance exists yet.
		MMDungeonGenerator.MMDGIns?.LoadEnemyPrefabResources();
	}

	protected IEnumerator LoadGenUnderRoomEnemy()
	{
		genUnderRoomEnemyLoader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, m_LabEnemy, m_LabCommonLevel}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		yield return genUnderRoomEnemyLoader;
		// FixedEnemyPreList also triggers the generator refresh, so the generator may be notified
		// twice, once for each enemy set.
		FixedEnemyPreList = (List<GameObject>) genUnderRoomEnemyLoader.Result;

		MMDungeonGenerator.MMDGIns?.LoadEnemyPrefabResources();
	}

	/*Enemy*/
	protected void LoadEnemyDeadPieces()
	{
		// A single local variable is reused for eight loads. Each Completed lambda reads its own
		// res, so reusing the variable does not mix up the results.
		var loader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, m_LabDeadPieceBioSmall}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		loader.Completed += res =>
		{
			DeadPieceList_BioSmall = (List<GameObject>) res.Result;
		};

		loader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, m_LabDeadPieceBioLarge}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		loader.Completed += res =>
		{
			DeadPieceList_BioLarge = (List<GameObject>) res.Result;
		};

		loader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, m_LabDeadPieceMacLarge}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		loader.Completed += res =>
		{
			DeadPieceList_MacLarge = (List<GameObject>) res.Result;
		};

		loader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, m_LabDeadPieceMacSmall}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);

		loader.Completed += res =>
		{
			DeadPieceList_MacSmall = (List<GameObject>) res.Result;
		};

		// These three effect groups use literal label strings instead of label fields.
		loader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, "DeadGroundEffect_Bio"}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		
		loader.Completed += res =>
		{
			GroundDeadEffect_BioList = (List<GameObject>) res.Result;
		};
		
		loader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, "DeadGroundEffect_Mac"}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		
		loader.Completed += res =>
		{
			GroundDeadEffect_MacList = (List<GameObject>) res.Result;
		};
		
		loader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, "DeadGroundEffect_MacNBio"}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		
		loader.Completed += res =>
		{
			GroundDeadEffect_MacNBioList = (List<GameObject>) res.Result;
		};
		
		

		loader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			new[] {m_LabPrefab, m_LabChinaVerEneyDeadPiece}
				.AsEnumerable(),
			obj => { }, Addressables.MergeMode.Union
		);
		loader.Completed += res =>
		{
			DeadPieceList_ChinaVer = (List<GameObject>) res.Result;
		};
	}

	/// <summary>
	/// Loads by a single key without a merge mode; GenTransportEffect is the first result and is
	/// required by the dungeon readiness check.
	/// </summary>
	protected void LoadEffect()
	{
		var loader = Addressables.LoadAssetsAsync<GameObject>(
			//这个List一旦被Assign，它就再也不变了
			"GenTranEffect",
			obj => { }
		);

		loader.Completed += res =>
		{
			GenTransportEffect = res.Result[0];
		};
	}

	/// <summary>
	/// Loads four portal prefabs by exact address. Each property is set when its own load
	/// completes, in no fixed order.
	/// </summary>
	public void LoadEventRoomPortal()
	{
		var loader_combat_down = Addressables.LoadAssetAsync<GameObject>("URPortal/Combat/URPortal_Combat_Down.prefab");
		loader_combat_down.Completed += res =>
		{
			UnderRoomPortal_Combat_Down = res.Result;
		};

		var loader_combat_up = Addressables.LoadAssetAsync<GameObject>("URPortal/Combat/URPortal_Combat_Up.prefab");
		loader_combat_up.Completed += res =>
		{
			UnderRoomPortal_Combat_Up = res.Result;
		};

		var loader_event_down = Addressables.LoadAssetAsync<GameObject>("URPortal/Event/URPortal_Event_Down.prefab");
		loader_event_down.Completed += res =>
		{
			UnderRoomPortal_Event_Down = res.Result;
		};

		var loader_event_up = Addressables.LoadAssetAsync<GameObject>("URPortal/Event/URPortal_Event_Up.prefab");
		loader_event_up.Completed += res =>
		{
			UnderRoomPortal_Event_Up = res.Result;
		};
	}

	/// <summary>
	/// Chooses the array by door type and the slot by direction. Any type other than NormalDoor
	/// reads BossRoomPortal. A null slot throws when .gameObject is read, and an undefined
	/// direction value reaches the default case and throws.
	/// </summary>
	public static GameObject GetDoor(DOOR_POSITION doorDir, Door.TypeOfDoor doorType)
	{
		switch (doorDir)
		{
			case DOOR_POSITION.UP:
				return doorType == Door.TypeOfDoor.NormalDoor
					? NormalDoorGroup[(int) DOOR_POSITION.UP].gameObject
					: BossRoomPortal[(int) DOOR_POSITION.UP].gameObject;
			case DOOR_POSITION.DOWN:
				return doorType == Door.TypeOfDoor.NormalDoor
					? NormalDoorGroup[(int) DOOR_POSITION.DOWN].gameObject
					: BossRoomPortal[(int) DOOR_POSITION.DOWN].gameObject;
			case DOOR_POSITION.LEFT:
				return doorType == Door.TypeOfDoor.NormalDoor
					? NormalDoorGroup[(int) DOOR_POSITION.LEFT].gameObject
					: BossRoomPortal[(int) DOOR_POSITION.LEFT].gameObject;
			case DOOR_POSITION.RIGHT:
				return doorType == Door.TypeOfDoor.NormalDoor
					? NormalDoorGroup[(int) DOOR_POSITION.RIGHT].gameObject
					: BossRoomPortal[(int) DOOR_POSITION.RIGHT].gameObject;
			default:
				throw new System.Exception("WRONG DOOR TYPE");
		}
	}

	public bool IsDataLoadReadyToMainLevel()
	{
		return false;
	}

	/// <summary>
	/// Returns true only when every listed static field is set. For the door arrays, only slot 0 is
	/// tested. AllLoadComplete polls this each frame to decide when to call its callback.
	/// </summary>
	public bool IsDataLoadReadyToEnterDungeon()
	{
		if (EquipmentPreList != null
		    && UAVPreList != null
		    && GenIcon != null
		    && TechIconList != null
		    && StyleIconList != null
		    && MechaCGList != null
		    && NormalRoomList != null
		    && GenUnderRoomGroup != null
		    && BossRoomList != null
		    && OriginRoomPre != null
		    && EnemyPreList != null
		    && FixedEnemyPreList != null
		    && DeadPieceList_BioSmall != null
		    && DeadPieceList_BioLarge != null
		    && DeadPieceList_MacSmall != null
		    && DeadPieceList_MacLarge != null
		    && NormalDoorGroup[0] != null
		    && BossRoomPortal[0] != null
		    && GenTransportEffect != null
		    && EnhanModuleData != null
		    && EnhanceUIRes != null
		    && PAbIconData != null
		    && MerchantRoomPre != null
		    )
		{
			return true;
		}
		else
		{
			return false;
		}
	}
}

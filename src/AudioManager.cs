/*
 * Runs the game's audio as one persistent singleton that picks background music and sound-effect
 * prefabs, spawns them from pools, and tracks the live instances. Music is spawned from
 * GlobalMusicPool and effects from CurSoundEffectPool, which points at a title-scene pool first
 * and then at the main level's AudioPool after InitAfterEnterMainLevel. Each spawned instance goes
 * into CurPlayingMusicList or CurPlayingSEList so that volume and time-scale changes can reach it.
 * OnCurBGMEnd and OnSEDespawned take finished instances back out. Two dictionaries keyed by prefab
 * let a caller either skip a sound already playing or cut it off and restart it.
 */
using System;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
	public enum ProTypeOfProHit
	{
		GeneralPro,
		Explosion,
		EnergyPro,
		Slash,
		Smash
	}

	public enum HPTypeOfProHit
	{
		HitShield,
		HitStruct
	}

	public enum LOOP_MOVE_SE_TYPE
	{
		NULL,
		WHEEL
	}

	public enum TypeOfListenerPos
	{
		AtPlayerPos,
		AtCameraPos
	}

	public enum TypeOfBGM
	{
		Null,
		Theme,
		BornPlace,
		PreHeat,
		Combat_Normal,
		Combat_Boss,
		Title,
		Boss_Intro,
		Boss_Loop
	}

	public enum TypeOfBGMLinkUp
	{
		Immediately,
		WaitForLoopEnd
	}

	[Serializable]
	public struct DefaultCustomReverbData
	{
		public float DryLv;

		public float Room;

		public float RoomHF;

		public float RoomLF;

		public float ReverbLv;
	}

	/// <summary>
	/// Set in Awake; the static properties and static play methods all read through it, so none of
	/// them may run before Awake.
	/// </summary>
	public static AudioManager AudioMngIns;

	[HideInInspector]
	public bool PlayBGMPermission = true;

	[HideInInspector]
	public bool PlaySEPermission = true;

	[HideInInspector]
	public SpawnPool SEPool_TitleScene;

	[HideInInspector]
	public SpawnPool SEPool_MainLevel;

	[HideInInspector]
	public SpawnPool CurSoundEffectPool;

	[Tooltip("全局唯一的音乐Pool")]
	public SpawnPool GlobalMusicPool;

	[Tooltip("BGM 初始Fade时间")]
	public float BGMFadeTime = 1.2f;

	[Tooltip("AudioListener位置")]
	public Transform ListenerTrans;

	[Tooltip("当前listener定位方式")]
	public TypeOfListenerPos ListenerPosType;

	/// <summary>
	/// Stays false until GetPlayerIns supplies a player transform, so Update never reads a null
	/// m_PlayerTrans in the AtPlayerPos case.
	/// </summary>
	private bool m_CanUpdateListenerPos;

	private Transform m_PlayerTrans;

	[Tooltip("Main Camera")]
	public Transform MainCamTrans;

	/// <summary>
	/// Master multiplier applied on top of the BGM and SE rates when FinalBGMVol and FinalSEVol are
	/// recomputed.
	/// </summary>
	protected float m_GloalVolRate = 1f;

	protected float m_BGMVolRate = 1f;

	protected float m_SEVolRate = 1f;

	/// <summary>
	/// Product of m_SEVolRate and m_GloalVolRate, recomputed in OnSEVolChange and applied to every
	/// effect when it is spawned.
	/// </summary>
	[HideInInspector]
	public float FinalSEVol = 1f;

	[HideInInspector]
	public float FinalBGMVol = 1f;

	/// <summary>
	/// Effects spawned through the static play methods; OnSEDespawned removes them again. Volume
	/// and pitch changes walk this list.
	/// </summary>
	public List<SoundEffectObj> CurPlayingSEList = new List<SoundEffectObj>();

	public List<MusicObj> CurPlayingMusicList = new List<MusicObj>();

	/// <summary>
	/// Main music instance spawned by PlayNextBGM; OnCurBGMEnd clears it when that instance reports
	/// it has ended.
	/// </summary>
	[HideInInspector]
	public MusicObj CurPlayingBGM;

	/// <summary>
	/// Overlay music from PlayBornPlaceSubBGM. It is stopped by StopCurBGM but is never added to
	/// CurPlayingMusicList.
	/// </summary>
	[HideInInspector]
	public MusicObj CurSubBGM;

	/// <summary>
	/// Prefab queued for the next PlayNextBGM call. PlayAssignedBGM and PlayBossRoomBGM fill it in,
	/// and it is left in place after spawning.
	/// </summary>
	[HideInInspector]
	public GameObject NextBGMPreToPlay;

	/// <summary>
	/// Type of the music now playing. PlayAssignedBGM refuses to restart the same type, and
	/// StopCurBGM and RefreshDataOnBackToBornPlace reset it to Null so the same type can be
	/// requested again.
	/// </summary>
	public TypeOfBGM CurBGMType;

	/// <summary>
	/// Copied into CurBGMType only when PlayNextBGM actually spawns the queued prefab.
	/// </summary>
	public TypeOfBGM NextBGMType;

	[Tooltip("出生点基础音乐")]
	public GameObject BGM_BornPlaceBGM;

	[Tooltip("出生点叠加音乐")]
	public GameObject[] BGM_BornPlaceSubBGM;

	[Tooltip("预热A")]
	public GameObject BGM_PreHeatA;

	[Tooltip("预热B")]
	public GameObject BGM_PreHeatB;

	[Tooltip("通常战斗BGM")]
	public GameObject BGM_CombatNormal;

	[Tooltip("")]
	public GameObject[] BGM_LevelGroup;

	[Tooltip("Boss房BGM进入段")]
	public GameObject BGM_Boss_Intro;

	[Tooltip("boss房BGM循环段")]
	public GameObject BGM_Boss_Loop;

	[Tooltip("标题界面BGM")]
	public GameObject BGM_Title;

	[Tooltip("低频通过 filter")]
	public AudioLowPassFilter LFFilter;

	[Tooltip("高频过滤 Filter")]
	public AudioHighPassFilter HFFilter;

	[Tooltip("混响 Filter")]
	public AudioReverbFilter ReverbFilter;

	[Tooltip("默认自定义的一些混响的参数")]
	public DefaultCustomReverbData DefaultReverData;

	[Tooltip("合唱 Filter")]
	public AudioChorusFilter ChorusFilter;

	[Tooltip("破甲音效")]
	public GameObject AudioShieldBreak;

	[Tooltip("传送走的音效")]
	public GameObject SE_TransportAway;

	[Tooltip("传送到达音效")]
	public GameObject SE_TransportArrive;

	[Tooltip("机械台 门关上音效")]
	public GameObject MLabDoorCloseSEPre;

	[Tooltip("机械台 运作音效")]
	public GameObject MLabWorkingSEPre;

	[Tooltip("机械台 门打开音效")]
	public GameObject MLabDoorOpenSEPre;

	[Tooltip("清理完房间时音效")]
	public GameObject ClearRoomSEPre;

	[Tooltip("事件房传送门出现音效")]
	public GameObject SE_EventPortalShow;

	[Tooltip("轮式引擎通用移动音效")]
	public GameObject SE_WheelEngineMove;

	[Tooltip("轮式引擎通用移动音效")]
	public GameObject SE_DecomposeGear;

	[Tooltip("击中音效 通用物理")]
	public GameObject ProHitSFXPre_General;

	[Tooltip("击中音效 爆炸")]
	public GameObject ProHitSFXPre_Exp;

	[Tooltip("击中音效 能量")]
	public GameObject ProHitSFXPre_Energy;

	[Tooltip("击中音效 斩击")]
	public GameObject ProHitSFXPre_Slash;

	[Tooltip("击中音效 钝器")]
	public GameObject ProHitSFXPre_Smash;

	[Tooltip("LootBox打开音效")]
	public GameObject SE_BoxOpen;

	[Tooltip("获取装备音效")]
	public GameObject SE_GetGear;

	[Tooltip("获取芯片音效")]
	public GameObject SE_GetChip;

	[Tooltip("获取货币1音效")]
	public GameObject SE_GetCurrency01;

	[Tooltip("获取货币2音效")]
	public GameObject SE_GetCurrency02;

	[Tooltip("获取货币3音效")]
	public GameObject SE_GetCurrency03;

	[Tooltip("掉落箱回收音效")]
	public GameObject SE_BoxRecycle;

	[Tooltip("蓄力中音效")]
	public GameObject ChargeRise;

	[Tooltip("蓄力完成音效")]
	public GameObject ChargeComplete;

	[SerializeField]
	[Tooltip("武器超热后CD音效_能量型")]
	protected GameObject m_WeaponSuperHeatCDSFX_Energy;

	[SerializeField]
	[Tooltip("武器超热后CD音效_发射器型")]
	protected GameObject m_WeaponSuperHeatCDSFX_Launcher;

	[SerializeField]
	[Tooltip("武器超热后CD音效_近战型")]
	protected GameObject m_WeaponSuperHeatCDSFX_Melee;

	[SerializeField]
	[Tooltip("武器超热后CD音效_投射物型")]
	protected GameObject m_WeaponSuperHeatCDSFX_Projectile;

	[Tooltip("生物类敌人死亡语音")]
	public List<GameObject> BioEnemyDeathVoicePreList;

	[Tooltip("机械类敌人死亡语音")]
	public List<GameObject> MacEnemyDeathVoicePreList;

	[Tooltip("生物类敌人尸体爆炸音效")]
	public List<GameObject> BioEnemyDeathExpSFXPreList;

	[Tooltip("机械类敌人尸体爆炸音效")]
	public List<GameObject> MacEnemyDeathExpSFXPreList;

	[Tooltip("Boss倒地声音")]
	public GameObject BossHitDownSFXPre;

	[Tooltip("声效数据库")]
	[SerializeField]
	protected AudioDatabase m_AudioData;

	[Tooltip("")]
	public GameObject SE_PlayerDead;

	/// <summary>
	/// Last hit sound of each hit category. PlayProHitGeneralSFX silences and stops it before
	/// spawning the next one, so each category plays at most one hit at a time.
	/// </summary>
	protected SoundEffectObj m_SpawnedGeneralHitSE;

	protected SoundEffectObj m_SpawnedExplosionHitSE;

	protected SoundEffectObj m_SpawnedEnergyProHitSE;

	protected SoundEffectObj m_SpawnedSlashHitSE;

	protected SoundEffectObj m_SpawnedSmashHitSE;

	/// <summary>
	/// Static because the super-heat methods are static; the instance's despawn event sets it back
	/// to null.
	/// </summary>
	protected static SoundEffectObj m_CurSuperHeatSFX;

	/// <summary>
	/// Maps a prefab to the live GameObject spawned from it. While an entry exists,
	/// PlaySoundEffectWithoutSameParam refuses that prefab, and OnSEDespawned deletes the entry.
	/// </summary>
	protected Dictionary<GameObject, GameObject> m_NoSameSEDic = new Dictionary<GameObject, GameObject>();

	/// <summary>
	/// Maps a prefab to its latest instance, so PlaySoundEffectWithOverride can stop the old
	/// instance before spawning a new one.
	/// </summary>
	protected Dictionary<GameObject, SoundEffectObj> m_OverrideSEDic = new Dictionary<GameObject, SoundEffectObj>();

	/// <summary>
	/// Setting the master rate recomputes both final volumes and pushes them to all live music and
	/// effects. For example, 0.5 with a BGM rate of 0.8 gives FinalBGMVol 0.4.
	/// </summary>
	public static float GlobalVolRate
	{
		set
		{
			AudioMngIns.m_GloalVolRate = value;
			AudioMngIns.OnBGMVolChange();
			AudioMngIns.OnSEVolChange();
		}
		get
		{
			return AudioMngIns.m_GloalVolRate;
		}
	}

	/// <summary>
	/// Changes only the music side: FinalBGMVol becomes value * master rate, and it is reapplied to
	/// CurPlayingMusicList.
	/// </summary>
	public static float BGMVolRate
	{
		set
		{
			AudioMngIns.m_BGMVolRate = value;
			AudioMngIns.OnBGMVolChange();
		}
		get
		{
			return AudioMngIns.m_BGMVolRate;
		}
	}

	/// <summary>
	/// Changes only the effect side: FinalSEVol becomes value * master rate, and it is reapplied to
	/// CurPlayingSEList.
	/// </summary>
	public static float SEVolRate
	{
		set
		{
			AudioMngIns.m_SEVolRate = value;
			AudioMngIns.OnSEVolChange();
		}
		get
		{
			return AudioMngIns.m_SEVolRate;
		}
	}

	public static AudioDatabase AudioData
	{
		get
		{
			return AudioMngIns.m_AudioData;
		}
	}

	private void Awake()
	{
		AudioMngIns = this;
		// Keeps the manager, and any pool parented under it, alive across scene loads.
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
		CreatePoolForTitleScene();
	}

	/// <summary>
	/// Builds a pool only when the base scene is the title scene, and parents it under this
	/// persistent object at local origin. In any other scene CurSoundEffectPool is left as it was.
	/// </summary>
	public void CreatePoolForTitleScene()
	{
		if (TotalMMManager.TotalMMMng.CurBaseScene == TotalMMManager.GameBaseScene.TitleScene)
		{
			SEPool_TitleScene = PoolManager.Pools.Create("SEPool_TitleScene");
			SEPool_TitleScene.dontReparent = false;
			SEPool_TitleScene.transform.SetParent(base.transform);
			SEPool_TitleScene.transform.localPosition = Vector3.zero;
			CurSoundEffectPool = SEPool_TitleScene;
		}
	}

	/// <summary>
	/// Stops the live effects first, then destroys the pool by name and clears the reference.
	/// </summary>
	public void DestroyPoolForTitleScene()
	{
		StopAllCurSE();
		PoolManager.Pools.Destroy(SEPool_TitleScene.poolName);
		SEPool_TitleScene = null;
	}

	public void StopAllCurSE()
	{
		for (int i = 0; i < CurPlayingSEList.Count; i++)
		{
			CurPlayingSEList[i].StopAndDespawnSFX();
		}
	}

	/// <summary>
	/// Tears down the title pool, then continues only when the base scene is MainLevel. There, if a
	/// MainLevelScene instance exists, effects switch to its AudioPool and the listener's camera
	/// becomes its main camera. Any music still playing then fades out.
	/// </summary>
	public void InitAfterEnterMainLevel()
	{
		DestroyPoolForTitleScene();
		TotalMMManager.GameBaseScene curBaseScene = TotalMMManager.TotalMMMng.CurBaseScene;
		if (TotalMMManager.GameBaseScene.TitleScene == curBaseScene || curBaseScene != TotalMMManager.GameBaseScene.MainLevel)
		{
			return;
		}
		if ((bool)MainLevelScene.Instance)
		{
			SEPool_MainLevel = MainLevelScene.Instance.AudioPool;
			CurSoundEffectPool = SEPool_MainLevel;
			MainCamTrans = MainLevelScene.Instance.MainCamera.transform;
		}
		StopCurBGM(MusicObj.TypeOfMusicStop.FadeGradually);
	}

	/// <summary>
	/// Clearing the type lets a following PlayAssignedBGM(BornPlace) pass the same-type check.
	/// </summary>
	public void RefreshDataOnBackToBornPlace()
	{
		CurBGMType = TypeOfBGM.Null;
	}

	/// <summary>
	/// Moves the listener each frame, but only in MainLevel and only after GetPlayerIns has run.
	/// </summary>
	private void Update()
	{
		TotalMMManager.GameBaseScene curBaseScene = TotalMMManager.TotalMMMng.CurBaseScene;
		if (TotalMMManager.GameBaseScene.TitleScene == curBaseScene || curBaseScene != TotalMMManager.GameBaseScene.MainLevel)
		{
			return;
		}
		if (!m_CanUpdateListenerPos)
		{
			return;
		}
		switch (ListenerPosType)
		{
		case TypeOfListenerPos.AtPlayerPos:
			ListenerTrans.position = m_PlayerTrans.position;
			break;
		case TypeOfListenerPos.AtCameraPos:
			// z is forced to 0 so the listener stays on the gameplay plane instead of sitting at
			// the camera's depth.
			ListenerTrans.position = new Vector3(MainCamTrans.position.x, MainCamTrans.position.y, 0f);
			break;
		}
	}

	protected void UpdateListenerPos(Vector3 pos)
	{
		ListenerTrans.position = pos;
	}

	/// <summary>
	/// Stores the player's transform and enables listener tracking in Update.
	/// </summary>
	public void GetPlayerIns(Player p)
	{
		m_PlayerTrans = p.transform;
		m_CanUpdateListenerPos = true;
	}

	public void ToggleBGMPermission(bool toggle)
	{
		PlayBGMPermission = toggle;
	}

	public void ToggleSEPermission(bool toggle)
	{
		PlaySEPermission = toggle;
	}

	/// <summary>
	/// Resolves a BGM type to a prefab and then starts it. Nothing happens if music is disabled,
	/// the music pool is missing, or this type is already current. Immediately stops the current
	/// track and spawns the new one at once. WaitForLoopEnd only flags the current track, and
	/// spawns directly only when no track is playing.
	/// </summary>
	public void PlayAssignedBGM(TypeOfBGM BGMType, TypeOfBGMLinkUp linkUpType)
	{
		if (!AudioMngIns.PlayBGMPermission || AudioMngIns.GlobalMusicPool == null || CurBGMType == BGMType)
		{
			return;
		}
		NextBGMPreToPlay = null;
		switch (BGMType)
		{
		// Also starts a randomly chosen overlay track at the same time as the base track.
		case TypeOfBGM.BornPlace:
			NextBGMPreToPlay = BGM_BornPlaceBGM;
			PlayBornPlaceSubBGM();
			break;
		case TypeOfBGM.PreHeat:
			// Only level 1 has a pre-heat track. Other levels redirect to Combat_Normal, which
			// returns early if Combat_Normal is already current.
			if (MainLevelScene.Instance.CurLevel == 1)
			{
				NextBGMPreToPlay = BGM_PreHeatA;
			}
			else
			{
				PlayAssignedBGM(TypeOfBGM.Combat_Normal, linkUpType);
				return;
			}
			break;
		case TypeOfBGM.Combat_Normal:
			// Levels 1 to 4 pick BGM_LevelGroup[level - 1]; for example, level 3 picks index 2.
			// Any other level falls back to index 0.
			switch (MainLevelScene.Instance.CurLevel)
			{
			default:
				NextBGMPreToPlay = BGM_LevelGroup[0];
				break;
			case 1:
			case 2:
			case 3:
			case 4:
				NextBGMPreToPlay = BGM_LevelGroup[MainLevelScene.Instance.CurLevel - 1];
				break;
			}
			break;
		case TypeOfBGM.Title:
			NextBGMPreToPlay = BGM_Title;
			break;
		case TypeOfBGM.Boss_Intro:
			NextBGMPreToPlay = BGM_Boss_Intro;
			break;
		case TypeOfBGM.Boss_Loop:
			NextBGMPreToPlay = BGM_Boss_Loop;
			break;
		}
		// Types without a case (Null, Theme, Combat_Boss) leave the prefab null, so the call ends
		// with the current music untouched.
		if (NextBGMPreToPlay == null)
		{
			return;
		}
		NextBGMType = BGMType;
		switch (linkUpType)
		{
		case TypeOfBGMLinkUp.Immediately:
			if ((bool)CurPlayingBGM)
			{
				CurPlayingBGM.StopMusic(MusicObj.TypeOfMusicStop.Immediately);
			}
			PlayNextBGM(isSubBGM: false);
			break;
		case TypeOfBGMLinkUp.WaitForLoopEnd:
			if ((bool)CurPlayingBGM)
			{
				CurPlayingBGM.AddFlagToWaitLoopEnd();
			}
			else
			{
				PlayNextBGM(isSubBGM: false);
			}
			break;
		}
	}

	/// <summary>
	/// Random.Range with integer bounds excludes the upper bound, so a three-element array yields
	/// index 0, 1 or 2. The overlay is flagged to wait for its loop end right after spawning.
	/// </summary>
	public void PlayBornPlaceSubBGM()
	{
		CurSubBGM = AudioMngIns.GlobalMusicPool.Spawn(BGM_BornPlaceSubBGM[UnityEngine.Random.Range(0, BGM_BornPlaceSubBGM.Length)]).GetComponent<MusicObj>();
		CurSubBGM.UpdateVolumeByOriginRate(AudioMngIns.FinalBGMVol);
		CurSubBGM.AddFlagToWaitLoopEnd();
	}

	/// <summary>
	/// With isSubBGM set, it only respawns the overlay, and only when CurLevel is -1. Otherwise it
	/// spawns NextBGMPreToPlay as the main track and registers it for volume and pitch updates.
	/// CurBGMType is committed only at this point.
	/// </summary>
	public void PlayNextBGM(bool isSubBGM)
	{
		if (!AudioMngIns.PlayBGMPermission || AudioMngIns.GlobalMusicPool == null || NextBGMPreToPlay == null)
		{
			return;
		}
		if (isSubBGM)
		{
			if ((bool)MainLevelScene.Instance && MainLevelScene.Instance.CurLevel == -1)
			{
				PlayBornPlaceSubBGM();
			}
			return;
		}
		CurPlayingBGM = AudioMngIns.GlobalMusicPool.Spawn(NextBGMPreToPlay).GetComponent<MusicObj>();
		CurPlayingBGM.UpdateVolumeByOriginRate(AudioMngIns.FinalBGMVol);
		CurPlayingMusicList.Add(CurPlayingBGM);
		CurBGMType = NextBGMType;
	}

	/// <summary>
	/// Stops both the main and overlay tracks with the same stop mode, and marks no type as
	/// current.
	/// </summary>
	public void StopCurBGM(MusicObj.TypeOfMusicStop stopType)
	{
		if ((bool)CurPlayingBGM)
		{
			CurPlayingBGM.StopMusic(stopType);
		}
		if ((bool)CurSubBGM)
		{
			CurSubBGM.StopMusic(stopType);
		}
		CurBGMType = TypeOfBGM.Null;
	}

	/// <summary>
	/// Clears whichever reference matches the finished instance and drops it from the music list.
	/// An overlay was never in that list, so removing it has no effect.
	/// </summary>
	public void OnCurBGMEnd(MusicObj obj)
	{
		if (CurPlayingBGM == obj)
		{
			CurPlayingBGM = null;
		}
		else if (CurSubBGM == obj)
		{
			CurSubBGM = null;
		}
		CurPlayingMusicList.Remove(obj);
	}

	public void SetCurBGMDefaultLFPass()
	{
		if (!(CurPlayingBGM == null))
		{
			CurPlayingBGM.EnterLFPassDefaultly();
		}
	}

	/// <summary>
	/// Same low-pass call as after battle but with a lower first argument (800 against 1500) and a
	/// different second argument (2.6 against 3.6).
	/// </summary>
	public void SetCurBGMLFPass_TotalPeace()
	{
		if (!(CurPlayingBGM == null))
		{
			CurPlayingBGM.SetLowFrequencyFilter(800f, 2.6f);
		}
	}

	public void SetCurBGMLFPass_AfterBattle()
	{
		if (!(CurPlayingBGM == null))
		{
			CurPlayingBGM.SetLowFrequencyFilter(1500f, 3.6f);
		}
	}

	public void RecoverCurBGMToOrigin()
	{
		if (!(CurPlayingBGM == null))
		{
			CurPlayingBGM.ExitLFPassDefaultly();
		}
	}

	/// <summary>
	/// Plays a prefab only if no instance spawned from it by these two overloads is still alive;
	/// otherwise it returns null. The new instance is parented to the current effect pool at world
	/// origin. It is registered in both the effect list and the dictionary until OnSEDespawned
	/// clears it.
	/// </summary>
	public static SoundEffectObj PlaySoundEffectWithoutSameParam(GameObject SEPre)
	{
		if (!AudioMngIns.PlaySEPermission || SEPre == null || AudioMngIns.CurSoundEffectPool == null)
		{
			return null;
		}
		if (AudioMngIns.m_NoSameSEDic.ContainsKey(SEPre))
		{
			return null;
		}
		SoundEffectObj component = AudioMngIns.CurSoundEffectPool.Spawn(SEPre).GetComponent<SoundEffectObj>();
		component.UpdateVolumeByOriginRate(AudioMngIns.FinalSEVol);
		component.transform.parent = AudioMngIns.CurSoundEffectPool.transform;
		component.transform.position = Vector3.zero;
		AudioMngIns.CurPlayingSEList.Add(component);
		AudioMngIns.m_NoSameSEDic.Add(SEPre, component.gameObject);
		return component;
	}

	/// <summary>
	/// Same rule as the overload above, but places the instance at pos.
	/// </summary>
	public static SoundEffectObj PlaySoundEffectWithoutSameParam(GameObject SEPre, Vector3 pos)
	{
		if (!AudioMngIns.PlaySEPermission || SEPre == null || AudioMngIns.CurSoundEffectPool == null)
		{
			return null;
		}
		if (AudioMngIns.m_NoSameSEDic.ContainsKey(SEPre))
		{
			return null;
		}
		SoundEffectObj component = AudioMngIns.CurSoundEffectPool.Spawn(SEPre).GetComponent<SoundEffectObj>();
		component.UpdateVolumeByOriginRate(AudioMngIns.FinalSEVol);
		component.transform.parent = AudioMngIns.CurSoundEffectPool.transform;
		component.transform.position = pos;
		AudioMngIns.CurPlayingSEList.Add(component);
		AudioMngIns.m_NoSameSEDic.Add(SEPre, component.gameObject);
		return component;
	}

	/// <summary>
	/// Always plays the prefab, first stopping the instance it spawned last time, if that instance
	/// still exists. Returns null only when effects are disabled, the prefab is null or there is no
	/// effect pool.
	/// </summary>
	public static SoundEffectObj PlaySoundEffectWithOverride(GameObject SEPre, Vector3 pos)
	{
		if (!AudioMngIns.PlaySEPermission || SEPre == null || AudioMngIns.CurSoundEffectPool == null)
		{
			return null;
		}
		// A stale entry whose object has already been destroyed is removed without a stop call.
		if (AudioMngIns.m_OverrideSEDic.ContainsKey(SEPre))
		{
			if ((bool)AudioMngIns.m_OverrideSEDic[SEPre])
			{
				AudioMngIns.m_OverrideSEDic[SEPre].DireStopAndDespawn();
			}
			AudioMngIns.m_OverrideSEDic.Remove(SEPre);
		}
		SoundEffectObj component = AudioMngIns.CurSoundEffectPool.Spawn(SEPre).GetComponent<SoundEffectObj>();
		component.UpdateVolumeByOriginRate(AudioMngIns.FinalSEVol);
		component.transform.parent = AudioMngIns.CurSoundEffectPool.transform;
		component.transform.position = pos;
		AudioMngIns.CurPlayingSEList.Add(component);
		AudioMngIns.m_OverrideSEDic.Add(SEPre, component);
		return component;
	}

	/// <summary>
	/// Positionless twin of the overload above; the instance is placed at world origin.
	/// </summary>
	public static SoundEffectObj PlaySoundEffectWithOverride(GameObject SEPre)
	{
		if (!AudioMngIns.PlaySEPermission || SEPre == null || AudioMngIns.CurSoundEffectPool == null)
		{
			return null;
		}
		if (AudioMngIns.m_OverrideSEDic.ContainsKey(SEPre))
		{
			if ((bool)AudioMngIns.m_OverrideSEDic[SEPre])
			{
				AudioMngIns.m_OverrideSEDic[SEPre].DireStopAndDespawn();
			}
			AudioMngIns.m_OverrideSEDic.Remove(SEPre);
		}
		SoundEffectObj component = AudioMngIns.CurSoundEffectPool.Spawn(SEPre).GetComponent<SoundEffectObj>();
		component.UpdateVolumeByOriginRate(AudioMngIns.FinalSEVol);
		component.transform.parent = AudioMngIns.CurSoundEffectPool.transform;
		component.transform.position = Vector3.zero;
		AudioMngIns.CurPlayingSEList.Add(component);
		AudioMngIns.m_OverrideSEDic.Add(SEPre, component);
		return component;
	}

	/// <summary>
	/// Picks the prefab for the hit category, mutes and stops that category's previous hit, and
	/// then plays the new one. Returns null outside the Ongoing game state.
	/// </summary>
	public SoundEffectObj PlayProHitGeneralSFX(ProTypeOfProHit proType, Vector3 pos)
	{
		if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
		{
			GameObject sEPre = ProHitSFXPre_General;
			switch (proType)
			{
			case ProTypeOfProHit.GeneralPro:
				if ((bool)m_SpawnedGeneralHitSE)
				{
					m_SpawnedGeneralHitSE.UpdateVolumeByOriginRate(0f);
					m_SpawnedGeneralHitSE.DireStopAndDespawn();
				}
				m_SpawnedGeneralHitSE = PlaySoundEffectWithOverride(sEPre, pos);
				return m_SpawnedGeneralHitSE;
			case ProTypeOfProHit.Explosion:
				sEPre = ProHitSFXPre_Exp;
				if ((bool)m_SpawnedExplosionHitSE)
				{
					m_SpawnedExplosionHitSE.UpdateVolumeByOriginRate(0f);
					m_SpawnedExplosionHitSE.DireStopAndDespawn();
				}
				m_SpawnedExplosionHitSE = PlaySoundEffectWithOverride(sEPre, pos);
				return m_SpawnedExplosionHitSE;
			case ProTypeOfProHit.EnergyPro:
				sEPre = ProHitSFXPre_Energy;
				if ((bool)m_SpawnedEnergyProHitSE)
				{
					m_SpawnedEnergyProHitSE.UpdateVolumeByOriginRate(0f);
					m_SpawnedEnergyProHitSE.DireStopAndDespawn();
				}
				m_SpawnedEnergyProHitSE = PlaySoundEffectWithOverride(sEPre, pos);
				return m_SpawnedEnergyProHitSE;
			case ProTypeOfProHit.Slash:
				sEPre = ProHitSFXPre_Slash;
				if ((bool)m_SpawnedSlashHitSE)
				{
					m_SpawnedSlashHitSE.UpdateVolumeByOriginRate(0f);
					m_SpawnedSlashHitSE.DireStopAndDespawn();
				}
				m_SpawnedSlashHitSE = PlaySoundEffectWithOverride(sEPre, pos);
				return m_SpawnedSlashHitSE;
			case ProTypeOfProHit.Smash:
				sEPre = ProHitSFXPre_Smash;
				if ((bool)m_SpawnedSmashHitSE)
				{
					m_SpawnedSmashHitSE.UpdateVolumeByOriginRate(0f);
					m_SpawnedSmashHitSE.DireStopAndDespawn();
				}
				m_SpawnedSmashHitSE = PlaySoundEffectWithOverride(sEPre, pos);
				return m_SpawnedSmashHitSE;
			}
		}
		return null;
	}

	/// <summary>
	/// The game-state check here, and in the similar methods below, keeps these sounds from playing
	/// outside the Ongoing state.
	/// </summary>
	public SoundEffectObj PlayShieldBreakSE(Vector3 pos)
	{
		if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
		{
			return PlaySoundEffectWithOverride(AudioShieldBreak, pos);
		}
		return null;
	}

	/// <summary>
	/// Transport, lab and boss-down sounds skip the game-state check and rely only on the checks
	/// inside PlaySoundEffectWithOverride.
	/// </summary>
	public SoundEffectObj PlayTransportAwaySE(Vector3 pos)
	{
		return PlaySoundEffectWithOverride(SE_TransportAway, pos);
	}

	public SoundEffectObj PlayTransportArriveSE(Vector3 pos)
	{
		return PlaySoundEffectWithOverride(SE_TransportArrive, pos);
	}

	public SoundEffectObj PlayMLabDoorCloseSE(Vector3 pos)
	{
		return PlaySoundEffectWithOverride(MLabDoorCloseSEPre, pos);
	}

	public SoundEffectObj PlayMLabWorkingSE(Vector3 pos)
	{
		return PlaySoundEffectWithOverride(MLabWorkingSEPre, pos);
	}

	public SoundEffectObj PlayMLabDoorOpenSE(Vector3 pos)
	{
		return PlaySoundEffectWithOverride(MLabDoorOpenSEPre, pos);
	}

	public SoundEffectObj PlayClearRoomSE(Vector3 pos)
	{
		if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
		{
			return PlaySoundEffectWithOverride(ClearRoomSEPre, pos);
		}
		return null;
	}

	public SoundEffectObj PlayEventPortalShowSE(Vector3 pos)
	{
		if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
		{
			return PlaySoundEffectWithOverride(SE_EventPortalShow, pos);
		}
		return null;
	}

	public SoundEffectObj PlayLootBoxOpenSE(Vector3 pos)
	{
		if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
		{
			return PlaySoundEffectWithOverride(SE_BoxOpen, pos);
		}
		return null;
	}

	public SoundEffectObj PlayLootBoxRecycleSE(Vector3 pos)
	{
		if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
		{
			return PlaySoundEffectWithOverride(SE_BoxRecycle, pos);
		}
		return null;
	}

	/// <summary>
	/// Only Equipment and PAb loot have sounds; other loot classes return null.
	/// </summary>
	public SoundEffectObj PlayLootGetSE(LootManager.ClassOfLoot lootType, Vector3 pos)
	{
		if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
		{
			switch (lootType)
			{
			case LootManager.ClassOfLoot.Equipment:
				return PlaySoundEffectWithOverride(SE_GetGear, pos);
			case LootManager.ClassOfLoot.PAb:
				return PlaySoundEffectWithOverride(SE_GetChip, pos);
			}
		}
		return null;
	}

	public static SoundEffectObj PlayerDecomposeGear()
	{
		return PlaySoundEffectWithOverride(AudioMngIns.SE_DecomposeGear);
	}

	/// <summary>
	/// Each of the three currency types maps to its own prefab; any other value returns null.
	/// </summary>
	public SoundEffectObj PlayGetCurrencySE(CurrencyMng.TypeOfCurrency type, Vector3 pos)
	{
		if (MainLevelScene.Instance.GameState == MainLevelScene.GameTotalState.Ongoing)
		{
			switch (type)
			{
			case CurrencyMng.TypeOfCurrency.SyntheticMetal:
				return PlaySoundEffectWithOverride(SE_GetCurrency01, pos);
			case CurrencyMng.TypeOfCurrency.SecrectData:
				return PlaySoundEffectWithOverride(SE_GetCurrency02, pos);
			case CurrencyMng.TypeOfCurrency.HammondEmblem:
				return PlaySoundEffectWithOverride(SE_GetCurrency03, pos);
			}
		}
		return null;
	}

	/// <summary>
	/// Picks a random voice from the list for the enemy's class, with mechanical and hybrid enemies
	/// sharing one list. An empty list leaves the prefab null, so nothing plays. Null-class enemies
	/// return before any play call.
	/// </summary>
	public void PlayEnemyDeathVoice(Enemy theEnemy)
	{
		GameObject gameObject = null;
		switch (theEnemy.EnemyImageClass)
		{
		case Enemy.ImageClassOfEnemy.Biological:
			if (BioEnemyDeathVoicePreList.Count > 0)
			{
				gameObject = BioEnemyDeathVoicePreList[UnityEngine.Random.Range(0, BioEnemyDeathVoicePreList.Count)];
			}
			break;
		case Enemy.ImageClassOfEnemy.Machanical:
		case Enemy.ImageClassOfEnemy.MacAndBio:
			if (MacEnemyDeathVoicePreList.Count > 0)
			{
				gameObject = MacEnemyDeathVoicePreList[UnityEngine.Random.Range(0, MacEnemyDeathVoicePreList.Count)];
			}
			break;
		case Enemy.ImageClassOfEnemy.Null:
			return;
		}
		PlaySoundEffectWithOverride(gameObject, theEnemy.transform.position);
	}

	/// <summary>
	/// Same selection as the death voice, except a Null-class enemy reaches the play call with a
	/// null prefab and so gets no sound.
	/// </summary>
	public void PlayEnemyDeathExpSFX(Enemy theEnemy)
	{
		GameObject gameObject = null;
		switch (theEnemy.EnemyImageClass)
		{
		case Enemy.ImageClassOfEnemy.Biological:
			if (BioEnemyDeathExpSFXPreList.Count > 0)
			{
				gameObject = BioEnemyDeathExpSFXPreList[UnityEngine.Random.Range(0, BioEnemyDeathExpSFXPreList.Count)];
			}
			break;
		case Enemy.ImageClassOfEnemy.Machanical:
		case Enemy.ImageClassOfEnemy.MacAndBio:
			if (MacEnemyDeathExpSFXPreList.Count > 0)
			{
				gameObject = MacEnemyDeathExpSFXPreList[UnityEngine.Random.Range(0, MacEnemyDeathExpSFXPreList.Count)];
			}
			break;
		}
		PlaySoundEffectWithOverride(gameObject, theEnemy.transform.position);
	}

	public SoundEffectObj PlayBossHitDownSFX(Enemy theEnemy)
	{
		return PlaySoundEffectWithOverride(BossHitDownSFXPre, theEnemy.transform.position);
	}

	/// <summary>
	/// Plays the intro at once and flags it to wait for its loop end, then queues the loop prefab
	/// for the next PlayNextBGM call. NextBGMType is Null, so CurBGMType is Null while the boss
	/// music plays.
	/// </summary>
	public void PlayBossRoomBGM()
	{
		NextBGMPreToPlay = BGM_Boss_Intro;
		NextBGMType = TypeOfBGM.Null;
		if ((bool)CurPlayingBGM)
		{
			CurPlayingBGM.StopMusic(MusicObj.TypeOfMusicStop.Immediately);
		}
		PlayNextBGM(isSubBGM: false);
		if ((bool)CurPlayingBGM)
		{
			CurPlayingBGM.AddFlagToWaitLoopEnd();
		}
		NextBGMPreToPlay = BGM_Boss_Loop;
	}

	/// <summary>
	/// Spawned from the music pool and kept out of CurPlayingSEList, so later volume or pitch
	/// changes do not reach it. It does not check PlaySEPermission.
	/// </summary>
	public void PlayPlayerDeadSE()
	{
		SoundEffectObj component = AudioMngIns.GlobalMusicPool.Spawn(SE_PlayerDead).GetComponent<SoundEffectObj>();
		component.UpdateVolumeByOriginRate(AudioMngIns.FinalSEVol);
		component.transform.position = MainLevelScene.PlayerSc.transform.position;
	}

	/// <summary>
	/// Removes the instance from the effect list and, if present, its no-duplicate entry, so that
	/// prefab can play again. The loop breaks right after removing an entry, before the key
	/// enumeration continues.
	/// </summary>
	public static void OnSEDespawned(SoundEffectObj SEObj)
	{
		if (AudioMngIns.CurPlayingSEList.Contains(SEObj))
		{
			AudioMngIns.CurPlayingSEList.Remove(SEObj);
		}
		if (AudioMngIns.m_NoSameSEDic.ContainsValue(SEObj.gameObject))
		{
			foreach (GameObject key in AudioMngIns.m_NoSameSEDic.Keys)
			{
				if (AudioMngIns.m_NoSameSEDic[key] == SEObj.gameObject)
				{
					AudioMngIns.m_NoSameSEDic.Remove(key);
					break;
				}
			}
		}
	}

	public static void StopAllSE()
	{
		MainLevelScene.Instance.AudioPool.DespawnAll();
	}

	/// <summary>
	/// Reapplies FinalBGMVol to each tracked music instance, skipping entries whose objects have
	/// already been destroyed.
	/// </summary>
	private void OnBGMVolChange()
	{
		FinalBGMVol = m_BGMVolRate * m_GloalVolRate;
		int count = CurPlayingMusicList.Count;
		for (int i = 0; i < count; i++)
		{
			if ((bool)CurPlayingMusicList[i])
			{
				CurPlayingMusicList[i].UpdateVolumeByOriginRate(FinalBGMVol);
			}
		}
	}

	private void OnSEVolChange()
	{
		FinalSEVol = m_SEVolRate * m_GloalVolRate;
		int count = CurPlayingSEList.Count;
		for (int i = 0; i < count; i++)
		{
			if ((bool)CurPlayingSEList[i])
			{
				CurPlayingSEList[i].UpdateVolumeByOriginRate(FinalSEVol);
			}
		}
	}

	/// <summary>
	/// Sets pitch to the time scale on every effect, so effects speed up and slow down with game
	/// time. A scale of 0 returns before the music loop, leaving music at its last pitch instead of
	/// freezing it.
	/// </summary>
	public void WhenChangeTimeScale(float scale)
	{
		for (int i = 0; i < CurPlayingSEList.Count; i++)
		{
			if (CurPlayingSEList[i] != null)
			{
				CurPlayingSEList[i].MyAS.pitch = scale;
			}
		}
		if (scale == 0f)
		{
			return;
		}
		for (int j = 0; j < CurPlayingMusicList.Count; j++)
		{
			if (!(CurPlayingMusicList[j] == null))
			{
				CurPlayingMusicList[j].MyAS.pitch = scale;
			}
		}
	}

	/// <summary>
	/// Picks the cooldown sound for the weapon type and restarts it through the override path. The
	/// sound follows the player and starts from the given normalized position. An unknown type logs
	/// an error and plays nothing.
	/// </summary>
	public static void PlayWeaponSuperHeatCDSFX(Weapon.BasicWeapon.TypeOfWeapon _weaponType, float _startNormalizedTime = 0f)
	{
		GameObject sEPre = null;
		switch (_weaponType)
		{
		case Weapon.BasicWeapon.TypeOfWeapon.Energy:
			sEPre = AudioMngIns.m_WeaponSuperHeatCDSFX_Energy;
			break;
		case Weapon.BasicWeapon.TypeOfWeapon.Launcher:
			sEPre = AudioMngIns.m_WeaponSuperHeatCDSFX_Launcher;
			break;
		case Weapon.BasicWeapon.TypeOfWeapon.Melee:
			sEPre = AudioMngIns.m_WeaponSuperHeatCDSFX_Melee;
			break;
		case Weapon.BasicWeapon.TypeOfWeapon.Projector:
			sEPre = AudioMngIns.m_WeaponSuperHeatCDSFX_Projectile;
			break;
		default:
			Debug.LogError("CAUTION : SUPER HEAT CALLER TYPE ERROR");
			return;
		}
		m_CurSuperHeatSFX = PlaySoundEffectWithOverride(sEPre);
		if (m_CurSuperHeatSFX == null)
		{
			return;
		}
		m_CurSuperHeatSFX.StartToFollowTargetObj(MainLevelScene.PlayerSc.gameObject);
		m_CurSuperHeatSFX.ResetPlayStartPoint(_startNormalizedTime);
		// Clears the static reference when this instance despawns, so StopWeaponSuperHeatCDSFX
		// does not act on a recycled pool object.
		m_CurSuperHeatSFX.OnSFXDeSpawned += delegate
		{
			m_CurSuperHeatSFX = null;
		};
	}

	/// <summary>
	/// Does nothing when no cooldown sound is active.
	/// </summary>
	public static void StopWeaponSuperHeatCDSFX()
	{
		if ((bool)m_CurSuperHeatSFX)
		{
			m_CurSuperHeatSFX.StopAndDespawnSFX();
		}
	}
}

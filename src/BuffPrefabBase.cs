/*
 * Keeps one registry of Addressable buff prefabs that survives scene changes, and starts their
 * asynchronous loads as soon as the object wakes. Awake publishes the static Instance, loads the
 * single named references, then calls LoadAllBuff, which indexes the three buff arrays by asset
 * GUID in m_RefDic. The static GetBuffPre overloads read that dictionary through Instance, so
 * Awake must have run first. The player burn prefab is tuned in memory once loaded, and later
 * calls can overwrite its stack limit and duration.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


public class BuffPrefabBase : MonoBehaviour
{
    /// <summary>
    /// Each Awake sets this, so the last instance to wake wins; every static lookup goes through it
    /// and throws a NullReferenceException if no instance has woken yet.
    /// </summary>
    public static BuffPrefabBase Instance;

    [Tooltip("通用的击退行为限制debuff Prefab")]
    public AssetReferenceGameObject HitBackBehavLimBuffPre;
    

    [Tooltip("无敌buff pre")]
    public AssetReferenceGameObject InvincibleBuffPre;
    [Tooltip("忽视强制位移buff pre")]
    public AssetReferenceGameObject IgnoreForceMoveBuffPre;
    [Tooltip("敌人非直接视线接触buff")]
    public AssetReferenceGameObject EnemyRayFailSlowBuff;

    [Header("玩家相关")]
    [Tooltip("非战斗状态的加速buff")]
    public AssetReferenceGameObject OutBattleSpdBuffPre;
    [HideInInspector]
    public Buff m_SpawnedOutBattleSpdBuff;
    [Tooltip("非战斗状态加速buff影响数值")]
    public float OutBattleSpdBuffValue;
    
    [Tooltip("过热降武器转速debuff值")]
    public float OHWRotDebuffValue = 0.35f;
    [Tooltip("过热状态减慢武器转速debuff prefab")]
    public AssetReferenceGameObject WRotSpdDebuffPreInOH;//游戏开始的时候预引用一次

    [Tooltip("过热状态 易伤 比率")]
    public float HurtExtraRateInOH = 0.2f;
    [Tooltip("过热状态 易伤debuff prefab")]
    public AssetReferenceGameObject HurtExtraRateDebuffPreInOH;//游戏开始的时候预引用一次

    [Tooltip("玩家灼烧DotBuff Prefab")]
    public AssetReferenceGameObject PlayerDotPrefab;
    /// <summary>
    /// InitPlayerDotProp copies these four values onto the loaded burn prefab's DurationBuff;
    /// changing them afterwards has no effect until it runs again.
    /// </summary>
    [Tooltip("玩家灼烧Dot单跳原始伤害")]
    public int PlayerFlameDotOriDmg = 10;
    [Tooltip("玩家灼烧Dot原始间隔时间")]
    public float PlayerFlameDotOriBTime = 1.0f;
    [Tooltip("玩家灼烧Dot原始持续时间")]
    public float PlayerFlameDotOriDTime = 4.0f;
    [Tooltip("玩家灼烧Dot原始最大叠加层数")]
    public int PlayerDotOriSupMaxTimes = 3;

    [Header("")]
    [Tooltip("")]
    public AssetReferenceGameObject UnstopableBuff;

    [Tooltip("")]
    public AssetReferenceGameObject InviBuff_OT;

    [Header("")]
    [Tooltip("")]
    public AssetReferenceGameObject Dot_DogFFlameDot;

    [Header("")]
    [Tooltip("")]
    public AssetReferenceGameObject Dot_PlayerFlameDot;

    /// <summary>
    /// LoadAllBuff registers these arrays by GUID and skips a GUID already seen in an earlier array
    /// or element, so each asset is loaded once.
    /// </summary>
    [Tooltip("")]
    public AssetReferenceGameObject[] AllBuff;
    [Tooltip("")]
    public AssetReferenceGameObject[] AllTalentbuff;
    [Tooltip("")]
    public AssetReferenceGameObject[] PlayerStysleBuff;


    /// <summary>
    /// Maps asset GUID to its reference; only the three arrays fill it, so GetBuffPre does not find
    /// the single named references above.
    /// </summary>
    protected Dictionary<string, AssetReferenceGameObject> m_RefDic = new Dictionary<string, AssetReferenceGameObject>();
    /// <summary>
    /// Every completion callback increments this, and Completed fires on failure as well as
    /// success, so it counts finished loads, not successful ones.
    /// </summary>
    protected int m_LoadCount;

    public static AssetReferenceGameObject GetBuffPre(string assetUID)
    {
        if (Instance.m_RefDic.ContainsKey(assetUID))
        {
            var tAssetReferenceGameObject = Instance.m_RefDic[assetUID];

            return tAssetReferenceGameObject;
        }
        else
        {
            Debug.LogError("CAUTION : RETURN NULL BUFF");
        }

        return null;
    }

    /// <summary>
    /// Returns the Buff component of the loaded prefab for the pair's GUID; if the entry exists but
    /// its load has not finished, Asset is null and GetComponent throws.
    /// </summary>
    public static Buff GetBuffPre(LevelEnhancement.BuffTargetPair buffPair)
    {
        if (Instance.m_RefDic.ContainsKey(buffPair.Buff.AssetGUID))
        {
            var tAssetReferenceGameObject = Instance.m_RefDic[buffPair.Buff.AssetGUID];

            var tBuffPre = (tAssetReferenceGameObject.Asset as GameObject).GetComponent<Buff>();
            return tBuffPre;
        }
        else
        {
            Debug.LogError("CAUTION : RETURN NULL BUFF");
        }

        return null;
    }

    protected void LoadAllBuff()
    {
        // Each check avoids starting a second load when the reference already holds a loaded
        // asset.
        if (!UnstopableBuff.Asset)
            UnstopableBuff.LoadAssetAsync();

        if (!InviBuff_OT.Asset)
            InviBuff_OT.LoadAssetAsync();

        if (!Dot_DogFFlameDot.Asset)
            Dot_DogFFlameDot.LoadAssetAsync();

        if (!Dot_PlayerFlameDot.Asset)
            Dot_PlayerFlameDot.LoadAssetAsync();

        for (int i = 0; i < AllBuff.Length; i++)
        {
            if (!m_RefDic.ContainsKey(AllBuff[i].AssetGUID))
            {
                m_RefDic.Add(AllBuff[i].AssetGUID, AllBuff[i]);
                AllBuff[i].LoadAssetAsync().Completed += (res) =>
                {
                    m_LoadCount++;

                };
            }
        }
        for (int i = 0; i < AllTalentbuff.Length; i++)
        {
            if (!m_RefDic.ContainsKey(AllTalentbuff[i].AssetGUID))
            {
                m_RefDic.Add(AllTalentbuff[i].AssetGUID, AllTalentbuff[i]);
                AllTalentbuff[i].LoadAssetAsync().Completed += (res) =>
                {
                    m_LoadCount++;

                };
            }
        }
        for (int i = 0; i < PlayerStysleBuff.Length; i++)
        {
            if (!m_RefDic.ContainsKey(PlayerStysleBuff[i].AssetGUID))
            {
                m_RefDic.Add(PlayerStysleBuff[i].AssetGUID, PlayerStysleBuff[i]);

                PlayerStysleBuff[i].LoadAssetAsync().Completed += (res) =>
                {
                    m_LoadCount++;

                };
            }
        }

    }

    void Awake()
    {
        // Keeps the registry alive across scene loads so Instance stays valid.
        DontDestroyOnLoad(this.gameObject);

        Instance = this;
        if (!HitBackBehavLimBuffPre.Asset)
            HitBackBehavLimBuffPre.LoadAssetAsync();

        if (!InvincibleBuffPre.Asset)
            InvincibleBuffPre.LoadAssetAsync();

        if (!IgnoreForceMoveBuffPre.Asset)
            IgnoreForceMoveBuffPre.LoadAssetAsync();

        if (!EnemyRayFailSlowBuff.Asset)
            EnemyRayFailSlowBuff.LoadAssetAsync();

        if (!OutBattleSpdBuffPre.Asset)
            OutBattleSpdBuffPre.LoadAssetAsync();

        if (!WRotSpdDebuffPreInOH.Asset)
            WRotSpdDebuffPreInOH.LoadAssetAsync();

        if (!HurtExtraRateDebuffPreInOH.Asset)
            HurtExtraRateDebuffPreInOH.LoadAssetAsync();

        // The burn prefab is tuned only in this callback; if its asset is already loaded here, no
        // load starts and Awake does not call InitPlayerDotProp.
        if (!PlayerDotPrefab.Asset)
            PlayerDotPrefab.LoadAssetAsync().Completed += (res) =>
             {
                 InitPlayerDotProp();

             };

        LoadAllBuff();
    }

    /// <summary>
    /// Writes the original damage per hop, interval, duration and stack limit into the shared
    /// prefab asset, so buffs spawned from it afterwards start with these values.
    /// </summary>
    public void InitPlayerDotProp()
    {
        var tTmpInfo = PlayerDotPrefab.Asset as GameObject;
        var tTmpDurationComp = tTmpInfo.GetComponent<DurationBuff>();
        tTmpDurationComp.ValuePerHop = PlayerFlameDotOriDmg;
        tTmpDurationComp.BreakTime = PlayerFlameDotOriBTime;
        tTmpDurationComp.DurationTime = PlayerFlameDotOriDTime;
        tTmpDurationComp.SuperpositionMaxTimes = PlayerDotOriSupMaxTimes;
    }

    /// <param name="maxLayers"> 玩家灼烧最大叠加层数 </param>
    /// <param name="durationTime"> 玩家灼烧最大持续时长 </param>
    public void UpdatePlayerDotPrefabProperty(int maxLayers,float durationTime)
    {
        // Like InitPlayerDotProp, this edits the shared prefab but overwrites only the stack limit
        // and duration; the burn prefab must be loaded, because a null Asset makes GetComponent
        // throw.
        var tTmpInfo = PlayerDotPrefab.Asset as GameObject;
        var tTmpDurationComp = tTmpInfo.GetComponent<DurationBuff>();
        tTmpDurationComp.SuperpositionMaxTimes = maxLayers;
        tTmpDurationComp.DurationTime = durationTime;
    }
}

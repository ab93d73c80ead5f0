/*
 * Spawns, positions and recycles the battle overlay UI: floating damage and currency text, enemy,
 * boss and drone health bars, off-screen position tips, interaction key prompts, timers, progress
 * bars and the player's weapon-aim HUD. Most spawns go through one shared SpawnPool. They convert
 * a world position into the local space of a canvas parent with ConvertWPosToUIScreenLPos,
 * initialise the spawned component and, for long-lived elements, record it in a dictionary or list
 * keyed by its owner. DespawnAllBattleInfoUI can then recycle those records in one pass. Awake
 * publishes the static BIMInstance that the static helpers use. Start, or InitialOutside after a
 * scene reload, must fetch the pool and cameras before any spawn runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using PathologicalGames;
using Pixeye.Unity;

public class BattleInfoShowMng : MonoBehaviour
{
    public static BattleInfoShowMng BIMInstance;
    /// <summary>
    /// Player handed in by InitExtraData; the weapon HUD is initialised against it.
    /// </summary>
    private Player MyPlayer;

    [Tooltip("关联的Canvas")]
    public Canvas MyCanvas;
    [HideInInspector]
    public Camera MainCamera;
    [HideInInspector]
    public CameraController MainCamCtrl;

    [Header("玩家相关")]
    [Tooltip("玩家一些战斗指示UI父节点")]
    public Transform PlayerBInfoParent;

    [Tooltip("玩家武器HUD")]
    public PlayerWeaponBattleHUD WeaponHUD;
    [Tooltip("玩家武器旋转当前指示")]
    public GameObject WeaponRotCurFlag;
    /// <summary>
    /// Every object in this list blocks the weapon-rotation HUD. The HUD opens only while the list
    /// is empty and IfToggleWRotHUDBySetting is true.
    /// </summary>
    public List<GameObject> BanWRotHUDObjList = new List<GameObject>();
    [HideInInspector]
    public bool IfToggleWRotHUDBySetting = true;
    [HideInInspector]
    public bool IfOpenWeaponRotHUD = false;


    //战斗文本显示
    [Header("战斗文本相关")]
    [Tooltip("战斗文本所放的父节点")]
    public Transform BattleTextParent;

    [Tooltip("战斗文本prefab")]
    public GameObject InfoTextPre;
    [Tooltip("战斗文本初始缩放倍数")]
    public float BattleTextScale = 0.02f;
    [HideInInspector]
    public bool IfShowBattleInforBySetting = true; //查看当前的设置是否允许文字显示

    [HideInInspector]
    public Camera MyCam;
    /// <summary>
    /// Pool shared by most spawns here. It is fetched in Start and InitialOutside, so spawning
    /// before either runs has no pool to use.
    /// </summary>
    protected SpawnPool UIPool;

    [Foldout("敌人信息相关", true)]
    [Header("敌人血条相关")]
    [Tooltip("敌人血条所放的父节点")]
    public Transform EnemyHPBarParent;
    [Tooltip("敌人普通血条Prefab")]
    public GameObject EnemyHPBarPre;
    [Tooltip("Boss状态条 Pre")]
    public GameObject BossStateBarPre;
    [Tooltip("敌人血条初始缩放倍数(头顶血条)")]
    public float EnemyHPBarScale = 0.02f;
    [HideInInspector]
    public Dictionary<Enemy, BehavAvaHPBar> EnemyHpBarDict = new Dictionary<Enemy, BehavAvaHPBar>();

    [Tooltip("")]
    public BOSS_HP_BAR_TYPE BossHPBarType;
    [Tooltip("")]
    public BossIndieHPBar HorBossHPBar;
    [Tooltip("")]
    public BossIndieHPBar VerBossHPBar;

    [Header("敌人位置提示相关")]
    [Tooltip("")]
    public Transform EnemyPosTipParent;
    [Foldout("敌人信息相关", false)]
    [Tooltip("")]
    public GameObject EnemyPosTipPre;
    /// <summary>
    /// Read through EnemyPosTipEnable and switched by the static SOEnemyPosTip and SOffEnemyPosTip.
    /// Start seeds it from the saved settings.
    /// </summary>
    protected bool m_EnemyPosTipEnable = false;
    [HideInInspector]
    public Dictionary<Enemy, EnemyPosTip> EnemyPosTipDict = new Dictionary<Enemy, EnemyPosTip>();
    public bool EnemyPosTipEnable { get { return m_EnemyPosTipEnable; } }


    [Foldout("无人机信息相关", true)]
    [Header("Am血条相关")]
    [Tooltip("")]
    public Transform AmHpBarParent;
    [Tooltip("")]
    public GameObject AmHpBarPre;
    [HideInInspector]
    public bool IfToggleAmHpBarBySys = true;
    [Tooltip("Am血条初始缩放倍数(头顶血条)")]
    public float AmHpBarScale = 0.02f;
    [Foldout("无人机信息相关", false)]
    [HideInInspector]
    public Dictionary<Automata, BehavAvaHPBar> AmHpBarDict = new Dictionary<Automata, BehavAvaHPBar>();


    [Header("通用位置提示相关")]
    [Tooltip("")]
    public Transform GenPosTipParent;
    [Tooltip("")]
    public List<GameObject> GenPosTipPreList = new List<GameObject>();
    [HideInInspector]
    public Dictionary<GameObject, GenPosTip> GenPosTipDict = new Dictionary<GameObject, GenPosTip>();

    [Header("货币浮动信息相关")]
    [Tooltip("")]
    public Transform CurrencyInfoParent;

    [Tooltip("货币浮动信息的预制体")]
    public GameObject CurrencyInfoPre;

    [Foldout("房间计时器UI相关", false)]
    [Tooltip("")]
    public GameObject TimerPre;
    [Foldout("房间计时器UI相关", false)]
    [Tooltip("")]
    public Transform TimerParent;
    [HideInInspector]
    public float MaxTimeCount;

    [Foldout("房间进度条UI相关", false)]
    [Tooltip("")]
    public GameObject GeneralProcessBarPre;
    [Foldout("房间进度条UI相关", false)]
    [Tooltip("")]
    public List<Transform> URProcessBarPosList = new List<Transform>();

    [Tooltip("")]
    public Transform UICenter;
    /// <summary>
    /// Every progress bar spawned by ShowProcessBar is tracked here, even after it has been hidden.
    /// DespawnAllProcessBar therefore filters entries with IsSpawned before despawning.
    /// </summary>
    protected List<Transform> m_SpanwedPorcessBar = new List<Transform>();
    /// <summary>
    /// Interaction key tips, kept so UpdateAllExistInterTip can refresh their sprites when the
    /// input scheme changes.
    /// </summary>
    protected List<RectTransform> m_SpawnedInterTip = new List<RectTransform>();
    protected List<TimerUI> m_SpawnedTimer = new List<TimerUI>();

    public enum BOSS_HP_BAR_TYPE 
    {
        HOR,
        VERT,
    }

    public enum TypeOfDmgInfo
    {
        NormalDamage,
        CriticDamage,
        NormalHeal,
        String
    }

    /// <summary>
    /// Must run before any static helper (SOEnemyPosTip, SOffEnemyPosTip), because those write
    /// through BIMInstance.
    /// </summary>
    private void Awake()
    {
        BIMInstance = this;
        EnemyHpBarDict.Clear();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Depends on UIManager.UIMInstance and MainLevelScene.Instance already existing when this
        // Start runs.
        UIPool = UIManager.UIMInstance.UIPool;

        MainCamera = MainLevelScene.Instance.MainCamera.GetComponent<Camera>();
        MainCamCtrl = MainLevelScene.Instance.MainCamControl;
        // The weapon HUD starts hidden. Only ToggleWeaponRotHUDByGo turns it on.
        WeaponHUD.gameObject.SetActive(false);

        if (HorBossHPBar)
        {
            HorBossHPBar.InactiveSelf();
        }

        if (VerBossHPBar)
        {
            VerBossHPBar.InactiveSelf();
        }

        // With no settings record read yet, position tips default to enabled.
        if (SettingRecordMng.GameSettingMngIns.CurReadGSettingData == null)
        {
            m_EnemyPosTipEnable = true;
        }
        else
        {
            m_EnemyPosTipEnable = SettingRecordMng.GameSettingMngIns.CurReadGSettingData.IfShowEnemyPos;
        }

        // Lets interaction tips swap their key sprite when the input sub-type changes.
        InputManager.Ins.OnSubTypeChange += UpdateAllExistInterTip;
    }

    public void InitExtraData(Player p)
    {
        MyPlayer = p;
        WeaponHUD.InitWeaponHUD(MyPlayer);
    }

    /// <summary>
    /// Recycles enemy bars, enemy and general position tips, progress bars and timers. Drone bars
    /// and interaction key tips are not part of this pass.
    /// </summary>
    public void DespawnAllBattleInfoUI()
    {
        DespawnAllEnemyHPBar();
        DespawnAllEnemyPosTip();
        DespawnAllGenPosTip();
        DespawnAllProcessBar();
        DespawnAllSpawnedTimer();
    }

    /// <summary>
    /// Clears the dictionary only after the loop, because removing entries inside a foreach over
    /// Keys would throw. Each enemy's MyHPBar is nulled so it no longer points at a pooled
    /// instance.
    /// </summary>
    public void DespawnAllEnemyHPBar()
    {
        foreach(var enemy in EnemyHpBarDict.Keys)
        {
            UIPool.Despawn(EnemyHpBarDict[enemy].transform);
            enemy.MyHPBar = null;
        }
        EnemyHpBarDict.Clear();
    }

    //--------------------------------------------重构（场景重载时调用）--------------------------------------
    public void InitialOutside()
    {
        UIPool = UIManager.UIMInstance.UIPool;
        MainCamera = MainLevelScene.Instance.MainCamera.GetComponent<Camera>();
        MainCamCtrl = MainLevelScene.Instance.MainCamControl;
    }

    /// <summary>
    /// Maps a world point into the parent's local space and flattens z so the element lies on the
    /// canvas plane. Example: a parent at world (10,5,0) with unit scale and no rotation maps
    /// (12,8,3) to local (2,3,3), returned as (2,3,0).
    /// </summary>
    public Vector3 ConvertWPosToUIScreenLPos(Transform targetParentTrans, Vector3 pos)
    {
        Vector3 temp = targetParentTrans.worldToLocalMatrix.MultiplyPoint(pos);
        temp = new Vector3(temp.x, temp.y, 0);
        return temp;
    }

    /// <summary>
    /// Each false call adds one entry, even for an object already listed. Each true call removes
    /// only one occurrence, so the calls for a given object must pair up before the HUD can reopen.
    /// Whenever the HUD opens, its angle is snapped to the player's current aim first.
    /// </summary>
    public void ToggleWeaponRotHUDByGo(bool toggle, GameObject go)
    {
        if (toggle)
        {
            if (BanWRotHUDObjList.Contains(go))
            {
                BanWRotHUDObjList.Remove(go);
            }
        }
        else
        {
            BanWRotHUDObjList.Add(go);
        }

        if (IfToggleWRotHUDBySetting && BanWRotHUDObjList.Count == 0)
        {
            IfOpenWeaponRotHUD = true;
            CorrectWRotHUDAngle();
        }
        else
        {
            IfOpenWeaponRotHUD = false;
        }
        WeaponHUD.gameObject.SetActive(IfOpenWeaponRotHUD);
    }

    /// <summary>
    /// Places the HUD over the target and rotates it to the aim direction. The current-rotation
    /// flag takes the given weapon rotation in world space.
    /// </summary>
    public void UpdateWeaponRotHUDPos(Vector3 targetPos, Vector3 actionAimVec, Quaternion weaponRot)
    {
        if (!IfOpenWeaponRotHUD)
        {
            return;
        }
        WeaponHUD.transform.localPosition = ConvertWPosToUIScreenLPos(this.PlayerBInfoParent, targetPos);
        WeaponHUD.transform.localRotation = UpdateAngleOfWRotHUD(actionAimVec);
        WeaponRotCurFlag.transform.rotation = weaponRot;
    }

    /// <summary>
    /// Same as the overload above, but with no weapon rotation the flag simply copies the HUD's own
    /// world rotation.
    /// </summary>
    public void UpdateWeaponRotHUDPos(Vector3 targetPos, Vector3 actionAimVec)
    {
        if (!IfOpenWeaponRotHUD)
        {
            return;
        }
        WeaponHUD.transform.localPosition = ConvertWPosToUIScreenLPos(this.PlayerBInfoParent, targetPos);
        WeaponHUD.transform.localRotation = UpdateAngleOfWRotHUD(actionAimVec);
        WeaponRotCurFlag.transform.rotation = WeaponHUD.transform.rotation;
    }

    /// <summary>
    /// Vector3.Angle is unsigned (0 to 180), so the sign comes from whether the aim points above
    /// the x axis. Example: aim (0,-1,0) gives 90 and dot -1, so -90 about z. Aim (-1,0,0) gives
    /// 180 with dot 0, so -180, which is the same orientation as 180.
    /// </summary>
    private Quaternion UpdateAngleOfWRotHUD(Vector3 AimVec)
    {
        float weaponAngle = Vector3.Angle(AimVec, Vector3.right);
        if (Vector3.Dot(AimVec, Vector3.up) > 0)
        {
            weaponAngle *= 1;
        }
        else
        {
            weaponAngle *= -1;
        }
        return Quaternion.Euler(new Vector3(0, 0, weaponAngle));
    }

    /// <summary>
    /// Called when the HUD reopens, so it shows the player's current aim and not the rotation it
    /// had when hidden.
    /// </summary>
    private void CorrectWRotHUDAngle()
    {
        if (MainLevelScene.PlayerSc == null)
        {
            return;
        }

        WeaponHUD.transform.localRotation = UpdateAngleOfWRotHUD(MainLevelScene.PlayerSc.AimTargetDir);
    }

    /// <summary>
    /// Integer form for damage and heal numbers. The text is spawned under BattleTextParent and
    /// given its canvas-local start position and type through StartLife. Returns without spawning
    /// when the canvas or parent is missing or the setting hides battle text.
    /// </summary>
    public void ShowBattleInfoText(TypeOfDmgInfo infoType, int value, Vector3 sourceWorldPos, bool withRandomOffset)
    {
        if (MyCanvas == null || BattleTextParent == null || !IfShowBattleInforBySetting)
        {
            return;
        }

        Transform temp = UIPool.Spawn(InfoTextPre);
        temp.SetParent(BattleTextParent);

        //如果有随机偏移量
        Vector3 offSet = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0, 0.5f), 0);
        Vector3 finalTargetPos = ConvertWPosToUIScreenLPos(BattleTextParent, sourceWorldPos);

        BattleInfoText theBIT = temp.GetComponent<BattleInfoText>();
        theBIT.InitBattleInfoUI(BattleTextScale);
        theBIT.StartLife(finalTargetPos, infoType, value);
    }

    /// <summary>
    /// String form of the overload above. setScale is passed through to the text's StartLife.
    /// </summary>
    public void ShowBattleInfoText(TypeOfDmgInfo infoType, string str, Vector3 sourceWorldPos, bool withRandomOffset, bool setScale)
    {
        if (MyCanvas == null || BattleTextParent == null || !IfShowBattleInforBySetting)
        {
            return;
        }

        Transform temp = UIPool.Spawn(InfoTextPre);
        temp.SetParent(BattleTextParent);

        //如果有随机偏移量
        Vector3 offSet = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(0, 0.5f), 0);
        Vector3 finalTargetPos = ConvertWPosToUIScreenLPos(BattleTextParent, sourceWorldPos);

        BattleInfoText theBIT = temp.GetComponent<BattleInfoText>();
        theBIT.InitBattleInfoUI(BattleTextScale);
        theBIT.StartLife(finalTargetPos, infoType, str, setScale);
    }

    //敌人血条
    public void SpawnEnemyHPBar(Enemy targetEnemy)
    {
        if (MyCanvas == null || EnemyHPBarParent == null || targetEnemy.HPBarPos == null)
        {
            return;
        }

        switch (TotalMMManager.TotalMMMng.EnemyHPBarDisplayType)
        {
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_OFF:
                return;
            default:
                Transform temp = UIPool.Spawn(EnemyHPBarPre);
                temp.SetParent(EnemyHPBarParent);

                Vector3 finalTargetPos = ConvertWPosToUIScreenLPos(EnemyHPBarParent, targetEnemy.HPBarPos.position);
                temp.localPosition = finalTargetPos;

                var behav = temp.GetComponent<BehavAvaHPBar>();
                behav.InitBattleInfoUI(this.EnemyHPBarScale);
                behav.InitBehavAvaHPBar(targetEnemy);

                // The guard keeps Add from throwing for a repeated enemy; the stored entry then
                // stays the first bar registered.
                if (EnemyHpBarDict.ContainsKey(targetEnemy) == false)
                {
                    EnemyHpBarDict.Add(targetEnemy, behav);
                }
                break;
        }
    }

    //重载房间时重新生成敌人血条
    public static void RespawnEnemyHPBar()
    {
        if(MainLevelScene.PlayerSc == null)
        {
            return;
        }
        if (MainLevelScene.PlayerSc.RelativeDungRoom == null)
        {
            return;
        }
        if(MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList.Count > 0)
        {
            var tempEnemySc = MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList;
            int theCount = tempEnemySc.Count;
            for(int i = 0; i < theCount; i++)
            {
                tempEnemySc[i].InitMyHpBar();
            }
        }
    }

    /// <summary>
    /// Despawns through the enemy's own MyHPBar reference, not the dictionary value, so that
    /// reference must be set while the enemy is registered.
    /// </summary>
    public void DespawnEnemyHpBar(Enemy targetEnemy)
    {
        if (EnemyHpBarDict.ContainsKey(targetEnemy) == false)
        {
            return;
        }
        else
        {
            UIPool.Despawn(targetEnemy.MyHPBar.transform);
            targetEnemy.MyHPBar = null;
            EnemyHpBarDict.Remove(targetEnemy);
        }
    }

    //更改敌人血条显示状态
    public void OnChangeHPBarDisplayType(TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE newType)
    {
        if (!MainLevelScene.PlayerSc || !MainLevelScene.PlayerSc.RelativeDungRoom)
        {
            return;
        }

        TotalMMManager.TotalMMMng.LastHPDisplayType = TotalMMManager.TotalMMMng.EnemyHPBarDisplayType;
        TotalMMManager.TotalMMMng.EnemyHPBarDisplayType = newType;
        // The new type is already stored here, so any SpawnEnemyHPBar call made during the respawn
        // sees it instead of ALWAYS_TURN_OFF.
        if (TotalMMManager.TotalMMMng.LastHPDisplayType == TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_OFF)
        {
            RespawnEnemyHPBar();
        }

        switch (newType)
        {
            // Turning bars off hides the existing bars with DirectToggle but leaves them spawned
            // and registered.
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_OFF:
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.FAD:
                for (int i = 0; i < MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList.Count; i++)
                {
                    if (MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].IfHasMyHPBar && MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].MyHPBar)
                    {
                        MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].MyHPBar.DirectToggle(false);
                    }
                }
                break;

            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ALWAYS_TURN_ON:
                for (int i = 0; i < MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList.Count; i++)
                {
                    if (MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].IfHasMyHPBar && MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].MyHPBar)
                    {
                        MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].MyHPBar.DirectToggle(true);
                    }
                }
                break;

            // A bar shows only for a health rate other than exactly 1 or 0. Example: 0.4 shows the
            // bar, while a full 1 or an empty 0 hides it. Enemies without a bar are skipped.
            case TotalMMManager.ENEMY_HP_BAR_DISPLAY_TYPE.ONLY_NOT_FULL:
                for (int i = 0; i < MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList.Count; i++)
                {
                    if (!MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].MyHPBar)
                    {
                        continue;
                    }
                    if (MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].EntireHPRate != 1 && MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].EntireHPRate != 0)
                    {
                        MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].MyHPBar.DirectToggle(true);
                    }
                    else
                    {
                        MainLevelScene.PlayerSc.RelativeDungRoom.CurRoomAliveEnemyList[i].MyHPBar.DirectToggle(false);
                    }
                }
                break;

        }
    }

    //Boss状态条
    public void SpawnBossHPBar(BasicBoss boss, BOSS_HP_BAR_TYPE barType)
    {
        if (boss == null || MyCanvas == null || EnemyHPBarParent == null || boss.HPBarPos == null)
        {
            return;
        }

        Transform temp = UIPool.Spawn(BossStateBarPre);
        temp.SetParent(EnemyHPBarParent);

        Vector3 finalTargetPos = ConvertWPosToUIScreenLPos(EnemyHPBarParent, boss.HPBarPos.position);
        temp.localPosition = finalTargetPos;

        BossStateBar behav = temp.GetComponent<BossStateBar>();
        behav.InitBattleInfoUI(this.EnemyHPBarScale);
        behav.SetOriType(barType);
        behav.InitBehavAvaHPBar(boss);

        if (EnemyHpBarDict.ContainsKey(boss) == false)
        {
            EnemyHpBarDict.Add(boss, behav);
        }

        // Besides the head bar, the matching screen-fixed bar is activated for this boss. The
        // other orientation is left as it is.
        switch (barType)
        {
            case BOSS_HP_BAR_TYPE.HOR:
                if (HorBossHPBar)
                {
                    HorBossHPBar.ActiveSelf(boss);
                }

                break;

            case BOSS_HP_BAR_TYPE.VERT:
                if (VerBossHPBar)
                {
                    VerBossHPBar.ActiveSelf(boss);
                }
                break;
        }
    }

    /// <summary>
    /// Hides both screen-fixed bars whichever boss is passed. The boss's head bar in EnemyHpBarDict
    /// stays until despawned separately.
    /// </summary>
    public void HideBossHPBar(BasicBoss boss)
    {
        if (HorBossHPBar)
        {
            HorBossHPBar.InactiveSelf();
        }

        if (VerBossHPBar)
        {
            VerBossHPBar.InactiveSelf();
        }
    }

    //无人机相关
    public void SpawnAmHpBar(Automata am)
    {
        if (MyCanvas == null || AmHpBarParent == null || this.IfToggleAmHpBarBySys == false || am.HPBarPos == null)
        {
            return;
        }

        Transform temp = UIPool.Spawn(AmHpBarPre);
        temp.SetParent(AmHpBarParent);

        Vector3 finalTargetPos = ConvertWPosToUIScreenLPos(AmHpBarParent, am.HPBarPos.position);
        temp.localPosition = finalTargetPos;

        var behav = temp.GetComponent<BehavAvaHPBar>();
        behav.InitBattleInfoUI(this.AmHpBarScale);
        behav.InitBehavAvaHPBar(am);

        if (AmHpBarDict.ContainsKey(am) == false)
        {
            AmHpBarDict.Add(am, behav);
        }
    }

    /// <summary>
    /// Rebuilds bars for every drone in the player's EntityAmList through each drone's InitMyHpBar.
    /// </summary>
    public static void RespawnAmHPBar()
    {
        if (MainLevelScene.PlayerSc == null)
        {
            return;
        }
        if (MainLevelScene.PlayerSc.EntityAmList.Count > 0)
        {
            var tempAmSc = MainLevelScene.PlayerSc.EntityAmList;
            int theCount = tempAmSc.Count;
            for (int i = 0; i < theCount; i++)
            {
                tempAmSc[i].InitMyHpBar();
            }
        }
    }

    /// <summary>
    /// Like DespawnEnemyHpBar, this relies on the drone's MyHPBar being set while it is registered.
    /// </summary>
    public void DespawnAmHpBar(Automata am)
    {
        if (AmHpBarDict.ContainsKey(am) == false)
        {
            return;
        }
        else
        {
            UIPool.Despawn(am.MyHPBar.transform);
            am.MyHPBar = null;
            AmHpBarDict.Remove(am);
        }
    }

    /// <summary>
    /// One tip per enemy; a repeat call returns before spawning. The tip is placed one unit back
    /// from the direction point along its own direction. Example: a direction point of (300,0,0)
    /// normalises to (1,0,0), giving a local position of (299,0,0). m_EnemyPosTipEnable is not read
    /// here.
    /// </summary>
    public void SpawnEnemyPosTip(Enemy theEnemy)
    {
        if (MainCamCtrl == null || EnemyPosTipParent == null)
        {
            return;
        }

        if (EnemyPosTipDict.ContainsKey(theEnemy))
        {
            return;
        }

        Vector3 theTowardPos = MainCamCtrl.GetPosFromEnemyToward(theEnemy.transform.position);
        Transform temp = UIPool.Spawn(IconManager.GetIconPre(IconManager.GenPosMark.EnemyPosMarkUI));
        EnemyPosTip theEPT = temp.GetComponent<EnemyPosTip>();
        temp.SetParent(EnemyPosTipParent);
        theEPT.InitBattleInfoUI(1);
        theEPT.InitEnemyPosTip(theEnemy);

        EnemyPosTipDict.Add(theEnemy, theEPT);

        Vector3 targetPos = theTowardPos.normalized;
        temp.localPosition = theTowardPos - targetPos;
    }

    public void DespawnEnemyPosTip(Enemy theEnemy)
    {
        if (!EnemyPosTipDict.ContainsKey(theEnemy))
        {
            return;
        }

        // The dictionary entry is removed only when the enemy still holds MyPosTip. Without it,
        // the entry stays registered.
        if (theEnemy.MyPosTip)
        {
            UIPool.Despawn(theEnemy.MyPosTip.transform);
            theEnemy.MyPosTip = null;
            EnemyPosTipDict.Remove(theEnemy);
        }
    }

    /// <summary>
    /// Despawns through the dictionary values, so each tip is recycled even if an enemy's MyPosTip
    /// was already cleared. The dictionary is cleared after the loop.
    /// </summary>
    public void DespawnAllEnemyPosTip()
    {
        foreach(var enemyPair in EnemyPosTipDict)
        {
            this.UIPool.Despawn(enemyPair.Value.transform);
            enemyPair.Key.MyPosTip = null;
        }
        EnemyPosTipDict.Clear();
    }

    /// <summary>
    /// Works on the static instance, so Awake must already have run.
    /// </summary>
    public static void SOEnemyPosTip()
    {
        BIMInstance.m_EnemyPosTipEnable = true;
    }

    public static void SOffEnemyPosTip()
    {
        BIMInstance.m_EnemyPosTipEnable = false;
    }

    /// <summary>
    /// Uses the first prefab in GenPosTipPreList, so that list must not be empty.
    /// </summary>
    public GameObject SpawnGenPosTip(GameObject sourceObj)
    {
        return SpawnGenPosTip(sourceObj, GenPosTipPreList[0]);
    }

    /// <summary>
    /// Returns null, spawning nothing, when the camera controller or parent is missing or sourceObj
    /// already has a tip. Placement matches SpawnEnemyPosTip: one unit back from the direction
    /// point.
    /// </summary>
    public GameObject SpawnGenPosTip(GameObject sourceObj, GameObject tipObj)
    {
        if (MainCamCtrl != null && GenPosTipParent != null)
        {
            if (!GenPosTipDict.ContainsKey(sourceObj))
            {
                Vector3 theTowardPos = MainCamCtrl.GetPosFromEnemyToward(sourceObj.transform.position);
                Transform temp = UIPool.Spawn(tipObj);
                GenPosTip theEPT = temp.GetComponent<GenPosTip>();
                temp.SetParent(GenPosTipParent);
                theEPT.InitBattleInfoUI(1);
                theEPT.InitGenPosTip(sourceObj);

                GenPosTipDict.Add(sourceObj, theEPT);

                Vector3 targetPos = theTowardPos.normalized;
                temp.localPosition = theTowardPos - targetPos;
                return theEPT.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// The tip is looked up by its source object, so the same key given to SpawnGenPosTip must be
    /// passed here.
    /// </summary>
    public void DespawnGenPosTip(GameObject sourceObj)
    {
        if(GenPosTipDict.ContainsKey(sourceObj))
        {
            UIPool.Despawn(GenPosTipDict[sourceObj].transform);
            GenPosTipDict.Remove(sourceObj);
        }
    }

    protected void DespawnAllGenPosTip()
    {
        foreach(var tip in GenPosTipDict.Keys)
        {
            UIPool.Despawn(GenPosTipDict[tip].transform);
        }
        GenPosTipDict.Clear();
    }

    /// <summary>
    /// Currency tips reuse BattleTextScale as their starting scale. Their position is set here, and
    /// only the currency type and amount go to StartLife.
    /// </summary>
    public void SpawnCurrencyChangeInfo(CurrencyMng.TypeOfCurrency type, int value, Vector3 sourceWorldPos)
    {
        if (MyCanvas == null || CurrencyInfoParent == null)
        {
            return;
        }

        var temp = UIPool.Spawn(CurrencyInfoPre);
        temp.SetParent(CurrencyInfoParent);

        Vector3 finalTargetPos = ConvertWPosToUIScreenLPos(CurrencyInfoParent, sourceWorldPos);
        temp.localPosition = finalTargetPos;

        CurrencyInfoTip theInfoUI = temp.GetComponent<CurrencyInfoTip>();
        theInfoUI.InitBattleInfoUI(BattleTextScale);
        theInfoUI.StartLife(type, value);
    }

    /// <summary>
    /// Spawned from MainLevelScene.Instance.UIPool directly under UICenter. The sprite comes from
    /// IconManager for the current input scheme, and the tip is tracked for later sprite refreshes.
    /// </summary>
    public RectTransform SpawnInteractionKeyTip(Vector3 worldPos)
    {
        RectTransform tempRect = MainLevelScene.Instance.UIPool.Spawn(IconManager.IconIns.InterKeyObj, UICenter).GetComponent<RectTransform>();

        tempRect.GetComponent<Image>().sprite = IconManager.GetKeySpirte(IconManager.TypeOfKeyTip.InteractTip);
        tempRect.localPosition = ConvertWPosToUIScreenLPos(UICenter, worldPos);

        m_SpawnedInterTip.Add(tempRect);

        return tempRect;
    }

    /// <summary>
    /// Returns the tip to the scene pool it came from and stops tracking it. Removal happens only
    /// if it is still listed.
    /// </summary>
    public void RecyleKeyTip(RectTransform tipObj)
    {
        MainLevelScene.Instance.UIPool.Despawn(tipObj);
        if (m_SpawnedInterTip.Contains(tipObj))
        {
            m_SpawnedInterTip.Remove(tipObj);
        }
    }

    /// <summary>
    /// Only active tips get the new sprite. Inactive ones keep their old sprite until respawned
    /// through SpawnInteractionKeyTip.
    /// </summary>
    protected void UpdateAllExistInterTip()
    {
        for(int i = 0; i < m_SpawnedInterTip.Count; i++)
        {
            if (m_SpawnedInterTip[i].gameObject.activeInHierarchy)
            {
                m_SpawnedInterTip[i].GetComponent<Image>().sprite = IconManager.GetKeySpirte(IconManager.TypeOfKeyTip.InteractTip);
            }
        }
    }

    /// <summary>
    /// Uses the default TimerPre. This and the next overload centre the timer on the given parent.
    /// </summary>
    public TimerUI ShowTimer(Transform parentPos, float maxTime, bool autoHideWhenFinish)
    {
        return ShowTimer(parentPos, maxTime, autoHideWhenFinish, TimerPre);
    }

    /// <summary>
    /// The timer receives this manager in InitialTimer and is tracked in m_SpawnedTimer for
    /// DespawnAllSpawnedTimer.
    /// </summary>
    public TimerUI ShowTimer(Transform parentPos, float maxTime, bool autoHideWhenFinish, GameObject customTimerPre)
    {
        RectTransform tempRect = MainLevelScene.Instance.UIPool.Spawn(customTimerPre, parentPos).GetComponent<RectTransform>();

        tempRect.localPosition = Vector3.zero;

        TimerUI tempTimer = tempRect.GetComponent<TimerUI>();
        tempTimer.InitialTimer(maxTime, autoHideWhenFinish, this);
        m_SpawnedTimer.Add(tempTimer);

        return tempTimer;
    }

    public TimerUI ShowTimer(Vector3 worldPos, float maxTime, bool autoHideWhenFinish)
    {
        return ShowTimer(worldPos, maxTime, autoHideWhenFinish, TimerPre);
    }

    /// <summary>
    /// Places the timer under UICenter at the canvas-local point matching worldPos.
    /// </summary>
    public TimerUI ShowTimer(Vector3 worldPos, float maxTime, bool autoHideWhenFinish, GameObject customTimerPre)
    {
        RectTransform tempRect = MainLevelScene.Instance.UIPool.Spawn(customTimerPre, UICenter).GetComponent<RectTransform>();

        tempRect.localPosition = ConvertWPosToUIScreenLPos(UICenter, worldPos);

        TimerUI tempTimer = tempRect.GetComponent<TimerUI>();
        tempTimer.InitialTimer(maxTime, autoHideWhenFinish, this);
        m_SpawnedTimer.Add(tempTimer);
        return tempTimer;
    }


    /// <summary>
    /// Despawns only a live timer that UIPool still reports as spawned, so hiding twice or hiding
    /// an already recycled timer does nothing.
    /// </summary>
    public void HideTimer(TimerUI hideTimer)
    {
        //防止特殊场景下可能出现的内存泄漏
        if (hideTimer && UIPool.IsSpawned(hideTimer.transform))
        {
            Debug.Log("despawn");
            UIPool.Despawn(hideTimer.transform);
        }
    }

    /// <summary>
    /// Each tracked timer goes through HideTimer's spawned check, and then the whole list is
    /// dropped.
    /// </summary>
    public void DespawnAllSpawnedTimer()
    {
        foreach(var ti in m_SpawnedTimer)
        {
            HideTimer(ti);
        }
        m_SpawnedTimer.Clear();
    }

    public ProcessBarUI ShowProcessBar(ProcessBarUI.ProcessbarType processType, int ParentTransIndex, float maxValue, bool autoCallHideFun)
    {
        return ShowProcessBar(processType, GeneralProcessBarPre, ParentTransIndex, maxValue, autoCallHideFun);
    }

    /// <summary>
    /// ParentTransIndex must index a valid entry in URProcessBarPosList. A null prefab returns null
    /// without spawning. The bar sits at that anchor's origin.
    /// </summary>
    public ProcessBarUI ShowProcessBar(ProcessBarUI.ProcessbarType processType ,GameObject barPre, int ParentTransIndex, float maxValue, bool autoCallHideFun)
    {
        if (barPre == null)
        {
            return null;
        }
        Transform parTrans = this.URProcessBarPosList[ParentTransIndex];
        RectTransform tempRect = UIPool.Spawn(barPre, parTrans).GetComponent<RectTransform>();
        tempRect.localPosition = Vector3.zero;

        ProcessBarUI tempPB = tempRect.GetComponent<ProcessBarUI>();
        tempPB.InitialProcessBar(processType, maxValue, autoCallHideFun, this);
        m_SpanwedPorcessBar.Add(tempPB.transform);
        return tempPB;
    }

    public ProcessBarUI ShowProcessBar(ProcessBarUI.ProcessbarType processType, Vector3 worldPos, float maxValue, bool autoCallHideFun)
    {
        return ShowProcessBar(processType, worldPos, maxValue, autoCallHideFun, GeneralProcessBarPre);
    }

    /// <summary>
    /// World-position form: the bar is spawned under UICenter at the canvas-local point for
    /// worldPos.
    /// </summary>
    public ProcessBarUI ShowProcessBar(ProcessBarUI.ProcessbarType processType, Vector3 worldPos, float maxValue, bool autoCallHideFun, GameObject customProcessBar)
    {
        RectTransform tempRect = UIPool.Spawn(customProcessBar, UICenter).GetComponent<RectTransform>();

        tempRect.localPosition = ConvertWPosToUIScreenLPos(UICenter, worldPos);

        ProcessBarUI tempPB = tempRect.GetComponent<ProcessBarUI>();
        tempPB.InitialProcessBar(processType, maxValue, autoCallHideFun, this);
        m_SpanwedPorcessBar.Add(tempPB.transform);
        return tempPB;
    }

    /// <summary>
    /// Like HideTimer, the IsSpawned check makes repeated hides harmless.
    /// </summary>
    public void HideProcessBar(ProcessBarUI hideProcessbar)
    {
        if (hideProcessbar && UIPool.IsSpawned(hideProcessbar.transform))
        {
            UIPool.Despawn(hideProcessbar.transform);
        }
    }

    /// <summary>
    /// Entries whose transform was destroyed, or that were already hidden, fail the checks and are
    /// skipped before the list is cleared.
    /// </summary>
    protected void DespawnAllProcessBar()
    {
        int spawnPBCount = m_SpanwedPorcessBar.Count;
        for(int i = 0; i < spawnPBCount; i++)
        {
            if(m_SpanwedPorcessBar[i] && UIPool.IsSpawned(m_SpanwedPorcessBar[i]))
            {
                UIPool.Despawn(m_SpanwedPorcessBar[i]);
            }
        }
        m_SpanwedPorcessBar.Clear();
    }
}

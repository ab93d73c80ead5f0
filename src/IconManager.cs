/*
 * A scene singleton that hands out sprites and prefabs to other game code through static lookups.
 * Awake stores the instance in IconIns and copies the sprite lists held on DataPreLoad into
 * dictionaries keyed by sprite name, so tech, style, gray style and mecha CG lookups are
 * dictionary hits that fall back to GenTechIcon. Equipment and PAb icons are instead loaded from
 * Resources on every call from a built path, falling back to GenIcon. Prefab, key tip and triangle
 * getters map enum values to inspector-assigned fields. Most static getters read IconIns, so they
 * need this component's Awake to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using Pixeye.Unity;
using UnityEngine.UI;

public class IconManager : MonoBehaviour
{
    /// <summary>
    /// Prefix of every Resources path built here; keySpriteMainPath copies it when the instance is
    /// constructed, so changing it later does not reach that field.
    /// </summary>
    public static string IconRootResURL = "IconRes/";

    [Foldout("状态Icon相关", true)]
    [Tooltip("攻击力上升")]
    public GameObject AtkUp;
    [Tooltip("攻击力下降")]
    public GameObject AtkDown;
    [Tooltip("移速上升")]
    public GameObject SpdUp;
    [Tooltip("移速下降")]
    public GameObject SpdDown;
    [Tooltip("伤害减免上升")]
    public GameObject AvoidUp;
    [Tooltip("伤害减免下降")]
    public GameObject AvoidDown;
    [Tooltip("攻速上升")]
    public GameObject AtkSpdUp;
    [Tooltip("攻速下降")]
    public GameObject AtkSpdDown;
    [Tooltip("暴击率上升")]
    public GameObject CritChanceUp;
    [Tooltip("暴击率下降")]
    public GameObject CritChanceDown;
    [Tooltip("不可阻挡")]
    public GameObject UnStop;
    [Foldout("状态Icon相关", false)]
    [Tooltip("无敌")]
    public GameObject Invincible;
    [Foldout("地图Icon相关", true)]
    [Tooltip("Boss房")] 
    public GameObject BossRoom;
    [Tooltip("初始房")]
    public GameObject OriginRoom;
    [Tooltip("事件房传送门")] 
    public GameObject EventRoom;
    [Tooltip("事件房传送门_完成")] 
    public GameObject EventRoomComplete;
    [Tooltip("未打开宝箱")]
    public GameObject LootBox;
    [Tooltip("商店房")]
    public GameObject MerchantRoom;

    [Foldout("地图Icon相关", false)]
    [Tooltip("终点房")]
    public GameObject EndRoom;

    [Foldout("通用UI指示器相关", true)]
    [Tooltip("")]
    public GameObject GenPosMarkUI;
    [Tooltip("")]
    public GameObject PortalPosMarkUI;
    [Tooltip("")]
    public GameObject EnemyPosMarkUI;
    
    [Tooltip("上方通路")]
    public GameObject UpRoad;
    [Tooltip("下方通路")]
    public GameObject DownRoad;
    [Tooltip("左侧通路")]
    public GameObject LeftRoad;
    [Tooltip("右侧通路")]
    public GameObject RightRoad;
    [Tooltip("")]
    public GameObject BossUpRoad;
    [Tooltip("")]
    public GameObject BossDownRoad;
    [Tooltip("")]
    public GameObject BossLeftRoad;
    [Foldout("通用UI指示器相关", false)]
    [Tooltip("")]
    public GameObject BossRightRoad;

    [Foldout("UI用技能等级相关", true)]
    [Tooltip("")] 
    public Sprite Lv1Icon;
    [Tooltip("")] 
    public Sprite Lv2Icon;
    [Foldout("UI用技能等级相关", false)]
    [Tooltip("")]
    public Sprite Lv3Icon;

    [Foldout("状态栏技能等级相关", true)]
    [Tooltip("")]
    public Sprite Lv1IconInHUD;
    [Tooltip("")]
    public Sprite Lv2IconInHUD;
    [Foldout("状态栏技能等级相关", false)]
    [Tooltip("")]
    public Sprite Lv3IconInHUD;

    [Tooltip("")]
    public Sprite StrongerTriangle;

    [Tooltip("")]   
    public Sprite WeakerTriangle;

    [Tooltip("")]
    public Sprite EqualTriangle;
    [Foldout("按键提示相关", true)]
    [Tooltip("按键提示图片前缀")]
    public string TipSpritePrefix;
    [Tooltip("按键提示预制体前缀")]
    public string TipObjPrefix;
    [Tooltip("默认交互按键预制体")]
    public GameObject InterKeyObj;
    /// <summary>
    /// Controller key icon that GetKeySpirte hands to KeyIconManager when the current input device
    /// is a controller.
    /// </summary>
    [Tooltip("默认手柄交互键")]
    public KEY_ICON InterKeyTip_Controller;
    [Foldout("按键提示相关", false)]
    [Tooltip("空按钮提示")]
    public Sprite NilTip;
    
    /// <summary>
    /// Static handle set in Awake; if several IconManager objects wake, the last one to run Awake
    /// wins.
    /// </summary>
    [HideInInspector] public static IconManager IconIns;
    protected string m_KeyTipPreRoot = "IconRes/KeyIcon/KeyboardIcon/";
    protected string m_JoyStickTipRoot = "IconRes/KeyIcon/JoyStickIcon/";
    public string JoyStickTipRoot { get { return m_JoyStickTipRoot; } }

    // 新加装备版本的Icon图片
    [HideInInspector] public static Sprite GenIcon;
    public Sprite UI_ArmorIcon, UI_EngineIcon, UI_CoreIcon, UI_WeaponIcon;

    // 全部升级Icon
    [Tooltip("通用外部升级图标")]
    public Sprite GenTechIcon;

    /// <summary>
    /// Keyed by the sprite's asset name, so a lookup id must equal that name exactly.
    /// </summary>
    protected Dictionary<string, Sprite> m_LoadedTechIconDic = new Dictionary<string, Sprite>(10);
    
    // 全部流派Icon
    protected Dictionary<string, Sprite> m_LoadedStyleIconDic = new Dictionary<string, Sprite>(10);
    protected Dictionary<string, Sprite> m_LoadedGrayStyleIconDic = new Dictionary<string, Sprite>(10);

    // 全部机体CG
    protected Dictionary<string, Sprite> m_LoadedMechaCGDic = new Dictionary<string, Sprite>(10);


    /// <summary>
    /// Shared scratch field that every Resources-based getter overwrites; the returned sprite also
    /// stays here until the next call.
    /// </summary>
    private Sprite m_catchedIcon;
    private Sprite m_KeySprite;
    /// <summary>
    /// Evaluates to "IconRes/KeyIcon/" with the default root.
    /// </summary>
    private string keySpriteMainPath = IconRootResURL + "KeyIcon/";
    
    
    /// <summary>
    /// Runs before any static getter can answer, since those getters read IconIns and the
    /// dictionaries it fills.
    /// </summary>
    void Awake()
    {
        // Set first so the static getters can reach this instance as soon as Awake returns.
        IconIns = this;
        
        // DataPreLoad这个物体永远不析构 然后配的是静态引用 所以下面效果静态引用都可以正常使用
        GenIcon = DataPreLoad.GenIcon;
        
        // 全部升级图标预载 加入Icon管理类字典中
        var TechIconList = DataPreLoad.TechIconList;
        for (int i = 0; i < TechIconList.Count; ++i)
        {
            // Null entries are skipped, and for a repeated name only the first sprite is kept,
            // because Dictionary.Add would throw on a duplicate key.
            if (TechIconList[i] != null && !m_LoadedTechIconDic.ContainsKey(TechIconList[i].name))
                m_LoadedTechIconDic.Add(TechIconList[i].name, TechIconList[i]);
        }
        
        // 全部流派图标预载 加入Icon管理类字典中
        var StyleIconList = DataPreLoad.StyleIconList;
        for (int i = 0; i < StyleIconList.Count; ++i)
        {
            if (StyleIconList[i] != null && !m_LoadedStyleIconDic.ContainsKey(StyleIconList[i].name))
                m_LoadedStyleIconDic.Add(StyleIconList[i].name, StyleIconList[i]);
        }

        // 全部机体预载 加入Icon管理类字典中
        var MechaCGList = DataPreLoad.MechaCGList;
        // Same null and duplicate-name rule as the two loops above.
        foreach (var curSprite in MechaCGList)
        {
            if (curSprite != null && !m_LoadedMechaCGDic.ContainsKey(curSprite.name))
                m_LoadedMechaCGDic.Add(curSprite.name, curSprite);
        }

        // Gray style sprites go into their own dictionary, which GetStyleIcon uses only when asked
        // for the gray variant.
        var GrayStyleIconList = DataPreLoad.GrayStyleIconList;
        foreach (var curSprite in GrayStyleIconList)
        {
            if (curSprite != null && !m_LoadedGrayStyleIconDic.ContainsKey(curSprite.name))
                m_LoadedGrayStyleIconDic.Add(curSprite.name, curSprite);
        }
    }

    /// <summary>
    /// Every RoomMapIcon member has a case, so null comes back only for an integer cast to the enum
    /// that matches no member.
    /// </summary>
    public static GameObject GetIconPre(RoomMapIcon targetIcon)
    {
        switch (targetIcon)
        {
            case RoomMapIcon.Boss:
                return IconIns.BossRoom;
            case RoomMapIcon.UnderRoomPortal:
                return IconIns.EventRoom;
            case RoomMapIcon.UnderRoomPortalComplete:
                return IconIns.EventRoomComplete;
            case RoomMapIcon.EndRoom:
                return IconIns.EndRoom;
            case RoomMapIcon.LootBox:
                return IconIns.LootBox;
            case RoomMapIcon.OriginRoom:
                return IconIns.OriginRoom;
            case RoomMapIcon.MerchantRoom:
                return IconIns.MerchantRoom;
        }
        return null;
    }

    /// <summary>
    /// All eleven GenPosMark members are covered; null is returned only for an out-of-range cast
    /// value.
    /// </summary>
    public static GameObject GetIconPre(GenPosMark targetMark)
    {
        switch (targetMark)
        {
            case GenPosMark.EnemyPosMarkUI:
                return IconIns.EnemyPosMarkUI;
            case GenPosMark.PortalPosMarkUI:
                return IconIns.PortalPosMarkUI;
            case GenPosMark.GenPosMarkUI:
                return IconIns.GenPosMarkUI;
            case GenPosMark.UpRoad:
                return IconIns.UpRoad;
            case GenPosMark.DownRoad:
                return IconIns.DownRoad;
            case GenPosMark.LeftRoad:
                return IconIns.LeftRoad;
            case GenPosMark.RightRoad:
                return IconIns.RightRoad;
            case GenPosMark.BossUpRoad:
                return IconIns.BossUpRoad;
            case GenPosMark.BossDownRoad:
                return IconIns.BossDownRoad;
            case GenPosMark.BossLeftRoad:
                return IconIns.BossLeftRoad;
            case GenPosMark.BossRightRoad:
                return IconIns.BossRightRoad;
        }
        return null;
    }
    
    /// <summary>
    /// 获取装备Icon图片 - 外部调用
    /// </summary>
    /// <param name="_EID"></param>
    /// <returns></returns>
    public static Sprite GetEquipIcon(int _EID)
    {
        string _iconPath = IconRootResURL + "EquipIcon/";
        // The folder is picked by the second character of the first entry GearData returns for
        // this id, e.g. '2' with id 2005 gives "IconRes/EquipIcon/Armor/2005"; any other character
        // leaves the id directly under "IconRes/EquipIcon/".
        switch(GearData.GetEDataByID(_EID)[0][1])
        {
            case '1':
                _iconPath += "Weapon/";
                break;
            case '2':
                _iconPath += "Armor/";
                break;
            case '3':
                _iconPath += "Engine/";
                break;
            case '4':
                _iconPath += "Core/";
                break;
        }

        // Resources.Load yields null when no sprite exists at the path.
        IconIns.m_catchedIcon = Resources.Load<Sprite>(_iconPath + _EID.ToString());
        
        // Unity's object-to-bool test is false for null, so a missing asset becomes GenIcon.
        IconIns.m_catchedIcon = IconIns.m_catchedIcon ? IconIns.m_catchedIcon : GenIcon;

        return IconIns.m_catchedIcon;
    }
    
    /// <summary>
    /// 获取装备Icon图片 - 外部调用
    /// </summary>
    /// <param name="_e"></param>
    /// <returns></returns>
    public static Sprite GetEquipIcon(Equipment _e)
    {
        string _iconPath = IconRootResURL + "EquipIcon/";
        // An equipment type outside the four listed leaves the path at the EquipIcon root.
        switch(_e.TypeOfEquipment)
        {
            case Equipment.EquipmentType.Weapon:
                _iconPath += "Weapon/";
                break;
            case Equipment.EquipmentType.Armor:
                _iconPath += "Armor/";
                break;
            case Equipment.EquipmentType.Engine:
                _iconPath += "Engine/";
                break;
            case Equipment.EquipmentType.Core:
                _iconPath += "Core/";
                break;
        }

        // The id is appended directly, so the asset must be named exactly as EquipmentID converts
        // to text.
        IconIns.m_catchedIcon = Resources.Load<Sprite>(_iconPath + _e.EquipmentID);
        
        IconIns.m_catchedIcon = IconIns.m_catchedIcon ? IconIns.m_catchedIcon : GenIcon;

        return IconIns.m_catchedIcon;
    }

    /// <summary>
    /// 获取Tech图片
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public static Sprite GetTechIcon(string _id)
    {
        // An unknown id gets the general GenTechIcon rather than null.
        if (IconIns.m_LoadedTechIconDic.ContainsKey(_id))
        {
            return IconIns.m_LoadedTechIconDic[_id];
        }
        return IconIns.GenTechIcon;
    }
    
    /// <summary>
    /// 获取流派Icon图片
    /// </summary>
    /// <param name="_id"></param>
    /// <param name="_isGray"></param>
    /// <returns></returns>
    public static Sprite GetStyleIcon(string _id, bool _isGray = false)
    {
        // Both variants fall back to the same GenTechIcon, so a missing gray icon is not shown
        // gray.
        var LoadedStyleIconDic = _isGray ? IconIns.m_LoadedGrayStyleIconDic : IconIns.m_LoadedStyleIconDic;
        if (LoadedStyleIconDic.ContainsKey(_id))
        {
            return LoadedStyleIconDic[_id];
        }
        return IconIns.GenTechIcon;
    }

    /// <summary>
    /// 获取机体CG图片
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public static Sprite GetMechaCG(string _id)
    {
        // Missing mecha CG also falls back to GenTechIcon, not to a CG-sized image.
        if (IconIns.m_LoadedMechaCGDic.ContainsKey(_id))
        {
            return IconIns.m_LoadedMechaCGDic[_id];
        }
        return IconIns.GenTechIcon;
    }

    /// <summary>
    /// 获取PAb现有图片
    /// </summary>
    /// <param name="_id"></param>
    /// <returns></returns>
    public static Sprite GetPAbIcon(int _id)
    {
        // For id 12 the loaded path is "IconRes/ButtonNIcon/Active/UI_PAbIcon_12".
        string _iconPath = IconRootResURL + "ButtonNIcon/Active/UI_PAbIcon_";
        
        IconIns.m_catchedIcon = Resources.Load<Sprite>(_iconPath + _id.ToString());

        IconIns.m_catchedIcon = IconIns.m_catchedIcon ? IconIns.m_catchedIcon : GenIcon;

        // Logs whenever the result equals GenIcon, which also happens if the loaded asset is
        // itself that sprite.
        if (IconIns.m_catchedIcon == GenIcon)
        {
            Debug.Log("Use genIcon replace : " + _id.ToString());
        }

        return IconIns.m_catchedIcon;
    }

    // ==========================================
    //               按键指示Icon管理
    // ==========================================

    public Sprite GetSpriteByKeyCode(KeyCode code)
    {
        string spritePath = keySpriteMainPath + "KeyboardIcon/Keyboard_";
        switch(code)
        {
            case KeyCode.E:
                spritePath += "E";
                break;
            
            case KeyCode.Escape:
                spritePath += "Escape";
                break;
                
            case KeyCode.F:
                spritePath += "F";
                break;

                case KeyCode.LeftAlt:
                spritePath += "LAlt";
                break;

                case KeyCode.Mouse0:
                spritePath += "MouseLeft";
                break;

                case KeyCode.Mouse1:
                spritePath += "MouseRight";
                break;

                case KeyCode.R:
                spritePath += "R";
                break;

                case KeyCode.Space:
                spritePath += "Space";
                break;

                case KeyCode.Tab:
                spritePath += "Tab";
                break;

                case KeyCode.X:
                spritePath += "X";
                break;
        }
        
        // Stored in m_KeySprite as well as returned, so the field holds the last key sprite asked
        // for.
        m_KeySprite = Resources.Load<Sprite>(spritePath);
        return m_KeySprite;
    }

    public enum TypeOfKeyTip
    {
        InteractTip,
    }

    /// <summary>
    /// Only InteractTip has a case, so NilTip is returned solely for a value outside the enum.
    /// </summary>
    public static Sprite GetKeySpirte(TypeOfKeyTip keyTipType)
    {
        switch (keyTipType)
        {
            case TypeOfKeyTip.InteractTip:
            {
                    // Requires InputManager.Ins to exist when this is called.
                    var _curInputType = InputManager.Ins.InputEquipmentType;
                    switch (_curInputType)
                    {
                        case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                            {
                                // Keyboard and mouse use the icon KeyIconManager assigns to the
                                // interaction function.
                                return KeyIconManager.GetKeyIcon(FUNCTION_ICON.INTERACTION);
                            }
                        case InputManager.TypeOfInputEquipment.Controller:
                            {
                                // Controllers show the inspector-chosen InterKeyTip_Controller
                                // instead of the function mapping.
                                return IconManager.IconIns.GetControllerInterKey(IconIns.InterKeyTip_Controller);
                            }

                    }

                // Any input device type without its own case falls back to the keyboard
                // interaction icon.
                return KeyIconManager.GetKeyIcon(FUNCTION_ICON.INTERACTION);
            }
        }
        return IconIns.NilTip;
    }

    /// <summary>
    /// The parameter hides the field of the same name, so the icon passed in is used, not
    /// necessarily the inspector value.
    /// </summary>
    protected Sprite GetControllerInterKey(KEY_ICON InterKeyTip_Controller)
    {
        return KeyIconManager.GetKeyIcon(InterKeyTip_Controller);
    }
    
    
    // 特效配图之三角形
    public enum TypeOfTriangle
    {
        Stronger,
        Weaker,
        Equal,
    }

    /// <summary>
    /// Each member maps to an inspector sprite; null is returned only for an integer cast that
    /// matches no member.
    /// </summary>
    public static Sprite GetInforTriangle(TypeOfTriangle triangleType)
    {
        switch (triangleType)
        {
            case TypeOfTriangle.Equal:
                return IconIns.EqualTriangle;
            case TypeOfTriangle.Stronger:
                return IconIns.StrongerTriangle;
            case TypeOfTriangle.Weaker:
                return IconIns.WeakerTriangle;
        }

        return null;
    }
    
    public enum IconForBehavAva
    {
        Atk,
        DmgAvoid,
        Spd,
        AtkSpd,
        CritChance,
        Unstop,
        Invincible
    }
    
    public enum RoomMapIcon
    {
        UnderRoomPortal,
        UnderRoomPortalComplete,
        Boss,
        EndRoom,
        LootBox,
        OriginRoom,
        MerchantRoom
    }

    public enum GenPosMark
    {
        GenPosMarkUI,
        PortalPosMarkUI,
        EnemyPosMarkUI,
        UpRoad,
        DownRoad,
        LeftRoad,
        RightRoad,
        BossUpRoad,
        BossDownRoad,
        BossLeftRoad,
        BossRightRoad
    }
}

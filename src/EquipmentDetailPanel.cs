/*
 * Fills a Unity UI panel with the stats, quality colours, ability texts and recycle price of one
 * piece of gear (weapon, armor, engine or core), and can mark each stat as stronger or weaker than
 * another piece. ShowEqDetailInfo picks colours from the gear's quality and activates the one box
 * in DetailBoxList that matches the gear type. It then calls ConvertProperty, which loads the gear
 * data into the cached MyWData/MyAData/MyEData/MyCData fields and pushes formatted rows and bar
 * values into that box. The comparison methods read those cached fields, so they only give
 * meaningful results after ShowEqDetailInfo has run for the same gear; their results reach the
 * current box through the shared CompVOutputList. The remaining methods drive keyed scrolling, key
 * hints, the decompose progress fill and the recycle price texts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pixeye.Unity;

public class EquipmentDetailPanel : MonoBehaviour
{
    /// <summary>
    /// Speed of the keyed scroll in normalized scroll units per second. KeepScrollUp and
    /// KeepScrollDown multiply it by unscaled frame time, so at 10 with a 0.02 s frame one call
    /// moves 0.2 of the full scroll range.
    /// </summary>
    protected float ScrollSpd = 10;

    /// <summary>
    /// Foldout attributes only group fields in the inspector and do nothing at runtime. The Text
    /// fields in these four groups are row captions; UpdateLabText fills every one of them except
    /// the TypeText fields.
    /// </summary>
    [Foldout("装甲", true)]
    [Tooltip("")]
    public Text ED_Armor_Mass; //装甲 | 装甲重量
    [Tooltip("")]
    public Text ED_Armor_TypeText; //装甲 | 防护效果
    [Tooltip("")]
    public Text ED_Armor_DmgAvoid;
    [Tooltip("")]
    public Text ED_Armor_MaxShield;
    [Tooltip("")]
    public Text ED_Armor_MaxSturct;
    [Foldout("装甲", false)]
    [Tooltip("")]
    public Text ED_Armor_CurStruct;

    [Foldout("核心", true)]
    [Tooltip("")]
    public Text ED_Core_Mass; //核心 | 核心重量
    [Tooltip("")]
    public Text ED_Core_TypeText; //核心 | 核心效果
    [Tooltip("")]
    public Text ED_Core_EleLim; //核心 | 能量溢出
    [Foldout("核心", false)]
    [Tooltip("")]
    public Text ED_Core_EleRec;

    [Foldout("引擎", true)]
    [Tooltip("")]
    public Text ED_Engine_Mass; //引擎 | 引擎重量
    [Tooltip("")]
    public Text ED_Engine_TypeText; //引擎 | 引擎效果
    [Tooltip("")]
    public Text ED_Engine_MaxCarry;
    [Tooltip("")]
    public Text ED_Engine_MaxSpd;
    [Foldout("引擎", false)]
    [Tooltip("")]
    public Text ED_Engine_MinSpd;

    [Foldout("武器", true)]
    [Tooltip("")]
    public Text ED_Weapon_Mass; //武器 | 武器重量
    [Tooltip("")]
    public Text ED_Weapon_TypeText; //武器 | 武器效果
    [Tooltip("")]
    public Text ED_Weapon_Dmg;
    [Tooltip("")]
    public Text ED_Weapon_AtkSpd;
    [Tooltip("")]
    public Text ED_Weapon_CritChance;
    [Tooltip("")]
    public Text ED_Weapon_HeatInc;
    [Tooltip("")]
    public Text ED_Weapon_HeatTime;
    [Foldout("武器", false)]
    [Tooltip("")]
    public Text ED_Weapon_RotateSpd;

    [HideInInspector]
    public EquipmentDetailPanel.AreaOfUsing UsingArea;
    /// <summary>
    /// 当前EDInfor的类型
    /// </summary>
    [HideInInspector]
    public Equipment.EquipmentType CurrentEInfoType;

    [Tooltip("Detail详细信息框父节点")]
    public GameObject DetailDescBoxParent;
    /// <summary>
    /// Root of the detail content. ShowEqDetailInfo rebuilds the layout under it immediately after
    /// swapping rows, so sizes are correct in the same frame.
    /// </summary>
    [Tooltip("具体内容父节点")]
    public RectTransform ContentParent;


    [Foldout("按键操作相关", true)]
    [Tooltip("Scroll节点")]
    public ScrollRect MyScroll;

    [Tooltip("操作提示总结点")]
    public GameObject KeyTipGroup;

    [Tooltip("安装操作提示")]
    public GameObject InstallKeyTip;

    [Tooltip("卸载操作提示")]
    public GameObject UnloadKeyTip;

    /// <summary>
    /// Shown together with DecomposeProgressImg in inventory mode and hidden with it in equipped
    /// mode.
    /// </summary>
    [Tooltip("分解操作提示")]
    public GameObject DecomposeProgressBar;

    [Foldout("按键操作相关", false)]
    [Tooltip("分解进度条图片")]
    public Image DecomposeProgressImg;


    /// <summary>
    /// All four lists are recoloured on every ShowEqDetailInfo call: the plain lists get the
    /// quality's active colour and the Grey lists get its grey colour.
    /// </summary>
    [Header("品质相关")]
    [Tooltip("需要根据品质调节颜色的图片部分")]
    public List<Image> QualityImgList = new List<Image>();
    [Tooltip("需要根据品质调节颜色的文本部分")]
    public List<Text> QualityTextList = new List<Text>();
    [Tooltip("需要根据品质调节灰度颜色的图片部分")]
    public List<Image> QualityGreyImgList = new List<Image>();
    [Tooltip("需要根据品质调节灰度颜色的文本部分")]
    public List<Text> QualityGreyTextList = new List<Text>();

    /// <summary>
    /// Index matters. ShowEqDetailInfo selects index 0 for weapon, 1 for armor, 2 for engine and 3
    /// for core, and shows only that box. If the list is shorter than the selected index plus one,
    /// every box is hidden and ConvertProperty is not called.
    /// </summary>
    [Tooltip("请遵循放置顺序“武器，装甲，引擎，核心”")]
    public List<EquipmentDetailTextBox> DetailBoxList;


    [Tooltip("技能标题框")]
    public GameObject AbilityTitleBox;

    [Tooltip("技能标题文本")]
    public Text AbilityTitleText;

    [Tooltip("技能描述部分根节点")]
    public GameObject AbilityDesBoxRoot;

    [Tooltip("被动/主动技 描述文本")]
    public Text AbilityDescText;

    [Tooltip("技能第一次强度升级后 小标识")]
    public Image AbilityUp1Icon;

    [Tooltip("技能第一次强度升级后 文本")]
    public Text AbilityUp1Text;

    [Tooltip("技能第一次强度升级后 根节点")]
    public GameObject AbilityUp1IconParent;

    [Tooltip("技能第二次强度升级后 小标识")]
    public Image AbilityUp2Icon;

    [Tooltip("技能第二次强度升级后 文本")]
    public Text AbilityUp2Text;

    [Tooltip("技能第二次强度升级后 根节点")]
    public GameObject AbilityUp2IconParent;

    [Tooltip("电力消耗数值文本")]
    public Text ElecCostTxt;

    [Tooltip("每点技能强度Title")]
    public Text PerPointAbTile;

    /// <summary>
    /// Set by ShowEqDetailInfo to the box for the shown gear type. ConvertProperty and every
    /// compare method write into it, so it must be set before any of them runs.
    /// </summary>
    [HideInInspector]
    public EquipmentDetailTextBox CurrentDetailBox;

    /// <summary>
    /// Cached UI copies of the last loaded gear of each type, filled by the GetXDataByID methods.
    /// CompareProperty and ShowAllPositive read from these, so they reflect whatever gear of that
    /// type ConvertProperty loaded last. The private data fields beside them keep the full GearData
    /// record.
    /// </summary>
    protected WeaponDataForUI MyWData;
    private WeaponData _weaponData;
    protected ArmorDataForUI MyAData;
    private ArmorData _armorData;
    protected EngineDataForUI MyEData;
    private EngineData _engineData;
    protected CoreDataForUI MyCData;
    private CoreData _coreData;

    /// <summary>
    /// Upgrade texts for level 2 and level 3 of the active ability. Only the armor and engine
    /// branches of ConvertProperty assign them. Weapon and core leave the previous values in place
    /// but hide the upgrade rows, and UpdateSkillColor renders them.
    /// </summary>
    protected string m_CurLv2AbilityDesc;
    protected string m_CurLv3AbilityDesc;

    [Header("属性比较 相关")]
    [Tooltip("属性比较文本List")]
    public List<Text> CompareTextList;

    [Header("回收价格相关")]

    [Tooltip("\"回收\"文本")]
    public Text RecycleText;
    [Tooltip("回收合成金属")]
    public Text RecycleSMText;
    [Tooltip("回收机密数据")]
    public Text RecycleSDText;

    [Tooltip("")]
    public GameObject RecycleGroup;
    [Tooltip("")]
    public GameObject StoryGroup;
    [Tooltip("")]
    public Text GenETypeText;
    [Tooltip("")]
    public Image AbilityTitleImg;
    [Tooltip("")]
    public Image AbilityBackImg;

    [Tooltip("品质文本")]
    public Text Label_Quality;
    [Tooltip("装备类型Icon")]
    public Image Img_TypeIcon;

    /// <summary>
    /// Chosen from the gear quality in ShowEqDetailInfo. UpdateSkillColor reuses them to highlight
    /// the ability upgrade level that has been reached, so the quality must be set before it runs.
    /// </summary>
    protected Color m_InActiveColor;
    protected Color m_ActiveColor;

    [Header("")]
    [Tooltip("行标题，扳机类型")]
    public Text Lab_TitleTriggerType;
    [Tooltip("武器专用，扳机类型")]
    public Text Lab_TriggerTypeDetail;


    public enum AreaOfUsing { Inventory = 0, Equipped = 1 }

    #region 属性比较相关

    

    /// <summary>
    /// 属性比较相关存储
    /// </summary>
    public enum ShowTypeOfProp { Origin = 0, MassType = 1, RateType = 2}
    /// <summary>
    /// Positive means a larger value is better; Negative means a smaller one is better, as with
    /// mass, attack speed and heat. ComparePropertyValue uses this to turn a greater or smaller
    /// result into Stronger or Weaker.
    /// </summary>
    public enum PolarityOfProp { Positive = 0, Negative = 1}
    /// <summary>
    /// Judged from this panel's gear: Stronger means it beats the value it is compared against.
    /// </summary>
    public enum ResultOfCompareV { Stronger = 0, Weaker = 1, Equal = 2}
    /// <summary>
    /// One formatted stat plus its verdict. Detail boxes receive a list of these in the fixed stat
    /// order used by the Compare methods.
    /// </summary>
    public struct OutputOfCompareV
    {
        public string Value;
        public ResultOfCompareV Result;
    }

    /// <summary>
    /// Divisor that turns stored mass into tonnes for the detail rows, e.g. 2500 becomes 2.5 and is
    /// shown as 2.5t. Engine carry weight uses the same divisor.
    /// </summary>
    protected float m_MassDisplayReduceParam = 1000;
    protected float m_PayloadChangeParam = 1000;
    /// <summary>
    /// Divisor for MassType comparison values. These are always printed with two decimals, so 2500
    /// gives 2.50.
    /// </summary>
    protected float m_MassTypeChangeParam = 1000;

    /// <summary>
    /// Shared output buffer. Each compare method clears and refills it, then hands it to
    /// CurrentDetailBox, so its content only holds until the next compare call.
    /// </summary>
    protected List<OutputOfCompareV> CompVOutputList = new List<OutputOfCompareV>();


    #endregion

    /// <summary>
    /// Activates the panel and moves it to the world position of the given transform; parent and
    /// rotation stay unchanged.
    /// </summary>
    public void ShowAtAssignedTrans(Transform trans)
    {
        this.gameObject.SetActive(true);
        this.transform.position = trans.position;
    }

    /// <summary>
    /// Labels are filled once at start and again on every language change event, so all caption
    /// text comes from UITextManager rather than from the scene.
    /// </summary>
    private void Start()
    {
        UpdateLabText();
        UITextManager.Instance.OnLangChangeEvent += UpdateLabText;
    }

    /// <summary>
    /// Writes localized captions into the stat row labels and the trigger type title. The TypeText
    /// labels are not touched here, and Lab_TriggerTypeDetail is set per weapon in
    /// ShowEqDetailInfo.
    /// </summary>
    protected void UpdateLabText()
    {
        ED_Armor_Mass.text = UITextManager.ED_Armor_Mass;//装甲 | 装甲重量
        ED_Armor_DmgAvoid.text = UITextManager.ED_Armor_DmgAvoid;
        ED_Armor_MaxShield.text = UITextManager.ED_Armor_MaxShield;
        ED_Armor_MaxSturct.text = UITextManager.ED_Armor_MaxSturct;
        ED_Armor_CurStruct.text = UITextManager.ED_Armor_CurStruct;


        ED_Core_Mass.text = UITextManager.ED_Core_Mass;//核心 | 核心重量
        ED_Core_EleLim.text = UITextManager.ED_Core_EleLim;//核心 | 能量溢出
        ED_Core_EleRec.text = UITextManager.ED_Core_EleRec; 


        ED_Engine_Mass.text = UITextManager.ED_Engine_Mass; 
        ED_Engine_MaxCarry.text = UITextManager.ED_Engine_MaxCarry; 
        ED_Engine_MaxSpd.text = UITextManager.ED_Engine_MaxSpd; 
        ED_Engine_MinSpd.text = UITextManager.ED_Engine_MinSpd;


        ED_Weapon_Mass.text = UITextManager.ED_Weapon_Mass;//武器 | 武器重量
        ED_Weapon_Dmg.text = UITextManager.ED_Weapon_Dmg; 
        ED_Weapon_AtkSpd.text = UITextManager.ED_Weapon_AtkSpd; 
        ED_Weapon_CritChance.text = UITextManager.ED_Weapon_CritChance; 
        ED_Weapon_HeatInc.text = UITextManager.ED_Weapon_HeatInc; 
        ED_Weapon_HeatTime.text = UITextManager.ED_Weapon_HeatTime; 
        ED_Weapon_RotateSpd.text = UITextManager.ED_Weapon_RotateSpd;



        this.Lab_TitleTriggerType.text = UITextManager.TriggerType;

        // RecycleText is optional and may be unassigned on some panel instances; Unity's bool
        // check skips it then.
        if (RecycleText)
        {
            RecycleText.text = UITextManager.Recycle;
        }
    }

    /// <summary>
    /// Hides every detail box and the recycle, story and ability description parts.
    /// ShowEqDetailInfo reactivates the parts it needs.
    /// </summary>
    public void CleanDetailPanel()
    {
        for(int i = 0; i < this.DetailBoxList.Count; i++)
        {
            this.DetailBoxList[i].gameObject.SetActive(false);
        }
        // Unity's overloaded bool check: an unassigned or destroyed RecycleGroup skips the call.
        if (RecycleGroup)
        {
            this.RecycleGroup.SetActive(false); 
        }
        this.StoryGroup.SetActive(false);
        AbilityDesBoxRoot.SetActive(false);
    }

    /// <summary>
    /// 清除回收价格相关UI
    /// </summary>
    public void ClearRecycleInfor()
    {
        // Resets both recycle prices to zero, but only when the panel has a recycle group.
        if (RecycleGroup)
        {
            RecycleSDText.text = "0";
            RecycleSMText.text = "0";
        }
    }

    /// <summary>
    /// Main entry for showing one piece of gear. An eid of 0 means an empty slot: quality stays -1
    /// so General colours are used, the trigger type reads ---, and ConvertProperty fills
    /// placeholder rows.
    /// </summary>
    public void ShowEqDetailInfo(int eid, Equipment.EquipmentType type)
    {
        if (RecycleGroup)
        {
            this.RecycleGroup.SetActive(true);
        }
        // StoryGroup and the ability parts have no null check and must be assigned.
        this.StoryGroup.SetActive(true);
        AbilityTitleBox.SetActive(true);
        AbilityDesBoxRoot.SetActive(true);

        int quality = -1;

        // Only a real id is passed to GearData; 0 never reaches it.
        if (eid != 0)
        {
            quality = GearData.GetQuality(eid, type);
        }
        
        // Quality 1 to 4 map to the General, Superior, Classified and Titan colour sets and
        // labels. -1 and any other value fall back to General.
        switch (quality)
        {
            case 1:
                m_ActiveColor = ColorDef.ColorIns.QualityColorDef.LvGeneralColor;
                m_InActiveColor = ColorDef.ColorIns.QualityColorDef.LvGeneralGreyColor;
                AbilityTitleImg.color = ColorDef.ColorIns.QualityColorDef.LvGeneralAbilityTitleColor;
                AbilityBackImg.color = ColorDef.ColorIns.QualityColorDef.LvGeneralAbilityDesColor;
                Label_Quality.text = UITextManager.ELv_General;
                break;
            case 2:
                m_ActiveColor = ColorDef.ColorIns.QualityColorDef.LvSuperiorColor;
                m_InActiveColor = ColorDef.ColorIns.QualityColorDef.LvSuperiorGreyColor;
                AbilityTitleImg.color = ColorDef.ColorIns.QualityColorDef.LvSuperiorAbilityTitleColor;
                AbilityBackImg.color = ColorDef.ColorIns.QualityColorDef.LvSuperiorAbilityDesColor;
                Label_Quality.text = UITextManager.ELv_Superior;
                break;
            case 3:
                m_ActiveColor = ColorDef.ColorIns.QualityColorDef.LvClassifiedColor;
                m_InActiveColor = ColorDef.ColorIns.QualityColorDef.LvClassifiedGreyColor;
                AbilityTitleImg.color = ColorDef.ColorIns.QualityColorDef.LvClassifiedAbilityTitleColor;
                AbilityBackImg.color = ColorDef.ColorIns.QualityColorDef.LvClassifiedAbilityDesColor;
                Label_Quality.text = UITextManager.ELv_Classified;
                break;
            case 4:
                m_ActiveColor = ColorDef.ColorIns.QualityColorDef.LvTitanColor;
                m_InActiveColor = ColorDef.ColorIns.QualityColorDef.LvTitanGreyColor;
                AbilityTitleImg.color = ColorDef.ColorIns.QualityColorDef.LvTitanAbilityTitleColor;
                AbilityBackImg.color = ColorDef.ColorIns.QualityColorDef.LvTitanAbilityDesColor;
                Label_Quality.text = UITextManager.ELv_Titan;
                break;
            default:
                m_ActiveColor = ColorDef.ColorIns.QualityColorDef.LvGeneralColor;
                m_InActiveColor = ColorDef.ColorIns.QualityColorDef.LvGeneralGreyColor;
                AbilityTitleImg.color = ColorDef.ColorIns.QualityColorDef.LvGeneralAbilityTitleColor;
                AbilityBackImg.color = ColorDef.ColorIns.QualityColorDef.LvGeneralAbilityDesColor;
                Label_Quality.text = UITextManager.ELv_General;
                break;
        }
        // The chosen colours are applied to every registered element before the type switch, so
        // empty slots are recoloured as well.
        for(int i = 0; i < QualityImgList.Count; i++)
        {
            QualityImgList[i].color = m_ActiveColor;
        }
        for (int i = 0; i < QualityTextList.Count; i++)
        {
            QualityTextList[i].color = m_ActiveColor;
        }
        for (int i = 0; i < QualityGreyImgList.Count; i++)
        {
            QualityGreyImgList[i].color = m_InActiveColor;
        }
        for (int i = 0; i < QualityGreyTextList.Count; i++)
        {
            QualityGreyTextList[i].color = m_InActiveColor;
        }

        CurrentEInfoType = type;
        // Index into DetailBoxList; it must match the list order weapon, armor, engine, core.
        int idSelector = 0;
        switch(type)
        {
            case Equipment.EquipmentType.Weapon:
                if(GenETypeText)
                {
                    GenETypeText.text = UITextManager.WeaponBox; //武器
                }
                
                if(Img_TypeIcon)
                {
                    Img_TypeIcon.sprite = IconManager.IconIns.UI_WeaponIcon;
                }

                idSelector = 0;

                if(eid != 0)
                {
                    // Both charge variants share one label. Any other fire action type leaves the
                    // previous label text in place.
                    switch(GearData.GetWeaponDetailInfor(eid).ControlType)
                    {
                        case Weapon.BasicWeapon.FIRE_ACTION_TYPE.CHARGE_RELEASE_SEMI:
                        case Weapon.BasicWeapon.FIRE_ACTION_TYPE.CHARGE_PRESS_AUTO:
                            Lab_TriggerTypeDetail.text = UITextManager.TriggerType_Charge;
                            break;
                        case Weapon.BasicWeapon.FIRE_ACTION_TYPE.FULL_AUTO:
                            Lab_TriggerTypeDetail.text = UITextManager.TriggerType_Auto;
                            break;
                        case Weapon.BasicWeapon.FIRE_ACTION_TYPE.SEMI:
                            Lab_TriggerTypeDetail.text = UITextManager.TriggerType_Semi;
                            break;
                    }
                }
                else
                {
                    Lab_TriggerTypeDetail.text = "---";
                }

                break;
            case Equipment.EquipmentType.Armor:
                if(GenETypeText)
                {
                    GenETypeText.text = UITextManager.ArmorBox; //装甲
                }

                if(Img_TypeIcon)
                {
                    Img_TypeIcon.sprite = IconManager.IconIns.UI_ArmorIcon;
                }

                idSelector = 1;
                break;
            case Equipment.EquipmentType.Engine:
                if(GenETypeText)
                {
                    GenETypeText.text = UITextManager.EngineBox; //引擎
                }

                if(Img_TypeIcon)
                {
                    Img_TypeIcon.sprite = IconManager.IconIns.UI_EngineIcon;
                }

                idSelector = 2;
                break;
            case Equipment.EquipmentType.Core:
                if(GenETypeText)
                {
                    GenETypeText.text = UITextManager.CoreBox; //核心
                }
                

                if(Img_TypeIcon)
                {
                    Img_TypeIcon.sprite = IconManager.IconIns.UI_CoreIcon;
                }

                idSelector = 3;
                break;
        }

        // Only the selected box is activated, and it becomes CurrentDetailBox before
        // ConvertProperty runs, because ConvertProperty sizes its placeholder rows from that box's
        // TextList.
        for(int i = 0; i < this.DetailBoxList.Count; i++)
        {
            if(i == idSelector)
            {
                this.DetailBoxList[i].gameObject.SetActive(true);
                this.CurrentDetailBox = this.DetailBoxList[i];
                ConvertProperty(eid, type);
            }
            else
            {
                this.DetailBoxList[i].gameObject.SetActive(false);
            }
        }

        // Forces the layout under ContentParent to recompute now, so resized texts and toggled
        // sections take effect without waiting a frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(this.ContentParent);
    }

    /// <summary>
    /// Shows or hides both ability upgrade rows together.
    /// </summary>
    public void ToggleAbUpPart(bool toggle)
    {
        AbilityUp1IconParent.SetActive(toggle);
        AbilityUp2IconParent.SetActive(toggle);
    }

    /// <summary>
    /// Loads the weapon record from GearData and copies the fields the panel needs into MyWData;
    /// _weaponData keeps the full record.
    /// </summary>
    protected void GetWeaponDataByID(int EID)
    {
        this._weaponData = GearData.GetWeaponDetailInfor(EID);

        this.MyWData.Name = this._weaponData.Name;
        this.MyWData.Mass = this._weaponData.Mass;
        this.MyWData.Dmg = this._weaponData.Dmg;
        this.MyWData.MaxDmg = this._weaponData.MaxDmg;
        this.MyWData.AtkSpd = this._weaponData.AtkSpd;
        this.MyWData.CritChance = this._weaponData.CritChance;
        this.MyWData.HeatIncr = this._weaponData.HeatIncr;
        this.MyWData.HeatTime = this._weaponData.HeatTime;
        this.MyWData.RotateSpeed = this._weaponData.RotateSpeed;
        this.MyWData.Description = this._weaponData.Description;
        this.MyWData.AbilityDescription = this._weaponData.AbilityDescription;
    }
    protected void GetArmorDataByID(int EID)
    {
        this._armorData = GearData.GetArmorDetailInfor(EID);

        this.MyAData.Name = this._armorData.Name;
        this.MyAData.Mass = this._armorData.Mass;
        this.MyAData.VoidDamageRate = this._armorData.VoidDamageRate;
        this.MyAData.MaxSieldValue = this._armorData.MaxSieldValue;
        this.MyAData.MaxStructValue = this._armorData.MaxStructValue;
        this.MyAData.CurrentStructValue = this._armorData.CurrentStructValue;
        this.MyAData.Description = this._armorData.Description;
        this.MyAData.AbilityDescription = this._armorData.AbilityDescription;
        this.MyAData.AbilityDescriptionUp1 = this._armorData.AbilityDescriptionUp1;
        this.MyAData.AbilityDescriptionUp2 = this._armorData.AbilityDescriptionUp2;
        this.MyAData.PerPointAbUpDesc = this._armorData.PerPointAbUpDesc;

        // Armor already spawned in the lab reports its live structure value. Otherwise the panel
        // assumes full structure, so the structure bar reads 1.
        if (MachineLabUI.Instance.EquipGearPanle.AllEverSpawnedEDict.ContainsKey(EID))
        {
            this.MyAData.CurrentStructValue =
                (MachineLabUI.Instance.EquipGearPanle.AllEverSpawnedEDict[EID] as BasicArmor).currentStructV;
        }
        else
        {
            MyAData.CurrentStructValue = MyAData.MaxStructValue;
        }
    }
    protected void GetEngineDataByID(int EID)
    {
        this._engineData = GearData.GetEngineDetailInfor(EID);

        this.MyEData.Name = this._engineData.Name;
        this.MyEData.Mass = this._engineData.Mass;
        this.MyEData.CarryWeight = this._engineData.CarryWeight;
        this.MyEData.MaxSpeed = this._engineData.MaxSpeed;
        this.MyEData.MinSpeed = this._engineData.MinSpeed;
        this.MyEData.Description = this._engineData.Description;
        this.MyEData.AbilityDescription = this._engineData.AbilityDescription;
        this.MyEData.AbilityDescriptionUp1 = this._engineData.AbilityDescriptionUp1;
        this.MyEData.AbilityDescriptionUp2 = this._engineData.AbilityDescriptionUp2;
        this.MyEData.PerPointAbUpDesc = this._engineData.PerPointAbUpDesc;
    }
    protected void GetCoreDataByID(int EID)
    {
        this._coreData = GearData.GetCoreDetailInfor(EID);

        this.MyCData.Name = this._coreData.Name;
        this.MyCData.Mass = this._coreData.Mass;
        this.MyCData.ElecLimDelta = this._coreData.ElecLimDelta;
        this.MyCData.ElecRecover = this._coreData.ElecRecover;
        this.MyCData.Description = this._coreData.Description;
        this.MyCData.AbilityDescription = this._coreData.AbilityDescription;
    }

    /// <summary>
    /// 将背包内装备数据转换为详情字符串并展示
    /// </summary>
    protected void ConvertProperty(int id, Equipment.EquipmentType type)
    {
        if (RecycleGroup)
        {
            this.RecycleGroup.SetActive(true);
        }
        this.StoryGroup.SetActive(true);
        AbilityDesBoxRoot.SetActive(true);
        this.CurrentEInfoType = type;
        // TextList fills the current box's rows in order and BarList fills its bars. The order of
        // Add calls in each branch below must match the box layout.
        List<string> TextList = new List<string>();
        List<float> BarList = new List<float>(); 

        // Optional parts are reset first. The electricity cost, upgrade rows and per-point title
        // are hidden, and only the armor and engine branches or CompleteBodyEquipmentAAbInfo turn
        // them back on.
        ElecCostTxt.gameObject.SetActive(false);
        ElecCostTxt.transform.parent.gameObject.SetActive(false);

        ToggleAbUpPart(false);
        PerPointAbTile.transform.parent.gameObject.SetActive(false);
        PerPointAbTile.gameObject.SetActive(false);
        switch (type)
        {
            case Equipment.EquipmentType.Weapon:
                // Empty slot: one -- per row of the box, with the second-to-last row blanked. For
                // example, a box with 10 rows gets eight --, one empty string, then a final --.
                // The single bar is zeroed.
                if(id == 0)
                {
                    for(int i = 0; i < this.CurrentDetailBox.TextList.Count; i++)
                    {
                        TextList.Add("--");
                    }
                    TextList[TextList.Count - 2] = string.Empty;

                    BarList.Add(0);

                    ToggleAbUpPart(false);
                    CheckAbTitleBoxNDesBos("");
                    break;
                }
                // Weapon rows are: name, mass in tonnes, damage, attack speed, crit chance as a
                // percent (0.5 gives 50%), heat increase, heat time, rotate speed, ability text,
                // description. A loaded weapon adds no bar value.
                GetWeaponDataByID(id);
                TextList.Add(this.MyWData.Name);
                TextList.Add((this.MyWData.Mass / this.m_MassDisplayReduceParam).ToString() + "t");
                TextList.Add((this.MyWData.Dmg).ToString());
                TextList.Add((this.MyWData.AtkSpd).ToString());
                TextList.Add((this.MyWData.CritChance * 100).ToString() + "%");
                TextList.Add((this.MyWData.HeatIncr).ToString());
                TextList.Add((this.MyWData.HeatTime).ToString());
                TextList.Add((this.MyWData.RotateSpeed).ToString());
                ToggleAbUpPart(false);
                TextList.Add(this.MyWData.AbilityDescription);
                TextList.Add(this.MyWData.Description);
                CheckAbTitleBoxNDesBos(this.MyWData.AbilityDescription);
                break;
            case Equipment.EquipmentType.Armor:
                if(id == 0)
                {
                    for (int i = 0; i < this.CurrentDetailBox.TextList.Count; i++)
                    {
                        TextList.Add("--");
                    }
                    TextList[TextList.Count - 2] = string.Empty;

                    // An empty armor box gets two zero bar values, but a loaded armor adds only
                    // one.
                    for (int i = 0; i < 2; i++)
                    {
                        BarList.Add(0);
                    }

                    ToggleAbUpPart(false);
                    CheckAbTitleBoxNDesBos(""); 
                    break;
                }
                GetArmorDataByID(id);
                TextList.Add(this.MyAData.Name);
                TextList.Add((this.MyAData.Mass / this.m_MassDisplayReduceParam).ToString() + "t");
                TextList.Add((this.MyAData.VoidDamageRate * 100).ToString() + "%");
                TextList.Add((this.MyAData.MaxSieldValue).ToString());
                TextList.Add((this.MyAData.MaxStructValue).ToString());

                // The upgrade rows appear when either upgrade text is non-empty. Upgrade texts
                // that come without a per-point description are logged as an error, but the rows
                // still show.
                if (MyAData.AbilityDescriptionUp1 != "" || MyAData.AbilityDescriptionUp2 != "")
                {
                    ToggleAbUpPart(true);
                }
                else
                {
                    ToggleAbUpPart(false);
                }
                
                if (MyAData.PerPointAbUpDesc != "")
                {
                    PerPointAbTile.gameObject.SetActive(true);
                    PerPointAbTile.transform.parent.gameObject.SetActive(true);
                }
                else if (MyAData.AbilityDescriptionUp1 != "" || MyAData.AbilityDescriptionUp2 != "")
                {
                    Debug.LogError("You find something should not exist");
                }
                

                // After the stats, armor adds: the ability text, then the per-point upgrade text
                // prefixed with the SLEffect caption (or an empty string), then the description.
                TextList.Add(this.MyAData.AbilityDescription);
                if (MyAData.PerPointAbUpDesc != "")
                {
                    TextList.Add(UITextManager.SLEffect + this.MyAData.PerPointAbUpDesc);
                }
                else
                {
                    TextList.Add("");
                }
                
                m_CurLv2AbilityDesc = this.MyAData.AbilityDescriptionUp1;
                m_CurLv3AbilityDesc = this.MyAData.AbilityDescriptionUp2;
                
                TextList.Add(this.MyAData.Description);
                CheckAbTitleBoxNDesBos(this.MyAData.AbilityDescription);
                // Structure bar as a float fraction, e.g. 300 current out of 1200 max gives 0.25.
                BarList.Add((float)this.MyAData.CurrentStructValue / (float)this.MyAData.MaxStructValue);
                break;
            case Equipment.EquipmentType.Engine:
                if (id == 0)
                {
                    for (int i = 0; i < this.CurrentDetailBox.TextList.Count; i++)
                    {
                        TextList.Add("--");
                    }
                    TextList[TextList.Count - 2] = string.Empty;

                    BarList.Add(0);
                    ToggleAbUpPart(false);
                    CheckAbTitleBoxNDesBos(""); 
                    break;
                }
                // Engine rows are: name, mass and carry weight (both in tonnes), max speed, min
                // speed, then the same ability, per-point and description rows as armor. Unlike
                // armor, upgrades without a per-point text are not logged.
                GetEngineDataByID(id);
                TextList.Add(this.MyEData.Name);
                TextList.Add((this.MyEData.Mass / this.m_MassDisplayReduceParam).ToString() + "t");
                TextList.Add((this.MyEData.CarryWeight / this.m_MassDisplayReduceParam).ToString() + "t");
                TextList.Add((this.MyEData.MaxSpeed).ToString());
                TextList.Add((this.MyEData.MinSpeed).ToString());

                if (MyEData.AbilityDescriptionUp1 != "" || MyEData.AbilityDescriptionUp2 != "")
                {
                    ToggleAbUpPart(true);
                }
                else
                {
                    ToggleAbUpPart(false);
                }
                if(MyEData.PerPointAbUpDesc != "")
                {
                    PerPointAbTile.gameObject.SetActive(true);
                    PerPointAbTile.transform.parent.gameObject.SetActive(true);
                }

                TextList.Add(this.MyEData.AbilityDescription);
                if (MyEData.PerPointAbUpDesc != "")
                {
                    TextList.Add(UITextManager.SLEffect + this.MyEData.PerPointAbUpDesc);
                }
                else
                {
                    TextList.Add("");
                }
                m_CurLv2AbilityDesc = this.MyEData.AbilityDescriptionUp1;
                m_CurLv3AbilityDesc = this.MyEData.AbilityDescriptionUp2;
                
                TextList.Add(this.MyEData.Description);
                CheckAbTitleBoxNDesBos(this.MyEData.AbilityDescription);
                break;
            case Equipment.EquipmentType.Core:
                if(id == 0)
                {
                    for (int i = 0; i < this.CurrentDetailBox.TextList.Count; i++)
                    {
                        TextList.Add("--");
                    }
                    TextList[TextList.Count - 2] = string.Empty;
                    ToggleAbUpPart(false);
                    CheckAbTitleBoxNDesBos(""); 
                    break;
                }
                // Core rows are: name, mass in tonnes, electricity limit delta, electricity
                // recovery, ability text, description. Cores add no bar values, loaded or empty.
                GetCoreDataByID(id);
                TextList.Add(this.MyCData.Name);
                TextList.Add((this.MyCData.Mass / this.m_MassDisplayReduceParam).ToString() + "t");
                TextList.Add((this.MyCData.ElecLimDelta).ToString() ?? "");
                TextList.Add((this.MyCData.ElecRecover).ToString() ?? "");
                ToggleAbUpPart(false);
                TextList.Add(this.MyCData.AbilityDescription);
                TextList.Add(this.MyCData.Description);
                CheckAbTitleBoxNDesBos(this.MyCData.AbilityDescription);
                break;
        }

        // Pushes rows and bars to the box, then recolours the upgrade texts with the quality
        // colours that ShowEqDetailInfo set earlier.
        this.CurrentDetailBox.UpdateDetailData(TextList);
        this.CurrentDetailBox.UpdateBarValue(BarList);

        UpdateSkillColor();

        

        // Weapons and cores always read as passive. Armor and engine look up the gear object to
        // choose between active and passive and to show the cost.
        switch (type)
        {
            case Equipment.EquipmentType.Weapon:
                AbilityTitleText.text = UITextManager.EquipPassiveSkill;
                break;
            case Equipment.EquipmentType.Armor:
                CompleteBodyEquipmentAAbInfo(id);
                break;
            case Equipment.EquipmentType.Engine:
                CompleteBodyEquipmentAAbInfo(id);
                break;
            case Equipment.EquipmentType.Core:
                AbilityTitleText.text = UITextManager.EquipPassiveSkill;
                break;
        }
    }

    /// <summary>
    /// Hides the ability title and description when the gear's ability text is null or empty, and
    /// shows both otherwise. This overrides the unconditional activation at the top of
    /// ConvertProperty.
    /// </summary>
    private void CheckAbTitleBoxNDesBos(string abilityDes)
    {
        if (string.IsNullOrEmpty(abilityDes))
        {
            AbilityTitleBox.SetActive(false);
            AbilityDesBoxRoot.SetActive(false);
        }
        else
        {
            AbilityDesBoxRoot.SetActive(true);
            AbilityTitleBox.SetActive(true);
        }
    }

    /// <summary>
    /// Highlights the upgrade row that matches the player's current active ability level. Lv2
    /// lights the first row; Lv3 lights only the second and greys the first; any other level greys
    /// both. Each row is a caption plus a description, both wrapped in the same colour through
    /// ColorDef.
    /// </summary>
    public void UpdateSkillColor()
    {
        switch (MainLevelScene.PlayerSc.CurAAbLevel)
        {
            case BasicBEActiveAb.LevelOfAAb.Lv2:
                AbilityUp1Icon.color = this.m_ActiveColor;
                AbilityUp1Text.text = (ColorDef.GetColoredString(UITextManager.SkillLv2, this.m_ActiveColor)) + (ColorDef.GetColoredString(m_CurLv2AbilityDesc, this.m_ActiveColor));
                AbilityUp2Icon.color = this.m_InActiveColor;
                AbilityUp2Text.text = (ColorDef.GetColoredString(UITextManager.SkillLv3, this.m_InActiveColor)) + (ColorDef.GetColoredString(m_CurLv3AbilityDesc, this.m_InActiveColor));
                break;
            case BasicBEActiveAb.LevelOfAAb.Lv3:
                AbilityUp1Icon.color = this.m_InActiveColor;
                AbilityUp1Text.text = (ColorDef.GetColoredString(UITextManager.SkillLv2, this.m_InActiveColor)) + (ColorDef.GetColoredString(m_CurLv2AbilityDesc, this.m_InActiveColor));
                AbilityUp2Icon.color = this.m_ActiveColor;
                AbilityUp2Text.text = (ColorDef.GetColoredString(UITextManager.SkillLv3, this.m_ActiveColor)) + (ColorDef.GetColoredString(m_CurLv3AbilityDesc, this.m_ActiveColor));
                break;
            default:
                AbilityUp1Icon.color = this.m_InActiveColor;
                AbilityUp1Text.text = (ColorDef.GetColoredString(UITextManager.SkillLv2, this.m_InActiveColor)) + (ColorDef.GetColoredString(m_CurLv2AbilityDesc, this.m_InActiveColor));
                AbilityUp2Icon.color = this.m_InActiveColor;
                AbilityUp2Text.text = (ColorDef.GetColoredString(UITextManager.SkillLv3, this.m_InActiveColor)) + (ColorDef.GetColoredString(m_CurLv3AbilityDesc, this.m_InActiveColor));
                break;
        }
    }

    /// <summary>
    /// Decides whether an armor or engine has an active ability. Gear spawned in the lab is read
    /// from its live object; anything else comes from the LootManager prefab dictionary, whose
    /// indexer needs eid to be present. If no BodyEquipment is found, the cost text is hidden and
    /// the title keeps its previous text.
    /// </summary>
    public void CompleteBodyEquipmentAAbInfo(int eid)
    {
        BodyEquipment bodyEquipment = null;

        //Attention: 这里需要知道它是不是当前设定器里已经装备的武器
        //如果是就用当前在场上的对象来获得具体信息
        //如果不是，因为当前设定器里的物体都是直接实例化出来的
        //（虚拟的），需要从AllEquipmentDict读取装备列表
        if (MachineLabUI.Instance.EquipGearPanle.AllEverSpawnedEDict.ContainsKey(eid))
        {
            bodyEquipment = MachineLabUI.Instance.EquipGearPanle.AllEverSpawnedEDict[eid].GetComponent<BodyEquipment>();
        }
        else
        {
            GameObject b = LootManager.LootMngIns.AllEquipmentDict[eid];
            if (b)
            {
                bodyEquipment = b.GetComponent<BodyEquipment>();
            }
        }

        if (bodyEquipment)
        {
            if(bodyEquipment.MyActiveAbility)
            {
                AbilityTitleText.text = UITextManager.EquipActiveSkill;
                //AAbility Related
                ElecCostTxt.transform.parent.gameObject.SetActive(true);
                ElecCostTxt.gameObject.SetActive(true);
                // The cost row reads the SkillCost caption followed by the ability's fixed
                // electricity cost.
                ElecCostTxt.text = UITextManager.SkillCost + (bodyEquipment.MyActiveAbility.ElecFixedCost).ToString();
            }
            else
            {
                AbilityTitleText.text = UITextManager.EquipPassiveSkill;

                ElecCostTxt.transform.parent.gameObject.SetActive(false);
                ElecCostTxt.gameObject.SetActive(false);
                ElecCostTxt.text = "";
            }
            
        }
        else
        {
            ElecCostTxt.transform.parent.gameObject.SetActive(false);
            ElecCostTxt.gameObject.SetActive(false);
            ElecCostTxt.text = "";
        }
    }

    #region 用于对比属性的方法   EquipID = 0 表示无对比对象

    /// <summary>
    /// Compares the cached data of this panel's gear against the lab panel's UI data for targetEID.
    /// An id of 0 means no target and leaves the previous compare output untouched. The cached data
    /// must already hold this panel's gear, and targetEID must be a key in the dictionary for that
    /// type.
    /// </summary>
    public void CompareProperty(int targetEID, Equipment.EquipmentType type)
    {
        if (targetEID == 0)
        {
            return;
        }
        switch (type)
        {
            case Equipment.EquipmentType.Weapon:
                WeaponDataForUI gData = MachineLabUI.Instance.EquipGearPanle.WeaponUIDataDic[targetEID];
                CompareWeaponProperty(this.MyWData, gData);
                break;
            case Equipment.EquipmentType.Armor:
                ArmorDataForUI aData = MachineLabUI.Instance.EquipGearPanle.ArmorUIDataDic[targetEID];
                CompareArmorProperty(this.MyAData, aData);
                break;
            case Equipment.EquipmentType.Engine:
                EngineDataForUI eData = MachineLabUI.Instance.EquipGearPanle.EngineUIDataDic[targetEID];
                CompareEngineProperty(this.MyEData, eData);
                break;
            case Equipment.EquipmentType.Core:
                CoreDataForUI cData = MachineLabUI.Instance.EquipGearPanle.CoreUIDataDic[targetEID];
                CompareCoreProperty(this.MyCData, cData);
                break;
        }
    }

    /// <summary>
    /// 作为比较对象的时候，将各属性与0比较并展示
    /// </summary>
    /// <param name="type"></param>
    public void ShowAllPositive(Equipment.EquipmentType type)
    {
        // Compares each stat against zero. Every nonzero Positive stat reads Stronger and every
        // nonzero Negative stat (mass, attack speed, heat) reads Weaker; for example, mass 1500
        // gives 1.50t, Weaker.
        this.CompVOutputList.Clear();
        switch (type)
        {
            case Equipment.EquipmentType.Armor:
                this.CompareArmorProperty(this.MyAData);
                break;
            case Equipment.EquipmentType.Core:
                this.CompareCoreProperty(this.MyCData);
                break;
            case Equipment.EquipmentType.Engine:
                this.CompareEngineProperty(this.MyEData);
                break;
            case Equipment.EquipmentType.Weapon:
                this.CompareWeaponProperty(this.MyWData);
                break;
        }

        
        // Pushes the list to the box again after the compare method has done so. For a type that
        // matches no case, it sends the empty list cleared at the top.
        this.CurrentDetailBox.UpdateCompareData(this.CompVOutputList);
    }

    /// <summary>
    /// Takes the compare texts from the current box, replacing the inspector-assigned list, then
    /// shows or hides each one.
    /// </summary>
    public void ShowCompareText(bool b)
    {
        this.CompareTextList = this.CurrentDetailBox.PropCompareTextList;
        for (int i = 0; i < this.CompareTextList.Count; i++)
        {
            this.CompareTextList[i].gameObject.SetActive(b);
        }
    }

    /// <summary>
    /// Gives a verdict from comparing myProp with targetProp under the given polarity; equal values
    /// give Equal whatever the polarity. The displayed Value is myProp itself, formatted, not the
    /// difference. For example, attack speed 0.5 against 0.8 with Negative polarity gives Stronger
    /// and 0.50.
    /// </summary>
    protected OutputOfCompareV ComparePropertyValue(
        float myProp, float targetProp, ShowTypeOfProp showType, PolarityOfProp polarity, int decimalCount)
    {
        OutputOfCompareV _res;
        _res = new OutputOfCompareV();

        float diff = Mathf.Abs(myProp - targetProp);
        if(myProp > targetProp)
        {
            switch(polarity)
            {
                case PolarityOfProp.Positive://正向属性，比对对象更弱
                    _res.Result = ResultOfCompareV.Stronger;
                    break;
                case PolarityOfProp.Negative://反向属性，比对对象更加强大
                    _res.Result = ResultOfCompareV.Weaker;
                    break;
            }
        }
        else if(myProp < targetProp)
        {
            switch (polarity)
            {
                case PolarityOfProp.Positive:
                    _res.Result = ResultOfCompareV.Weaker;
                    break;
                case PolarityOfProp.Negative:
                    _res.Result = ResultOfCompareV.Stronger;
                    break;
            }
        }
        else
        {
            _res.Result= ResultOfCompareV.Equal;
        }

        string diffStr = ConvertCompareString(myProp, showType, decimalCount);

        _res.Value = diffStr;
        

        return _res;
    }

    /// <summary>
    /// Same verdict rules, but Value is the given text outres, unchanged. It is used when the shown
    /// text is not the compared number, as with weapon damage.
    /// </summary>
    protected OutputOfCompareV ComparePropertyValue(
        string outres, float myProp, float targetProp, ShowTypeOfProp showType, PolarityOfProp polarity, int decimalCount)
    {
        OutputOfCompareV _res;
        _res = new OutputOfCompareV();

        float diff = Mathf.Abs(myProp - targetProp);
        if (myProp > targetProp)
        {
            switch (polarity)
            {
                case PolarityOfProp.Positive://正向属性，比对对象更弱
                    _res.Result = ResultOfCompareV.Stronger;
                    break;
                case PolarityOfProp.Negative://反向属性，比对对象更加强大
                    _res.Result = ResultOfCompareV.Weaker;
                    break;
            }
        }
        else if (myProp < targetProp)
        {
            switch (polarity)
            {
                case PolarityOfProp.Positive:
                    _res.Result = ResultOfCompareV.Weaker;
                    break;
                case PolarityOfProp.Negative:
                    _res.Result = ResultOfCompareV.Stronger;
                    break;
            }
        }
        else
        {
            _res.Result = ResultOfCompareV.Equal;
        }

        string diffStr = ConvertCompareString(outres, showType, decimalCount);

        _res.Value = diffStr;


        return _res;
    }

    /// <summary>
    /// Origin formats with decimalCount 0, 1 or 2, and any other count falls back to F0. MassType
    /// divides by m_MassTypeChangeParam and always prints two decimals. RateType multiplies by 100
    /// and always prints one decimal plus %, so 0.25 gives 25.0%. These last two ignore
    /// decimalCount.
    /// </summary>
    protected string ConvertCompareString(float originValue, ShowTypeOfProp showType, int decimalCount)
    {
        string res = "";
        string formatStr = "F0";
        switch (decimalCount)
        {
            case 0:
                formatStr = "F0";
                break;
            case 1:
                formatStr = "F1";
                break;
            case 2:
                formatStr = "F2";
                break;
        }
        switch(showType)
        {
            case ShowTypeOfProp.Origin:
                res = originValue.ToString(formatStr);
                break;
            case ShowTypeOfProp.MassType:
                res = (originValue / this.m_MassTypeChangeParam).ToString("F2");
                break;
            case ShowTypeOfProp.RateType:
                res = (originValue * 100).ToString("F1") + "%";
                break;
        }
        return res;
    }
    /// <summary>
    /// Text overload: returns the text as given and ignores showType and decimalCount.
    /// </summary>
    protected string ConvertCompareString(string originValue, ShowTypeOfProp showType, int decimalCount)
    {
        string res = originValue;
        return res;
    }

    /// <summary>
    /// Weapon stats in fixed order: mass, damage, attack speed, crit, heat increase, heat time,
    /// rotate speed. Returns before clearing when no box is set.
    /// </summary>
    protected void CompareWeaponProperty(WeaponDataForUI myData, WeaponDataForUI data)
    {
        if (this.CurrentDetailBox == null)
        {
            return;
        }
        this.CompVOutputList.Clear();

        OutputOfCompareV _res;
        //武器重量
        _res = ComparePropertyValue((float)myData.Mass, (float)data.Mass, ShowTypeOfProp.MassType, PolarityOfProp.Negative, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //武器伤害
        _res = ComparePropertyValue(myData.Dmg, myData.MaxDmg, data.MaxDmg, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 0);
        this.CompVOutputList.Add(_res);

        //攻击速率
        _res = ComparePropertyValue(myData.AtkSpd, data.AtkSpd, ShowTypeOfProp.Origin, PolarityOfProp.Negative, 2);
        this.CompVOutputList.Add(_res);

        //暴击几率
        _res = ComparePropertyValue(myData.CritChance, data.CritChance, ShowTypeOfProp.RateType, PolarityOfProp.Positive, 1);
        this.CompVOutputList.Add(_res);

        //热能增加
        _res = ComparePropertyValue(myData.HeatIncr, data.HeatIncr, ShowTypeOfProp.Origin, PolarityOfProp.Negative, 1);
        this.CompVOutputList.Add(_res);

        //热能时间
        _res = ComparePropertyValue(myData.HeatTime, data.HeatTime, ShowTypeOfProp.Origin, PolarityOfProp.Negative, 1);
        this.CompVOutputList.Add(_res);

        //旋转速率
        _res = ComparePropertyValue(myData.RotateSpeed, data.RotateSpeed, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 2);
        this.CompVOutputList.Add(_res);

        // The list is built even while the box is inactive in the hierarchy, but it is only pushed
        // when the box is active.
        if (!this.CurrentDetailBox.gameObject.activeInHierarchy)
        {
            return;
        }
        this.CurrentDetailBox.UpdateCompareData(this.CompVOutputList);
    }
    /// <summary>
    /// Against zero, the damage row shows MaxDmg with no decimals instead of the Dmg text, and the
    /// box is pushed without an active check.
    /// </summary>
    protected void CompareWeaponProperty(WeaponDataForUI myData)
    {
        this.CompVOutputList.Clear();

        OutputOfCompareV _res;
        //武器重量
        _res = ComparePropertyValue((float)myData.Mass, 0, ShowTypeOfProp.MassType, PolarityOfProp.Negative, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //武器伤害
        _res = ComparePropertyValue(myData.MaxDmg, 0, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 0);
        this.CompVOutputList.Add(_res);

        //攻击速率
        _res = ComparePropertyValue(myData.AtkSpd, 0, ShowTypeOfProp.Origin, PolarityOfProp.Negative, 2);
        this.CompVOutputList.Add(_res);

        //暴击几率
        _res = ComparePropertyValue(myData.CritChance, 0, ShowTypeOfProp.RateType, PolarityOfProp.Positive, 1);
        this.CompVOutputList.Add(_res);

        //热能增加
        _res = ComparePropertyValue(myData.HeatIncr, 0, ShowTypeOfProp.Origin, PolarityOfProp.Negative, 1);
        this.CompVOutputList.Add(_res);

        //热能时间
        _res = ComparePropertyValue(myData.HeatTime, 0, ShowTypeOfProp.Origin, PolarityOfProp.Negative, 1);
        this.CompVOutputList.Add(_res);

        //旋转速率
        _res = ComparePropertyValue(myData.RotateSpeed, 0, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 2);
        this.CompVOutputList.Add(_res);


        this.CurrentDetailBox.UpdateCompareData(this.CompVOutputList);
    }

    /// <summary>
    /// Armor order: mass, damage avoid rate as a percent, max shield, max structure. Current
    /// structure is not compared.
    /// </summary>
    protected void CompareArmorProperty(ArmorDataForUI myData, ArmorDataForUI data)
    {
        this.CompVOutputList.Clear();

        OutputOfCompareV _res;
        //重量
        _res = ComparePropertyValue((float)myData.Mass, (float)data.Mass, ShowTypeOfProp.MassType, PolarityOfProp.Negative, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //虚幻抗性
        _res = ComparePropertyValue(myData.VoidDamageRate, data.VoidDamageRate, ShowTypeOfProp.RateType, PolarityOfProp.Positive, 1);
        this.CompVOutputList.Add(_res);

        //护盾最大值
        _res = ComparePropertyValue((float)myData.MaxSieldValue, (float)data.MaxSieldValue, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 0);
        this.CompVOutputList.Add(_res);

        //最大结构
        _res = ComparePropertyValue((float)myData.MaxStructValue, (float)data.MaxStructValue, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 0);
        this.CompVOutputList.Add(_res);

        this.CurrentDetailBox.UpdateCompareData(this.CompVOutputList);
    }
    protected void CompareArmorProperty(ArmorDataForUI myData)
    {
        this.CompVOutputList.Clear();

        OutputOfCompareV _res;
        //重量
        _res = ComparePropertyValue((float)myData.Mass, 0, ShowTypeOfProp.MassType, PolarityOfProp.Negative, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //虚幻抗性
        _res = ComparePropertyValue(myData.VoidDamageRate, 0, ShowTypeOfProp.RateType, PolarityOfProp.Positive, 1);
        this.CompVOutputList.Add(_res);

        //护盾最大值
        _res = ComparePropertyValue((float)myData.MaxSieldValue, 0, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 0);
        this.CompVOutputList.Add(_res);

        //最大结构
        _res = ComparePropertyValue((float)myData.MaxStructValue, 0, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 0);
        this.CompVOutputList.Add(_res);

        this.CurrentDetailBox.UpdateCompareData(this.CompVOutputList);
    }

    /// <summary>
    /// Engine order: mass, carry weight (both in tonnes), max speed, min speed. Carry weight is
    /// Positive, so more of it is Stronger, while more mass is Weaker.
    /// </summary>
    protected void CompareEngineProperty(EngineDataForUI myData, EngineDataForUI data)
    {
        this.CompVOutputList.Clear();

        OutputOfCompareV _res;
        //重量
        _res = ComparePropertyValue((float)myData.Mass, (float)data.Mass, ShowTypeOfProp.MassType, PolarityOfProp.Negative, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //载重
        _res = ComparePropertyValue((float)myData.CarryWeight, (float)data.CarryWeight, ShowTypeOfProp.MassType, PolarityOfProp.Positive, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //最大速率
        _res = ComparePropertyValue((float)myData.MaxSpeed, (float)data.MaxSpeed, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 2);
        this.CompVOutputList.Add(_res);

        //最小速率
        _res = ComparePropertyValue((float)myData.MinSpeed, (float)data.MinSpeed, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 2);
        this.CompVOutputList.Add(_res);

        this.CurrentDetailBox.UpdateCompareData(this.CompVOutputList);
    }
    protected void CompareEngineProperty(EngineDataForUI myData)
    {
        this.CompVOutputList.Clear();

        OutputOfCompareV _res;
        //重量
        _res = ComparePropertyValue((float)myData.Mass, 0, ShowTypeOfProp.MassType, PolarityOfProp.Negative, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //载重
        _res = ComparePropertyValue((float)myData.CarryWeight, 0, ShowTypeOfProp.MassType, PolarityOfProp.Positive, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //最大速率
        _res = ComparePropertyValue((float)myData.MaxSpeed, 0, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 2);
        this.CompVOutputList.Add(_res);

        //最小速率
        _res = ComparePropertyValue((float)myData.MinSpeed, 0, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 2);
        this.CompVOutputList.Add(_res);

        this.CurrentDetailBox.UpdateCompareData(this.CompVOutputList);
    }

    /// <summary>
    /// Core order: mass, electricity limit delta with no decimals, electricity recovery with two
    /// decimals.
    /// </summary>
    protected void CompareCoreProperty(CoreDataForUI myData, CoreDataForUI data)
    {
        this.CompVOutputList.Clear();

        OutputOfCompareV _res;
        //重量
        _res = ComparePropertyValue((float)myData.Mass, (float)data.Mass, ShowTypeOfProp.MassType, PolarityOfProp.Negative, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //电力溢出
        _res = ComparePropertyValue(myData.ElecLimDelta, data.ElecLimDelta, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 0);
        this.CompVOutputList.Add(_res);

        //电力恢复速率
        _res = ComparePropertyValue(myData.ElecRecover, data.ElecRecover, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 2);
        this.CompVOutputList.Add(_res);

        this.CurrentDetailBox.UpdateCompareData(this.CompVOutputList);
    }
    protected void CompareCoreProperty(CoreDataForUI myData)
    {
        this.CompVOutputList.Clear();

        OutputOfCompareV _res;
        //重量
        _res = ComparePropertyValue((float)myData.Mass, 0, ShowTypeOfProp.MassType, PolarityOfProp.Negative, 2);
        _res.Value = _res.Value + "t";
        this.CompVOutputList.Add(_res);

        //电力溢出
        _res = ComparePropertyValue(myData.ElecLimDelta, 0, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 0);
        this.CompVOutputList.Add(_res);

        //电力恢复速率
        _res = ComparePropertyValue(myData.ElecRecover, 0, ShowTypeOfProp.Origin, PolarityOfProp.Positive, 2);
        this.CompVOutputList.Add(_res);

        this.CurrentDetailBox.UpdateCompareData(this.CompVOutputList);
    }

    #endregion
    /// <summary>
    /// GetGearRecyclePrice is called twice. Index 0 goes to RecycleSMText and index 1 to
    /// RecycleSDText, so the returned collection needs at least two entries.
    /// </summary>
    public void ShowRecyclePrice(int EID)
    {
        RecycleSMText.gameObject.SetActive(true);
        RecycleSMText.text = CurrencyMng.CurrencyMngIns.GetGearRecyclePrice(EID)[0].ToString();

        RecycleSDText.gameObject.SetActive(true);
        RecycleSDText.text = CurrencyMng.CurrencyMngIns.GetGearRecyclePrice(EID)[1].ToString();
    }

    /// <summary>
    /// Meant to be called each frame while scrolling is held. Unscaled time keeps the speed the
    /// same when Time.timeScale changes or is zero. A positive y moves toward the top of the
    /// content.
    /// </summary>
    public void KeepScrollUp()
    {
        if(this.MyScroll == null)
        {
            return;
        }
        this.MyScroll.normalizedPosition += new Vector2(0, this.ScrollSpd) * Time.unscaledDeltaTime;
    }

    public void KeepScrollDown()
    {
        if (this.MyScroll == null)
        {
            return;
        }
        this.MyScroll.normalizedPosition += new Vector2(0, -this.ScrollSpd) * Time.unscaledDeltaTime;
    }

    /// <summary>
    /// Inventory mode: the install hint and decompose bar are visible, the unload hint is hidden,
    /// and the fill is reset to empty.
    /// </summary>
    public void SwitchKeyTipToInventoryMode()
    {
        this.KeyTipGroup.SetActive(true);
        this.InstallKeyTip.SetActive(true);
        this.UnloadKeyTip.SetActive(false);
        this.DecomposeProgressBar.SetActive(true);
        this.DecomposeProgressImg.gameObject.SetActive(true);
        this.UpdateDecomposeBarImg(0);
    }

    /// <summary>
    /// Equipped mode is the reverse: only the unload hint shows, there is no decompose bar, and the
    /// fill is reset.
    /// </summary>
    public void SwitchKeyTipToEquippedEMode()
    {
        this.KeyTipGroup.SetActive(true);
        this.InstallKeyTip.SetActive(false);
        this.UnloadKeyTip.SetActive(true);
        this.DecomposeProgressBar.SetActive(false);
        this.DecomposeProgressImg.gameObject.SetActive(false);
        this.UpdateDecomposeBarImg(0);
    }

    /// <summary>
    /// 比较特殊的情形用来关KeyTipGroup
    /// </summary>
    public void CloseKeyTipGroup()
    {
        // Hides the whole hint group. Child visibility stays as the last mode set it, and the fill
        // is cleared.
        this.KeyTipGroup.SetActive(false);
        this.UpdateDecomposeBarImg(0);
    }

    /// <summary>
    /// Sets the decompose fill, where 0 is empty and 1 is full. Does nothing when no image is
    /// assigned.
    /// </summary>
    public void UpdateDecomposeBarImg(float rate)
    {
        if(this.DecomposeProgressImg == null)
        {
            return;
        }

        this.DecomposeProgressImg.fillAmount = rate;
    }

}

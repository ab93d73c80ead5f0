/*
 * Fills many UI Text labels with strings from UITextManager so they follow the current language.
 * Start subscribes InitialText to OnLangChangeEvent and then calls it once, so labels get text at
 * startup and again after each language change. Array fields let one string go to several labels,
 * and single fields take one string each. The Foldout and Tooltip attributes only arrange and
 * annotate the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using Pixeye.Unity;
using TMPro;

public class TextLink : MonoBehaviour
{
    /// <summary>
    /// Foldout comes from Pixeye.Unity and only groups the fields that follow in the inspector. It
    /// has no effect at run time.
    /// </summary>
    [Foldout("最上层界面相关", true)]
    [Tooltip("")]
    public Text[] MainTag_Transform;
    [Foldout("最上层界面相关", false)]
    [Tooltip("")]
    public Text[] MainTag_Skill;

    [Foldout("组装界面相关", true)]
    [Tooltip("")]
    public Text[] SubTran_UnloadButton;
    [Tooltip("")]
    public Text[] SubTran_EquipButton;
    [Tooltip("")]
    public Text[] SubTran_DestroyButton;
    [Tooltip("选择武器安装槽位")]
    public Text SubTran_WeaponInstallSlot;
    [Tooltip("")]
    public Text[] SubTran_AdjustShieldButton;


    [Foldout("改造界面相关", true)]
    [Tooltip("")]
    public Text[] SubSkill_BasicSkill;
    [Tooltip("")]
    public Text[] SubSkill_AdvanSkill;
    [Foldout("改造界面相关", false)]
    [Tooltip("")]
    public Text[] SubSkill_Chip;

    [Foldout("操作提示相关", true)]
    [Tooltip("")]
    public Text[] UITip_Close;
    [Tooltip("")]
    public Text[] UITip_ExchangeWeapon;
    [Tooltip("")]
    public Text[] UITip_ShowTutor;
    [Tooltip("")]
    public Text[] UITip_ShowOverview;
    [Tooltip("")]
    public Text[] UITip_UpgradeNInstall;
    [Tooltip("")]
    public Text[] UITip_DowngradeNUninstall;
    [Tooltip("")]
    public RectTransform UITipRect;
    [Foldout("操作提示相关", false)]
    [Tooltip("")]
    public Text UITip_Transport;

    [Tooltip("散装的或者")]
    public Text[] OrText;
    [Tooltip("散装的已装备")]
    public Text[] Equipped;

    [Tooltip("")]
    public Text Lab_Armor;
    [Tooltip("")]
    public Text Lab_Core;
    [Tooltip("")]
    public Text Lab_Engine;
    [Tooltip("")]
    public Text Lab_Weapon_T;
    [Tooltip("")]
    public Text Lab_Weapon_B;
    [Tooltip("")]
    public Text Lab_Confirm;

    [Header("")]
    public Text Lab_TutBook;

    // Start is called before the first frame update
    void Start()
    {
        // Subscribing means each later language change rewrites every label. The direct call
        // covers the language already active when Start runs.
        UITextManager.Instance.OnLangChangeEvent += InitialText;
        InitialText();
    }

    /// <summary>
    /// Every single field and every array element must be assigned in the inspector. A null one
    /// throws a NullReferenceException at that point, and the assignments after it are skipped. An
    /// empty array is fine because its loop does nothing.
    /// </summary>
    private void InitialText()
    {
        foreach(var x in MainTag_Transform)
        {
            x.text = UITextManager.MainUI_TranTag;
        }

        foreach (var x in MainTag_Skill)
        {
            x.text = UITextManager.MainUI_SkillTag;
        }

        foreach (var x in SubTran_UnloadButton)
        {
            x.text = UITextManager.SubTran_UnloadButton;
        }
        foreach (var x in SubTran_EquipButton)
        {
            x.text = UITextManager.SubTran_EquipButton;
        }
        foreach (var x in SubTran_DestroyButton)
        {
            // Destroy buttons take the shared Recycle string rather than a SubTran-specific one,
            // so changing that entry also changes them.
            x.text = UITextManager.Recycle;
        }
        // This is a single label, not an array, so it takes one assignment.
        SubTran_WeaponInstallSlot.text = UITextManager.SubTran_SelectWeaponSlot;
        foreach (var x in SubTran_AdjustShieldButton)
        {
            x.text = UITextManager.SubTran_AdjustShieldButton;
        }


        foreach (var x in SubSkill_BasicSkill)
        {
            x.text = UITextManager.SubSkill_BasicSkill;
        }
        foreach (var x in SubSkill_AdvanSkill)
        {
            x.text = UITextManager.SubSkill_AdvanSkill;
        }
        foreach (var x in SubSkill_Chip)
        {
            x.text = UITextManager.SubSkill_Chip;
        }


        foreach (var x in UITip_Close)
        {
            x.text = UITextManager.UITip_Close;
        }
        foreach (var x in UITip_ExchangeWeapon)
        {
            x.text = UITextManager.UITip_ExchangeWeapon;
        }
        foreach (var x in UITip_ShowTutor)
        {
            x.text = UITextManager.UITip_ShowTutor;
        }
        foreach (var x in UITip_ShowOverview)
        {
            x.text = UITextManager.UITip_ShowOverview;
        }
        foreach (var x in UITip_UpgradeNInstall)
        {
            x.text = UITextManager.UITip_UpgradeNInstall;
        }
        foreach (var x in UITip_DowngradeNUninstall)
        {
            x.text = UITextManager.UITip_DowngradeNUninstall;
        }
        // UITip_Transport is a single Text, unlike the other UITip fields, which are arrays.
        UITip_Transport.text = UITextManager.UITip_Transport;
        foreach (var x in OrText)
        {
            x.text = UITextManager.Or;
        }
        foreach (var x in Equipped)
        {
            x.text = UITextManager.ED_Equipped;
        }

        Lab_Armor.text = UITextManager.ArmorBox;
        Lab_Core.text = UITextManager.CoreBox;
        Lab_Engine.text = UITextManager.EngineBox;
        // Lab_Weapon_T and Lab_Weapon_B share the WeaponBox string, so they always show identical
        // text.
        Lab_Weapon_T.text = UITextManager.WeaponBox;
        Lab_Weapon_B.text = UITextManager.WeaponBox;
        Lab_Confirm.text = UITextManager.Confirm;

        // The tutorial-book label reuses UITip_ShowTutor, so it always matches the UITip_ShowTutor
        // labels.
        Lab_TutBook.text = UITextManager.UITip_ShowTutor;
    }


}

/*
 * Holds the game's colour settings in one component and formats strings with Unity rich-text
 * colour tags. ColorIns returns the instance registered in Awake. If there is none, it creates a
 * persistent GameObject carrying a new instance with the default field values. Every
 * GetColoredString overload ends in the string-name form: the Color form first turns RGB into a
 * #RRGGBB code, and the enum form first picks a scan colour from the instance.
 */
using System;
using UnityEngine;

/// <summary>
/// 全局颜色定义：品质色、强弱对比色、战斗数字色，以及富文本上色工具
/// </summary>
public class ColorDef : MonoBehaviour
{
    /// <summary>
    /// Selects which scan-info colour the enum overload of GetColoredString uses.
    /// </summary>
    public enum FixedScanColor
    {
        FixedTalentColor,
        RandomTalentColor,
        ChipColor,
        NormalTextColor
    }

    /// <summary>
    /// 各品质对应的颜色
    /// </summary>
    [Serializable]
    public class QualityColorSet
    {
        /// <summary>
        /// Each quality tier has four shades: main, grey, ability title and ability description.
        /// The description shades carry alpha 0.8.
        /// </summary>
        public Color LvGeneralColor = new Color(0.85f, 0.85f, 0.85f);
        public Color LvGeneralGreyColor = new Color(0.45f, 0.45f, 0.45f);
        public Color LvGeneralAbilityTitleColor = new Color(0.35f, 0.35f, 0.35f);
        public Color LvGeneralAbilityDesColor = new Color(0.2f, 0.2f, 0.2f, 0.8f);
        public Color LvSuperiorColor = new Color(0.3f, 0.6f, 1f);
        public Color LvSuperiorGreyColor = new Color(0.2f, 0.3f, 0.5f);
        public Color LvSuperiorAbilityTitleColor = new Color(0.15f, 0.3f, 0.6f);
        public Color LvSuperiorAbilityDesColor = new Color(0.08f, 0.15f, 0.3f, 0.8f);
        public Color LvClassifiedColor = new Color(0.7f, 0.4f, 1f);
        public Color LvClassifiedGreyColor = new Color(0.35f, 0.22f, 0.5f);
        public Color LvClassifiedAbilityTitleColor = new Color(0.4f, 0.2f, 0.6f);
        public Color LvClassifiedAbilityDesColor = new Color(0.2f, 0.1f, 0.3f, 0.8f);
        public Color LvTitanColor = new Color(1f, 0.7f, 0.2f);
        public Color LvTitanGreyColor = new Color(0.5f, 0.36f, 0.12f);
        public Color LvTitanAbilityTitleColor = new Color(0.6f, 0.4f, 0.1f);
        public Color LvTitanAbilityDesColor = new Color(0.3f, 0.2f, 0.05f, 0.8f);
    }

    protected static ColorDef m_ColorIns;

    public static ColorDef ColorIns
    {
        get
        {
            // Unity's overloaded == is also true for a destroyed instance, so a destroyed instance
            // is replaced with a fresh one.
            if (m_ColorIns == null)
            {
                GameObject go = new GameObject("ColorDef");
                // DontDestroyOnLoad keeps the lazily created instance alive across scene loads.
                DontDestroyOnLoad(go);
                m_ColorIns = go.AddComponent<ColorDef>();
            }
            return m_ColorIns;
        }
    }

    // 天赋描述中当前等级的颜色
    public static Color PAbDesCurLvColor = new Color(1f, 0.8f, 0.2f);

    public QualityColorSet QualityColorDef = new QualityColorSet();

    [Header("数值对比")]
    public Color StrongerStrColor = new Color(0.3f, 0.9f, 0.4f);
    public Color WeakerStrColor = new Color(0.95f, 0.3f, 0.3f);
    public Color NormalStrColor = Color.white;

    [Header("战斗数字")]
    public Color NormalDmg = Color.white;
    public Color Heal = new Color(0.3f, 1f, 0.4f);
    public Color CritDmg = new Color(1f, 0.6f, 0.1f);

    [Header("天赋安装进度条")]
    public Color PAbInstallProcessColor = new Color(0.3f, 0.8f, 1f);
    public Color PAbUninstallProcessColor = new Color(1f, 0.4f, 0.3f);

    [Header("扫描信息")]
    public Color FixedTalentColor = new Color(1f, 0.8f, 0.3f);
    public Color RandomTalentColor = new Color(0.4f, 0.8f, 1f);
    public Color ChipColor = new Color(0.7f, 0.5f, 1f);
    public Color NormalTextColor = Color.white;

    void Awake()
    {
        // A ColorDef placed in a scene replaces whatever instance was current when it wakes,
        // including one created lazily.
        m_ColorIns = this;
    }

    public static string GetColoredString(string str, Color color)
    {
        // Alpha is dropped. For example, (1, 0.4, 0) becomes "#FF6600": 1 gives FF, 0.4×255=102
        // gives 66, and 0 gives 00.
        return GetColoredString(str, "#" + ToHex(color.r) + ToHex(color.g) + ToHex(color.b));
    }

    public static string GetColoredString(string str, FixedScanColor colorType)
    {
        // Reading ColorIns here creates the instance if none exists yet.
        ColorDef ins = ColorIns;
        switch (colorType)
        {
            case FixedScanColor.FixedTalentColor:
                return GetColoredString(str, ins.FixedTalentColor);
            case FixedScanColor.RandomTalentColor:
                return GetColoredString(str, ins.RandomTalentColor);
            case FixedScanColor.ChipColor:
                return GetColoredString(str, ins.ChipColor);
            // Any value besides the three named cases, NormalTextColor included, uses
            // NormalTextColor.
            default:
                return GetColoredString(str, ins.NormalTextColor);
        }
    }

    // 颜色名或 #RRGGBB
    public static string GetColoredString(string str, string colorName)
    {
        // colorName is inserted unchanged, so it has to be a colour name or a #RRGGBB code that
        // the rich-text parser accepts.
        return "<color=" + colorName + ">" + str + "</color>";
    }

    public static void LogColoredString(string str, Color color)
    {
        Debug.Log(GetColoredString(str, color));
    }

    protected static string ToHex(float v)
    {
        // Clamp01 keeps channels above 1 or below 0 within 00..FF, and "X2" pads the result to two
        // uppercase hex digits.
        return Mathf.RoundToInt(Mathf.Clamp01(v) * 255f).ToString("X2");
    }
}

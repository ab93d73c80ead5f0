/*
 * Stores GameObject references assigned in the Inspector and has no methods, so whatever plays or
 * instantiates these objects reads them from an asset instance. Header attributes split the fields
 * into one general group and several per-boss groups, and each Tooltip string appears as hover
 * text on its field.
 */
using UnityEngine;

/// <summary>
/// The CreateAssetMenu path adds an entry to the Assets &gt; Create menu. The values therefore live
/// in a project asset file rather than in a scene, and every reader of that asset sees the same
/// references.
/// </summary>
[CreateAssetMenu(menuName = "create test/ test")]
public class AudioDatabase : ScriptableObject
{
    [Tooltip("通用UI悬停音效")]
    public GameObject CommonUIEnter;
    [Tooltip("通用UI点击音效")]
    public GameObject CommonUIConfirm;
    [Tooltip("通用UI取消键")]
    public GameObject CommonUICancel;
    [Tooltip("通用NPC交互音效")]
    public GameObject CommonNPCInteractive;
    [Tooltip("风格激活音效")]
    public GameObject ActiveStyle;
    [Tooltip("变更UI滑条值")]
    public GameObject ChangeValue;
    [Tooltip("与组装台交互")]
    public GameObject InterWithMachineLab;
    [Tooltip("安装外部改造升级")]
    public GameObject InstallTechUp;
    [Tooltip("按下装甲交互按钮")]
    public GameObject ShieldBtnPress;
    [Tooltip("UI用进度条音效")]
    public GameObject UIProcessBar;


    [Header("第一关boss")]
    //Terminal
    [Tooltip("按下按钮")]
    public GameObject TerminalSwitchPress;
    [Tooltip("按钮电流")]
    public GameObject TerminalCharge;
    [Tooltip("眼镜闪光")]
    public GameObject TerminalEyeSpark;
    [Tooltip("炮台同步模式")]
    public GameObject TerminalBatterySync;
    [Tooltip("炮台损毁")]
    public GameObject TerminalBatteryBreak;

    /// <summary>
    /// Stacked Headers draw as two headings in a row above the next field.
    /// </summary>
    [Header("第三关boss")]
    [Header("HeavyGunner")]
    [Tooltip("弹幕攻击音效")]
    public GameObject HeavyGunner_MGMax;
    [Tooltip("常驻悬浮音效")]
    public GameObject HeavyGunner_EngineFloat;

    [Header("Spider")]
    [Tooltip("蜘蛛起跳攻击 跳起声")]
    public GameObject SpiderJump;
    [Tooltip("蜘蛛起跳攻击 落地声")]
    public GameObject SpiderHitGround;
    [Tooltip("小蜘蛛持续音效")]
    public GameObject SmallSpider;

    [Header("Bomber")]
    [Tooltip("轰炸机旋翼")]
    public GameObject BomberRotor;
    [Tooltip("轰炸机弹墙")]
    public GameObject BomberReflectWall;
    [Tooltip("轰炸机投掷炸弹")]
    public GameObject BomberDropBomb;
    [Tooltip("轰炸机炮台移动")]
    public GameObject BomberUAV02Move;
    [Tooltip("轰炸机炮台发射发射物")]
    public GameObject BomberUAV02Fire;

    [Header("Dominator")]
    [Tooltip("起飞阶段地面扬尘")]
    public GameObject DominatorGroundSmoke;
    [Tooltip("起飞音效")]
    public GameObject DominatorJet;
    


}

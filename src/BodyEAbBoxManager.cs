/*
 * Drives the player's armor and engine ability boxes on the HUD. InitAbStateBox caches the player
 * from MainLevelScene and gives each box its current armor or engine part. UpdateAAbStateBox then
 * passes the player's electricity value and each part's active-ability cooldown rate to the
 * matching box, so InitAbStateBox must run first because it sets MyPlayer. ToggleKeyTip shows or
 * hides the key-hint images for the current input device.
 */
using UnityEngine;

public class BodyEAbBoxManager : MonoBehaviour
{
    [Tooltip("")]
    public BodyEAbBox ArmorAbBox;
    [Tooltip("")]
    public BodyEAbBox EngineAbBox;

    [Tooltip("装甲技能按键提示图")]
    public GameObject ArmorKeyTip_KnM;
    [Tooltip("装甲技能按键提示图")]
    public GameObject ArmorKeyTip_JS;

    [Tooltip("引擎技能按键提示图")]
    public GameObject EngineKeyTip_KnM;
    [Tooltip("引擎技能按键提示图")]
    public GameObject EngineKeyTip_JS;

    [Tooltip("装甲技能不可用提示动画")]
    public Animator ArmorSkillDisAnim;
    [Tooltip("引擎技能不可用提示动画")]
    public Animator EngineSkillDisAnim;  

    private BasicArmor CurArmor;
    private BasicEngine CurEngine;

    //玩家状态
    private Player MyPlayer;

    /// <summary>
    /// The boxes get the parts present when this runs, but the update path reads MyPlayer.ArmorMode
    /// and EngineMode fresh on each call rather than using CurArmor or CurEngine.
    /// </summary>
    public void InitAbStateBox()
    {
        MyPlayer = MainLevelScene.PlayerSc;

        CurArmor = MainLevelScene.PlayerSc.ArmorMode;
        ArmorAbBox.InitData(CurArmor);

        CurEngine = MainLevelScene.PlayerSc.EngineMode;
        EngineAbBox.InitData(CurEngine);
    }

    public void UpdateAAbStateBox()
    {
        // Either guard returns early, so outside fight mode, or when the game state is anything
        // but Ongoing, the boxes keep the last values they were given.
        if (MainLevelScene.Instance.GameActionMode != MainLevelScene.ActionModeOfGame.FightMode)
        {
            return;
        }
        else if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }

        ArmorAbBox.UpdateElecChargeRate(MyPlayer.ElectricityValue, MyPlayer.ArmorMode.GetActiveAbilityCDRate());
        EngineAbBox.UpdateElecChargeRate(MyPlayer.ElectricityValue, MyPlayer.EngineMode.GetActiveAbilityCDRate());
    }

    /// <summary>
    /// A true flag picks hints by InputManager.Ins.InputEquipmentType, and unrecognised device
    /// types get the same setup as KeyboardAndMouse. A false flag hides all four hint objects
    /// whatever the device.
    /// </summary>
    public void ToggleKeyTip(bool flag)
    {
        if (flag)
        {
            //按键表打开，根据当前输入设备开启技能提示图
            switch (InputManager.Ins.InputEquipmentType)
            {
                case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                    ArmorKeyTip_JS.SetActive(false);
                    EngineKeyTip_JS.SetActive(false);

                    ArmorKeyTip_KnM.SetActive(true);
                    EngineKeyTip_KnM.SetActive(true);
                    break;
                case InputManager.TypeOfInputEquipment.Controller:
                    ArmorKeyTip_JS.SetActive(true);
                    EngineKeyTip_JS.SetActive(true);
                    break;
                default:
                    ArmorKeyTip_JS.SetActive(false);
                    EngineKeyTip_JS.SetActive(false);

                    ArmorKeyTip_KnM.SetActive(true);
                    EngineKeyTip_KnM.SetActive(true);
                    break;
            }
        }
        else
        {
            //按键表关闭，关闭技能提示
            ArmorKeyTip_JS.SetActive(false);
            EngineKeyTip_JS.SetActive(false);
            ArmorKeyTip_KnM.SetActive(false);
            EngineKeyTip_KnM.SetActive(false);
        }
    }

}

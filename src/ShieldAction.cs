/*
 * Drives a shield confirmation panel. One of the three setup methods picks a mode, fills the
 * prompt and count texts, and shows or hides the adjust box. ChangeShieldNumByButton then steps
 * the count through CheckNum. ConfirmAction hands the displayed count to the player script
 * according to the mode, or clears the pending equipment when declined, and then hides the panel.
 * ShieldNum and ConfirmNum.text are kept in step, and ConfirmAction reads the number back from the
 * text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShieldAction : BasicUI
{
    public enum ShieldActionType 
    {
        Auto,
        CustomMinus,
        CustomPlus,
    }
    /// <summary>
    /// Set by each setup method, and CheckNum and ConfirmAction branch on it, so a setup call must
    /// come before either of them.
    /// </summary>
    private ShieldActionType ActionType; 
    public Text ConfirmInfo;
    public Text ConfirmNum;
    public GameObject AdjustBox;

    private int ShieldNum; 

    public void AutoShieldAction(int num)
    {
        ActionType = ShieldActionType.Auto;
        AdjustBox.SetActive(false);
        ShieldNum = num; 
        ConfirmInfo.text = "超重，将卸下装甲片数量：";
        ConfirmNum.text = ShieldNum.ToString();
    }

    public void UnloadAllShieldByUnloadArmor(int num)
    {
        ActionType = ShieldActionType.Auto;
        AdjustBox.SetActive(false);
        ShieldNum = num; 
        ConfirmInfo.text = "所有装甲片将被卸下，共计数量：";
        ConfirmNum.text = ShieldNum.ToString();
    }

    /// <summary>
    /// 1表示卸载，2表示添加
    /// </summary>
    /// <param name="type"></param>
    public void CustomShieldAction(int type)
    {
        AdjustBox.SetActive(true);
        ShieldNum = 0; 
        ConfirmNum.text = "0";
        // Any type other than 1 or 2 keeps the ActionType of the previous setup and leaves the
        // prompt text unchanged.
        switch (type)
        {
            case 1:
                ActionType = ShieldActionType.CustomMinus;
                ConfirmInfo.text = "将卸下装甲片数量：";
                break;
            case 2:
                ActionType = ShieldActionType.CustomPlus;
                ConfirmInfo.text = "将添加装甲片数量：";
                break;
        }
    }

    public void ChangeShieldNumByButton(int index)
    {
        // index is a signed step, and the sum is clamped before display; e.g. in minus mode with 3
        // shields, a count of 2 plus 5 gives 7, which is clamped to 3.
        ShieldNum = CheckNum(ShieldNum + index);
        ConfirmNum.text = ShieldNum.ToString();
    }

    public void ConfirmAction(bool b)
    {
        if (b)
        {
            switch (ActionType)
            {
                case ShieldActionType.Auto:
                    // The count is parsed back from the displayed text, which the setup methods
                    // and ChangeShieldNumByButton write from an int.
                    MainLevelScene.PlayerSc.UnloadAndEquip(int.Parse(ConfirmNum.text));
                    break;
                case ShieldActionType.CustomMinus:
                    MainLevelScene.PlayerSc.UnloadShield(int.Parse(ConfirmNum.text));
                    break;
                case ShieldActionType.CustomPlus:
                    MainLevelScene.PlayerSc.AddShieldOnce(int.Parse(ConfirmNum.text));
                    break;
                default:
                    break;
            }

        }
        else
        {
            MainLevelScene.PlayerSc.EquipmentToBeEquipped = null;
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Clamps a proposed count to the range of the current mode. Minus mode keeps it between 0 and
    /// the current ShieldValue. Plus mode keeps it between 0 and the free room, MaxShieldValue
    /// minus ShieldValue; e.g. max 10 and current 7 turn a request of 5 into 3. Auto mode returns
    /// it unchanged.
    /// </summary>
    public int CheckNum(int index)
    {
        switch (ActionType)
        {
            case ShieldActionType.CustomMinus:
                if (index <= 0)
                {
                    index = 0; 
                }
                else if(index >= MainLevelScene.PlayerSc.MaxShieldValue)
                {
                    index = MainLevelScene.PlayerSc.ShieldValue;
                }
                else if(index >= MainLevelScene.PlayerSc.ShieldValue)
                {
                    index = MainLevelScene.PlayerSc.ShieldValue;
                }
                break;
            case ShieldActionType.CustomPlus:
                if (index <= 0)
                {
                    index = 0;
                }
                else if(index >= MainLevelScene.PlayerSc.MaxShieldValue - MainLevelScene.PlayerSc.ShieldValue)
                {
                    index = MainLevelScene.PlayerSc.MaxShieldValue - MainLevelScene.PlayerSc.ShieldValue;
                }
                break;
        }

        return index;
    }
}

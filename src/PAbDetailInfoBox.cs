/*
 * An info panel for a talent-pool passive ability, built on the base pure info box. It adds
 * extra-weight text, cost currency for install/upgrade or for unlock, an icon and two progress
 * bars. AssignTextBoxValue re-enables every text box and rewrites the third string as a weight in
 * thousandths. It then hands the list to the base, hides both bars and refreshes the input tips.
 * Showing one of the two cost displays hides the other. ClearAllBoxInfo hides weight, cost and
 * icon and disables the text boxes.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PAbDetailInfoBox : BasicPureInfoBoxUI
{
    #region 相关属性

    [Header("天赋池被动信息框")]
    public TalentPAbPoolManager.ClassOfPAbPool PoolClass;

    [Tooltip("安装/升级 增加的额外重量文本")]
    public Text DeltaMassText;

    [Tooltip("安装/升级 消耗货币文本")]
    public Text CostCurrencyText;

    [Tooltip("安装/升级 消耗货币图标")]
    public Image CostIcon;

    [Tooltip("")]
    public Image PAbIcon;

    [Header("改造解锁相关")]
    [Tooltip("改造解锁 消耗货币文本")]
    public Text CostCurrencyText_Unlock;

    [Tooltip("改造解锁 消耗货币图标")]
    public Image CostIcon_Unlock;

    [Tooltip("安装/升级 进度条")]
    public Image InstallProcessBar;

    [Tooltip("卸载/降级 进度条")]
    public Image UninstallProcessBar;

    [Tooltip("")]
    public List<GameObject> KnMTipsList;
    [Tooltip("")]
    public List<GameObject> ControllerTipsList;
    #endregion
    public void InitPAbInfoBox()
    {

    }
    public override void AssignTextBoxValue(List<string> strList)
    {
        // Undoes ClearAllBoxInfo, which disables these boxes.
        for (int i = 0; i < TextBoxList.Count; i++)
        {
            TextBoxList[i].enabled = true;
        }

        // The third entry is treated as mass; a list shorter than three skips this step.
        if (strList.Count >= 3)
        {
            DeltaMassText.gameObject.SetActive(true);
            if (strList[2] == "")
            {
                // An empty mass is written as a bare "0" without the ExtraWeight label.
                strList[2] = "0";
            }
            else
            {
                // Mass is divided by 1000 for display, so "2500" becomes ExtraWeight + ":2.5";
                // float.Parse throws on text that is not a number.
                string mystring = (float.Parse(strList[2]) / 1000).ToString();
                strList[2] = UITextManager.ExtraWeight + ":" + mystring;
            }
        }
        base.AssignTextBoxValue(strList);
        if (PoolClass == TalentPAbPoolManager.ClassOfPAbPool.ChipPool)
        {
            // Chip-pool entries show zero extra weight, overwriting what the base wrote; this
            // requires at least three text boxes.
            TextBoxList[2].text = UITextManager.ExtraWeight + ":" + 0;
        }
        // Both bars start hidden for each newly assigned entry.
        InstallProcessBar.gameObject.SetActive(false);
        UninstallProcessBar.gameObject.SetActive(false);

        WhenChangeInputDevice();
    }

    /// <summary>
    /// 显示额外重量信息
    /// </summary>
    /// <param name="deltaMass">需要附加的重量</param>
    public void UpdateDeltaMassInfo(int deltaMass)
    {
        if (DeltaMassText == null)
        {
            return;
        }
        DeltaMassText.gameObject.SetActive(true);
        // Uses the same thousandths scale, so 1500 shows as 1.5.
        string myString = (deltaMass / 1000f).ToString();
        DeltaMassText.text = UITextManager.ExtraWeight + ":" + myString;
    }
    /// <summary>
    /// 展示消耗的货币
    /// </summary>
    /// <param name="currencyNum">需要消耗的数量</param>
    /// <param name="isUnlock">是不是给改造解锁用</param>
    public void UpdateCostCurrencyInfo(int currencyNum, bool isUnlock)
    {
        // Each branch shows its own text and icon and hides the other side's. If this side's text
        // is missing, the method returns early and the other side is not hidden.
        if (isUnlock == false)
        {
            if (CostCurrencyText == null)
            {
                return;
            }
            CostCurrencyText.gameObject.SetActive(true);
            CostIcon.enabled = true;
            CostCurrencyText.text = currencyNum.ToString();
            //  直接关掉另一边的货币图标和文本
            if (CostCurrencyText_Unlock == null)
            {
                return;
            }
            CostCurrencyText_Unlock.gameObject.SetActive(false);
            CostIcon_Unlock.enabled = false;
        }
        else
        {
            if (CostCurrencyText_Unlock == null)
            {
                return;
            }
            CostCurrencyText_Unlock.gameObject.SetActive(true);
            CostIcon_Unlock.enabled = true;
            CostCurrencyText_Unlock.text = currencyNum.ToString();
            //  直接关掉另一边的货币图标和文本
            if (CostCurrencyText == null)
            {
                return;
            }
            CostCurrencyText.gameObject.SetActive(false);
            CostIcon.enabled = false;
        }
    }

    /// <summary>
    /// 展示天赋图标
    /// </summary>
    /// <param name="iconImg">图片来源</param>
    public void ShowPAbIcon(Sprite iconImg)
    {
        PAbIcon.enabled = true;
        PAbIcon.sprite = iconImg;
    }
    /// <summary>
    /// 关闭天赋图标
    /// </summary>
    public void HidePAbIcon()
    {
        PAbIcon.enabled = false;
    }
    /// <summary>
    /// 隐藏消耗重量和货币的显示
    /// </summary>
    public void HideMassAndCurrencyInfo()
    {
        // Unity's bool conversion treats a null or destroyed reference as false.
        if (CostCurrencyText)
        {
            CostCurrencyText.gameObject.SetActive(false);
            CostIcon.enabled = false;
        }
        if (DeltaMassText)
        {
            DeltaMassText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 清空一个无词条等级时的所有框内容显示
    /// </summary>
    public void ClearAllBoxInfo()
    {
        HideMassAndCurrencyInfo();
        HidePAbIcon();
        for (int i = 0; i < TextBoxList.Count; i++)
        {
            TextBoxList[i].enabled = false;
        }
    }
    #region 安装进度条相关
    /// <summary>
    /// Shows the bar and fills it by processV, so 0.4 fills 40%; values above 1 are capped at 1.
    /// </summary>
    public void KeepInstallBarGrow(float processV)
    {
        if (InstallProcessBar == null)
        {
            return;
        }
        InstallProcessBar.gameObject.SetActive(true);
        InstallProcessBar.fillAmount = processV;
        if (InstallProcessBar.fillAmount > 1)
        {
            InstallProcessBar.fillAmount = 1;
        }
    }
    /// <summary>
    /// Hides the bar and empties it, so the next install starts from 0.
    /// </summary>
    public void StopInstallProcess()
    {
        if (InstallProcessBar == null)
        {
            return;
        }
        InstallProcessBar.gameObject.SetActive(false);
        InstallProcessBar.fillAmount = 0;
    }
    #endregion
    #region 卸载进度条相关
    public void KeepUninstallBarGrow(float processV)
    {
        if (UninstallProcessBar == null)
        {
            return;
        }
        UninstallProcessBar.gameObject.SetActive(true);
        UninstallProcessBar.fillAmount = processV;
        if (UninstallProcessBar.fillAmount > 1)
        {
            UninstallProcessBar.fillAmount = 1;
        }
    }
    /// <summary>
    /// Hides the uninstall bar and empties it, so the next uninstall starts from 0.
    /// </summary>
    public void StopUninstallProcess()
    {
        if (UninstallProcessBar == null)
        {
            return;
        }
        UninstallProcessBar.gameObject.SetActive(false);
        UninstallProcessBar.fillAmount = 0;
    }
    #endregion

    protected void ToggleTips(bool toggle, List<GameObject> targetList)
    {
        for (int i = 0; i < targetList.Count; i++)
        {
            targetList[i].SetActive(toggle);
        }
    }
    /// <summary>
    /// 当输入设备发生变化时，改变UI提示
    /// </summary>
    public void WhenChangeInputDevice()
    {
        // Keyboard and mouse shows the KnM tips and hides the controller tips; a controller does
        // the reverse. Any other input type leaves both lists unchanged.
        switch (InputManager.Ins.InputEquipmentType)
        {
            case InputManager.TypeOfInputEquipment.KeyboardAndMouse:
                ToggleTips(true, KnMTipsList);
                ToggleTips(false, ControllerTipsList);
                break;
            case InputManager.TypeOfInputEquipment.Controller:
                ToggleTips(false, KnMTipsList);
                ToggleTips(true, ControllerTipsList);
                break;
            default:
                break;
        }
    }
}

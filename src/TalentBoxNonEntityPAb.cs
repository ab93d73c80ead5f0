/*
 * Installs a talent box by registering it in TalentPoolManager's active lists, setting level 1,
 * adding DeltaMassOnInstall to the player and spending InstallCostCurrency of SecrectData.
 * Uninstalling reverses each step, sets level 0 and calls CanclePAbEffect, which subclasses
 * override to undo their own effect. Both paths refresh the scan info and the description, and
 * install is wrapped by the before and after situation hooks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
public class TalentBoxNonEntityPAb : BasicTalentPAbBoxUI
{

    #region 一些函数
    public override void InstallMyPAbToPlayer()
    {
        BeforePAbInstallSituChange();
        //被激活后常亮:
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, true);

        //利用这种方法可以控制Handler在初次激活时只触发一次 防止Handler重复触发
        TalentPoolManager.ActivedPAbList.Add(this);
        // The box and its ID are added together so the two active lists stay in step; uninstall
        // removes both under one check.
        TalentPoolManager.ActivedPAbIDList.Add(RelativePAbID);

        // Only random-pool boxes move on install; on uninstall random-pool and chip-pool boxes
        // each go back through their own recycle call.
        if (PAbBoxType == TypeOfPAbBox.RandomPoolBox)
        {
            TalentPoolManager.MoveThePAbBoxToSelectedArea(this);
        }
        CurPAbLevel = 1;

        // Level points light only for level-based installs that have a LvPointBox.
        if (PAbInstallType == TypeOfPAbInstall.ByLevelUpdate && (bool)LvPointBox)
        {
            LvPointBox.UpdateLvPointLitUp(CurPAbLevel);
        }
        UpdateDescript(CurPAbLevel);

        HasBeenInstalled = true;
        MachineLabUI.Instance.ScanInfoManager.UpdateInfoAfterEquiping();

        m_Player.AddExtraMassFromTalentPool(DeltaMassOnInstall);

        CurrencyMng.CurrencyMngIns.CostCurrency(CurrencyMng.TypeOfCurrency.SecrectData, InstallCostCurrency);


        AfterPABInstallSituChanged();

        UpdatePAbInfoBoxByCurSituation();

    }


    public override void UpdateMyPAbToLvEffect(int LvIndex)
    {
        // Levels below 1 are raised to 1, so this method never sets level 0; only uninstall does.
        if (LvIndex < 1)
            LvIndex = 1;
        CurPAbLevel = LvIndex;
        if ((bool)LvPointBox)
        {
            LvPointBox.UpdateLvPointLitUp(CurPAbLevel);
        }
        UpdateDescript(LvIndex);
    }

    public override void UninstallMyPAbFromPlayer()
    {
        ChangeButtonState(TARGET_STATE.ON_CHOOSEN, false);
        TogglePAbInfoBox(false);
        //解除按钮激活状态

        if (TalentPoolManager.ActivedPAbList.Contains(this))
        {
            TalentPoolManager.ActivedPAbList.Remove(this);
            TalentPoolManager.ActivedPAbIDList.Remove(RelativePAbID);
        }

        switch (PAbBoxType)
        {
            case TypeOfPAbBox.RandomPoolBox:
                TalentPoolManager.RecycleThePAbBoxToArea(this);
                break;
            case TypeOfPAbBox.ChipPoolBox:
                TalentPoolManager.RecycleChipPAb(this);
                break;
        }

        CurPAbLevel = 0;


        // The subclass undo runs after the level is zeroed and before mass and currency are
        // returned.
        CanclePAbEffect();

        if (PAbInstallType == TypeOfPAbInstall.ByLevelUpdate && (bool)LvPointBox)
        {
            LvPointBox.UpdateLvPointLitUp(CurPAbLevel);
        }


        m_Player.RemoveExtraMassFromTalentPool(DeltaMassOnInstall);    //通知玩家 移除额外的质量
        // Refunds exactly InstallCostCurrency, the amount install spent.
        CurrencyMng.CurrencyMngIns.GetCurrency(CurrencyMng.TypeOfCurrency.SecrectData, InstallCostCurrency); //通知玩家 增加等量货币
        HasBeenInstalled = false;

        //描述恢复初始化
        UpdateDescript(CurPAbLevel);
        MachineLabUI.Instance.ScanInfoManager.UpdateInfoAfterEquiping();
    }

    protected virtual void CanclePAbEffect()
    {

    }
    #endregion 一些函数
}

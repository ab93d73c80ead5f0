/*
 * Keeps one MMArchiveData in memory and moves it between a save file and the game's managers.
 * ReadArchive loads the file and pushes the progress that does not depend on the player's machine.
 * GetRelativeData runs later, once currency and tech managers exist, to push currency and styles.
 * SaveArchive pulls current values back from whichever managers exist and writes the file; a
 * manager that is absent is skipped in either direction.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 长期存档管理：读写 persistentDataPath/Save/MMArchive.sav
/// </summary>
public class MMArchiveManager
{
    private static MMArchiveManager m_Ins;
    /// <summary>
    /// Created on first access and then reused.
    /// </summary>
    public static MMArchiveManager ArchiveMngIns
    {
        get
        {
            if (m_Ins == null)
            {
                m_Ins = new MMArchiveManager();
            }
            return m_Ins;
        }
    }

    private string m_FullPath => Application.persistentDataPath + "/Save/MMArchive.sav";

    private MMArchiveData m_CurData = new MMArchiveData();

    /// <summary>
    /// 读取存档，先写回不依赖玩家机体的数据（解锁、教程、通关关卡、强化模组）
    /// </summary>
    public void ReadArchive()
    {
        MMArchiveData _data = null;
        try
        {
            // A throwing read is logged, and a null or failed result falls back to a new empty
            // archive so loading continues.
            _data = IOHelper.GetData(m_FullPath, typeof(MMArchiveData)) as MMArchiveData;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
        m_CurData = _data ?? new MMArchiveData();

        TutorialManager.HasCompletedTutorial = m_CurData.HasCompletedTutorial;
        if (MainLevelScene.Instance != null)
        {
            MainLevelScene.Instance.PassLv = m_CurData.PassLv;
        }
        // An absent or empty tree state is not applied, leaving EnhanceModuleManager's current
        // value in place.
        if (m_CurData.EnhanceTreeUnlockState != null && m_CurData.EnhanceTreeUnlockState.Count > 0)
        {
            EnhanceModuleManager.TreeUnlockState = m_CurData.EnhanceTreeUnlockState;
        }
        if (TalentData.Ins != null)
        {
            // Copies into the manager's existing list instead of replacing it, so anything holding
            // that list sees the loaded contents.
            CopyList(m_CurData.UnlockedTalentIDList, TalentData.Ins.CurAllUnlockedTalentIDList);
        }
        if (LootManager.LootMngIns != null)
        {
            CopyList(m_CurData.UnlockedEIDList, LootManager.LootMngIns.CurUnlockedEIDList);
        }
    }

    /// <summary>
    /// 玩家机体生成后，写回货币与机体风格
    /// </summary>
    public void GetRelativeData()
    {
        if (CurrencyMng.CurrencyMngIns != null)
        {
            CurrencyMng.CurrencyMngIns.SynMetalNum = m_CurData.SynMetalNum;
            CurrencyMng.CurrencyMngIns.SecDataNum = m_CurData.SecDataNum;
            CurrencyMng.CurrencyMngIns.HammondEmblemNum = m_CurData.HammondEmblemNum;
            CurrencyMng.CurrencyMngIns.UpdateCurrencyUI();
        }
        if (TechUpgradeManager.TechUpgradeManagerIns != null)
        {
            CopyList(m_CurData.UnlockedStyleList, TechUpgradeManager.TechUpgradeManagerIns.UnlockedStyleList);
            // A null saved style becomes an empty string.
            TechUpgradeManager.TechUpgradeManagerIns.CurWorkingStyle = m_CurData.WorkingStyle ?? "";
        }
    }

    /// <summary>
    /// 收集各管理器的当前数据并写入存档文件
    /// </summary>
    public void SaveArchive()
    {
        if (LootManager.LootMngIns != null)
        {
            CopyList(LootManager.LootMngIns.CurUnlockedEIDList, m_CurData.UnlockedEIDList);
        }
        if (TalentData.Ins != null)
        {
            CopyList(TalentData.Ins.CurAllUnlockedTalentIDList, m_CurData.UnlockedTalentIDList);
        }
        if (CurrencyMng.CurrencyMngIns != null)
        {
            m_CurData.SynMetalNum = CurrencyMng.CurrencyMngIns.SynMetalNum;
            m_CurData.SecDataNum = CurrencyMng.CurrencyMngIns.SecDataNum;
            m_CurData.HammondEmblemNum = CurrencyMng.CurrencyMngIns.HammondEmblemNum;
        }
        if (TechUpgradeManager.TechUpgradeManagerIns != null)
        {
            CopyList(TechUpgradeManager.TechUpgradeManagerIns.UnlockedStyleList, m_CurData.UnlockedStyleList);
            m_CurData.WorkingStyle = TechUpgradeManager.TechUpgradeManagerIns.CurWorkingStyle;
        }
        if (MainLevelScene.Instance != null)
        {
            m_CurData.PassLv = MainLevelScene.Instance.PassLv;
        }
        m_CurData.HasCompletedTutorial = TutorialManager.HasCompletedTutorial;
        m_CurData.EnhanceTreeUnlockState = EnhanceModuleManager.TreeUnlockState;

        IOHelper.SetData(m_FullPath, m_CurData);
    }

    /// <summary>
    /// Replaces the contents of _to with those of _from. A null on either side is ignored, and
    /// copying a list onto itself is skipped because clearing first would empty it.
    /// </summary>
    private static void CopyList<T>(List<T> _from, List<T> _to)
    {
        if (_from == null || _to == null || _from == _to)
        {
            return;
        }
        _to.Clear();
        _to.AddRange(_from);
    }
}

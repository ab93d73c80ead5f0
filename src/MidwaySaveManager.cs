/*
 * Saves and restores an in-progress run to one file under the persistent data path. Save gathers a
 * SaveDataContainer from each game system into a MidwaySaveData record. PreMidSave reads the file
 * back and rejects it when its midway save version differs from the current one. Load then hands
 * each part back to its system, calling ResetMidway on every system before RedoMidway on any. Once
 * hooked in Start, a player death clears the cached record and deletes the file.
 */
using System.IO;
using MMMobile;
using UnityEngine;

public class MidwaySaveManager : MonoBehaviour, IMidwaySaveable
{
    public static MidwaySaveManager Instance { get; private set; }

    /// <summary>
    /// Rebuilt on each access from the persistent data path, so every method reads and writes the
    /// same file.
    /// </summary>
    private string m_FullPath => Application.persistentDataPath + "/Save/Mid.sav";

    /// <summary>
    /// Last record extracted by Save or read by PreMidSave; Load restores from it and Clear sets it
    /// to null.
    /// </summary>
    private SaveDataContainer m_CurSaveData;
    public class MidwaySaveData
    {
        public int HardLv;
        public SaveDataContainer Dungeon;
        public SaveDataContainer Loot;
        public SaveDataContainer Player;
        public SaveDataContainer Equipment;
        public SaveDataContainer Talent;
        public SaveDataContainer Currency;
        public SaveDataContainer DeathLoopManagerData;
        public SaveDataContainer EnhanceModule;

        public string GameVersion;
        public string MidwaySaveVer;
    }

    /// <summary>
    /// Explicit interface implementation, so it is reached only through an IMidwaySaveable cast, as
    /// Save does.
    /// </summary>
    SaveDataContainer IMidwaySaveable.ExtractMidway()
    {
        return new SaveDataContainer(new MidwaySaveData
        {
            HardLv = MainLevelScene.Instance.CurSelectLv,
            Dungeon = MMDungeonGenerator.MMDGIns.ExtractMidway(),
            Loot = LootManager.LootMngIns.ExtractMidway(),
            Player = MainLevelScene.PlayerSc.ExtractMidway(),
            Equipment = MachineLabUI.Instance.EquipGearPanle.ExtractMidway(),
            Talent = MachineLabUI.Instance.TalentPoolManager.ExtractMidway(),
            Currency = CurrencyMng.CurrencyMngIns.ExtractMidway(),
            DeathLoopManagerData = DeathLoopManager.Instance.ExtractMidway(),
            EnhanceModule = EnhanceModuleManager.Instan.ExtractMidway(),
            GameVersion = TotalMMManager.TotalMMMng.GameVersion,
            MidwaySaveVer = TotalMMManager.TotalMMMng.MidwaySaveVersion
        });
    }

    void IMidwaySaveable.RedoMidway(SaveDataContainer _save)
    {
    }

    void IMidwaySaveable.ResetMidway(SaveDataContainer _save)
    {
    }


    //-------------------------------------------------------------
    private void Awake()
    {
        // A newer instance replaces the old one; Destroy here removes the old component, not its
        // GameObject.
        if(Instance)
        {
            Destroy(Instance);
        }
        Instance = this;
    }

    private void Start()
    {
        if (MainLevelScene.Instance)
        {
            MainLevelScene.Instance.OnPlayerDead += Clear;
        }
    }



    /// <summary>
    /// With clearData true the file is deleted and continuing is turned off; otherwise a fresh
    /// snapshot is written and continuing is turned on.
    /// </summary>
    public void Save(bool clearData = false)
    {
        Debug.Log("<color=\"green\">save</color>");
        if (clearData)
        {
            MainLevelScene.Instance.AbleToContinue = false;
            IOHelper.DeletFile(m_FullPath);
            return;
        }
        MainLevelScene.Instance.AbleToContinue = true;
        m_CurSaveData = ((IMidwaySaveable)this).ExtractMidway();
        IOHelper.SetData(m_FullPath, m_CurSaveData);
    }

    /// <summary>
    /// Must run before Load. Returns true only when the file exists and its stored MidwaySaveVer
    /// equals the current version, and it caches the record it read; any exception while reading is
    /// logged and reported as false.
    /// </summary>
    public static bool PreMidSave()
    {
        try
        {
            bool res = IOHelper.IsFileExists(Instance.m_FullPath);
            if(res)
            {
                Instance.m_CurSaveData = IOHelper.GetData(Instance.m_FullPath, typeof(SaveDataContainer)) as SaveDataContainer;
                Debug.Log($"midway save ver : {TotalMMManager.TotalMMMng.MidwaySaveVersion}");
                if (Instance.m_CurSaveData.Unbox<MidwaySaveData>().MidwaySaveVer != TotalMMManager.TotalMMMng.MidwaySaveVersion)
                {
                    return false;
                }
            }
            // When the file is missing, res is false and nothing is read.
            return res;
        }
        catch(System.Exception e)
        {
            Debug.LogException(e);
            return false;
        }
    }

    /// <summary>
    /// 获取存档是否存在
    /// </summary>
    /// <returns></returns>
    public static bool MidSaveExist()
    {
        // Unlike PreMidSave, this checks only that the file exists, not its version.
        return IOHelper.IsFileExists(Instance.m_FullPath);
    }

    public void Load()
    {
        // Without a record from Save or PreMidSave there is nothing to restore.
        if (m_CurSaveData == null)
        {
            return;
        }
        var _data = m_CurSaveData.Unbox<MidwaySaveData>();

        MainLevelScene.Instance.CurSelectLv = _data.HardLv;
        // The difficulty level is applied before any system is restored.
        LevelAdjuster.InsLevelAdjuster.ChangeHardLevelWithEnemy(_data.HardLv);

        // Every system is reset before any is redone, so when any RedoMidway runs, all systems
        // have already received their ResetMidway call.
        MMDungeonGenerator.MMDGIns.ResetMidway(_data.Dungeon);
        LootManager.LootMngIns.ResetMidway(_data.Loot);
        MainLevelScene.PlayerSc.ResetMidway(_data.Player);
        MachineLabUI.Instance.EquipGearPanle.ResetMidway(_data.Equipment);
        MachineLabUI.Instance.TalentPoolManager.ResetMidway(_data.Talent);
        CurrencyMng.CurrencyMngIns.ResetMidway(_data.Currency);
        DeathLoopManager.Instance.ResetMidway(_data.DeathLoopManagerData);
        EnhanceModuleManager.Instan.ResetMidway(_data.EnhanceModule);

        MMDungeonGenerator.MMDGIns.RedoMidway(_data.Dungeon);
        LootManager.LootMngIns.RedoMidway(_data.Loot);
        MainLevelScene.PlayerSc.RedoMidway(_data.Player);
        MachineLabUI.Instance.EquipGearPanle.RedoMidway(_data.Equipment);
        MachineLabUI.Instance.TalentPoolManager.RedoMidway(_data.Talent);
        CurrencyMng.CurrencyMngIns.RedoMidway(_data.Currency);
        DeathLoopManager.Instance.RedoMidway(_data.DeathLoopManagerData);
        EnhanceModuleManager.Instan.RedoMidway(_data.EnhanceModule);

        // Loading turns the continue flag off, as a clearing save does.
        MainLevelScene.Instance.AbleToContinue = false;

        // Except when the restored level index is 1, this runs the tech upgrades and then the two
        // dungeon-entry callbacks in that order.
        if (MMDungeonGenerator.MMDGIns.CurLevelIndex != 1)
        {
            TechUpgradeManager.TechUpgradeManagerIns.ExecuteTech();
            MainLevelScene.Instance.OnEnterDungeon();
            MainLevelScene.Instance.OnEnteredDungeon();
        }
    }

    public void Clear()
    {
        // Dropping the cached record as well as the file makes a later Load do nothing.
        m_CurSaveData = null;
        File.Delete(m_FullPath);
    }
}

/*
 * Plain data object that MMArchiveManager reads from and writes to the long-term save. Its lists
 * and counters hold progress kept between runs, and the nested GameSettingData copies a settings
 * record field by field.
 */
using System.Collections.Generic;

/// <summary>
/// 长期存档数据：跨局保留的解锁、货币、教程与强化模组进度
/// </summary>
public class MMArchiveData
{
    public List<int> UnlockedEIDList = new List<int>();
    public List<int> UnlockedTalentIDList = new List<int>();
    public List<string> UnlockedStyleList = new List<string>();
    /// <summary>
    /// Starts as an empty string, not null, so a fresh archive has no working style.
    /// </summary>
    public string WorkingStyle = "";
    public bool HasCompletedTutorial;
    public int SynMetalNum;
    public int SecDataNum;
    public int HammondEmblemNum;
    public int PassLv;
    /// <summary>
    /// Left null on a fresh object; the manager adopts it on load only when it is non-null and
    /// non-empty.
    /// </summary>
    public List<List<TreeDataInLevel>> EnhanceTreeUnlockState;

    /// <summary>
    /// 游戏设置存档
    /// </summary>
    public class GameSettingData
    {
        //UI显示相关的
        public bool IfShowWeaponHUD;
        public bool IfShowEnemyHP;
        public bool IfShownBattleInfo;
        public int LanguageIndex;
        public int EnemyHPDisplayindex;
        public bool IfShowEnemyPos;
        public bool UseController;
        public bool ToggleCameraShake;
        //声音相关的
        public float TotalVolume;
        public float MusicVolume;
        public float SEVolume;
        //图形相关的
        public bool IfFullScreen;
        public bool IfVSync;
        public string ResolutionStr;

        public GameSettingData()
        {
        }

        /// <summary>
        /// Overwrites every field from the record, so one call fully syncs these saved settings
        /// with it.
        /// </summary>
        public void UpdateGameSettingData(SettingRecordMng.SettingDataStruct _data)
        {
            IfShowWeaponHUD = _data.IfShowWeaponHUD;
            IfShowEnemyHP = _data.IfShowEnemyHP;
            IfShownBattleInfo = _data.IfShownBattleInfo;
            LanguageIndex = _data.LanguageIndex;
            EnemyHPDisplayindex = _data.EnemyHPDisplayindex;
            IfShowEnemyPos = _data.IfShowEnemyPos;
            UseController = _data.UseController;
            ToggleCameraShake = _data.ToggleCameraShake;
            TotalVolume = _data.TotalVolume;
            MusicVolume = _data.MusicVolume;
            SEVolume = _data.SEVolume;
            IfFullScreen = _data.IfFullScreen;
            IfVSync = _data.IfVSync;
            ResolutionStr = _data.ResolutionIndex;
        }
    }
}

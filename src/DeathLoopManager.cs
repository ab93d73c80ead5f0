/*
 * Counts deaths since the last finished game and carries chosen random modifications from one life
 * into the next. The static counters go up in CountOneDeath and back to zero in ResetDeathCount,
 * and InitAfterPlayerBuildComplete wires both to the current Player's events. After a death,
 * OpenDeathRandomPAbSelectPanel lets the player pick modifications, and KeepSelectedPAb records
 * their IDs and current levels in m_KeptPAbIdToLv. GiveBackKeptPAb reactivates those modifications
 * and then empties the map. ExtractMidway and ResetMidway save and restore the counters and the
 * map.
 */
using System;
using System.Collections.Generic;
using MMMobile;
using UnityEngine;

/// <summary>
/// 死亡循环：统计自上次通关以来的死亡次数；死亡后可花费哈蒙德徽章把随机改造带到下一局
/// </summary>
public class DeathLoopManager : MonoBehaviour, IMidwaySaveable
{
    public class DeathLoopSaveData
    {
        public int DeadCount;
        public int DeathCount_MaxShield;
        public int DeathCount_MaxStruct;
        public int DeathCount_Dmg;
        public int DeathCount_MoveSpd;
        public Dictionary<int, int> KeptPAbIdToLv = new Dictionary<int, int>();
    }

    public static DeathLoopManager Instance { get; private set; }

    public static int DeadCountSinceLastCompleteGame { get; private set; }
    public static int DeathCountSinceLastCompleteGame_MaxShield { get; private set; }
    public static int DeathCountSinceLastCompleteGame_MaxStruct { get; private set; }
    public static int DeathCountSinceLastCompleteGame_Dmg { get; private set; }
    public static int DeathCountSinceLastCompleteGame_MoveSpd { get; private set; }

    //保留到下一局的随机改造：ID -> 等级
    protected Dictionary<int, int> m_KeptPAbIdToLv = new Dictionary<int, int>();
    /// <summary>
    /// The player whose death and completion events are subscribed right now; it is kept so the
    /// handlers can be detached when a new player is built.
    /// </summary>
    protected Player m_Player;

    #region 存储
    public SaveDataContainer ExtractMidway()
    {
        var _data = new DeathLoopSaveData
        {
            DeadCount = DeadCountSinceLastCompleteGame,
            DeathCount_MaxShield = DeathCountSinceLastCompleteGame_MaxShield,
            DeathCount_MaxStruct = DeathCountSinceLastCompleteGame_MaxStruct,
            DeathCount_Dmg = DeathCountSinceLastCompleteGame_Dmg,
            DeathCount_MoveSpd = DeathCountSinceLastCompleteGame_MoveSpd,
        };
        // Entries are copied into the save object's own dictionary rather than handing over
        // m_KeptPAbIdToLv, so later edits to the live map do not change the snapshot.
        foreach (var _pair in m_KeptPAbIdToLv)
        {
            _data.KeptPAbIdToLv.Add(_pair.Key, _pair.Value);
        }
        return new SaveDataContainer(_data);
    }

    public void ResetMidway(SaveDataContainer _save)
    {
        // A null container, or an Unbox result of null, leaves the current counters and kept map
        // untouched.
        var _data = _save?.Unbox<DeathLoopSaveData>();
        if (_data == null)
        {
            return;
        }
        DeadCountSinceLastCompleteGame = _data.DeadCount;
        DeathCountSinceLastCompleteGame_MaxShield = _data.DeathCount_MaxShield;
        DeathCountSinceLastCompleteGame_MaxStruct = _data.DeathCount_MaxStruct;
        DeathCountSinceLastCompleteGame_Dmg = _data.DeathCount_Dmg;
        DeathCountSinceLastCompleteGame_MoveSpd = _data.DeathCount_MoveSpd;
        // The map is cleared first because Dictionary.Add throws on a key already present.
        m_KeptPAbIdToLv.Clear();
        foreach (var _pair in _data.KeptPAbIdToLv)
        {
            m_KeptPAbIdToLv.Add(_pair.Key, _pair.Value);
        }
    }

    public void RedoMidway(SaveDataContainer _save)
    {
    }
    #endregion

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Kept modifications are returned both here and when the machine is built. GiveBackKeptPAb
        // empties the map afterwards, so whichever path runs first applies them and the other
        // finds nothing.
        MainLevelScene.Instance.OnEnterBornPlace += GiveBackKeptPAb;
    }

    /// <summary>
    /// 玩家机体生成完毕：挂上死亡/通关统计，装回上一局保留的随机改造
    /// </summary>
    public static void InitAfterPlayerBuildComplete()
    {
        if (!Instance || !MainLevelScene.PlayerSc)
        {
            return;
        }
        // The handlers are detached from the previous player before being attached, so a rebuilt
        // or re-registered player does not fire CountOneDeath twice per death.
        if (Instance.m_Player)
        {
            Instance.m_Player.OnPlayerDead -= Instance.CountOneDeath;
            Instance.m_Player.OnPlayerCompleteGame -= Instance.ResetDeathCount;
        }
        Instance.m_Player = MainLevelScene.PlayerSc;
        Instance.m_Player.OnPlayerDead += Instance.CountOneDeath;
        Instance.m_Player.OnPlayerCompleteGame += Instance.ResetDeathCount;
        Instance.GiveBackKeptPAb();
    }

    /// <summary>
    /// 装回保留的随机改造（机体生成时，或死亡后回到出生地时），装回一次后清空
    /// </summary>
    protected void GiveBackKeptPAb()
    {
        foreach (var _pair in m_KeptPAbIdToLv)
        {
            // Levels below 1 are raised to 1; for example, a stored level of 0 activates at level
            // 1.
            MachineLabUI.Instance.TalentPoolManager.ActiveRandomTalent(_pair.Key, Mathf.Max(1, _pair.Value));
        }
        m_KeptPAbIdToLv.Clear();
    }

    /// <summary>
    /// 打开死亡后保留改造的选择面板，关闭后记录选中的改造并回调
    /// </summary>
    public static void OpenDeathRandomPAbSelectPanel(int _tradeNum, Transform _parent, Action _afterClose)
    {
        // With no death-trade resources or no panel prefab, nothing is kept, and the callback
        // still runs so the caller's flow goes on.
        GameObject _panelPre = DataPreLoad.DeathTradeRes ? DataPreLoad.DeathTradeRes.DeathTradeSelectPanelPre : null;
        if (!_panelPre)
        {
            ClearAfterDeathPAb();
            _afterClose?.Invoke();
            return;
        }
        Transform _panel = MainLevelScene.Instance.UIPool.Spawn(_panelPre);
        _panel.SetParent(_parent, false);
        _panel.localPosition = Vector3.zero;
        _panel.localScale = Vector3.one;
        _panel.GetComponent<DeathTradeSelectPanel>().OpenPanel(_tradeNum, _selectedIDs =>
        {
            KeepSelectedPAb(_selectedIDs);
            _afterClose?.Invoke();
        });
    }

    /// <summary>
    /// 不保留任何改造
    /// </summary>
    public static void ClearAfterDeathPAb()
    {
        if (Instance)
        {
            Instance.m_KeptPAbIdToLv.Clear();
        }
    }

    protected static void KeepSelectedPAb(List<int> _selectedIDs)
    {
        // Any earlier selection is discarded first, so a null selection leaves nothing kept.
        ClearAfterDeathPAb();
        if (!Instance || _selectedIDs == null)
        {
            return;
        }
        foreach (BasicTalentPAbBoxUI _box in MachineLabUI.Instance.TalentPoolManager.InstalledRandomPAbList)
        {
            // Only selected IDs that are currently installed are kept, at their installed level,
            // and a repeated box ID keeps its first level. For example, selection [5, 9] with
            // installed boxes 5 (level 2) and 7 gives {5: 2}.
            if (_selectedIDs.Contains(_box.RelativePAbID) && !Instance.m_KeptPAbIdToLv.ContainsKey(_box.RelativePAbID))
            {
                Instance.m_KeptPAbIdToLv.Add(_box.RelativePAbID, _box.CurPAbLevel);
            }
        }
    }

    protected void CountOneDeath()
    {
        DeadCountSinceLastCompleteGame++;
        DeathCountSinceLastCompleteGame_MaxShield++;
        DeathCountSinceLastCompleteGame_MaxStruct++;
        DeathCountSinceLastCompleteGame_Dmg++;
        DeathCountSinceLastCompleteGame_MoveSpd++;
    }

    protected void ResetDeathCount()
    {
        DeadCountSinceLastCompleteGame = 0;
        DeathCountSinceLastCompleteGame_MaxShield = 0;
        DeathCountSinceLastCompleteGame_MaxStruct = 0;
        DeathCountSinceLastCompleteGame_Dmg = 0;
        DeathCountSinceLastCompleteGame_MoveSpd = 0;
        // Finishing a game also drops any modifications waiting to carry over.
        m_KeptPAbIdToLv.Clear();
    }
}

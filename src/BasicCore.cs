/*
 * Sets up an energy-core piece of equipment. InitData copies the core's extra charge-limit and
 * recovery values from GearData. On equip, the core hides itself, moves under the player's
 * "CorePos" child and registers as the player's CoreMode. It then refreshes the player stats it
 * controls before telling MachineLabUI. Unloading runs in nearly the reverse order, and the UI is
 * notified last in both paths. PackageDataForUI turns the core's values into a UI record.
 */
using DG.Tweening;
using UnityEngine;

public class BasicCore : Equipment
{
    [HideInInspector]
    public float ExtraElecMaxLim, ExtraElecRecover;

    [HideInInspector]
    public CoreDataForUI CDataForUI;

    [Header("能源核心相关")]
    protected string m_LTWPropPAbPrePath = "Abilities/Passive/LTW/LTWPropPAb";
    protected string m_Buff01Path = "Buffs/General/Buff/LTW/GenPropInc_ElecMaxLim";
    protected string m_Buff02Path = "Buffs/General/Buff/LTW/GenPropInc_ElecRecover";

    protected override void OnSpawned()
    {
        base.OnSpawned();

        TypeOfEquipment = EquipmentType.Core;
    }


    protected override void InitData(int eid)
    {
        base.InitData(eid);

        // The two values read here are later packed for the UI by PackageDataForUI.
        CoreData data = GearData.GetCoreDetailInfor(eid);

        ExtraElecMaxLim = data.ElecLimDelta;
        ExtraElecRecover = data.ElecRecover;
    }



    public override void OnBeEquiped(TypeOfEquipInstall actType)
    {
        base.OnBeEquiped(actType);

        // The core is hidden as soon as it is mounted, and again after unloading.
        BeHidden(2);

        transform.parent = RelativePlayer.gameObject.transform.Find("CorePos");
        transform.localPosition = Vector3.zero;

        RelativePlayer.CoreMode = this;

        TotalState = EquipmentState.Active;

        // SpecialInitAction is skipped while the level is still in its Initialization state and
        // runs only for equips made after that.
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Initialization)
        {
            SpecialInitAction();
        }

        //应用由核心部件控制的属性
        RelativePlayer.CalculateMoveSpeedPunishment();
        RelativePlayer.UpdatePropByCore(this);//新核心最大电荷，恢复速度

        //读取核心组件比ui更优先，执行核心组件初始化后再执行ui刷新相关内容
        MachineLabUI.Instance.OnEquipComplete(this, actType);

    }
    public override void OnBeUnloaded(TypeOfEquipInstall actType)
    {
        base.OnBeUnloaded(actType);

        SpecialUnloadAction();

        RelativePlayer.CalculateMoveSpeedPunishment();

        // CoreMode is cleared after the speed penalty is recalculated.
        RelativePlayer.CoreMode = null;
        BeHidden(2);

        //卸载后重新获取玩家的当前能源值，由于ui要刷新则需后于ui执行卸载动作
        RelativePlayer.CheckCurElecValue();
        MachineLabUI.Instance.OnUnloadComplete(this, actType);

    }
    public override void SpecialInitAction()
    {
        base.SpecialInitAction();
    }


    /// <summary>
    /// An empty override, so no base per-frame logic runs for cores.
    /// </summary>
    protected override void Update()
    {
    }


    public override void PackageDataForUI()
    {
        // The local is declared without new, so every field must be assigned before it is copied
        // into CDataForUI.
        CoreDataForUI data;
        data.Name = EquipmentName;
        data.Mass = Mass;
        data.Description = StoryInfo;
        data.ElecRecover = ExtraElecRecover;
        data.ElecLimDelta = ExtraElecMaxLim;
        data.AbilityDescription = AbilityInfo;

        CDataForUI = data;

        //如果已解锁则向机械界面传递数据
        if (MachineLabUI.Instance.EquipGearPanle.CoreUIDataDic.ContainsKey(EquipmentID))
        {
            // Only an existing key is overwritten; a core with no entry in the dictionary is never
            // added here.
            MachineLabUI.Instance.EquipGearPanle.CoreUIDataDic[EquipmentID] = CDataForUI;
        }
    }
}

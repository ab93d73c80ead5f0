/*
 * A portal that can charge currency before use. Interactability checks the balance, and the cost
 * is deducted only when the interaction actually runs. Linking the portal to a room marks it in
 * use. Each frame, while its room has a portal and the player is inside, it shows an off-screen
 * position marker when it leaves the camera view and removes the marker once it is back in view.
 */
using BehaviorDesigner.Runtime.Tasks;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using static IconManager;
using static UnderRoomPortal;

public class URPortal_Up : UnderRoomPortal
{
    public enum ConditionForUsing
    {
        Free,
        Currency,
    }

    [Tooltip("使用条件")]
    public ConditionForUsing UsingCondition;

    protected CurrencyMng.TypeOfCurrency CostCurrencyType;
    protected int CostCurrencyNum;

    protected GameObject MyPosTip;

    public override void BuildLinkWithRelativeRoom(DungeonRoom linkedRoom)
    {
        base.BuildLinkWithRelativeRoom(linkedRoom);
        IfSetInUse = true;
    }

    /// <summary>
    /// These values are read only when UsingCondition is Currency; a Free portal ignores them.
    /// </summary>
    public void AssignCurrencyCost(CurrencyMng.TypeOfCurrency type,int num)
    {
        CostCurrencyType = type;
        CostCurrencyNum = num;
    }

    protected override bool CheckInteractCondition()
    {
        bool _cost=true;
        switch (UsingCondition)
        {
            case ConditionForUsing.Free:
                break;
            case ConditionForUsing.Currency:
                _cost = CurrencyMng.CurrencyMngIns.CheckHasEnoughCurreny(CostCurrencyType, CostCurrencyNum);
                break;
        }
        // The non-short-circuit & always evaluates the base check, and both conditions must pass.
        return base.CheckInteractCondition()&_cost;
    }

    public override void ActualInteractFunc()
    {
        if (UsingCondition == ConditionForUsing.Currency)
        {
            // The cost is paid here rather than in the check, so it is deducted once per
            // interaction, before the base behaviour runs.
            CurrencyMng.CurrencyMngIns.CostCurrency(CostCurrencyType, CostCurrencyNum);
        }
        base.ActualInteractFunc();
    }

    protected override void Update()
    {
        base.Update();
        if (RelativeDungRoom.URPortal && RelativeDungRoom.CurIfPlayerInRoom)
        {
            CheckIfShowPosTip();
        }
    }

    public virtual void CheckIfShowPosTip()
    {
        bool _inCamera = BattleInfoShowMng.BIMInstance.MainCamCtrl.CheckWorldPosIfInCamera(transform.position);
        if (_inCamera == false && !MyPosTip)
        {
            //spawn   
            var _spawned=BattleInfoShowMng.BIMInstance.SpawnGenPosTip(this.gameObject,IconManager.GetIconPre(GenPosMark.PortalPosMarkUI));
            // If the spawn returns null, MyPosTip stays unset and the next off-camera frame tries
            // again.
            MyPosTip = MyPosTip ? MyPosTip : _spawned;
            if (MyPosTip == null)
            { Debug.Log("return null"); }
        }
        if (_inCamera == true && MyPosTip)
        {
            //despawn
            BattleInfoShowMng.BIMInstance.DespawnGenPosTip(this.gameObject);
            // Clearing the reference lets a later off-camera frame spawn a fresh tip.
            MyPosTip = null;
        }
    }
    public override void ClosePosTip()
    {
        base.ClosePosTip();
        //despawn
        BattleInfoShowMng.BIMInstance.DespawnGenPosTip(this.gameObject);
        MyPosTip = null;
    }
}

/*
 * Spreads the player's flame DoT. InitSelfData subscribes AddDotToSearchedObj to the radar and
 * sets up a passive ability's add-buff action. GetRelativeData sets how many layers each
 * application stacks, and NoneParaFun01 starts the radar search. Each radar result then applies
 * the buff to every object found.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpreadDotEffect : EffectAnimObj
{
    [Header("向周围敌人扩散玩家的火焰Dot 的特效")]
    [Tooltip("搜敌组件")]
    public RadarDetecter MyRadar;

    [Tooltip("添加Dot的被动")]
    public BasicPassiveAbility AddDotPAb;

    public List<Enemy> TargetObjList = new List<Enemy>();
    [HideInInspector]
    public List<float> TargetDisList = new List<float>();

    protected AbActAddOneBuff AddDotAct;
    protected Player MyPlayer;

    public override void InitSelfData()
    {
        base.InitSelfData();
        MyRadar.ClearMyEvent();
        MyRadar.UpdateTargetEvent += AddDotToSearchedObj;

        AddDotPAb.InitAsLocPAbByPrefab<Player>(MainLevelScene.PlayerSc);
        AddDotAct = AddDotPAb.MainAction.GetComponent<AbActAddOneBuff>();
    }

    /// <summary>
    /// 获取添加Dot相关的数据
    /// </summary>
    /// <param name="supLayerPerTime"></param>
    public void GetRelativeData(int supLayerPerTime)
    {
        // Must come after InitSelfData, because AddDotAct is only assigned there.
        AddDotAct.SuperposLayersPerTime = supLayerPerTime;
    }


    protected void StartToSpreadDot()
    {
        MyRadar.StartSearchingTarget();
    }

    /// <summary>
    /// 执行对所有查询到的敌人添加Dot的动作
    /// </summary>
    /// <param name="targetObjList"></param>
    /// <param name="disList"></param>
    protected void AddDotToSearchedObj(List<GameObject> targetObjList, List<float> disList)
    {
        TargetObjList.Clear();
        for (int i = 0; i < targetObjList.Count; i++)
        {
            TargetObjList.Add(targetObjList[i].GetComponent<Enemy>()) ;
        }
        // Keeps a reference to the radar's list instead of a copy.
        TargetDisList = disList;

        if (TargetObjList.Count > 0)
        {
            for (int i = 0; i < TargetObjList.Count; i++)
            {
                // One shared action is retargeted and run once per enemy, each time with the same
                // SuperposLayersPerTime.
                AddDotAct.GetTargetAvaFromOutside(TargetObjList[i]);
                AddDotAct.ReadyToExeAction();
            }
        }
    }

    public override void NoneParaFun01()
    {
        StartToSpreadDot();
    }
}

/*
 * Runs a search that takes shield from the avatars a pooled radar finds, and spawns a healing
 * shield piece at each one. The search ends when its time is up or when something outside stops
 * it. ExecuteAction places a RadarDetecter under SearchPos and subscribes PlunderShieldFromTarget
 * to its target updates. Each update deals shield-only damage to every listed target and drives
 * SpawnShieldGizAct to spawn a gizmo there. StopSearchingPlunder is the one shutdown path, reached
 * from the Timer coroutine, FailureAction or SuspendAction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AbActSearchAndPlunderShield : BasicAbAction
{
    [Header("搜寻目标后 掠夺装甲片")]

    [Tooltip("选择跟踪目标的radar")]
    public GameObject TrackRadarPre;
    protected RadarDetecter SpawnedTrackRadar;

    [Tooltip("搜寻点位")]
    public Transform SearchPos;

    [Tooltip("搜寻半径")]
    public float SearchRadius = 10;

    [Tooltip("最大搜寻个数")]
    public int MaxSearchNum = 5;

    [Tooltip("搜寻层级")]
    public LayerMask SearchLayerM;

    [Tooltip("搜索的额外规则")]
    public RadarDetecter.ExtraRuleOfSearch ExtraSearchRule;

    [Tooltip("搜索间隔时间(默认持续搜索型)")]
    public float SearchBreakTime = 0.33f;

    /// <summary>
    /// With UntilStopByOutside no timer is started, so the search lasts until FailureAction or
    /// SuspendAction calls StopSearchingPlunder.
    /// </summary>
    public TypeOfWork WorkType = TypeOfWork.UntilTimeUp;
    public enum TypeOfWork { UntilTimeUp, UntilStopByOutside }
    [Tooltip("持续时间")]
    public float KeepTime = 1;


    [Tooltip("掠夺数值类型")]
    public TypeOfPlunderValue PlunderValueType;
    public enum TypeOfPlunderValue { ByFixValue, ByMaxShieldRate }
    [Tooltip("对搜寻到的avatar掠夺的固定值")]
    public int PlunderShieldV = 5;
    [Tooltip("对搜寻到avatar掠夺的百分比")]
    public float PlunderHPRate;
    [Tooltip("装甲片恢复量占掠夺量的比率")]
    public float HealRateOfPlunderValue = 1;



    [Tooltip("相关联的产生装甲片的act")]
    public AbActPlunderShieldGiz SpawnShieldGizAct;

    protected override bool CheckSpecificExtraCond()
    {
        // Clamps KeepTime to at least half a second, so 0.2 becomes 0.5. Because this runs in the
        // condition check, the timer started in ExecuteAction never waits for less.
        KeepTime = KeepTime < 0.5f ? 0.5f : KeepTime;

        bool Flag = false;

        if (TrackRadarPre!=null && SearchPos!=null && SpawnShieldGizAct!=null)
        {
            Flag = true;
        }

        return Flag;
    }

    
    protected override void ExecuteAction()
    {
        base.ExecuteAction();

        AbActionState = StateOfAbAction.Running;

        SpawnRadarToSearchTrackObj();

        if (WorkType == TypeOfWork.UntilTimeUp)
        {
            StartCoroutine(Timer());
        }

    }

    protected void SpawnRadarToSearchTrackObj()
    {
        if (!TrackRadarPre)
        {
            return;
        }

        if (!TrackRadarPre.GetComponent<RadarDetecter>())
        {
            return;
        }

        SpawnedTrackRadar = GPComponentPool.Spawn(TrackRadarPre).GetComponent<RadarDetecter>();

        // The radar comes from GPComponentPool, so its events are cleared before this action
        // subscribes its handler.
        SpawnedTrackRadar.ClearMyEvent();
        SpawnedTrackRadar.UpdateTargetEvent += PlunderShieldFromTarget;
        // Parented to SearchPos at zero local offset, so the search centre follows that transform.
        SpawnedTrackRadar.transform.parent = SearchPos;
        SpawnedTrackRadar.transform.localPosition = Vector3.zero;

        SpawnedTrackRadar.AssignSearchData(SearchLayerM, SearchRadius, MaxSearchNum, SearchBreakTime);
        SpawnedTrackRadar.ExtraSearchRule = this.ExtraSearchRule;
        SpawnedTrackRadar.StartSearchingTarget();
    }


    protected virtual void PlunderShieldFromTarget(List<GameObject>targetList, List<float>disList)
    {

        for (int i = 0; i < targetList.Count; i++)
        {
            BasicAvatar theAva = targetList[i].GetComponent<BasicAvatar>();

            switch (PlunderValueType)
            {
                case TypeOfPlunderValue.ByFixValue:
                    break;
                case TypeOfPlunderValue.ByMaxShieldRate:
                    // Writes to the field itself and bases the amount on the owner's
                    // MaxShieldValue: a rate of 0.1 with a max shield of 80 gives 8.
                    PlunderShieldV = Mathf.RoundToInt(PlunderHPRate * MyAvaOwner.MaxShieldValue);
                    break;
            }


            theAva.GetHittedJudgement<AbActSearchAndPlunderShield>(
                this,
                BasicAvatar.TypeOfDmgOrHeal.OnlyShield,
                PlunderShieldV,
                theAva.transform.position
                );

            // Heal carried by the spawned piece: 8 plundered at a heal rate of 0.5 rounds to 4.
            // The spawn act is set up again for each target before ReadyToExeAction.
            SpawnShieldGizAct.FixedHealV = Mathf.RoundToInt(PlunderShieldV * HealRateOfPlunderValue);
            SpawnShieldGizAct.AssignedSpawnPos = theAva.transform;
            SpawnShieldGizAct.ReadyToExeAction();
        }

    }

    protected IEnumerator Timer()
    {
        yield return new WaitForSeconds(KeepTime);
        StopSearchingPlunder();
    }
    
    protected void StopSearchingPlunder()
    {
        AbActionState = StateOfAbAction.ReadyOrFinished;
        SpawnedTrackRadar.StopSearchingTarget();
        SpawnedTrackRadar.DespawnSelf();
        SpawnedTrackRadar.transform.parent = GPComponentPool.transform;
        // Stopping all coroutines here keeps a pending Timer from calling this a second time after
        // an outside stop.
        StopAllCoroutines();
    }

    public override void FailureAction()
    {
        StopSearchingPlunder();
    }

    public override void SuspendAction()
    {
        StopSearchingPlunder();
    }

}

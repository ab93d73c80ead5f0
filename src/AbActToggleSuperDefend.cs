/*
 * Turns super-defend judgement on for the player and reacts to each success. On success, time is
 * slowed and then sped up through MainLevelScene.ControlTimeScale. An optional effect and a
 * one-shot sound play at EffectPos, and the chained ActOnSDSuccess is readied. Judgement stays on
 * until SuspendAction or FailureAction stops it. The check requires a player, a helper and a
 * chained action.
 */
using UnityEngine;
using UnityEngine.UI;

public class AbActToggleSuperDefend : BasicAbAction
{
    [Header("开关盾反判定")] [Tooltip("盾反判定协助者")]
    public SuperDefendHelper SDH;

    [Tooltip("盾反成功后执行的act")] public BasicAbAction ActOnSDSuccess;

    [Tooltip("时间放缓缩放倍率")] public float TimeSlowScaleV = 0.1f;

    [Tooltip("时间放缓持续时间")] public float TimeSlowTime = 0.03f;

    [Tooltip("时间加快倍率")] public float TimeUpScaleV = 1.5f;

    [Tooltip("时间加快持续时间")] public float TimeUpTime = 0.4f;

    [Tooltip("盾反成功特效")] public GameObject DefendEffect;

    [Tooltip("盾反成功音效")] public GameObject DefendSFXPre;

    protected SoundEffectObj DefendSuccSFX;

    [Tooltip("特效发生位置")] public Transform EffectPos;

    protected override bool CheckSpecificExtraCond()
    {
        var isMeet = false;

        if (MyPlayer && SDH)
        {
            if (ActOnSDSuccess != null)
            {
                isMeet = true;
            }
        }

        return isMeet;
    }

    protected override void ExecuteAction()
    {
        SDH.StartSuperDefendJudge(MyPlayer);
        // The success handler is subscribed each time this executes.
        SDH.SuperDefendEvent += OnDefendSuccess;
    }

    protected virtual void OnDefendSuccess(Vector3 hitFromVec, Vector3 hitPos)
    {
        // Passes the slow scale and duration, then the speed-up scale and duration; the defaults
        // are 0.1 for 0.03 and 1.5 for 0.4.
        StartCoroutine(MainLevelScene.Instance.ControlTimeScale(gameObject, TimeSlowScaleV, TimeSlowTime,
            TimeUpScaleV, TimeUpTime));
        // Both the effect and the sound take their position from EffectPos, so neither plays
        // without it, while the chained action still runs.
        if (EffectPos != null)
        {
            if (null != DefendEffect)
            {
                SpawnEffectAtSpecPos(DefendEffect, EffectPos.position, TypeOfEffectRenderSort.CoverOwner);
            }

            if (null != DefendSFXPre)
            {
                DefendSuccSFX = AudioManager.PlaySoundEffectWithOverride(DefendSFXPre, EffectPos.position);
                // The sound played through the override call is set to play once.
                DefendSuccSFX.AssignPlayType(SoundEffectObj.TypeOfPlay.Once);
            }
        }

        // ActOnSDSuccess was checked to be non-null before this action could execute.
        ActOnSDSuccess.ReadyToExeAction();
    }


    /// <summary>
    /// SuspendAction and FailureAction here do not call the base implementations; they only stop
    /// judgement.
    /// </summary>
    public override void SuspendAction()
    {
        SDH.StopSuperDefendJudge();
    }

    public override void FailureAction()
    {
        SDH.StopSuperDefendJudge();
    }
}

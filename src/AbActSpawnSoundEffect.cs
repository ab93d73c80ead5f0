/*
 * Plays a sound effect prefab through the AudioManager at a given transform, or at the avatar
 * owner's transform if none is set. It applies a playback type and can keep the sound following
 * that transform. Failure or suspension stops and despawns the sound when IfDespawnOnFailure is
 * set.
 */
using UnityEngine;
using Pixeye.Unity;

public class AbActSpawnSoundEffect : BasicAbAction
{
    [Header("生成音效")]

    [Tooltip("音效prefab")]
    public GameObject SFXPrefab;

    [Tooltip("指定的生成位置")]
    public Transform SpawnPos;

    protected SoundEffectObj SpawnedSFX;

    [Tooltip("音效是否跟随生成点位")]
    public bool IfFollowSpawnPos;

    [Tooltip("生成的音效重新指定的回收方式")]
    public SoundEffectObj.TypeOfPlay AssignedDespawnType;

    [Tooltip("Act Failure时是否回收")]
    public bool IfDespawnOnFailure;

    protected override bool CheckSpecificExtraCond()
    {
        bool basicCondMet = true;

        if(SFXPrefab==null)
        {
            basicCondMet = false;
        }

        return basicCondMet;
    }

    protected override void ExecuteAction()
    {
        // The fallback is written into SpawnPos, so later executions reuse the owner's transform.
        if(SpawnPos==null)
        {
            SpawnPos = MyAvaOwner.transform;
        }

       SpawnedSFX= AudioManager.PlaySoundEffectWithOverride(SFXPrefab, SpawnPos.position);
       SpawnedSFX.AssignPlayType(AssignedDespawnType);

        // A looping sound turns on IfDespawnOnFailure for good, so a later failure or suspension
        // stops it.
        if(AssignedDespawnType == SoundEffectObj.TypeOfPlay.Loop)
        {
            IfDespawnOnFailure = true;
        }
       
        if(IfFollowSpawnPos)
        {
            SpawnedSFX.StartToFollowTargetObj(SpawnPos.gameObject);
        }
    }

    public override void FailureAction()
    {
        if(IfDespawnOnFailure&&SpawnedSFX)
        {
            SpawnedSFX.StopAndDespawnSFX();
            SpawnedSFX = null;
        }
    }

    public override void SuspendAction()
    {
        if (IfDespawnOnFailure && SpawnedSFX)
        {
            SpawnedSFX.StopAndDespawnSFX();
            SpawnedSFX = null;
        }
    }
}

/*
 * Action that plays AudioClip once per tick on the first AudioSource found on this object or its
 * parents, at the AudioManager's sound-effect volume; it succeeds when a source exists and fails
 * otherwise.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

[TaskCategory("行为操作")]
public class PlayOneShortSE : Action
{
    #region 行为依赖相关引用
    AudioSource enemyAudio;
    #endregion

    //AudioClip
    public SharedAudioClip AudioClip;

    public override void OnAwake()
    {
        enemyAudio = gameObject.GetComponentInParent<AudioSource>();
    }

    public override TaskStatus OnUpdate()
    {
        if (enemyAudio)
        {
            enemyAudio.PlayOneShot(AudioClip.Value, AudioManager.AudioMngIns.FinalSEVol);

            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Failure;
        }
    }
}

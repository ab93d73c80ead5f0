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
            AudioManager.AudioMngIns.PlayOneShortSE(AudioClip.Value, AudioManager.AudioMngIns.SFXVolume, 
                transform.position);

            return TaskStatus.Success;
        }
        else
        {
            return TaskStatus.Failure;
        }
    }
}

/*
 * Background-music object that counts clip loops itself and, when flagged, ends the track at the
 * next loop boundary and asks AudioManager for the next BGM. OnSpawned resets the loop counter and
 * reads the fade time from AudioManager, and Update advances the counter each frame. A stop either
 * despawns at once or fades over MyFadeTime first. Both paths go through ActualDespawnMusic, which
 * notifies AudioManager, fades for 0.15 s, pauses and returns the object to the pool.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class MusicObj : BasicAudioObj
{
	#region 音效类型停止
	public enum TypeOfMusicStop
	{
		Immediately,        //直接停止
		FadeGradually,      //渐隐停止
	}
	#endregion


	#region 音频是否受外部脚本调整
	[HideInInspector]
	public float BGMVolumeRateBySystem;
	#endregion


	#region 是否为叠加BGM
	[Tooltip("是否为叠加BGM")]
	public bool IsSubBGM;
	#endregion


	#region 渐隐类型的淡出时间
	protected float MyFadeTime;
	#endregion


	#region 单次循环总时长
	protected float CorrectedLoopTime;
	protected float PassedTimeInOneLoop;
	protected float RemainTimeInOneLoop;
	#endregion

	#region 等待循环结束之后再结束本BGM的flag
	protected bool WaitForLoopEndFlag;
	#endregion

	#region 循环结束的回调委托
	public delegate void OnLoopEndHandle();             //方法
	public event OnLoopEndHandle OnLoopEndEvent;        //事件
	#endregion



	#region 音频_常用方法
	protected override void OnSpawned(PathologicalGames.SpawnPool pool)
	{
		base.OnSpawned(pool);

		// The loop boundary is placed 0.05 s before the clip ends, so a 60 s clip gives 59.95 s.
		CorrectedLoopTime = ClipLength - 0.05f;

		MyFadeTime = AudioManager.AudioMngIns.BGMFadeTime;

		PassedTimeInOneLoop = 0f;
		RemainTimeInOneLoop = CorrectedLoopTime;
		WaitForLoopEndFlag = false;
	}

	#region Update



	/// <summary>
	/// 增加 -- 使得在音效结束后才可以停止的flag
	/// </summary>
	public void AddFlagToWaitLoopEnd()
	{
		WaitForLoopEndFlag = true;
	}

	protected override void Update()
	{
		base.Update();

		{
			// Counts scaled Time.deltaTime, so the counter advances at the rate of Time.timeScale.
			PassedTimeInOneLoop += Time.deltaTime;
			RemainTimeInOneLoop = CorrectedLoopTime - PassedTimeInOneLoop;
			if (PassedTimeInOneLoop >= CorrectedLoopTime)
			{
				//one loop over
				PassedTimeInOneLoop = 0f;
				RemainTimeInOneLoop = CorrectedLoopTime;

				// Without the flag the counter just wraps. With it, the first boundary reached
				// ends this track.
				if (WaitForLoopEndFlag)
				{
					OnEveryLoopEnd();
				}
			}
		}
	}
	#endregion


	#region 每次循环结束方法
	/// <summary>
	/// 每次循环结束方法
	/// </summary>
	public void OnEveryLoopEnd()
	{
		// The flag is cleared first so this track triggers its end only once.
		WaitForLoopEndFlag = false;
		StopMusic(TypeOfMusicStop.Immediately);
		AudioManager.AudioMngIns.PlayNextBGM(IsSubBGM);
	}
	#endregion

	#region 停止播放
	/// <summary>
	/// 停止播放
	/// </summary>
	public void StopMusic(TypeOfMusicStop stopType)
	{
		switch (stopType)
		{
			case TypeOfMusicStop.Immediately:

				ActualDespawnMusic();
				break;

			case TypeOfMusicStop.FadeGradually:

				// Fades to 0 over MyFadeTime, after which ActualDespawnMusic runs its own 0.15 s
				// fade from an already silent level.
				MyAS.DOFade(0f, MyFadeTime).OnComplete(() =>
				{
					ActualDespawnMusic();
				});

				break;
		}
	}

	/// <summary>
	/// 实际消失
	/// </summary>
	protected void ActualDespawnMusic()
	{
		// AudioManager is told before the short fade, so it learns of the end right away on both
		// stop paths.
		AudioManager.AudioMngIns.OnCurBGMEnd(this);

		MyAS.DOFade(0f, 0.15f).OnComplete(() =>
		{
			//停止播放，回归对象池
			MyAS.Pause();

			// Checked so a second stop that reaches this callback does not despawn an object that
			// is already back in the pool.
			if (m_pool.IsSpawned(transform))
			{
				m_pool.Despawn(transform);
			}
		});
	}
	#endregion
	#endregion
}

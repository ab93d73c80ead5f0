/*
 * One-shot or looping sound effect taken from the pool; it can follow a target object and despawn
 * itself. OnSpawned sets looping from PlayType, and for Once it starts AutoDespawn, which returns
 * the object after 1.2 times the clip length in unscaled time; AssignPlayType can switch the mode
 * later. StopAndDespawnSFX fades out before despawning, or despawns directly when the object is
 * inactive, while DireStopAndDespawn despawns at once. OnDespawned stops coroutines, restores
 * volume and pitch, reports to AudioManager, then fires and clears the OnSFXDeSpawned callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class SoundEffectObj : BasicAudioObj
{
	#region 音效 播放类型
	public enum TypeOfPlay
	{
		Once,
		Loop,
	}
	#endregion


	#region despawn类型
	[Tooltip("despawn类型")]
	public TypeOfPlay PlayType;
	#endregion


	#region 初始化的时候的内容
	protected Coroutine AutoDespawnCoro;        //自动死亡的协程
	#endregion


	#region 物体跟随
	protected bool IfFollowObj;                 //是否跟随
	protected GameObject FollowTargetObj;       //音效的跟随目标
	#endregion


	#region 音频响度受外部方法影响的变量
	[HideInInspector]
	public float SEVolumeRateBySystem = 1f;
	#endregion


	#region 停止并消失的方式
	[Tooltip("留给音效的渐隐时间")]
	public float FadeTimeBeforeDespawn = 0.3f;  //留给清除挂载上物体的渐隐时间
	protected Coroutine FadeThenDespawnCoro;    //渐隐并消失协程
	#endregion


	#region 事件

	/// <summary>
	/// SE消失之后的回调工具
	/// </summary>
	public Action OnSFXDeSpawned;

	#endregion


	#region 音频_常用方法
	protected override void OnSpawned(PathologicalGames.SpawnPool pool)
	{
		base.OnSpawned(pool);

		switch (PlayType)
		{
			case TypeOfPlay.Once:
				MyAS.loop = false;
				//如果配的是播放一次，就设置自动死亡
				AutoDespawnCoro = StartCoroutine(AutoDespawn());
				break;
			case TypeOfPlay.Loop:
				MyAS.loop = true;
				//如果配的是循环播放了，就把自动死亡协程关掉
				if (AutoDespawnCoro != null)
				{
					StopCoroutine(AutoDespawnCoro);
				}
				break;
		}

		if (IfRandomStartPoint)
		{
			RandomResetPlayStartPoint();
		}
	}


	protected override void OnDespawned()
	{
		// Stops AutoDespawn and FadeThenDespawn together. The fields are nulled next, because
		// stopping the coroutines leaves the stored handles in place.
		StopAllCoroutines();

		AutoDespawnCoro = null;
		FadeThenDespawnCoro = null;

		IfFollowObj = false;

		AudioManager.OnSEDespawned(this);

		// Zeroed here; the next OnSpawned sets it again from the clip.
		ClipLength = 0f;

		// Restores volume to OriginSEVolume and pitch to OriginSEPitch so the pooled instance
		// starts neutral next time.
		UpdateVolumeByOriginRate(1f);
		UpdateSEPitch(OriginSEPitch);


		OnSFXDeSpawned?.Invoke();
		OnSFXDeSpawned = null;
	}

	/// <summary>
	/// Overridden with an empty body so the base Start does not run.
	/// </summary>
	protected override void Start()
	{
		//避免父类start中的内容执行
	}

	protected override void Update()
	{
		// The position is copied every frame. A destroyed target fails this check, and the sound
		// then stays where it was.
		if (IfFollowObj && FollowTargetObj)
		{
			transform.position = FollowTargetObj.transform.position;
		}
	}

	/// <summary>
	/// 重新设定 播放类型
	/// </summary>
	/// <param name="desType"></param>
	public void AssignPlayType(TypeOfPlay desType)
	{
		PlayType = desType;

		switch (PlayType)
		{
			case TypeOfPlay.Once:
				MyAS.loop = false;

				//如果配的是播放一次，就设置自动死亡
				if (AutoDespawnCoro == null)
				{
					AutoDespawnCoro = StartCoroutine(AutoDespawn());
				}
				break;
			case TypeOfPlay.Loop:
				MyAS.loop = true;

				//如果配的是循环播放了，就把自动死亡协程关掉
				if (AutoDespawnCoro != null)
				{
					StopCoroutine(AutoDespawnCoro);
					AutoDespawnCoro = null;
				}
				break;
		}
	}

	/// <summary>
	/// 增加要播放的音效的音高
	/// </summary>
	/// <param name="newPitch"></param>
	public void UpdateSEPitch(float newPitch)
	{
		//原始音效的音高越高，调整之后的音高也越高；若原本越低，调整之后的音高也越低
		if (newPitch >= 3)
		{
			newPitch = 3f;
		}
		MyAS.pitch = newPitch;
	}

	/// <summary>
	/// 调整音高使之受timeScale影响
	/// </summary>
	protected virtual void AdjustPitchByTimeScale()
	{
		// Multiplies the current pitch, so each call compounds: pitch 1 at timeScale 0.5 becomes
		// 0.5, then 0.25.
		MyAS.pitch = MyAS.pitch * Time.timeScale;
	}

	/// <summary>
	/// 使音效开始跟随指定物体
	/// </summary>
	/// <param name="target"></param>
	public void StartToFollowTargetObj(GameObject target)
	{
		IfFollowObj = true;
		FollowTargetObj = target;
	}

	#region 自动消失
	/// <summary>
	/// 自动消失
	/// </summary>
	/// <returns></returns>
	protected virtual IEnumerator AutoDespawn()
	{
		float passedTime = 0f;
		// Waits in unscaled time so a zero timeScale does not hold the object back. A 2 s clip
		// despawns after 2.4 s.
		float targetTime = ClipLength * 1.2f;
		while (passedTime < targetTime)
		{
			passedTime += Time.unscaledDeltaTime;
			yield return null;
		}
		DespawnTheSFX();

		AutoDespawnCoro = null;
	}
	#endregion

	#region 立即并渐隐消失
	/// <summary>
	/// 结束立即停止，并渐隐销毁
	/// </summary>
	public void StopAndDespawnSFX()
	{
		// Returns if the object is already back in the pool, so late calls are ignored.
		if (!m_pool.IsSpawned(transform))
		{
			return;
		}

		if (FadeThenDespawnCoro != null)
		{
			StopCoroutine(FadeThenDespawnCoro);
		}

		if (AutoDespawnCoro != null)
		{
			StopCoroutine(AutoDespawnCoro);
			AutoDespawnCoro = null;
		}

		//协程之中是否可以开启依赖于物体自身是否依然为true，避免物体disable了，协程启动不起来的情况出现
		if (isActiveAndEnabled)
		{
			FadeThenDespawnCoro = StartCoroutine(FadeThenDespawn());
		}
		else
		{
			DireStopAndDespawn();
		}
	}

	/// <summary>
	/// 立即停止并销毁
	/// </summary>
	public void DireStopAndDespawn()
	{
		if (!m_pool.IsSpawned(transform))
		{
			return;
		}

		// Despawns first and then stops any running coroutines, clearing their fields.
		DespawnTheSFX();

		if (AutoDespawnCoro != null)
		{
			StopCoroutine(AutoDespawnCoro);
			AutoDespawnCoro = null;
		}

		if (FadeThenDespawnCoro != null)
		{
			StopCoroutine(FadeThenDespawnCoro);
			FadeThenDespawnCoro = null;
		}
	}

	protected IEnumerator FadeThenDespawn()
	{
		// The wait below uses the same duration as this fade.
		MyAS.DOFade(0, FadeTimeBeforeDespawn);

		float passedTime = 0f;
		while (passedTime < FadeTimeBeforeDespawn)
		{
			passedTime += Time.unscaledDeltaTime;
			yield return null;
		}
		DespawnTheSFX();

		FadeThenDespawnCoro = null;
	}

	protected void DespawnTheSFX()
	{
		//停止播放，回归对象池
		MyAS.Stop();

		// Checked again because both the fade path and the auto timer can reach this method.
		if (m_pool.IsSpawned(transform))
		{
			m_pool.Despawn(transform);
		}
	}
	#endregion
	#endregion
}

/*
 * Shared base for pooled audio objects: it wraps one AudioSource plus optional low-pass,
 * high-pass, reverb and chorus filters, and offers volume, start-point and filter controls that
 * the subclasses build on. OnSpawned has to run before the other methods, because it stores the
 * pool, caches the clip and its length, resets the volume, disables any assigned filter and clears
 * the pass state. The frequency filters are driven by DOTween tweeners kept in fields, so an enter
 * call pauses the matching exit tween and an exit call pauses the enter tween. Reverb values are
 * copied from the AudioManager singleton's defaults.
 */
using Pixeye.Unity;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;

public class BasicAudioObj : MonoBehaviour
{
	#region 音频_参数


	#region 音频 音量 音高
	[Tooltip("原始音效音量")]
	public float OriginSEVolume = 1f;

	[Tooltip("原始音效音高")]
	public float OriginSEPitch = 1f;

	#endregion


	#region 音频源
	[Tooltip("AudioSource")]
	public AudioSource MyAS;
	#endregion

	#region 对象池参数
	/// <summary>
	/// Pool this object came from, set in OnSpawned; subclasses use it to check whether they are
	/// spawned and to despawn themselves.
	/// </summary>
	protected PathologicalGames.SpawnPool m_pool;
	#endregion

	#region 音频片段公共参数
	protected AudioClip MyClip;			//当前clip
	protected float ClipLength;         //clip长度
	protected float CurVolume;          //当前的媒介音量规则后的音量
	#endregion

	#region 播放点 随机起点
	[Tooltip("是否随机播放起点")]
	public bool IfRandomStartPoint;   //是否随机播放起点
	#endregion


	#region 音频效果组件


	#region 频率通过状态
	/// <summary>
	/// Records which frequency filter was entered last; it is Null after a spawn and after an exit
	/// tween completes.
	/// </summary>
	public enum StateOfFrequencyPass
	{
		Null,
		LowPass,
		HighPass
	}

	#endregion


	#region 低频通过 Filter
	[Tooltip("低频通过 filter")]
	public AudioLowPassFilter LFFilter;
	[Tooltip("默认的低频通过值")]
	public float LFPassDefAmount;
	[Foldout("音频效果组件Group", true)]
	[Tooltip("完成频率通过的时间")]
	public float DefEnterFrePassTime = 2.5f;
	[Tooltip("退出频率通过的时间")]
	public float DefExitFrePassTime = 2.5f;

	/// <summary>
	/// Kept so the opposite call can pause a running tween before starting its own, which stops
	/// enter and exit from both driving cutoffFrequency at once.
	/// </summary>
	protected Tweener EnterLFTw;
	protected Tweener ExitLFTw;
	#endregion

	#region 高频通过 Filter
	[Tooltip("高频通过 Filter")]
	public AudioHighPassFilter HFFilter;
	[Tooltip("默认的高频通过值")]
	public float HFPassDefAmount;

	protected Tweener EnterHFTw;
	protected Tweener ExitHFTw;
	#endregion

	#region 音效 和 频率通过 状态
	public StateOfFrequencyPass FrequencyPassState = StateOfFrequencyPass.Null;
	#endregion


	#region 混响 Filter
	[Tooltip("混响 Filter")]
	public AudioReverbFilter ReverbFilter;
	[Tooltip("默认自定义的一些混响的参数")]
	public AudioManager.DefaultCustomReverbData DefaultReverData;
	#endregion


	#region 合声 Filter
	[Foldout("音频效果组件Group", false)]
	[Tooltip("合唱 Filter")]
	public AudioChorusFilter ChorusFilter;
	#endregion


	#endregion


	#endregion


	#region 音频_常用方法
	/// <summary>
	/// MyAS must already hold a clip here, because its length is read at once. Subclasses call this
	/// first and then rely on ClipLength.
	/// </summary>
	protected virtual void OnSpawned(PathologicalGames.SpawnPool pool)
	{
		m_pool = pool;

		MyClip = MyAS.clip;

		//初始化 实例化出来的音量用 modifier计算
		MyAS.volume = OriginSEVolume;

		ClipLength = MyClip.length;

		// Filters start disabled so a reused instance does not carry over effects from its
		// previous spawn.
		InitAudioComponent();

		FrequencyPassState = StateOfFrequencyPass.Null;
	}
	protected virtual void OnDespawned()
	{
		//不在这些方法中清除行为，会导致物体没有disable之前还在执行的方法被清除了
	}
	/// <summary>
	/// The null checks let any of the four filters stay unassigned.
	/// </summary>
	protected virtual void InitAudioComponent()
	{
		if (LFFilter)
		{
			LFFilter.enabled = false;
		}
		if (HFFilter)
		{
			HFFilter.enabled = false;
		}
		if (ReverbFilter)
		{
			ReverbFilter.enabled = false;
		}
		if (ChorusFilter)
		{
			ChorusFilter.enabled = false;
		}
	}

	protected virtual void Start()
	{

	}

	protected virtual void Update()
	{

	}


	#region 控制播放 的方法

	/// <summary>
	/// 在原始音源中 从唯一总音量参数中 修改音量
	/// </summary>
	/// <param name="volRate"></param>
	public void UpdateVolumeByOriginRate(float volRate)
	{
		// Scales from OriginSEVolume rather than the current volume, so repeated calls do not
		// compound: an origin of 0.8 with rate 0.5 gives 0.4 every time.
		MyAS.volume = OriginSEVolume * volRate;
		CurVolume = OriginSEVolume * volRate;
	}
	#endregion

	#region 控制起始播放点 方法
	/// <summary>
	/// 重设开头的起始点
	/// </summary>
	/// <param name="clipRate"></param>
	public void ResetPlayStartPoint(float clipRate)
	{
		// Keeps the rate within 0.01..0.99 so playback never starts exactly at either end. With a
		// 10 s clip, 1.5 becomes 0.99 and gives 9.9 s, and 0 becomes 0.01 and gives 0.1 s.
		// ClipLength comes from OnSpawned.
		if (clipRate >= 1)
		{
			clipRate = 0.99f;
		}
		if (clipRate <= 0)
		{
			clipRate = 0.01f;
		}
		float newTime = ClipLength * clipRate;
		MyAS.time = newTime;
	}
	/// <summary>
	/// 随即重设开头的起始点
	/// </summary>
	public void RandomResetPlayStartPoint()
	{
		float randomRate = Random.Range(0f, 1f);
		ResetPlayStartPoint(randomRate);
	}
	#endregion

	#region 控制基础频率 Filter 方法

	#region 控制低频通过的filter
	/// <summary>
	/// 设置低频通过的Filter
	/// </summary>
	/// <param name="limitF"></param>
	public void SetLowFrequencyFilter(float limitF, float time)
	{
		if (!LFFilter)
		{
			return;
		}

		// Duration is held to 0.2..5 s, so a request of 8 s runs for 5 s and 0 s runs for 0.2 s.
		if (time > 5f)
		{
			time = 5f;
		}
		else if (time < 0.2f)
		{
			time = 0.2f;
		}

		LFFilter.enabled = true;
		FrequencyPassState = StateOfFrequencyPass.LowPass;

		// Pausing the exit tween stops it from pulling the cutoff back up, and it holds back its
		// OnComplete, which would disable the filter and reset the state set just above.
		if (ExitLFTw != null)
		{
			ExitLFTw.Pause();
		}

		// Tweens cutoffFrequency from its current value to limitF with an InSine ease.
		EnterLFTw = DOTween.To(() => LFFilter.cutoffFrequency, x => LFFilter.cutoffFrequency = x, limitF, time).SetEase(Ease.InSine);
	}
	/// <summary>
	/// 设置默认的低频通过
	/// </summary>
	public void EnterLFPassDefaultly()
	{
		SetLowFrequencyFilter(LFPassDefAmount, DefEnterFrePassTime);
	}

	/// <summary>
	/// 关闭低频通过的Filter
	/// </summary>
	public void CloseLowFrequencyFilter(float time)
	{
		if (!LFFilter)
		{
			return;
		}

		if (EnterLFTw != null)
		{
			EnterLFTw.Pause();
		}

		// Unlike the enter path, this does not clamp time. It tweens the cutoff up to 8000, and
		// only when the tween completes does it disable the filter and set the state to Null.
		ExitLFTw = DOTween.To(() => LFFilter.cutoffFrequency, x => LFFilter.cutoffFrequency = x, 8000, time).SetEase(Ease.InSine).OnComplete(() =>
		{
			LFFilter.enabled = false;
			FrequencyPassState = StateOfFrequencyPass.Null;
		});
	}
	/// <summary>
	/// 退出默认的低频通过
	/// </summary>
	public void ExitLFPassDefaultly()
	{
		CloseLowFrequencyFilter(DefExitFrePassTime);
	}
	#endregion

	#region 控制高频通过的filter
	/// <summary>
	/// 设置高频通过的Filter
	/// </summary>
	/// <param name="limitF"></param>
	public void SetHighFrequencyFilter(float limitF, float time)
	{
		if (!HFFilter)
		{
			return;
		}

		// The high-pass duration range is 0.2..4 s, with an upper bound one second below the
		// low-pass one.
		if (time > 4f)
		{
			time = 4f;
		}
		else if (time < 0.2f)
		{
			time = 0.2f;
		}

		HFFilter.enabled = true;
		FrequencyPassState = StateOfFrequencyPass.HighPass;

		if (ExitHFTw != null)
		{
			ExitHFTw.Pause();
		}

		EnterHFTw = DOTween.To(() => HFFilter.cutoffFrequency, x => HFFilter.cutoffFrequency = x, limitF, time).SetEase(Ease.InSine);
	}

	/// <summary>
	/// 关闭高频通过的Filter
	/// </summary>
	public void CloseHighFrequencyFilter(float time)
	{
		if (!HFFilter)
		{
			return;
		}

		if (EnterHFTw != null)
		{
			EnterHFTw.Pause();
		}

		// The exit tweens the cutoff down to 0, then disables the filter and sets the state to
		// Null once it completes.
		ExitHFTw = DOTween.To(() => HFFilter.cutoffFrequency, x => HFFilter.cutoffFrequency = x, 0, time).SetEase(Ease.InSine).OnComplete(() =>
		{
			HFFilter.enabled = false;
			FrequencyPassState = StateOfFrequencyPass.Null;
		});
	}
	#endregion

	#endregion

	#region 创造一些特殊环境 混响的设置方法

	/// <summary>
	/// 设置为默认自定义的混响
	/// </summary>
	public void SetReverbFilterAsDefault()
	{
		if (!ReverbFilter)
		{
			return;
		}

		// Reads the defaults from AudioManager on every call, which overwrites whatever
		// DefaultReverData held from the inspector.
		DefaultReverData = AudioManager.AudioMngIns.DefaultReverData;

		ReverbFilter.enabled = true;
		ReverbFilter.reverbPreset = AudioReverbPreset.User;
		ReverbFilter.dryLevel = DefaultReverData.DryLv;
		ReverbFilter.room = DefaultReverData.Room;                    //这个值越高，声音容量越大，越混响晃荡的感觉
		ReverbFilter.roomHF = DefaultReverData.RoomHF;
		ReverbFilter.roomLF = DefaultReverData.RoomLF;
		ReverbFilter.reverbLevel = DefaultReverData.ReverbLv;
	}
	/// <summary>
	/// 关闭Filter
	/// </summary>
	public void CloseReverbFilter()
	{
		if (!ReverbFilter)
		{
			return;
		}
		// Only disables the filter. Its parameters stay in place until the next
		// SetReverbFilterAsDefault writes them again.
		ReverbFilter.enabled = false;
	}
	#endregion


	#endregion
}

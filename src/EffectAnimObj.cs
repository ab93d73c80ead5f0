/*
 * Runs a pooled visual effect built from an optional sprite, animator and particle systems. On
 * spawn it resets the visuals, restarts particles and sounds, and starts optional stretch and
 * alpha tweens. Each frame, Update counts the lifetime and keeps the effect following one
 * transform, facing another and turning its particles, while LateUpdate copies a target object's
 * sprite sort order plus or minus an offset. Ending goes through TriggerRecycleOutside or
 * DisappearSelf, which play a disappear clip, fade, or stop particles and wait, and every route
 * ends in DespawnSelfFunc. That method stops the lifetime sound, leaves the attached avatar,
 * returns the transform to MainLevelScene.EffectPool if it is still spawned, and kills the tweens.
 */
using System.Collections;
using System.Collections.Generic;
using Pixeye.Unity;
using UnityEngine;
using DG.Tweening;
using PathologicalGames;

public class EffectAnimObj: MonoBehaviour
{
	#region --- 枚举 ---

	public enum AxisOfStretch
	{
		StretchX,
		StretchY
	}

	public enum StateOfSpawn
	{
		Null,
		Despawned,
		Spawned
	}

	public enum TypeOfSyncWithObjSort
	{
		CoverTarget,
		UnderTarget
	}
	#endregion

	#region --- MEMBERS ---
	[Tooltip("是否按固定时间结束")]
	public bool IfEndByFixTime;
	[Tooltip("若是按时间回收,其持续时间")]
	public float LastTime = 1f;
	/// <summary>
	/// Set by OnSpawned and OnDespawned; Update only follows, faces and turns particles while this
	/// is Spawned.
	/// </summary>
	[HideInInspector]
	public StateOfSpawn SpawnState = StateOfSpawn.Null;
	[Tooltip("回收时是否移至对象池节点")]
	public bool IfSetParentWhenDespawn = true;
	//Timer
	protected float m_passedTime;

	public SpriteRenderer MySprite;
	public Animator MyAnimator;
	public ParticleSystem MyParticle;
	/// <summary>
	/// Fetched from MyParticle on each spawn; stays null when MyParticle is unset, and
	/// AssignParticleRenderSort then skips it.
	/// </summary>
	protected Renderer MyParRenderer;
	[Tooltip("")]
	public List<ParticleSystem> ParticleSysList = new List<ParticleSystem>();
	/// <summary>
	/// Rebuilt on every spawn so it matches ParticleSysList index for index; the Clear call keeps
	/// repeated spawns from adding duplicates.
	/// </summary>
	protected List<Renderer> MyParRenList = new List<Renderer>();
	
	public EffectAnimEvent MyEffectAnimEvent;

	//同步 跟随目标transform
	protected bool FollowTransFlag;
	protected Transform FollowingTrans;
	//同步 面向transform
	protected bool SyncTowardWithTransFlag;
	protected Transform TransSyncToward;

	[Tooltip("带粒子/渐隐的despawn延迟时间")]
	public float DespawnDelayTime = 1f;
	/// <summary>
	/// 静态调用(特效表配置)添加的avatar
	/// </summary>
	[HideInInspector]
	public BasicAvatar AttachedAva;

	//renders同步
	protected bool IfSyncWithOneRenderSort;
	protected BasicObj TargetRenderSyncObj;
	protected TypeOfSyncWithObjSort SyncWithObjSortType;
	protected int SyncTargetSortIndex;

	[Tooltip("拉伸轴初始值")]
	public float StretchAxisOriValue = 0.05f;
	[Tooltip("拉伸轴目标值")]
	public float StretchAxisTargetValue = 1f;
	protected Tweener StretchAxisTw;
	//单轴拉伸动画
	[Foldout("单轴缩放相关", true)]
	[Tooltip("是否在生命周期内持续拉伸一个轴")]
	public bool IfKeepStretchOneAxis;
	[Tooltip("要拉伸的轴")]
	public AxisOfStretch StretchAxis;
	[Foldout("单轴缩放相关", false)]
	[Tooltip("达成拉伸的时间")]
	public float FinishStretchTime = 1f;

	//alpha bounce
	[Foldout("透明度相关", true)]
	[Tooltip("生命周期内是否做透明度来回渐变")]
	public bool IfDoAlphaBounceInLife;
	[Tooltip("最低alpha")]
	public float MinAlphaForBounceTw = 0.2f;
	[Tooltip("最高alpha")]
	public float MaxAlphaForBounceTw = 1f;
	[Tooltip("alpha下降动画时间")]
	public float AlphaDownTime = 0.75f;
	protected Tweener AlphaBounceTw_Down;
	[Foldout("透明度相关", false)]
	[Tooltip("alpha上升动画时间")]
	public float AlphaUpTime = 0.75f;
	protected Tweener AlphaBounceTw_Up;

	//自触发(只有一种动画)回收
	[Tooltip("回收动画切片名，用于外部触发")]
	public string DisappearClipName = "";

	[Tooltip("是否通过渐隐(非粒子)后回收")]
	public bool IfDespawnByFade;

	//粒子是否与物体同步旋转
	[Tooltip("粒子是否与物体同步旋转角度")]
	public bool IfParticleRotateWithObj;
	[Tooltip("粒子指定的同步选择的物体(非必要)")]
	public Transform ParticleSyncRotTrans;
	[Tooltip("粒子初始旋转 同步额外偏移角度")]
	public float ParticleSyncRotOffsetAngle;

	//音效相关
	[Foldout("音效相关", true)]
	[Tooltip("起始时的一次性音效")]
	public GameObject OnceSFXPre;
	[Tooltip("生命周期内存在的音效(随特效消失而停止)")]
	public GameObject LifeTimeSFXPre;
	[Foldout("音效相关", false)]
	[HideInInspector]
	public SoundEffectObj LifeTimeSFX;

	/// <summary>
	/// Sort offset used by LateUpdate. The three-argument SyncRenderSortWithAnObj overwrites it,
	/// and despawning does not set it back to 5.
	/// </summary>
	protected int m_ChangeParam = 5;


	#endregion

	#region --- 生命周期 ---
	/// <summary>
	/// Gets the effect ready for another use: the timer restarts at zero and the state is marked
	/// Spawned before InitSelfData runs, so Update can act from the first frame.
	/// </summary>
	public virtual void OnSpawned(SpawnPool pool)
	{
		m_passedTime = 0f;
		SpawnState = StateOfSpawn.Spawned;

		InitSelfData();
	}

	/// <summary>
	/// Clears follow, facing, avatar and sort sync, so a reused instance never tracks an old
	/// target.
	/// </summary>
	public virtual void OnDespawned()
	{
		SpawnState = StateOfSpawn.Despawned;

		StopFollowing();
		StopSyncToward();
		AttachedAva = null;
		//single render sort sync
		IfSyncWithOneRenderSort = false;
		TargetRenderSyncObj = null;

		if (IfSetParentWhenDespawn)
		{
			transform.SetParent(MainLevelScene.EffectPool.transform);
			transform.localPosition = Vector3.zero;
			this.gameObject.SetActive(false);
		}
	}

	//特效初始化 Spawn数据重置
	public virtual void InitSelfData()
	{
		if (MySprite)
		{
			MySprite.color = new Color(1f, 1f, 1f, 1f);//防止透明度动画未重置(透明问题)
		}

		if (MyEffectAnimEvent)
		{
			MyEffectAnimEvent.InitRelative(this);//编辑器使用
		}

		if (MyParticle)
		{
			// Looked up on every spawn instead of once, so the reference is current for each use.
			MyParRenderer = MyParticle.GetComponent<Renderer>();
			MyParticle.Play();
			var eSys = MyParticle.emission;
			eSys.enabled = true;
		}

		// Emission is enabled again because a stop on an earlier use may have left it off.
		MyParRenList.Clear();
		for (int i = 0; i < ParticleSysList.Count; ++i)
		{
			MyParRenList.Add(ParticleSysList[i].GetComponent<Renderer>());
			ParticleSysList[i].Play();
			var eSys = ParticleSysList[i].emission;
			eSys.enabled = true;
		}

		if (IfKeepStretchOneAxis)
		{
			switch (StretchAxis)
			{
				case AxisOfStretch.StretchX:
					// Setting the scale outright also resets the other axes to 1. Example with the
					// defaults: scale becomes (0.05, 1, 1), then StartSelfStretch tweens X to 1
					// over FinishStretchTime.
					transform.localScale = new Vector3(StretchAxisOriValue, 1f, 1f);
					break;
				case AxisOfStretch.StretchY:
					transform.localScale = new Vector3(1f, StretchAxisOriValue, 1f);
					break;
			}
			StartSelfStretch();
		}

		if (OnceSFXPre)
		{
			AudioManager.PlaySoundEffectWithOverride(OnceSFXPre, transform.position);
		}

		if (LifeTimeSFXPre)
		{
			LifeTimeSFX = AudioManager.PlaySoundEffectWithOverride(LifeTimeSFXPre, transform.position);
		}

		// Starts a fade loop: DoAlphaDown and DoAlphaUp start each other on completion until
		// DespawnSelfFunc kills them.
		if (IfDoAlphaBounceInLife)
		{
			DoAlphaDown();
		}
	}
	#endregion

	//Awake() => OnEnable() => Start()
	protected virtual void OnEnable()
	{

	}
	protected virtual void Start()
	{
	}

	//follow && sync toward 
	protected virtual void Update()
	{
		if (IfEndByFixTime)
		{
			// The timer only counts when IfEndByFixTime is set. With LastTime 1, it ends the
			// effect on the first frame where the total reaches 1 second, then restarts from zero.
			m_passedTime += Time.deltaTime;
			if (m_passedTime >= LastTime)
			{
				m_passedTime = 0;

				if (DisappearClipName != "")
				{
					// The return skips this frame's follow and facing work. Ending is left to the
					// disappear clip.
					MyAnimator.Play(DisappearClipName);
					return;
				}
				else
				{
					DisappearSelf();
				}

			}
		}
		if (SpawnState == StateOfSpawn.Spawned)
		{
			if (FollowTransFlag && FollowingTrans)
			{
				transform.position = FollowingTrans.position;
			}
			if (SyncTowardWithTransFlag && TransSyncToward)
			{
				// Passing the target's right vector makes this effect's right axis match it each
				// frame.
				SetEffectToward(TransSyncToward.right);
			}

			//粒子是否与物体同步旋转
			if (IfParticleRotateWithObj)
			{
				SyncParticleStartRotation();
			}
		}
	}

	//renders 同步  定位
	protected virtual void LateUpdate()
	{
		//同步物体 提高同步层级
		if (IfSyncWithOneRenderSort)
		{
			if (TargetRenderSyncObj)
			{
				switch (SyncWithObjSortType)
				{
					case TypeOfSyncWithObjSort.CoverTarget:
						// Recomputed every LateUpdate, after all Update calls, so changes to the
						// target's order that frame are picked up. Example: target order 10 with
						// the default offset 5 gives 15 to cover it or 5 to sit under it.
						SyncTargetSortIndex = TargetRenderSyncObj.BaseSprite.sortingOrder + m_ChangeParam;
						break;
					case TypeOfSyncWithObjSort.UnderTarget:
						SyncTargetSortIndex = TargetRenderSyncObj.BaseSprite.sortingOrder - m_ChangeParam;
						break;
				}
				AssignSpriteRenderSort(SyncTargetSortIndex);
				AssignParticleRenderSort(SyncTargetSortIndex);
			}
		}
	}


	public virtual void AssignSpriteRenderSort(int index)
	{
		if(MySprite == null) { return;}
		MySprite.sortingOrder = index;
	}

	public virtual void AssignParticleRenderSort(int index)
	{
		if (MyParRenderer)
		{
			MyParRenderer.sortingOrder = index;
		}

		for(int i = 0; i < MyParRenList.Count;++i)
		{
			MyParRenList[i].sortingOrder = index;
		}
	}


	public void SyncRenderSortWithAnObj(BasicObj targetObj, TypeOfSyncWithObjSort syncType)
	{
		IfSyncWithOneRenderSort = true;
		TargetRenderSyncObj = targetObj;
		SyncWithObjSortType = syncType;
	}

	/// <summary>
	/// Same as the two-argument overload, but the offset it sets stays in effect for later syncs
	/// too.
	/// </summary>
	public void SyncRenderSortWithAnObj(BasicObj targetObj, TypeOfSyncWithObjSort syncType, int changeParam)
	{
		IfSyncWithOneRenderSort = true;
		TargetRenderSyncObj = targetObj;
		SyncWithObjSortType = syncType;
		m_ChangeParam = changeParam;
	}


	//定位特效
	public void SetPositionBtwTwo(Vector3 SelfPos, Vector3 ObjPos)
	{
		Vector3 CenterPos = (SelfPos + ObjPos) * 0.5f;
		transform.position = CenterPos;
	}

	//调整动画播放速度
	public void ChangeAnimSpeed(float index)
	{
		if(MyAnimator == null) { return;}
		MyAnimator.SetFloat("AnimSpeed", index);
	}

	//Flip
	public void FlipOnXAxis(int index)
	{
		if (index == 1)
		{
			// Sign 1 makes the X scale positive and sign 2 makes it negative, keeping its size. Y
			// and Z are reset to 1, and each listed particle transform is changed the same way.
			transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), 1f, 1f);
			for (int i = 0; i < ParticleSysList.Count; ++i)
			{
				ParticleSysList[i].transform.localScale = new Vector3(Mathf.Abs(ParticleSysList[i].transform.localScale.x), 1f, 1f);
			}
		}
		else if (index == 2)
		{
			transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), 1f, 1f);
			for (int i = 0; i < ParticleSysList.Count; ++i)
			{
				ParticleSysList[i].transform.localScale = new Vector3(-Mathf.Abs(ParticleSysList[i].transform.localScale.x), 1f, 1f);
			}
		}
	}

	public void FlipOnYAxis(int index)
	{
		if (index == 1)
		{
			transform.localScale = new Vector3(1f, Mathf.Abs(transform.localScale.y), 1f);
			for (int i = 0; i < ParticleSysList.Count; ++i)
			{
				ParticleSysList[i].transform.localScale = new Vector3(1f, Mathf.Abs(ParticleSysList[i].transform.localScale.y), 1f);
			}
		}
		else if (index == 2)
		{
			transform.localScale = new Vector3(1f, -Mathf.Abs(transform.localScale.y), 1f);
			for (int i = 0; i < ParticleSysList.Count; ++i)
			{
				ParticleSysList[i].transform.localScale = new Vector3(1f, - Mathf.Abs(ParticleSysList[i].transform.localScale.y), 1f);
			}
		}
	}

	public void SetEffectToward(Vector3 targetTowardV)
	{
		// Vector3.Angle gives 0 to 180 degrees with no direction, so the z of the cross product
		// picks the sign. Example: right (1,0,0) and target (0,1,0) give angle 90 and cross z 1,
		// so z rotates by +90.
		float angle = Vector3.Angle(targetTowardV, transform.right);
		int sign = 1;
		if (Vector3.Cross(transform.right, targetTowardV).z < 0)
		{
			sign = -1;
		}
		transform.eulerAngles += new Vector3(0, 0, angle * sign);
	}

	public void CorrectYAxisFlipByToward()
	{
		// When the effect's right axis points toward world right, Y is made negative; otherwise Y
		// is made positive.
		if (Vector3.Dot(transform.right, Vector3.right) > 0)
		{
			FlipOnYAxis(2);
		}
		else
		{
			FlipOnYAxis(1);
		}
	}

	//单轴自伸缩
	public void StartSelfStretch()
	{
		switch (StretchAxis)
		{
			case AxisOfStretch.StretchX:
				// The tween is kept so DespawnSelfFunc can kill it.
				StretchAxisTw = transform.DOScaleX(StretchAxisTargetValue, FinishStretchTime);
				break;
			case AxisOfStretch.StretchY:
				StretchAxisTw = transform.DOScaleY(StretchAxisTargetValue, FinishStretchTime);
				break;
		}
	}

	//Set Sprite Size
	public void SetMySpriteSize(float length, float width)
	{
		MySprite.size = new Vector2(length, width);
	}

	//播放动画(永续动画)
	public void PlayAnim(string clipName)
	{
		MyAnimator.Play(clipName);
	}

	//follow Transform
	public void StarttoFollowTrans(Transform trans)
	{
		FollowTransFlag = true;
		FollowingTrans = trans;
	}

	public void StopFollowing()
	{
		FollowTransFlag = false;
		FollowingTrans = null;
	}

	//同步朝向
	public void StartToSyncTowardWithTrans(Transform trans)
	{
		SyncTowardWithTransFlag = true;
		TransSyncToward = trans;
	}

	public void StopSyncToward()
	{
		SyncTowardWithTransFlag = false;
		TransSyncToward = null;
	}

	//渲染层级同步
	public void StopSyncRender()
	{
		IfSyncWithOneRenderSort = false;
		TargetRenderSyncObj = null;
	}

	//粒子 保持与物体同步旋转
	public void SyncParticleStartRotation()
	{
		if(IfParticleRotateWithObj == false) { return; }

		for(int i = 0; i < ParticleSysList.Count; ++i)
		{
			var main = ParticleSysList[i].main;
			// startRotation is in radians, hence Deg2Rad. Example: z of 30 degrees with offset 0
			// gives -30 degrees, about -0.524 radians. This only affects particles emitted after
			// the change.
			main.startRotation = new ParticleSystem.MinMaxCurve((- transform.rotation.eulerAngles.z + ParticleSyncRotOffsetAngle) * Mathf.Deg2Rad);
		}
	}

	public void PlayMyParticle()
	{
		for(int i = 0;i < ParticleSysList.Count;++i)
		{
			if(ParticleSysList[i]) 
			{
				ParticleSysList[i].Play();
			}
		}
	}

	public void StopMyParticle()
	{
		for(int i = 0; i < ParticleSysList.Count; ++i)
		{
			if(ParticleSysList[i]) 
			{
				ParticleSysList[i].Stop();
			}
		}
	}

	//静态调用时  传入添加的avatar
	public virtual void AttachToAvatar(BasicAvatar targetAva)
	{
		// The avatar is stored so DespawnSelfFunc can remove this effect from it.
		targetAva.GetEffectObjAttachToSelf(this);
		AttachedAva = targetAva;
	}

	//从所附avatar上分离并回收
	public virtual void DetachFromTargetAva()
	{
		AttachedAva = null; //所附avatar自行清空其列表
		// AttachedAva is cleared first, so DespawnSelfFunc skips the RemoveAttachedEffectObj call.
		DespawnSelfFunc();
	}

	//透明度上下过渡
	protected void DoAlphaDown()
	{
		if(MySprite == null) { return;}
		// Durations below 0.1 second are raised to 0.1, and the field itself is changed. This
		// stops the down/up loop from restarting with almost no time between steps.
		if (AlphaDownTime < 0.1f) { AlphaDownTime = 0.1f; }
		AlphaBounceTw_Down = MySprite.DOFade(MinAlphaForBounceTw, AlphaDownTime).OnComplete(()=> { DoAlphaUp();});
	}

	protected void DoAlphaUp()
	{
		if(MySprite == null) { return; }
		if (AlphaUpTime < 0.1f) { AlphaUpTime = 0.1f; }
		AlphaBounceTw_Up = MySprite.DOFade(MaxAlphaForBounceTw, AlphaUpTime).OnComplete(() => { DoAlphaDown(); });
	}


	//播放特效表动画
	public void PlayTargetStateAnim(string stateName)
	{
		if(MyAnimator == null) { return;}
		MyAnimator.Play(stateName);
	}

	//------------------------------------------------
	//回收本身(有动画时，动画产生调用  透明度)
	protected void FadeThenDespawn()
	{
		if (MySprite)
		{
			// The sprite fades to zero over DespawnDelayTime before despawning. With no sprite,
			// the effect despawns at once.
			MySprite.DOFade(0f, DespawnDelayTime).OnComplete(() =>
			{
				DespawnSelfFunc();
			});
		}
		else
		{
			DespawnSelfFunc();
		}
	}

	//回收本身(有动画时，动画产生调用  粒子&&&延时)
	protected void DespawnSelfFunc()
	{
		if (LifeTimeSFX)
		{
			LifeTimeSFX.StopAndDespawnSFX();
			LifeTimeSFX = null;
		}

		// Removes itself from the avatar that AttachToAvatar recorded.
		if (AttachedAva)
		{
			AttachedAva.RemoveAttachedEffectObj(this);
		}
		// The IsSpawned check makes a second call do no pool work, for example when both a fade
		// and a clip end the effect.
		if (MainLevelScene.EffectPool.IsSpawned(transform))
		{
			MainLevelScene.EffectPool.Despawn(transform);
			if (IfSetParentWhenDespawn == true)
			{
				transform.SetParent(MainLevelScene.EffectPool.transform);
				transform.localPosition = Vector3.zero;
			}
		}
		//防止回收tw在StopTween中失效
		if (StretchAxisTw != null)
		{
			// The tweens are killed here so none keeps driving this transform or sprite while it
			// sits in the pool.
			StretchAxisTw.Kill();
			StretchAxisTw = null;
		}
		if (AlphaBounceTw_Down != null)
		{
			AlphaBounceTw_Down.Kill();
		}
		if (AlphaBounceTw_Up != null)
		{
			AlphaBounceTw_Up.Kill();
		}
	}

	private IEnumerator DelayDespawnSelf()
	{
		// Gives particles already emitted DespawnDelayTime seconds to finish before the object
		// goes back to the pool.
		yield return new WaitForSeconds(DespawnDelayTime);
		DespawnSelfFunc();
	}

	//触发外部回收 动画切片
	public void TriggerRecycleOutside()
	{
		// An empty DisappearClipName means no clip is set, so the effect ends through
		// DisappearSelf.
		if (DisappearClipName != "")
		{
			MyAnimator.Play(DisappearClipName);
		}
		else
		{
			DisappearSelf();
		}
	}
	//结束这一阶段的特效
	public virtual void DisappearSelf()
	{
		// An inactive object cannot start the coroutine below, so inactive effects return here.
		if (gameObject.activeInHierarchy == false) {return;}
		// With no listed particle systems there is nothing to wait for, so the effect fades or
		// despawns at once.
		if (ParticleSysList.Count == 0)
		{
			if (IfDespawnByFade)
			{
				FadeThenDespawn();
			}
			else
			{
				DespawnSelfFunc();
			}
			
			return;
		}
		// Stop without arguments stops new emission but lets live particles finish.
		StopMyParticle();
		StartCoroutine(DelayDespawnSelf());
	}

	public virtual void NoneParaFun01() { }
}

/*
 * Draws a skill's warning area as a rectangle or circle whose fill grows over TimeForFill seconds.
 * InitSelfData clears the fill flag and sizes the base and fill sprites for the chosen shape.
 * StartToFillArea then lets Update grow the fill each frame. Once the fill reaches its target, the
 * object disappears and fires OnFillCompleteEvent. Without a fill sprite for its shape, the area
 * never starts filling.
 */
using UnityEngine;
using Pixeye.Unity;
using DG.Tweening;

public class SkillAreaEffect : EffectAnimObj
{
	public delegate void OnFillCompleteHandle();
	/// <summary>
	/// Handlers run once on completion and are then all dropped, so each new use needs its
	/// subscribers added again.
	/// </summary>
	public event OnFillCompleteHandle OnFillCompleteEvent;

	#region --- enum ---

	public enum TypeOfSkillArea {Rect,Circle}

	#endregion

	#region --- MEMBERS ---

	[Header("技能范围区域effect")]
	[Tooltip("区域几何类型")]
	public TypeOfSkillArea SkillAreaType;

	
	[Tooltip("矩形目标宽度（X轴长度）")]
	public float RectTargetWidth = 1f;
	[Foldout("矩形Tile型(固定填充width方向)",false)]
	[Tooltip("矩形目标高度（Y轴长度）")]
	public float RectTargetHeight = 1f;
	[Foldout("矩形Tile型(固定填充width方向)",true)]
	[Tooltip("矩形填充图")]
	public SpriteRenderer RectFillSprite;
	[Tooltip("矩形底图(不必要)")]
	public SpriteRenderer RectBaseSprite;
	protected Vector2 RectFillSpd;

	[Tooltip("圆默认半径（在缩放为1时的半径）")]
	public float CircleDefaultRadius = 4f;
	[Foldout("圆形填充型",false)]
	[Tooltip("圆形目标半径")]
	public float CircleTargetRadius = 1f;
	/// <summary>
	/// This is the fill scale at which the circle reaches CircleTargetRadius; for example, target 2
	/// over default 4 gives 0.5.
	/// </summary>
	protected float TargetRadiusRate = 1f;
	[Foldout("圆形填充型",true)]
	[Tooltip("圆形填充图")]
	public SpriteRenderer CircleFillSprite;
	[Tooltip("圆形底图（不必要）")]
	public SpriteRenderer CircleBaseSprite;
	protected float CircleFillSpd;
	protected Tweener CircleAlphaTw;

	[Tooltip("图片填充所需时间")]
	public float TimeForFill = 1f;
	[Tooltip("填充alpha目标值")]
	public float TargetFillAlpha = 0.17f;

	/// <summary>
	/// FillBaseCond is false when the current shape has no fill sprite; CanFillFlag is true only
	/// while a fill is running.
	/// </summary>
	protected bool FillBaseCond;
	protected bool CanFillFlag;

	#endregion

	public override void OnDespawned()
	{
		base.OnDespawned();
		// Stops an unfinished fill so it does not carry on past despawn.
		CanFillFlag = false;
	}

	//Awake() => OnEnable() => Start()
	protected override void Start()
	{
		base.Start();
	}
	//data assign
	public void GetAssignedData()
	{
		
	}
	//Reset
	public override void InitSelfData()
	{
		base.InitSelfData();

		CanFillFlag = false;

		// This must run before StartToFillArea, since it sets FillBaseCond and the fill speed for
		// the current shape and sizes.
		RefreshAreaData();
	}

	public void RefreshAreaData()
	{
		switch (SkillAreaType)
		{
			case TypeOfSkillArea.Rect:
				InitRectData(); break;
			case TypeOfSkillArea.Circle:
				InitCircleData(); break;
		}
	}

	//重写 与物体同步网格排序时 预留空间
	public override void AssignSpriteRenderSort(int index)
	{
		base.AssignSpriteRenderSort(index);
		// Base sprites go one step below index, which leaves them behind renderers sorted at
		// index.
		if (CircleBaseSprite){CircleBaseSprite.sortingOrder = index - 1;}
		if (RectBaseSprite) { RectBaseSprite.sortingOrder = index - 1;}
	}

	protected override void Update()
	{
		base.Update();
		if (CanFillFlag)
		{
			switch (SkillAreaType)
			{
				case TypeOfSkillArea.Rect:
					RectAreaFill();
					break;
				case TypeOfSkillArea.Circle:
					CircleAreaFill();
					break;
			}
		}
	}

	protected void InitRectData()
	{
		FillBaseCond = true;
		if (RectBaseSprite)
		{
			RectBaseSprite.size = new Vector2(RectTargetWidth, RectTargetHeight);
		}
		if (RectFillSprite)
		{
			RectFillSprite.size = new Vector2(0f, RectTargetHeight);
		}
		else
		{
			FillBaseCond = false;
		}
		//Rect的进程验证   &    进行速度的初始化
		RectFillSpd = new Vector2(RectTargetWidth / TimeForFill, 0f);
	}

	protected void InitCircleData()
	{
		FillBaseCond = true;
		TargetRadiusRate = CircleTargetRadius / CircleDefaultRadius;
		if (CircleBaseSprite)
		{
			CircleBaseSprite.transform.localScale = Vector3.one * TargetRadiusRate;
		}
		if (CircleFillSprite)
		{
			CircleFillSprite.gameObject.SetActive(false);
			// The fill starts hidden at zero scale with low alpha; StartToFillArea shows it, and
			// CircleAreaFill grows it and fades it in.
			CircleFillSprite.transform.localScale = Vector3.zero;
			CircleFillSprite.color = new Color(1f, 1f, 1f, 0.1f);
		}
		else
		{
			FillBaseCond = false;
		}

		// For example, a rate of 0.5 with TimeForFill 0.5 grows the scale by 1 per second,
		// reaching 0.5 after about half a second.
		CircleFillSpd = TargetRadiusRate / TimeForFill;
	}

	public virtual void StartToFillArea()
	{
		if (FillBaseCond)
		{
			CanFillFlag = true;
			switch (SkillAreaType)
			{
				case TypeOfSkillArea.Rect:
					RectFillSprite.gameObject.SetActive(true);
					break;
				case TypeOfSkillArea.Circle:
					CircleFillSprite.gameObject.SetActive(true);
					break;
			}
		}

	}
	protected virtual void RectAreaFill()
	{
		RectFillSprite.size += RectFillSpd * Time.deltaTime;
		// The width can pass the target by up to one frame's growth before this check stops it.
		if (RectFillSprite.size.x >= RectTargetWidth)
		{
			CanFillFlag = false;
			DisappearSelf();
			//完成范围填充事件
			if(OnFillCompleteEvent != null)
			{
				OnFillCompleteEvent();
				OnFillCompleteEvent = null;
			}
		}
	}

	protected virtual void CircleAreaFill()
	{
		//本身逐渐显示
		CircleAlphaTw = CircleFillSprite.DOFade(TargetFillAlpha, TimeForFill);
		//逐渐填满
		CircleFillSprite.transform.localScale += Vector3.one * CircleFillSpd * Time.deltaTime;
		if (CircleFillSprite.transform.localScale.x >= TargetRadiusRate)
		{
			CanFillFlag = false;
			DisappearSelf();

			if(OnFillCompleteEvent != null)
			{
				OnFillCompleteEvent();
				OnFillCompleteEvent = null;
			}
			//防止回收tw在StopTween中失效
			if (CircleAlphaTw != null)
			{
				CircleAlphaTw.Kill();
				CircleAlphaTw = null;
			}
		}
	}
	

}

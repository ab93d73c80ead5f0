/*
 * Keeps the sort order of one particle system's renderer either fixed or tied to a BasicObj's
 * sprite. In the tied case it sits 5 above or 5 below that sprite and is refreshed every
 * LateUpdate. EndTheParticle deactivates the object after DelayDisappearTime.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParticleEffectGo : MonoBehaviour
{
	#region ---enum---

	public enum TypeOfRenderSort
	{
		Static,
		SyncWithAnObj
	}

	public enum TypeOfRenderSortSync
	{
		Null,
		CoverTheObj,
		BelowTheObj
	}
	#endregion

	#region --- MEMBERS ---

	[Tooltip("渲染排序方式")]
	public TypeOfRenderSort RenderSortType;

	//同步
	[Tooltip("渲染层级同步方式（若有）")]
	public TypeOfRenderSortSync RSortSyncType;

	[Tooltip("延迟消失时间")]
	public float DelayDisappearTime = 1f;

	[Tooltip("")]
	public ParticleSystem ParticlePart;
	protected Renderer ParticleRenderer;

	protected BasicObj TheSyncObj;


	#endregion

	//标准回收
	protected virtual void OnSpawned() { }
	protected virtual void OnDespawned() { }
	private void Awake()
	{
		// ParticlePart must be assigned before Awake; only its Renderer is used after this.
		ParticleRenderer = ParticlePart.gameObject.GetComponent<Renderer>();
	}
	private void OnDisable()
	{
		// Deactivation clears the sync target, so LateUpdate stops tracking until
		// SyncWithAnObjRenderSort is called again.
		TheSyncObj = null;
	}
	public virtual void AssignRenderSort(int sortIndex)
	{
		ParticleRenderer.sortingOrder = sortIndex;
	}

	public void SyncWithAnObjRenderSort(BasicObj theObj)
	{
		RenderSortType = TypeOfRenderSort.SyncWithAnObj;
		// The sort type is switched even when the sprite is missing, but no target is stored, so
		// LateUpdate does nothing.
		if(theObj.BaseSprite == null) { return; }
		TheSyncObj = theObj;

		switch (RSortSyncType)
		{
			case TypeOfRenderSortSync.CoverTheObj:
				// Example: sprite order 10 gives 15 for CoverTheObj and 5 for BelowTheObj; Null
				// leaves the order as it is.
				ParticleRenderer.sortingOrder = theObj.BaseSprite.sortingOrder + 5; break;
			case TypeOfRenderSortSync.BelowTheObj:
				ParticleRenderer.sortingOrder = theObj.BaseSprite.sortingOrder - 5; break;
		}

	}

	private void Start()
	{
		
	}
	private void Update()
	{
		
	}

	//实现渲染层级同步
	private void LateUpdate()
	{
		if (TheSyncObj && RenderSortType == TypeOfRenderSort.SyncWithAnObj)
		{
			switch (RSortSyncType)
			{
				case TypeOfRenderSortSync.CoverTheObj:
					ParticleRenderer.sortingOrder = TheSyncObj.BaseSprite.sortingOrder + 5;
					break;
				case TypeOfRenderSortSync.BelowTheObj:
					ParticleRenderer.sortingOrder = TheSyncObj.BaseSprite.sortingOrder - 5;
					break;
			}

		}
	}


	//粒子停止创建新粒子  &   gameobject依旧存在一段时间
	public void EndTheParticle()
	{
		StartCoroutine(DelayDisappear());
	}

	protected IEnumerator DelayDisappear()
	{
		yield return new WaitForSeconds(DelayDisappearTime);
		// Only the GameObject is deactivated; the particle system is not stopped here.
		this.gameObject.SetActive(false);
	}
}

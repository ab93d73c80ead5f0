/*
 * Tracks pooled effect transforms attached to this panel. AddDesEffect registers each one once.
 * When the panel is disabled, any that are still spawned in MainLevelScene's effect pool are
 * despawned, and the list is emptied.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InventoryPanel : MonoBehaviour
{
    [Tooltip("按钮操作监听组件")]
    public UIEventListener MyEventListener;

    protected List<Transform> m_SpawnedDesEffectList = new List<Transform>();

    private void Awake()
    {
        
    }

    public virtual void PointerEnterFunc()
    {

    }

    public virtual void PointerExitFunc()
    {

    }

    private void OnDisable()
    {
        for (int i = 0; i < m_SpawnedDesEffectList.Count; i++)
        {
            // The IsSpawned check skips effects the pool has already reclaimed elsewhere, so each
            // is despawned at most once here.
            if (MainLevelScene.EffectPool.IsSpawned(m_SpawnedDesEffectList[i]))
                MainLevelScene.EffectPool.Despawn(m_SpawnedDesEffectList[i]);
        }
        m_SpawnedDesEffectList.Clear();
    }

    public void AddDesEffect(Transform effectObj)
    {
        if (m_SpawnedDesEffectList.Contains(effectObj)) return;


        m_SpawnedDesEffectList.Add(effectObj);
    }
}

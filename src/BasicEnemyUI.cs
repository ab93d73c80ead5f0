using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// 单位UI基类
/// </summary>
public class BasicEnemyUI : BasicUI
{
    /// <summary>
    /// UI主面板
    /// </summary>
    public GameObject UIPanel;

    /// <summary>
    /// <para/> 单位显式属性集合
    /// <para/> 单位显式属性集合中的单位属性按填充图模式设计
    /// </summary>
    [Tooltip("血条滑动条部分")]
    public List<Image> PropertyBarList;

    /// <summary>
    /// 目前的UI是否可见
    /// </summary>
    [HideInInspector]
    public bool ActiveFlag = true;

    /// <summary>
    /// 是否自动隐藏
    /// </summary>
    [HideInInspector]
    public bool AutoHide;

    /// <summary>
    /// 自动隐藏的目标等待时间
    /// </summary>
    [HideInInspector]
    public float ExistTime;

    /// <summary>
    /// 上一次开启UI的时间
    /// </summary>
    protected float LastActivedTime;

    /// <summary>
    /// 计时器
    /// </summary>
    protected Coroutine m_Timer;
    public override void OnSpawned(PathologicalGames.SpawnPool pool)
    {
        base.OnSpawned(pool);
    }

    public override void OnDespawned()
    {
        base.OnDespawned();
        // Stopping and clearing the timer on despawn lets a reused instance start a fresh
        // auto-hide timer; a stale non-null handle would block UpdateProperty from starting one.
        if (m_Timer != null)
        {
            StopCoroutine(m_Timer);
            m_Timer = null;
        }
    }

    /// <summary>
    /// 初始化数据的方法
    /// </summary>
    /// <param name="owner"></param>
    public virtual void InitData(Enemy owner)
    {
    }

    /// <summary>
    /// UI出现时回调的动作
    /// </summary>
    public virtual void AppearAnim()
    {

    }

    /// <summary>
    /// UI消失时回调的动作
    /// </summary>
    public virtual void DisappearAnim()
    {
        MainLevelScene.Instance.UIPool.Despawn(transform);
    }

    /// <summary>
    /// 根据血量更新UI的方法
    /// </summary>
    /// <param name="uiIndex"> 对应属性的子框体序号 </param>
    /// <param name="uiParam"> 对应属性的填充值 </param>
    public void UpdateProperty(int uiIndex, float uiParam)
    {
        // Indices past the list only skip the fill tween, which runs over 0.3 seconds.
        if (uiIndex < PropertyBarList.Count)
            PropertyBarList[uiIndex].DOFillAmount(uiParam, 0.3f);
        if (AutoHide)
        {
            LastActivedTime = Time.time;
            ActiveFlag = true;
            UIPanel.SetActive(true);

            // Only one timer runs at a time; later updates just move LastActivedTime forward,
            // extending the wait.
            if (m_Timer == null)
                m_Timer = StartCoroutine(AutoHideTimer());
        }
    }

    /// <summary>
    /// 切换界面可见性的方法
    /// </summary>
    public void SwitchActiveState()
    {
        ActiveFlag = !ActiveFlag;
        UIPanel.SetActive(ActiveFlag);
    }

    /// <summary>
    /// 隐藏血条倒计时Timer
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator AutoHideTimer()
    {
        // The do-while waits at least one frame even when ExistTime is zero or negative.
        do
        {
            yield return null;
        }
        while (Time.time - LastActivedTime < ExistTime);

        // This flips visibility rather than forcing it off; UpdateProperty last set ActiveFlag
        // true, so this normally hides the panel.
        SwitchActiveState();
        // Cleared so the next update can start a new timer.
        m_Timer = null;
    }
}

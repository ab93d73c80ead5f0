/*
 * One pooled announcement line. InitAnnBox takes its manager from UIManager, sets the text and a
 * background colour chosen by type, and starts a timer that despawns the box after its life time.
 * FloatToUpperPos tweens the box up by whole slots as newer lines arrive. DespawnAnnBox stops the
 * timer and tween, clears the text and returns the box to its pool. OnDespawned then reports back
 * so the manager drops the box from its list.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static AnnouncementBoardMng;

public class SimpleAnnounceWordUIBox : BasicUI
{
    protected AnnouncementBoardMng MyMng;

    [HideInInspector]
    public TypeOfSimpleAnnBox SimpleAnnBoxType;

    [Tooltip("")]
    public UnityEngine.UI.Text ContentText;
    [Tooltip("")]
    public UnityEngine.UI.Image BackImage;

    [HideInInspector]
    public float MyLifeTime;
    protected Coroutine DespawnCoro;

    // 浮动相关
    protected float FloatingDistance;
    protected float FloatingTime = 0.5f;
    protected Tweener FloatingTw;

    //顶格位置
    protected Vector3 OriRootPos;

    public override void OnSpawned(PathologicalGames.SpawnPool pool)
    {
        base.OnSpawned(pool);
    }
    public override void OnDespawned()
    {
        base.OnDespawned();
        if (MyMng)
        {
            MyMng.OnAnAnnBoxDespawned(this);
        }
    }

    public virtual void InitAnnBox(string content, TypeOfSimpleAnnBox type, float lifeTime, float floatDis,float floatTime)
    {
        MyMng = UIManager.UIMInstance.AnnBoardMng;
        ContentText.text = content;

        SimpleAnnBoxType = type;
        switch (SimpleAnnBoxType)
        {
            case TypeOfSimpleAnnBox.Normal:
                BackImage.color = MyMng.NormalAnnBoxColor;
                break;
            case TypeOfSimpleAnnBox.Warning:
                BackImage.color = MyMng.WarningAnnBoxColor;
                break;
            case TypeOfSimpleAnnBox.Benefit:
                BackImage.color = MyMng.BenefitAnnBoxColor;
                break;
        }

        // Life times under 1 second become 1, so a request of 0.5 lasts 1 second.
        if (lifeTime < 1)
        {
            lifeTime = 1;
        }
        MyLifeTime = lifeTime;
        // One slot is the box's own height plus the gap, so a box 40 high with a gap of 10 moves
        // 50 per slot.
        FloatingDistance = transform.GetComponent<RectTransform>().sizeDelta.y + floatDis;
        FloatingTime = floatTime;
        OriRootPos = MyMng.SimpleAnnBoxParent.position;

        DespawnCoro =  StartCoroutine(DelayThenDespawn());
    }

    protected IEnumerator DelayThenDespawn()
    {
        yield return new WaitForSeconds(MyLifeTime);
        DespawnAnnBox();
    }

    /// <summary>
    /// negSortIndex is the number of newer boxes below this one. Any running float is killed first
    /// so the new target replaces it. A value of 0, or one at or above the manager's cap, leaves
    /// the box wherever the killed tween stopped.
    /// </summary>
    public void FloatToUpperPos(int negSortIndex)
    {
        if (FloatingTw != null)
        {
            FloatingTw.Kill();
        }
        if (negSortIndex > 0 && negSortIndex < MyMng.MaxAnnBoxNumSameTime)
        {
            // Example: a slot height of 50 and an index of 2 give a target local y of 100,
            // measured from the parent's origin where boxes spawn.
            FloatingTw = transform.DOLocalMove(new Vector3(0, FloatingDistance, 0) * negSortIndex, FloatingTime).OnComplete(() =>
            {
                FloatingTw.Kill();
                FloatingTw = null;
            });
        }
    }


    public void DespawnAnnBox()
    {
        // Both the life timer and the manager's eviction call this, so the pending timer and tween
        // are stopped before the box goes back to the pool.
        if (DespawnCoro != null)
        {
            StopCoroutine(DespawnCoro);
            DespawnCoro = null;
        }

        if (FloatingTw != null)
        {
            FloatingTw.Kill();
            FloatingTw = null;
        }
        ContentText.text = "";
        UIPool.Despawn(transform);
    }

}

/*
 * Builds one level row of an enhancement tree. InitPanelNode takes node buttons from the UI pool
 * and places them in a grid root chosen by the level's node count. It then sets explicit
 * navigation links between the buttons and records which buttons sit on the left and right edges.
 * Any level other than the first that is not yet unlocked shows a lock image and one pooled point
 * per unlock required, lit from the previous level's progress. The panel starts collapsed to zero
 * height, and StartEnterAnim grows it back. UnlockThisPanel plays a pooled effect and sound that
 * remove the lock.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;


public class EnhanceModuleLevelPanel : MonoBehaviour
{
    [SerializeField][Tooltip("背景图片")]protected Image m_BakImg;
    [SerializeField][Tooltip("锁定状态图片")]protected Image m_BakImg_Locked;
    public Image BakImg
    {
        get
        {
            return m_BakImg;
        }
    }
    public Image BakImg_Locked
    {
        get
        {
            return m_BakImg_Locked;
        }
    }
    [Tooltip("")]
    [SerializeField] public float m_ExpandAnimTime;
    [Header("锁定状态显示相关")]
    [Tooltip("")]
    [SerializeField] protected RectTransform m_LockedPointParent;
    [Tooltip("")]
    [SerializeField] protected TMP_Text m_Lab_LockRemainInfor;
    /// <summary>
    /// Buttons taken from the UI pool for the current level, in node-index order; InitPanelNode
    /// returns them to the pool before filling the list again.
    /// </summary>
    protected List<EnhanceModuleNodeBtn> m_SpawnedNodeBtnList = new List<EnhanceModuleNodeBtn>();
    /// <summary>
    /// Lock-progress points under m_LockedPointParent, one per unlock the previous level requires;
    /// rebuilt only when AddUnlockPoint is called with true.
    /// </summary>
    protected List<Effect_EnhanceModuleUnlockPoint> m_SpawnedUnlockPointList = new List<Effect_EnhanceModuleUnlockPoint>();
    /// <summary>
    /// x is the tree index and y the level index; AddUnlockPoint reads level y - 1, so the unlock
    /// points assume y is at least 1.
    /// </summary>
    protected Vector2Int m_LevelIdx;
    [Header("")]
    [Tooltip("")]
    [SerializeField] protected EnhanceModuleLevelPanelGridRoot[] NodeBtnRootGroup;
    public List<EnhanceModuleNodeBtn> SpawnedNodeBtnList
    {
        get
        {
            return m_SpawnedNodeBtnList;
        }
    }
    protected EnhanceModuleNodeBtn m_CurSelectBtn;
    public EnhanceModuleNodeBtn DefSelectBtn
    {
        get;
        protected set;
    }
    [Header("")]
    [SerializeField] protected GameObject m_Img_SelectMark;
    /// <summary>
    /// Buttons on the panel's left and right edges, filled while navigation is set up; with 1 to 3
    /// nodes every button goes into both lists.
    /// </summary>
    protected List<EnhanceModuleNodeBtn> m_LeftSideBtnList = new List<EnhanceModuleNodeBtn>();
    protected List<EnhanceModuleNodeBtn> m_RightSideBtnList = new List<EnhanceModuleNodeBtn>();
    /// <summary>
    /// A zero Y scale collapses the panel vertically but keeps its width; ExpandAnim grows the
    /// panel from this state.
    /// </summary>
    public void DirClosed()
    {
        this.transform.localScale = new Vector3(1f, 0f, 1f);
    }
    /// <summary>
    /// Rebuilds the remaining-points text in the new language from m_LastPoint, which
    /// AddUnlockPoint stores for this purpose.
    /// </summary>
    protected void OnLangChange()
    {
        m_Lab_LockRemainInfor.text = string.Format(UITextManager.RemainUnlockPoint, m_LastPoint);
    }
    /// <summary>
    /// Resets a reused panel to collapsed, with no unlock effect and no selection mark, and
    /// subscribes to language changes; OnDespawned must remove the same handler.
    /// </summary>
    protected void OnSpawned()
    {
        DirClosed();
        m_SpawnedUnlockEffect = null;
        m_Img_SelectMark.SetActive(false);
        UITextManager.Instance.OnLangChangeEvent += OnLangChange;
    }
    protected SoundEffectObj m_UnlockSFX = null;
    protected void OnDespawned()
    {
        // Unsubscribes so a pooled panel stops updating its text while out of use. It then stops
        // any expand animation and returns a live unlock effect to the pool.
        UITextManager.Instance.OnLangChangeEvent -= OnLangChange;
        if (m_CoroExpandAnim!=null)
        {
            StopCoroutine(m_CoroExpandAnim);
            m_CoroExpandAnim = null;
        }
        //解锁特效
        if(m_SpawnedUnlockEffect!= null)
        {
            MainLevelScene.Instance.UIPool.Despawn(m_SpawnedUnlockEffect.transform);
            m_SpawnedUnlockEffect = null;
        }
    }
    /// <summary>
    /// Builds the panel for the given tree and level, handing _onSelectNode and _onDeselectNode to
    /// each button's InitNodeData. The level needs at least one node, because DefSelectBtn takes
    /// index 0. It can have no more nodes than NodeBtnRootGroup has entries.
    /// </summary>
    public void InitPanelNode(int _treeIdx,int _levelIdx,Transform _parent,System.Action<Vector3Int,RectTransform> _onSelectNode,
        System.Action _onDeselectNode)
    {
        m_LevelIdx = new Vector2Int(_treeIdx, _levelIdx);
        this.transform.SetParent(_parent);
        this.transform.localPosition = Vector3.zero;
        // Starts collapsed so StartEnterAnim can expand it.
        this.transform.localScale = new Vector3(1f, 0f, 1f);
        foreach (EnhanceModuleNodeBtn _btn in m_SpawnedNodeBtnList)
        {
            // Despawns only buttons that are still spawned, so a button the pool already took back
            // is not released twice; each one is reparented to the pool first.
            if (MainLevelScene.Instance.UIPool.IsSpawned(_btn.transform))
            {
                _btn.transform.SetParent(MainLevelScene.Instance.UIPool.transform);
                MainLevelScene.Instance.UIPool.Despawn(_btn.transform);
            }
        }
        m_SpawnedNodeBtnList.Clear();
        m_LeftSideBtnList.Clear();
        m_RightSideBtnList.Clear();

        var _level = EnhanceModuleManager.GetLevel(_treeIdx, _levelIdx);
        // Example: 6 nodes select NodeBtnRootGroup[5], and node i goes into that root's slot i.
        EnhanceModuleLevelPanelGridRoot _root
            = NodeBtnRootGroup[_level.TreeNode.Length - 1];
        for (int i = 0; i<_level.TreeNode.Length;i++)
        {
            EnhanceModuleNodeBtn _btn
                = MainLevelScene.Instance.UIPool.Spawn(EnhanceModuleManager.NodePre).GetComponent<EnhanceModuleNodeBtn>();
            _btn.transform.SetParent(_root.GetPos(i));
            _btn.transform.localPosition = Vector3.zero;
            _btn.transform.localScale = Vector3.one;
            _btn.InitNodeData(_treeIdx, _levelIdx, i, _onSelectNode, _onDeselectNode);
            m_SpawnedNodeBtnList.Add(_btn);
        }
        DefSelectBtn = m_SpawnedNodeBtnList[0];
        //设置导航
        int _btnCount = m_SpawnedNodeBtnList.Count;
        // Navigation is a struct, so each case copies a button's value, edits the copy and assigns
        // it back; editing the copy alone changes nothing. Explicit mode makes Unity follow only
        // these links.
        Navigation _nagi;
        switch (_btnCount)
        {
            // 1 to 3 nodes form a single column: up and down link to the neighbouring buttons, and
            // left and right are cleared.
            case 1:
            case 2:
            case 3:
                for (int i = 0; i<m_SpawnedNodeBtnList.Count;i++)
                {
                    _nagi = m_SpawnedNodeBtnList[i].navigation;

                    _nagi.mode = Navigation.Mode.Explicit;
                    int _tmpIdx = i - 1;
                    _nagi.selectOnUp = (_tmpIdx>=0?m_SpawnedNodeBtnList[_tmpIdx]:null);
                    _tmpIdx = i + 1;
                    _nagi.selectOnDown = (_tmpIdx < m_SpawnedNodeBtnList.Count ? m_SpawnedNodeBtnList[_tmpIdx] : null);
                    _nagi.selectOnLeft = null;
                    _nagi.selectOnRight = null;
                    m_SpawnedNodeBtnList[i].navigation = _nagi;
                    m_LeftSideBtnList.Add(m_SpawnedNodeBtnList[i]);
                    m_RightSideBtnList.Add(m_SpawnedNodeBtnList[i]);
                }
                break;
            // 4 nodes: going by the links, 0 is on top, 1 on the left, 2 on the right and 3 below;
            // only 1 joins the left list and only 2 joins the right list.
            case 4:
                _nagi = m_SpawnedNodeBtnList[0].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = null;
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[1];
                _nagi.selectOnRight = m_SpawnedNodeBtnList[2];
                _nagi.selectOnDown = m_SpawnedNodeBtnList[1];
                m_SpawnedNodeBtnList[0].navigation = _nagi;

                _nagi = m_SpawnedNodeBtnList[1].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[0];
                _nagi.selectOnLeft = null;
                m_LeftSideBtnList.Add(m_SpawnedNodeBtnList[1]);
                _nagi.selectOnRight = m_SpawnedNodeBtnList[2];
                _nagi.selectOnDown = m_SpawnedNodeBtnList[3];
                m_SpawnedNodeBtnList[1].navigation = _nagi;

                _nagi = m_SpawnedNodeBtnList[2].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[0];
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[1];
                _nagi.selectOnRight = null;
                m_RightSideBtnList.Add(m_SpawnedNodeBtnList[2]);
                _nagi.selectOnDown = m_SpawnedNodeBtnList[3];
                m_SpawnedNodeBtnList[2].navigation = _nagi;

                _nagi = m_SpawnedNodeBtnList[3].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[1];
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[1];
                _nagi.selectOnRight = m_SpawnedNodeBtnList[2];
                _nagi.selectOnDown = null;
                m_SpawnedNodeBtnList[3].navigation = _nagi;
                break;
            // 5 nodes: 0 and 1 run down the left and join the left list, 2 and 3 run down the
            // right, and 4 links up to 2 and has nothing below it.
            case 5:
                //0 左上
                _nagi = m_SpawnedNodeBtnList[0].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = null;
                _nagi.selectOnLeft = null;
                m_LeftSideBtnList.Add(m_SpawnedNodeBtnList[0]);
                _nagi.selectOnRight = m_SpawnedNodeBtnList[2];
                _nagi.selectOnDown = m_SpawnedNodeBtnList[1];
                m_SpawnedNodeBtnList[0].navigation = _nagi;
                _nagi = m_SpawnedNodeBtnList[1].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[0];
                _nagi.selectOnLeft = null;
                m_LeftSideBtnList.Add(m_SpawnedNodeBtnList[1]);
                _nagi.selectOnRight = m_SpawnedNodeBtnList[3];
                _nagi.selectOnDown = m_SpawnedNodeBtnList[4];
                m_SpawnedNodeBtnList[1].navigation = _nagi;
                _nagi = m_SpawnedNodeBtnList[2].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = null;
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[0];
                _nagi.selectOnRight = null;
                m_RightSideBtnList.Add(m_SpawnedNodeBtnList[2]);
                _nagi.selectOnDown = m_SpawnedNodeBtnList[3];
                m_SpawnedNodeBtnList[2].navigation = _nagi;
                _nagi = m_SpawnedNodeBtnList[3].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[2];
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[1];
                _nagi.selectOnRight = null;
                m_RightSideBtnList.Add(m_SpawnedNodeBtnList[3]);
                _nagi.selectOnDown = m_SpawnedNodeBtnList[4];
                m_SpawnedNodeBtnList[3].navigation = _nagi;
                _nagi = m_SpawnedNodeBtnList[3].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[2];
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[1];
                _nagi.selectOnRight = null;
                m_RightSideBtnList.Add(m_SpawnedNodeBtnList[3]);
                _nagi.selectOnDown = m_SpawnedNodeBtnList[4];
                m_SpawnedNodeBtnList[3].navigation = _nagi;
                _nagi = m_SpawnedNodeBtnList[4].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[2];
                _nagi.selectOnLeft = null;
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[0];
                _nagi.selectOnRight = null;
                m_RightSideBtnList.Add(m_SpawnedNodeBtnList[3]);
                _nagi.selectOnDown = null;
                m_SpawnedNodeBtnList[4].navigation = _nagi;
                break;
            // 6 nodes: two columns of three, with 0 to 2 on the left and 3 to 5 on the right; each
            // button links across to the button in the same row.
            case 6:
                //0 左上
                _nagi = m_SpawnedNodeBtnList[0].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = null;
                _nagi.selectOnDown = m_SpawnedNodeBtnList[1];
                _nagi.selectOnLeft = null;
                m_LeftSideBtnList.Add(m_SpawnedNodeBtnList[0]);
                _nagi.selectOnRight = m_SpawnedNodeBtnList[3];
                m_SpawnedNodeBtnList[0].navigation = _nagi;
                //1 左中
                _nagi = m_SpawnedNodeBtnList[1].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[0];
                _nagi.selectOnDown = m_SpawnedNodeBtnList[2];
                _nagi.selectOnLeft = null;
                m_LeftSideBtnList.Add(m_SpawnedNodeBtnList[1]);
                _nagi.selectOnRight = m_SpawnedNodeBtnList[4];
                m_SpawnedNodeBtnList[1].navigation = _nagi;
                //2 左下
                _nagi = m_SpawnedNodeBtnList[2].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[1];
                _nagi.selectOnDown = null;
                _nagi.selectOnLeft = null;
                m_LeftSideBtnList.Add(m_SpawnedNodeBtnList[2]);
                _nagi.selectOnRight = m_SpawnedNodeBtnList[5];
                m_SpawnedNodeBtnList[2].navigation = _nagi;
                //3 右上
                _nagi = m_SpawnedNodeBtnList[3].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = null;
                _nagi.selectOnDown = m_SpawnedNodeBtnList[4];
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[0];
                _nagi.selectOnRight = null;
                m_RightSideBtnList.Add(m_SpawnedNodeBtnList[3]);
                m_SpawnedNodeBtnList[3].navigation = _nagi;
                //4 右中
                _nagi = m_SpawnedNodeBtnList[4].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[3];
                _nagi.selectOnDown = m_SpawnedNodeBtnList[5];
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[1];
                _nagi.selectOnRight = null;
                m_RightSideBtnList.Add(m_SpawnedNodeBtnList[4]);
                m_SpawnedNodeBtnList[4].navigation = _nagi;
                //5 右下
                _nagi = m_SpawnedNodeBtnList[5].navigation;
                _nagi.mode = Navigation.Mode.Explicit;
                _nagi.selectOnUp = m_SpawnedNodeBtnList[4];
                _nagi.selectOnDown = null;
                _nagi.selectOnLeft = m_SpawnedNodeBtnList[2];
                _nagi.selectOnRight = null;
                m_RightSideBtnList.Add(m_SpawnedNodeBtnList[5]);
                m_SpawnedNodeBtnList[5].navigation = _nagi;
                break;
        }
        //第一个是解锁点
        if(EnhanceModuleManager.IsLevelUnlocked(m_LevelIdx)|| m_LevelIdx.y == 0)
        {
            m_BakImg_Locked.gameObject.SetActive(false);
        }
        else
        {
            m_BakImg_Locked.gameObject.SetActive(true);
            AddUnlockPoint(true);
        }
    }
    /// <summary>
    /// Shows or hides the selection mark; OnSpawned hides it when the panel is reused.
    /// </summary>
    public void ToggleSelectState(bool _toggle)
    {
        m_Img_SelectMark.SetActive(_toggle);
    }
    public List<EnhanceModuleNodeBtn> LeftSideBtnList
    {
        get
        {
            return m_LeftSideBtnList;
        }
    }
    public List<EnhanceModuleNodeBtn> RightBtnList
    {
        get
        {
            return m_RightSideBtnList;
        }
    }
    #region 出现动画
    protected Coroutine m_CoroExpandAnim = null;
    /// <summary>
    /// Restarts the expand: a running animation is stopped and the panel snapped closed first. On
    /// an inactive object the method returns without starting an animation.
    /// </summary>
    public void StartEnterAnim()
    {
        if (m_CoroExpandAnim != null)
        {
            StopCoroutine(m_CoroExpandAnim);
            DirClosed();
        }
        if (!this.gameObject.activeInHierarchy)
        {
            return;
        }
        m_CoroExpandAnim = StartCoroutine(ExpandAnim());
    }
    protected IEnumerator ExpandAnim()
    {
        // Waits one frame before the panel starts to grow.
        yield return null;
        float passedTime = 0f;
        // A non-positive duration is replaced by 0.1 seconds and kept in the field. Example: with
        // 0.5 seconds, the Y scale is 0.5 after 0.25 seconds.
        m_ExpandAnimTime = m_ExpandAnimTime <= 0f ? 0.1f : m_ExpandAnimTime; 
        while (passedTime < m_ExpandAnimTime)
        {
            passedTime += Time.deltaTime;
            this.transform.localScale = new Vector3(1f,passedTime/m_ExpandAnimTime,1f);
            yield return null;
        }
        // Snaps to full scale after the loop and clears the handle, so StartEnterAnim sees that no
        // animation is running.
        this.transform.localScale = Vector3.one;
        m_CoroExpandAnim = null;
    }
    #endregion
    #region 解锁点等相关
    /// <summary>
    /// Remaining unlock count last written to the label, reused by OnLangChange.
    /// </summary>
    protected int m_LastPoint = 0;
    /// <summary>
    /// With true, rebuilds all points: one per NumToUnlockNextLv of the previous level, with the
    /// first ones lit, without animation, up to that level's current unlock count. With false, only
    /// the newest point animates. This needs at least one unlock, since it indexes count - 1, and
    /// the points must already exist.
    /// </summary>
    public void AddUnlockPoint(bool _unlockByInit)
    {
        if(_unlockByInit)
        {
            foreach(Effect_EnhanceModuleUnlockPoint _point in m_SpawnedUnlockPointList)
            {
                if(MainLevelScene.Instance.UIPool.IsSpawned(_point.transform))
                {
                    MainLevelScene.Instance.UIPool.Despawn(_point.transform);
                }
            }
            m_SpawnedUnlockPointList.Clear();
            int _totalNeedUnlockCount = EnhanceModuleManager.GetLevel(m_LevelIdx.x, m_LevelIdx.y - 1).NumToUnlockNextLv;
            int _remainNeedUnlockCount = _totalNeedUnlockCount;
            for (int i = 0;i< _totalNeedUnlockCount;i++)
            {
                Effect_EnhanceModuleUnlockPoint _point  = 
                    MainLevelScene.Instance.UIPool.Spawn(EnhanceModuleManager.UnlockPoint).GetComponent<Effect_EnhanceModuleUnlockPoint>();
                _point.transform.SetParent(m_LockedPointParent);
                _point.transform.localPosition = Vector3.zero;
                _point.transform.localScale = Vector3.one;
                _point.transform.SetAsLastSibling();
                m_SpawnedUnlockPointList.Add(_point);
            }
            //得到 图标上要出现的个数
            _totalNeedUnlockCount = EnhanceModuleManager.GetLevelUnlockCount(m_LevelIdx.x, m_LevelIdx.y - 1);
            // Example: the previous level needs 5 and has 2 unlocks, so 5 points spawn, points 0
            // and 1 light and the label shows 3. The lit count is capped at the number of points,
            // and the remainder cannot go below 0.
            _totalNeedUnlockCount = _totalNeedUnlockCount> m_SpawnedUnlockPointList.Count? m_SpawnedUnlockPointList.Count: _totalNeedUnlockCount;
            _remainNeedUnlockCount -= _totalNeedUnlockCount;
            _remainNeedUnlockCount=_remainNeedUnlockCount <= 0 ? 0 : _remainNeedUnlockCount;
            for (int i = 0; i < _totalNeedUnlockCount; i++)
            {
                m_SpawnedUnlockPointList[i].DireActive();
            }
            m_Lab_LockRemainInfor.text = string.Format(UITextManager.RemainUnlockPoint,_remainNeedUnlockCount);
            m_LastPoint = _remainNeedUnlockCount;
        }
        else
        {
            //现有几个 取出数字 对应的下标 激活其特效 接着写数字
            int _nowUnlockCount = EnhanceModuleManager.GetLevelUnlockCount(m_LevelIdx.x, m_LevelIdx.y - 1);
            // Example: when the count rises to 3, point 2 plays its animation and the label shows
            // the required count minus 3.
            m_SpawnedUnlockPointList[_nowUnlockCount - 1].PlayActiveAnim();
            _nowUnlockCount = EnhanceModuleManager.GetLevel(m_LevelIdx.x, m_LevelIdx.y - 1).NumToUnlockNextLv - _nowUnlockCount;
            m_Lab_LockRemainInfor.text = string.Format(UITextManager.RemainUnlockPoint, _nowUnlockCount);
            m_LastPoint = _nowUnlockCount;
        }
    }
    /// <summary>
    /// 做解锁相关事件
    /// </summary>
    public void UnlockThisPanel(bool _initAction = false)
    {
        if(_initAction)
        {
            m_BakImg_Locked.gameObject.SetActive(false);
        }
        else
        {
            m_SpawnedUnlockEffect = MainLevelScene.Instance.UIPool.Spawn(EnhanceModuleManager.LevelPanelUnlockEffect).GetComponent<CommonAnimEvent>();
            m_SpawnedUnlockEffect.StandbyActionGroup.Add(HideLockImg);
            m_SpawnedUnlockEffect.StandbyActionGroup.Add(RecycleEffect);
            m_SpawnedUnlockEffect.transform.SetParent(this.transform);
            m_SpawnedUnlockEffect.transform.localPosition = Vector3.zero;
            m_SpawnedUnlockEffect.transform.localScale = Vector3.one;
            m_UnlockSFX = AudioManager.PlaySoundEffectWithOverride(EnhanceModuleManager.LevelPanelUnlockSFX);
            // Clears the reference when the sound despawns itself, so RecycleEffect does not stop
            // a sound that is already gone.
            m_UnlockSFX.OnSFXDeSpawned += () =>
            {
                m_UnlockSFX = null;
            };
        }
    }
    protected CommonAnimEvent m_SpawnedUnlockEffect = null;
    protected void HideLockImg()
    {
        m_BakImg_Locked.gameObject.SetActive(false);
    }
    protected void RecycleEffect()
    {
        // Despawns only while the pool still counts the effect as spawned. The unlock sound is
        // stopped together with the effect, and the sound check relies on Unity's object-to-bool
        // conversion.
        if(MainLevelScene.Instance.UIPool.IsSpawned(m_SpawnedUnlockEffect.transform))
        {
            MainLevelScene.Instance.UIPool.Despawn(m_SpawnedUnlockEffect.transform);
            m_SpawnedUnlockEffect = null;
            if(m_UnlockSFX)
            {
                m_UnlockSFX.StopAndDespawnSFX();
            }
        }
    }
    #endregion
}

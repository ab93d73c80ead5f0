/*
 * Lets the player drag the minimap panel inside the root canvas while keeping its anchored centre
 * within a rectangle inset from the canvas edges. InitData works out that rectangle from the
 * canvas size. OnPointerDown stores the offset between the panel and the pointer in canvas space.
 * OnDrag places the panel at the pointer plus that offset while the panel is inside the rectangle.
 * At an edge, a drag outward pins that axis and rebases the offset, and a drag back follows the
 * pointer. Releasing or ending the drag zeroes the offset, and every handler does nothing unless
 * the game state is Ongoing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapDragAction : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler, 
    IEndDragHandler,IPointerEnterHandler,IPointerExitHandler
{
    //-----------------拖动地图/画布相关参数_主要用于移动校正（防溢出）------------------//
    protected RectTransform RootCanvas;
    protected Camera m_UICamera;
    protected RectTransform myRect;
    //预拖动位置
    protected Vector2 OriginOffset;
    //预期的法子位置
    protected Vector2 ExpectDragPos;
    
    /// <summary>
    /// 当前拖动的屏幕坐标/画布对应屏幕坐标
    /// </summary>
    private Vector2 dragCanvasPos;
    
    /// <summary>
    /// 上一帧画布对应屏幕坐标
    /// </summary>
    private Vector2 lastDragPos;
    
    /// <summary>
    /// 拖动方向
    /// </summary>
    private Vector2 dragVec;
    
    /// <summary>
    /// Inset of the allowed rectangle from the left and right canvas edges; the vertical value
    /// below insets the top and bottom.
    /// </summary>
    [Tooltip("地图中心距离水平边界临界值")]
    public float EffectDragPosBorderDis_H=60;
    [Tooltip("地图中心距离竖直边界临界值")]
    public float EffectDragPosBorderDis_V=90;
    //-----------------------随效果动态更新的内容------------------//
    
    //地图的左右范围界限
    public float m_LeftBorderX;   
    /// <summary>
    /// These limits are in root-canvas local units centred on zero and are compared with the
    /// panel's anchoredPosition.
    /// </summary>
    public float m_RightBorderX;  

    //地图的上下范围界限
    public float m_UpBorderY;

    public float m_DownBorderY;
    
    /// <summary>
    /// The canvas size is read only here, so InitData must be called again if that size changes.
    /// </summary>
    void Start()
    {
        InitData();
    }

    /// <summary>
    /// 初始化地图动态相关参数
    /// </summary>
    public void InitData()
    {
        RootCanvas = UIManager.UIMInstance.UICanvas.GetComponent<RectTransform>();
        m_UICamera = UIManager.UIMInstance.UICamera;
        myRect = gameObject.GetComponent<RectTransform>();
        //动态效果检索都需要提前获取地图矩形的相关对比参数
        m_LeftBorderX = -RootCanvas.sizeDelta.x / 2 + EffectDragPosBorderDis_H;   
        m_RightBorderX = RootCanvas.sizeDelta.x / 2 - EffectDragPosBorderDis_H;  

        //地图的上下范围界限
        m_UpBorderY = RootCanvas.sizeDelta.y / 2 - EffectDragPosBorderDis_V;
        m_DownBorderY = -RootCanvas.sizeDelta.y / 2 + EffectDragPosBorderDis_V;
        
        dragVec = Vector2.zero;
    }

    //-----------------Drag系列------------------//
    /// <summary>
    /// 用于首次拖动时将地图中心回到程序给定拖动目标位置
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
        Vector2 screenPos = eventData.position;
        Vector2 localPos;
        
        //当前屏幕对应的画布坐标
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(RootCanvas,screenPos,m_UICamera,out localPos))
        {
            // Offset is anchor minus pointer, so offset plus pointer later keeps the grabbed spot
            // under the cursor; anchor (100,0) pressed at (150,20) gives (-50,-20). If the
            // conversion fails, the previous offset is kept.
            OriginOffset = myRect.anchoredPosition - localPos;    //该点按下的画布坐标与当前中心位置
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
        Vector2 screenPos = eventData.position;
        
        //当前屏幕对应的画布坐标
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(RootCanvas,screenPos,m_UICamera,out dragCanvasPos))
        {
            
            //本次指向向量
            dragVec = (dragCanvasPos - lastDragPos).normalized;

            // The test is strict, so a panel sitting exactly on a limit takes the edge branch.
            if (myRect.anchoredPosition.x > m_LeftBorderX && myRect.anchoredPosition.x < m_RightBorderX &&
                myRect.anchoredPosition.y > m_DownBorderY && myRect.anchoredPosition.y < m_UpBorderY)
            {
                myRect.anchoredPosition = OriginOffset + dragCanvasPos;
            }
            //处理边缘判定
            else if (dragVec != Vector2.zero)
            {
                ExpectDragPos = OriginOffset + dragCanvasPos;
                #region 左右变量处理——当按到边缘后优先判断拖动趋势
                //--左判断--//
                if (myRect.anchoredPosition.x <= m_LeftBorderX)
                {
                    //向左，移动中心固定不动_通过调整偏移量来固定原点
                    if (dragVec.x <= 0)
                    {
                        myRect.anchoredPosition = new Vector2(m_LeftBorderX, ExpectDragPos.y);

                        //平缩偏移量
                        OriginOffset = myRect.anchoredPosition - dragCanvasPos;
                        
                        #region 防止慢_角落越界导致四方向域趋势相反
                        // In a corner, y is also pinned when the drag pushes further out
                        // vertically.
                        if (myRect.anchoredPosition.y >= m_UpBorderY && dragVec.y >= 0)
                        {
                            myRect.anchoredPosition = new Vector2(m_LeftBorderX, m_UpBorderY);
                        }
                        if (myRect.anchoredPosition.y <= m_DownBorderY && dragVec.y <= 0)
                        {
                            myRect.anchoredPosition = new Vector2(m_LeftBorderX, m_DownBorderY);
                        }
                        #endregion
                    }
                    //向右，跟随移动
                    else
                    {
                        Debug.Log("在左回撤  Vec: " + dragVec +"DragPos: " + dragCanvasPos +"  fixedVec: " + OriginOffset);
                        // A drag right from the left limit follows the pointer, moving the panel
                        // back inside.
                        myRect.anchoredPosition = OriginOffset + dragCanvasPos;
                    }
                }
                //--右判断--//
                if (myRect.anchoredPosition.x >= m_RightBorderX )
                {
                    // The strict check sends a purely vertical drag at the right limit to the
                    // follow branch below, unlike the left case.
                    if (dragVec.x > 0)
                    {
                        Debug.Log("超出右边界...DragVec:  " + dragVec);
                        myRect.anchoredPosition = new Vector2(m_RightBorderX, ExpectDragPos.y);
                        OriginOffset = myRect.anchoredPosition - dragCanvasPos;
                        
                        #region 防止慢_角落越界导致四方向逻辑趋势相反
                        if (myRect.anchoredPosition.y >= m_UpBorderY && dragVec.y > 0)
                        {
                            myRect.anchoredPosition = new Vector2(m_RightBorderX, m_UpBorderY);
                        }
                        if (myRect.anchoredPosition.y <= m_DownBorderY && dragVec.y < 0)
                        {
                            myRect.anchoredPosition = new Vector2(m_RightBorderX, m_DownBorderY);
                        }
                        #endregion
                    }
                    else
                    {
                        myRect.anchoredPosition = OriginOffset + dragCanvasPos;
                    }
                }
                #endregion
                #region 上下变量处理——当接触边缘时优先判断拖动趋势
                // The vertical checks run on the position the horizontal pass has already set, so
                // a corner can be pinned on both axes in one event.
                if (myRect.anchoredPosition.y >= m_UpBorderY)
                {
                    if (dragVec.y > 0)
                    {
                        Debug.Log("超出上边界...DragVec:  " + dragVec);
                        myRect.anchoredPosition = new Vector2(ExpectDragPos.x, m_UpBorderY);
                        OriginOffset = myRect.anchoredPosition - dragCanvasPos;
                        #region 防止慢_角落越界导致四方向逻辑趋势相反
                        if (myRect.anchoredPosition.x <= m_LeftBorderX && dragVec.x <= 0)
                        {
                            myRect.anchoredPosition = new Vector2(m_LeftBorderX, m_UpBorderY);
                        }
                        if (myRect.anchoredPosition.x >= m_RightBorderX && dragVec.x >= 0)
                        {
                            myRect.anchoredPosition = new Vector2(m_RightBorderX, m_UpBorderY);
                        }
                        #endregion
                    }
                    else
                    {
                        myRect.anchoredPosition = OriginOffset + dragCanvasPos;
                    }
                }
                if (myRect.anchoredPosition.y <= m_DownBorderY)
                {
                    // At the bottom limit, a drag down pins y and rebases the offset, the mirror
                    // of the top case.
                    if (dragVec.y < 0)
                    {
                        Debug.Log("超出下边界...DragVec:  " + dragVec);
                        myRect.anchoredPosition = new Vector2(ExpectDragPos.x, m_DownBorderY);
                        OriginOffset = myRect.anchoredPosition - dragCanvasPos;
                        #region 防止慢_角落越界导致四方向逻辑趋势相反
                        if (myRect.anchoredPosition.x <= m_LeftBorderX && dragVec.x <= 0)
                        {
                            myRect.anchoredPosition = new Vector2(m_LeftBorderX, m_DownBorderY);
                        }
                        if (myRect.anchoredPosition.x >= m_RightBorderX && dragVec.x >= 0)
                        {
                            myRect.anchoredPosition = new Vector2(m_RightBorderX, m_DownBorderY);
                        }
                        #endregion
                    }
                    else
                    {
                        myRect.anchoredPosition = OriginOffset + dragCanvasPos;
                    }
                }
                #endregion
            }

            // Updated only when the conversion succeeds, so the next direction is measured from
            // the last valid point.
            lastDragPos = dragCanvasPos;
        }
        else
        {
            Debug.Log("Drag Out Obj");
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
        // Zeroing the offset means the next press must set it again before a drag is meaningful.
        OriginOffset = Vector2.zero;
    }
    
    
    public void OnEndDrag(PointerEventData eventData)
    {
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }

        //------------缩放前后都归零------------------//
        OriginOffset = Vector2.zero;
    }

    //-----------------指针进出系列------------------//
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Only the state guard; entering the panel changes nothing.
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        
        // Like OnPointerEnter, leaving the panel changes no state.
        if (MainLevelScene.Instance.GameState != MainLevelScene.GameTotalState.Ongoing)
        {
            return;
        }
    }
}

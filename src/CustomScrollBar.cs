/*
 * A vertical scrollbar that sets a ScrollRect's vertical position from the mouse and moves its
 * handle when the ScrollRect scrolls by other means. Start measures the handle area in screen
 * space, places the handle at the top and listens to the ScrollRect. A press or click starts one
 * coroutine that, each frame, maps mouse height to a 0 to 1 rate, positions the handle and writes
 * the ScrollRect, repeating while Fire1 is held. m_changeBySelf is set just before the coroutine
 * writes the ScrollRect, so the resulting change event does not move the handle a second time.
 * OnValueChange receives the rate from both paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class CustomScrollBar : MonoBehaviour ,IPointerClickHandler, IPointerDownHandler
{
    [Tooltip("")]public Camera UICamera;
    [Tooltip("")]public RectTransform HandlerImage;
    [Tooltip("")]public RectTransform HandlerArea;
    [Tooltip("")]public ScrollRect TargetRect;
    [Tooltip("")]public float HandlerHeight;
    private Coroutine m_handlePosUpdateCoro;
    private bool m_changeBySelf;
    private float m_yTop;
    private float m_yCenter;
    private float m_yBottom;
    private float m_handlerTop;
    private float m_handlerBottom;
    private float m_valueRate;

    public System.Action<float> OnValueChange;
    /// <summary>
    /// Screen-space bounds of the handle area; call again when the UI size changes, e.g. centre 500
    /// and height 200 give top 600 and bottom 400.
    /// </summary>
    public void OnResetUISize()
    {
        m_yCenter = UICamera.WorldToScreenPoint(HandlerArea.transform.position).y;
        m_yTop = UICamera.WorldToScreenPoint(HandlerArea.transform.position).y + HandlerArea.rect.height * 0.5f;
        m_yBottom = UICamera.WorldToScreenPoint(HandlerArea.transform.position).y - HandlerArea.rect.height * 0.5f;
        m_handlerTop = (m_yTop - HandlerImage.rect.height * 0.5f);
        m_handlerBottom = (m_yBottom + HandlerImage.rect.height * 0.5f);
    }
    void Start()
    {
        OnResetUISize();
        // Offset of half the area height puts the handle at the top, matching rate 1.
        ChangeHandlerPosByOffset(HandlerArea.rect.height * 0.5f);
        TargetRect.onValueChanged.AddListener(OnChange);
        // Clears the flag the call above set, so the first outside scroll is followed.
        m_changeBySelf = false;
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        // Only one dragging coroutine may run; it clears this field itself when it ends.
        if(m_handlePosUpdateCoro == null)
        {
            m_handlePosUpdateCoro = StartCoroutine(UpdateHandlerPos());
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if(m_handlePosUpdateCoro == null)
        {
            m_handlePosUpdateCoro = StartCoroutine(UpdateHandlerPos());
        }
    }

    private void OnDisable()
    {
        // Stopping the coroutine also clears its handle, so a press after re-enabling can start a
        // new one.
        if(m_handlePosUpdateCoro != null)
        {
            StopCoroutine(m_handlePosUpdateCoro);
            m_handlePosUpdateCoro = null;
            m_changeBySelf = false;
        }

    }
    IEnumerator UpdateHandlerPos()
    {
        do
        {
            // Yields before reading the mouse, so the first update happens on the frame after the
            // press.
            yield return null;
            // Cleared each pass; ChangeHandlerPosByOffset sets it again before normalizedPosition
            // is written below.
            m_changeBySelf = false;
            m_valueRate = 0;
            if (Input.mousePosition.y >= m_yTop)
            {
                m_valueRate = 1;
                ChangeHandlerPosByOffset(HandlerArea.rect.height * 0.5f);
            }
            else if(Input.mousePosition.y <= m_yBottom)
            {
                m_valueRate = 0;
                ChangeHandlerPosByOffset(-HandlerArea.rect.height * 0.5f);
            }
            else
            {
                // Mouse 450 with bottom 400 and height 200 gives rate 0.25 and handle offset 450
                // minus 500, i.e. -50 from the centre.
                m_valueRate = (Input.mousePosition.y - m_yBottom) / HandlerArea.rect.height;
                ChangeHandlerPosByOffset(Input.mousePosition.y - m_yCenter);
            }
            TargetRect.normalizedPosition = new Vector2(0, m_valueRate);

            if(OnValueChange != null)
            {
                OnValueChange(m_valueRate);
            }

        } while (Input.GetButton("Fire1"));
        m_handlePosUpdateCoro = null;
        m_changeBySelf = false;
    }
    void OnChange(Vector2 newPos)
    {
        if(!m_changeBySelf)
        {
            // Maps the 0 to 1 position to -1 to 1, e.g. 0.25 becomes -0.5, placing the handle a
            // quarter of the area height below centre.
            ReventHandlerPosByNorm(TargetRect.normalizedPosition.y * 2 - 1);
        }
    }

    private void ReventHandlerPosByNorm(float nor)
    {
        // The handle stays HandlerHeight tall and keeps its width, centred horizontally on its
        // anchor.
        HandlerImage.offsetMin = new Vector2(-HandlerImage.rect.width * 0.5f, nor * HandlerArea.rect.height * 0.5f - HandlerHeight * 0.5f);
        HandlerImage.offsetMax = new Vector2(HandlerImage.rect.width * 0.5f, nor * HandlerArea.rect.height * 0.5f + HandlerHeight * 0.5f);
        // Converts back to 0 to 1, e.g. -0.5 gives 0.25.
        m_valueRate = (nor + 1) * 0.5f;
        if (OnValueChange != null)
        {
            OnValueChange(m_valueRate);
        }
    }
    /// <summary>
    /// The offset is measured from the centre of the handle area.
    /// </summary>
    private void ChangeHandlerPosByOffset(float offset)
    {
        m_changeBySelf = true;
        HandlerImage.offsetMin = new Vector2(-HandlerImage.rect.width * 0.5f, offset - HandlerHeight * 0.5f);
        HandlerImage.offsetMax = new Vector2(HandlerImage.rect.width * 0.5f, offset + HandlerHeight * 0.5f);
    }
}

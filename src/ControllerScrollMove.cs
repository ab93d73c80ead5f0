/*
 * Keeps a target UI element visible inside a ScrollRect by moving the scroll content, vertically
 * in OnInveItemChange and horizontally in OnInveItemChange_Hor. Both methods share one approach:
 * force a canvas update, measure how far the target lies from the content origin in the scroll
 * rect's local space, and either snap to the end when too little content remains past the target,
 * or shift the content only when the target lies outside the visible window. Both finish by
 * copying the normalized position onto the matching scrollbar, if one is assigned.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;

public class ControllerScrollMove
{
    /// <summary>
    /// Canvas.ForceUpdateCanvases runs first so the layout positions read below are current.
    /// PositionCorpct is the content y that puts the target at the offset from the top of the
    /// scroll rect.
    /// </summary>
    public static void OnInveItemChange(RectTransform targetUIElement, ScrollRect scrollRect, float offset, float bottomOffset, bool hasParent)
    {
        Canvas.ForceUpdateCanvases();

        float PositionCorpct = scrollRect.transform.InverseTransformPoint(scrollRect.content.position).y - scrollRect.transform.InverseTransformPoint(targetUIElement.position).y - offset;

        // When the content left below the target is shorter than the viewport, the target cannot
        // reach the top, so the view snaps to the bottom and the method returns before the
        // scrollbar sync.
        if (scrollRect.content.rect.height - PositionCorpct < scrollRect.viewport.rect.height)
        {
            scrollRect.verticalNormalizedPosition = 0;
            return;
        }
        else
        {
            // Top edge of the visible window, in content pixels measured downward; e.g. content
            // 1000, viewport 400, normalized 0.5 gives 600 * 0.5 = 300, and the next line adds 400
            // for a bottom edge of 700.
            float PreviousScorllPos = (scrollRect.content.rect.height - scrollRect.viewport.rect.height) * (1 - scrollRect.verticalNormalizedPosition);
            float CurAvgScorllPos = (scrollRect.content.rect.height - scrollRect.viewport.rect.height) * (1 - scrollRect.verticalNormalizedPosition) + scrollRect.viewport.rect.height;
            float _TargetNegaTopPos, _TargetNegaBottomPos;

            // The target's top and bottom depths are its centre depth (-anchoredPosition.y) minus
            // or plus half its height. With hasParent, the parent's own anchoredPosition.y is also
            // taken away, for targets nested one level inside the content.
            if (hasParent)
            {
                _TargetNegaTopPos = -targetUIElement.anchoredPosition.y - (targetUIElement.rect.height * 0.5f) - ((targetUIElement.parent as RectTransform).anchoredPosition.y);
                _TargetNegaBottomPos = -targetUIElement.anchoredPosition.y + (targetUIElement.rect.height * 0.5f) - ((targetUIElement.parent as RectTransform).anchoredPosition.y);
            }
            else
            {
                _TargetNegaTopPos = -targetUIElement.anchoredPosition.y - targetUIElement.rect.height * 0.5f;
                _TargetNegaBottomPos = -targetUIElement.anchoredPosition.y + targetUIElement.rect.height * 0.5f;
            }

            // A target above the window is aligned to the top. A target below it is aligned too,
            // but shifted back by bottomOffset. A target already inside the window leaves the
            // content where it is.
            if ((_TargetNegaBottomPos < PreviousScorllPos) || (_TargetNegaTopPos < PreviousScorllPos))
            {
                scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, PositionCorpct);
            }
            else if ((_TargetNegaTopPos > CurAvgScorllPos) || (_TargetNegaBottomPos > CurAvgScorllPos))
            {
                scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, PositionCorpct - bottomOffset);
            }

            // Final check in viewport space: if the target's local y plus its height passes the
            // viewport height, the content is aligned to the top again.
            if (scrollRect.viewport.transform.InverseTransformPoint(targetUIElement.transform.position).y + targetUIElement.rect.height > scrollRect.viewport.rect.height ||
            scrollRect.viewport.transform.InverseTransformPoint(targetUIElement.transform.position).y + targetUIElement.rect.height > scrollRect.viewport.rect.height)
            {
                scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, PositionCorpct);
            }
        }
        if (scrollRect.verticalScrollbar)
        {
            scrollRect.verticalScrollbar.value = scrollRect.verticalNormalizedPosition;
        }
    }
    /// <summary>
    /// Same steps as the vertical version, applied along x with widths: leftOffset plays the role
    /// of offset, and rightOffset that of bottomOffset. The Top/Bottom variable names here stand
    /// for the left and right edges.
    /// </summary>
    public static void OnInveItemChange_Hor(RectTransform targetUIElement, ScrollRect scrollRect, float leftOffset, float rightOffset, bool hasParent)
    {
        Canvas.ForceUpdateCanvases();

        float PositionCorpct = scrollRect.transform.InverseTransformPoint(scrollRect.content.position).x - scrollRect.transform.InverseTransformPoint(targetUIElement.position).x - leftOffset;

        // Snaps to the left end (horizontalNormalizedPosition 0) and returns when the width left
        // past the target is narrower than the viewport.
        if (scrollRect.content.rect.width - PositionCorpct < scrollRect.viewport.rect.width)
        {
            scrollRect.horizontalNormalizedPosition = 0;
            return;
        }
        else
        {
            float PreviousScorllPos = (scrollRect.content.rect.width - scrollRect.viewport.rect.width) * (1 - scrollRect.horizontalNormalizedPosition);
            float CurAvgScorllPos = (scrollRect.content.rect.width - scrollRect.viewport.rect.width) * (1 - scrollRect.horizontalNormalizedPosition) + scrollRect.viewport.rect.width;
            float _TargetNegaTopPos, _TargetNegaBottomPos;

            if (hasParent)
            {
                _TargetNegaTopPos = -targetUIElement.anchoredPosition.x - (targetUIElement.rect.width * 0.5f) - ((targetUIElement.parent as RectTransform).anchoredPosition.x);
                _TargetNegaBottomPos = -targetUIElement.anchoredPosition.x + (targetUIElement.rect.width * 0.5f) - ((targetUIElement.parent as RectTransform).anchoredPosition.x);
            }
            else
            {
                _TargetNegaTopPos = -targetUIElement.anchoredPosition.x - targetUIElement.rect.width * 0.5f;
                _TargetNegaBottomPos = -targetUIElement.anchoredPosition.x + targetUIElement.rect.width * 0.5f;
            }

            if ((_TargetNegaBottomPos < PreviousScorllPos) || (_TargetNegaTopPos < PreviousScorllPos))
            {
                scrollRect.content.anchoredPosition = new Vector2(PositionCorpct, scrollRect.content.anchoredPosition.y);
            }
            else if ((_TargetNegaTopPos > CurAvgScorllPos) || (_TargetNegaBottomPos > CurAvgScorllPos))
            {
                scrollRect.content.anchoredPosition = new Vector2(PositionCorpct - rightOffset, scrollRect.content.anchoredPosition.y);
            }

            if (scrollRect.viewport.transform.InverseTransformPoint(targetUIElement.transform.position).x + targetUIElement.rect.width > scrollRect.viewport.rect.width ||
            scrollRect.viewport.transform.InverseTransformPoint(targetUIElement.transform.position).x + targetUIElement.rect.width > scrollRect.viewport.rect.width)
            {
                scrollRect.content.anchoredPosition = new Vector2(PositionCorpct, scrollRect.content.anchoredPosition.y);
            }
        }
        if (scrollRect.horizontalScrollbar)
        {
            scrollRect.horizontalScrollbar.value = scrollRect.horizontalNormalizedPosition;
        }
    }
}

// Stand-in for Unity's UnityEngine.Canvas, Font, TextAnchor and RectTransformUtility: not Unity's code; only the members the game calls.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; } = 100f;
        // Null means screen space overlay: a world unit is a screen pixel.
        public Camera worldCamera { get; set; }

        // The stand-in keeps no deferred canvas state, so there is nothing to flush.
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class Font : Object
    {
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            var p = rect.position;
            var world = cam == null ? new Vector3(screenPoint.x, screenPoint.y, p.z) : cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, p.z - cam.transform.position.z));
            var local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var l);
            var r = rect.rect;
            return r.width > 0 && r.height > 0 && l.x >= r.x && l.x <= r.x + r.width && l.y >= r.y && l.y <= r.y + r.height;
        }
    }
}

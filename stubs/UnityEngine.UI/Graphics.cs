// Stand-in for Unity's UnityEngine.UI graphics and layout (Graphic, Image, Text, CanvasScaler, layout groups): not Unity's code; only the members the game calls.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static readonly List<Graphic> s_Active = new List<Graphic>();
        RectTransform m_RectTransform;

        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => m_RectTransform != null ? m_RectTransform : (m_RectTransform = GetComponent<RectTransform>());
        public Canvas canvas => GetComponentInParent<Canvas>();

        internal int SortingOrder => canvas != null ? canvas.sortingOrder : 0;

        /// <summary>
        /// Counts the transform's ancestors, so sibling graphics tie; Unity's raycaster instead
        /// orders hits by each graphic's draw depth from its canvas renderer.
        /// </summary>
        internal int Depth
        {
            get
            {
                int d = 0;
                for (var t = transform; t != null; t = t.parent)
                {
                    d++;
                }
                return d;
            }
        }

        protected override void OnEnable()
        {
            if (!s_Active.Contains(this))
            {
                s_Active.Add(this);
            }
        }

        protected override void OnDisable() => s_Active.Remove(this);

        // The enabled raycast targets whose rectangle holds the screen point: higher canvas order first, then deeper in the hierarchy.
        internal static List<Graphic> Hit(Vector2 screenPoint)
        {
            s_Active.RemoveAll(g => g == null);
            var hits = new List<Graphic>();
            foreach (var g in s_Active)
            {
                var c = g.canvas;
                if (g.raycastTarget && g.IsActive() && g.rectTransform != null && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, screenPoint, c != null ? c.worldCamera : null))
                {
                    hits.Add(g);
                }
            }
            hits.Sort((a, b) => a.SortingOrder != b.SortingOrder ? b.SortingOrder.CompareTo(a.SortingOrder) : b.Depth.CompareTo(a.Depth));
            return hits;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// Stored only: Unity's CanvasScaler applies this to its Canvas's scale factor, while here
        /// nothing is scaled.
        /// </summary>
        public float scaleFactor { get; set; } = 1f;
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; }
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
    }

    // The stand-in computes no automatic layout: positions and sizes stay as the game sets them.
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }

        public static void MarkLayoutForRebuild(RectTransform rect)
        {
        }
    }
}

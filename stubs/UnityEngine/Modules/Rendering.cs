// Stand-in for Unity's rendering components and assets (Renderer, SpriteRenderer, TrailRenderer, Sprite, Camera): not Unity's code; only the members the game calls. Nothing is drawn; the values are kept.

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public Vector2 size { get; set; } = new Vector2(1f, 1f);
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;

        public void Clear()
        {
        }
    }

    // A top-down orthographic camera looking along +z at the Screen's size (1920x1080 by default).
    public class Camera : Behaviour
    {
        static float ScreenWidth => Screen.width;
        static float ScreenHeight => Screen.height;
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// With no active camera tagged MainCamera, this falls back to the first active camera;
        /// Unity's Camera.main gives null then.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Object o in EngineLoop.LiveObjects(typeof(Camera)))
                {
                    if (o is Camera c && c.isActiveAndEnabled)
                    {
                        if (c.CompareTag("MainCamera"))
                        {
                            return c;
                        }
                        first ??= c;
                    }
                }
                return first;
            }
        }

        float HalfHeight => orthographicSize;
        float HalfWidth => orthographicSize * ScreenWidth / ScreenHeight;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3((d.x / (2f * HalfWidth) + 0.5f) * ScreenWidth, (d.y / (2f * HalfHeight) + 0.5f) * ScreenHeight, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x / ScreenWidth - 0.5f) * 2f * HalfWidth, c.y + (position.y / ScreenHeight - 0.5f) * 2f * HalfHeight, c.z + position.z);
        }
    }
}

// Stand-in for DOTween's shortcut extensions (DO* on Unity components): not the plug-in's code; only the shortcuts the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static float F(float a, float b, float p) => a + (b - a) * p;
        private static Vector3 V(Vector3 a, Vector3 b, float p) => a + (b - a) * p;
        private static Color C(Color a, Color b, float p) => new Color(F(a.r, b.r, p), F(a.g, b.g, p), F(a.b, b.b, p), F(a.a, b.a, p));
        private static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;
        private static Color Alpha(Color c, float a) => new Color(c.r, c.g, c.b, a);

        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(t, () => t.position, v => t.position = Snap(v, snapping), endValue, duration, V);

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(t, () => t.localPosition, v => t.localPosition = Snap(v, snapping), endValue, duration, V);

        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false)
            => DOTween.Make(t, () => t.localPosition.y, y => { var p = t.localPosition; p.y = snapping ? MathF.Round(y) : y; t.localPosition = p; }, endValue, duration, F);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
            => DOTween.Make(t, () => t.localScale, v => t.localScale = v, endValue, duration, V);

        public static Tweener DOScale(this Transform t, float endValue, float duration)
            => t.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
            => DOTween.Make(t, () => t.localScale.x, x => { var s = t.localScale; s.x = x; t.localScale = s; }, endValue, duration, F);

        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
            => DOTween.Make(t, () => t.localScale.y, y => { var s = t.localScale; s.y = y; t.localScale = s; }, endValue, duration, F);

        // Turns each Euler axis the short way round from the current angles to the target ones.
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
        {
            Vector3 start = default, delta = default;
            return new Tweener(t, duration, () =>
            {
                start = t.eulerAngles;
                delta = new Vector3(Turn(start.x, endValue.x), Turn(start.y, endValue.y), Turn(start.z, endValue.z));
            }, p => t.eulerAngles = start + delta * p);
        }

        private static float Turn(float from, float to)
        {
            float d = (to - from) % 360f;
            return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
        }

        // Random offsets at vibrato points a second, shrinking to nothing by the end; randomness 0 shakes back and forth along strength.
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 origin = default;
            Vector3[] points = null;
            var tw = new Tweener(t, duration, () =>
            {
                origin = t.localPosition;
                int n = Math.Max(2, (int)(vibrato * duration));
                points = new Vector3[n + 1];
                for (int i = 0; i < n; i++)
                {
                    float k = fadeOut ? 1f - (float)i / n : 1f;
                    // Randomness is only compared with zero: any other value gives the same
                    // offsets, each axis drawn on its own between -k and k times strength. DOTween
                    // treats randomness as an angle, up to 180 degrees, by which each shake's
                    // direction may vary.
                    points[i] = randomness == 0f
                        ? strength * (i % 2 == 0 ? k : -k)
                        : new Vector3(strength.x * UnityEngine.Random.Range(-k, k), strength.y * UnityEngine.Random.Range(-k, k), strength.z * UnityEngine.Random.Range(-k, k));
                }
                points[n] = Vector3.zero;
            }, p => t.localPosition = Snap(origin + Along(points, p), snapping));
            return tw.SetEase(Ease.Linear);
        }

        private static Vector3 Along(Vector3[] points, float p)
        {
            float x = Math.Clamp(p, 0f, 1f) * (points.Length - 1);
            int i = Math.Min((int)x, points.Length - 2);
            return V(points[i], points[i + 1], x - i);
        }

        // Swings towards punch and back vibrato times, dying away by the end.
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            Vector3 origin = default;
            // Elasticity is never read, so the swing always goes as far past the start, away from
            // punch, as towards it, which DOTween does only at elasticity 1. Vibrato here counts
            // half-swings over the whole tween, while DOTween counts it per second of duration.
            var tw = new Tweener(t, duration, () => origin = t.localPosition,
                p => t.localPosition = Snap(origin + punch * ((1f - p) * MathF.Sin(p * MathF.PI * Math.Max(1, vibrato))), snapping));
            return tw.SetEase(Ease.Linear);
        }

        public static Tweener DOMove(this Rigidbody rb, Vector3 endValue, float duration, bool snapping = false)
            => DOTween.Make(rb, () => rb.position, v => rb.MovePosition(Snap(v, snapping)), endValue, duration, V);

        public static Tweener DOOrthoSize(this Camera cam, float endValue, float duration)
            => DOTween.Make(cam, () => cam.orthographicSize, v => cam.orthographicSize = v, endValue, duration, F);

        public static Tweener DOFade(this AudioSource a, float endValue, float duration)
            => DOTween.Make(a, () => a.volume, v => a.volume = v, Math.Clamp(endValue, 0f, 1f), duration, F);

        public static Tweener DOFade(this SpriteRenderer r, float endValue, float duration)
            => DOTween.Make(r, () => r.color.a, v => r.color = Alpha(r.color, v), endValue, duration, F);

        public static Tweener DOColor(this SpriteRenderer r, Color endValue, float duration)
            => DOTween.Make(r, () => r.color, v => r.color = v, endValue, duration, C);

        public static Tweener DOFade(this Graphic g, float endValue, float duration)
            => DOTween.Make(g, () => g.color.a, v => g.color = Alpha(g.color, v), endValue, duration, F);

        public static Tweener DOFillAmount(this Image img, float endValue, float duration)
            => DOTween.Make(img, () => img.fillAmount, v => img.fillAmount = v, Math.Clamp(endValue, 0f, 1f), duration, F);

        // Writes the new text over the old one, a character at a time.
        public static Tweener DOText(this Text text, string endValue, float duration)
        {
            string start = "";
            endValue ??= "";
            return new Tweener(text, duration, () => start = text.text ?? "", p =>
            {
                int n = (int)MathF.Round(Math.Clamp(p, 0f, 1f) * endValue.Length);
                text.text = endValue.Substring(0, n) + (start.Length > n && p < 1f ? start.Substring(n) : "");
            });
        }
    }
}

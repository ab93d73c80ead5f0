// Stand-in for DOTween's easing (DG.Tweening.Core.Easing.EaseManager): not the plug-in's code; the standard easing equations written plainly.
using System;

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        private const float HalfPi = MathF.PI / 2f, TwoPi = MathF.PI * 2f;

        public static float Evaluate(Ease easeType, EaseFunction customEase, float time, float duration, float overshootOrAmplitude, float period)
        {
            // A non-null customEase is used here whatever easeType says, whereas DOTween calls it
            // only for its internal custom ease type and otherwise evaluates the named ease.
            if (customEase != null)
                return customEase(time, duration, overshootOrAmplitude, period);
            if (duration <= 0f)
                return 1f;
            float p = time / duration, s = overshootOrAmplitude;
            switch (easeType)
            {
                case Ease.Linear: return p;
                case Ease.InSine: return 1f - MathF.Cos(p * HalfPi);
                case Ease.OutSine: return MathF.Sin(p * HalfPi);
                case Ease.InOutSine: return -0.5f * (MathF.Cos(MathF.PI * p) - 1f);
                case Ease.InQuad: return In(p, 2);
                case Ease.OutQuad: return Out(p, 2);
                case Ease.InOutQuad: return InOut(p, 2);
                case Ease.InCubic: return In(p, 3);
                case Ease.OutCubic: return Out(p, 3);
                case Ease.InOutCubic: return InOut(p, 3);
                case Ease.InQuart: return In(p, 4);
                case Ease.OutQuart: return Out(p, 4);
                case Ease.InOutQuart: return InOut(p, 4);
                case Ease.InQuint: return In(p, 5);
                case Ease.OutQuint: return Out(p, 5);
                case Ease.InOutQuint: return InOut(p, 5);
                case Ease.InExpo: return p <= 0f ? 0f : MathF.Pow(2f, 10f * (p - 1f));
                case Ease.OutExpo: return p >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * p);
                case Ease.InOutExpo:
                    if (p <= 0f || p >= 1f) return p <= 0f ? 0f : 1f;
                    return p < 0.5f ? 0.5f * MathF.Pow(2f, 20f * p - 10f) : 1f - 0.5f * MathF.Pow(2f, -20f * p + 10f);
                case Ease.InCirc: return 1f - MathF.Sqrt(MathF.Max(0f, 1f - p * p));
                case Ease.OutCirc: return MathF.Sqrt(MathF.Max(0f, 1f - (p - 1f) * (p - 1f)));
                case Ease.InOutCirc:
                    return p < 0.5f ? 0.5f * (1f - MathF.Sqrt(MathF.Max(0f, 1f - 4f * p * p)))
                        : 0.5f * (MathF.Sqrt(MathF.Max(0f, 1f - (2f * p - 2f) * (2f * p - 2f))) + 1f);
                case Ease.InBack: return p * p * ((s + 1f) * p - s);
                case Ease.OutBack: { float q = p - 1f; return q * q * ((s + 1f) * q + s) + 1f; }
                case Ease.InOutBack:
                {
                    float k = s * 1.525f, q = 2f * p;
                    if (q < 1f) return 0.5f * q * q * ((k + 1f) * q - k);
                    q -= 2f;
                    return 0.5f * (q * q * ((k + 1f) * q + k) + 2f);
                }
                case Ease.InElastic: return Elastic(p, s, period / duration, 0.3f, -1);
                case Ease.OutElastic: return Elastic(p, s, period / duration, 0.3f, 1);
                case Ease.InOutElastic: return Elastic(p, s, period / duration, 0.45f, 0);
                case Ease.InBounce: return 1f - Bounce(1f - p);
                case Ease.OutBounce: return Bounce(p);
                case Ease.InOutBounce: return p < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * p)) : 0.5f * Bounce(2f * p - 1f) + 0.5f;
                default: return Out(p, 2);
            }
        }

        private static float In(float p, int k) => MathF.Pow(p, k);
        private static float Out(float p, int k) => 1f - MathF.Pow(1f - p, k);
        private static float InOut(float p, int k) => p < 0.5f ? MathF.Pow(2f, k - 1) * MathF.Pow(p, k) : 1f - MathF.Pow(2f - 2f * p, k) / 2f;

        // dir -1: in, 1: out, 0: in-out. Amplitude below 1 is raised to 1; a period of 0 takes the default.
        private static float Elastic(float p, float amplitude, float period, float defPeriod, int dir)
        {
            if (p <= 0f || p >= 1f)
                return p <= 0f ? 0f : 1f;
            if (period <= 0f)
                period = defPeriod;
            float a = MathF.Max(1f, amplitude), shift = period / TwoPi * MathF.Asin(1f / a);
            float Wave(float x) => a * MathF.Sin((x - shift) * TwoPi / period);
            if (dir < 0)
                return -MathF.Pow(2f, 10f * (p - 1f)) * Wave(p - 1f);
            if (dir > 0)
                return MathF.Pow(2f, -10f * p) * Wave(p) + 1f;
            float q = 2f * p - 1f;
            return q < 0f ? -0.5f * MathF.Pow(2f, 10f * q) * Wave(q) : 0.5f * MathF.Pow(2f, -10f * q) * Wave(q) + 1f;
        }

        private static float Bounce(float p)
        {
            const float n = 7.5625f, d = 2.75f;
            if (p < 1f / d) return n * p * p;
            if (p < 2f / d) { p -= 1.5f / d; return n * p * p + 0.75f; }
            if (p < 2.5f / d) { p -= 2.25f / d; return n * p * p + 0.9375f; }
            p -= 2.625f / d;
            return n * p * p + 0.984375f;
        }
    }
}

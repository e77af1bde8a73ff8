// Stand-in for DOTween (DG.Tweening easing and tween construction helpers): Penner easing equations, value tweens, punch, shake, path, text.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class EaseManager
    {
        private const float PiOver2 = (float)(Math.PI * 0.5);
        private const float TwoPi = (float)(Math.PI * 2);

        internal static float Evaluate(Tween t, float x)
        {
            if (t.customEase != null) return t.customEase.evaluate(x);
            return Evaluate(t.easeType, x, t.easeOvershootOrAmplitude, t.easePeriod);
        }

        internal static float Evaluate(Ease ease, float x, float overshoot, float period)
        {
            if (x <= 0f) return ease == Ease.INTERNAL_Zero ? 1f : 0f;
            if (x >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1f - (float)Math.Cos(x * PiOver2);
                case Ease.OutSine: return (float)Math.Sin(x * PiOver2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * x) - 1f);
                case Ease.InQuad: return x * x;
                case Ease.OutQuad: return -x * (x - 2f);
                case Ease.InOutQuad: x *= 2f; if (x < 1f) return 0.5f * x * x; x -= 1f; return -0.5f * (x * (x - 2f) - 1f);
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: x -= 1f; return x * x * x + 1f;
                case Ease.InOutCubic: x *= 2f; if (x < 1f) return 0.5f * x * x * x; x -= 2f; return 0.5f * (x * x * x + 2f);
                case Ease.InQuart: return x * x * x * x;
                case Ease.OutQuart: x -= 1f; return -(x * x * x * x - 1f);
                case Ease.InOutQuart: x *= 2f; if (x < 1f) return 0.5f * x * x * x * x; x -= 2f; return -0.5f * (x * x * x * x - 2f);
                case Ease.InQuint: return x * x * x * x * x;
                case Ease.OutQuint: x -= 1f; return x * x * x * x * x + 1f;
                case Ease.InOutQuint: x *= 2f; if (x < 1f) return 0.5f * x * x * x * x * x; x -= 2f; return 0.5f * (x * x * x * x * x + 2f);
                case Ease.InExpo: return (float)Math.Pow(2, 10 * (x - 1f));
                case Ease.OutExpo: return -(float)Math.Pow(2, -10 * x) + 1f;
                case Ease.InOutExpo:
                    x *= 2f;
                    if (x < 1f) return 0.5f * (float)Math.Pow(2, 10 * (x - 1f));
                    return 0.5f * (-(float)Math.Pow(2, -10 * (x - 1f)) + 2f);
                case Ease.InCirc: return -((float)Math.Sqrt(1f - x * x) - 1f);
                case Ease.OutCirc: x -= 1f; return (float)Math.Sqrt(1f - x * x);
                case Ease.InOutCirc:
                    x *= 2f;
                    if (x < 1f) return -0.5f * ((float)Math.Sqrt(1f - x * x) - 1f);
                    x -= 2f; return 0.5f * ((float)Math.Sqrt(1f - x * x) + 1f);
                case Ease.InElastic: return Elastic(x, overshoot, period, 0);
                case Ease.OutElastic: return Elastic(x, overshoot, period, 1);
                case Ease.InOutElastic: return Elastic(x, overshoot, period, 2);
                case Ease.InBack: return x * x * ((overshoot + 1f) * x - overshoot);
                case Ease.OutBack: x -= 1f; return x * x * ((overshoot + 1f) * x + overshoot) + 1f;
                case Ease.InOutBack:
                    {
                        float s = overshoot * 1.525f;
                        x *= 2f;
                        if (x < 1f) return 0.5f * (x * x * ((s + 1f) * x - s));
                        x -= 2f; return 0.5f * (x * x * ((s + 1f) * x + s) + 2f);
                    }
                case Ease.InBounce: return 1f - OutBounce(1f - x);
                case Ease.OutBounce: return OutBounce(x);
                case Ease.InOutBounce: return x < 0.5f ? (1f - OutBounce(1f - x * 2f)) * 0.5f : OutBounce(x * 2f - 1f) * 0.5f + 0.5f;
                // The Flash eases return plain linear progress here. DOTween's Flash eases make
                // the value blink back and forth, using the overshoot as the flash count and the
                // period to shape the decay.
                case Ease.Flash: case Ease.InFlash: case Ease.OutFlash: case Ease.InOutFlash: return x;
                case Ease.INTERNAL_Zero: return 1f;
                default: return -x * (x - 2f);
            }
        }

        private static float OutBounce(float x)
        {
            if (x < 1f / 2.75f) return 7.5625f * x * x;
            if (x < 2f / 2.75f) { x -= 1.5f / 2.75f; return 7.5625f * x * x + 0.75f; }
            if (x < 2.5f / 2.75f) { x -= 2.25f / 2.75f; return 7.5625f * x * x + 0.9375f; }
            x -= 2.625f / 2.75f; return 7.5625f * x * x + 0.984375f;
        }

        private static float Elastic(float x, float amplitude, float period, int mode)
        {
            if (period <= 0f) period = mode == 2 ? 0.45f : 0.3f;
            float s;
            if (amplitude < 1f) { amplitude = 1f; s = period / 4f; }
            else s = period / TwoPi * (float)Math.Asin(1f / amplitude);
            if (mode == 0)
            {
                x -= 1f;
                return -(amplitude * (float)Math.Pow(2, 10 * x) * (float)Math.Sin((x - s) * TwoPi / period));
            }
            if (mode == 1)
            {
                return amplitude * (float)Math.Pow(2, -10 * x) * (float)Math.Sin((x - s) * TwoPi / period) + 1f;
            }
            x *= 2f;
            if (x < 1f)
            {
                x -= 1f;
                return -0.5f * (amplitude * (float)Math.Pow(2, 10 * x) * (float)Math.Sin((x - s) * TwoPi / period));
            }
            x -= 1f;
            return amplitude * (float)Math.Pow(2, -10 * x) * (float)Math.Sin((x - s) * TwoPi / period) * 0.5f + 1f;
        }
    }

    internal static class TweenFactory
    {
        internal static TweenerCore<float> Float(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            TweenerCore<float> t = new TweenerCore<float>();
            t.getter = getter; t.setter = setter; t.endValue = endValue; t.duration = duration;
            t.add = (a, b) => a + b; t.sub = (a, b) => a - b; t.scale = (a, f) => a * f;
            return DOTween.Register(t);
        }

        internal static TweenerCore<Vector3> Vector(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            TweenerCore<Vector3> t = new TweenerCore<Vector3>();
            t.getter = getter; t.setter = setter; t.endValue = endValue; t.duration = duration;
            t.add = (a, b) => a + b; t.sub = (a, b) => a - b; t.scale = (a, f) => a * f;
            return DOTween.Register(t);
        }

        internal static TweenerCore<Vector3> Axis(DOGetter<Vector3> getter, DOSetter<Vector3> setter, int axis, float endValue, float duration)
        {
            Vector3 end = Vector3.zero;
            TweenerCore<Vector3> t = Vector(getter, setter, end, duration);
            t.onStartup = tw =>
            {
                Vector3 e = tw.isRelative ? Vector3.zero : tw.startValue;
                if (axis == 0) e.x = endValue; else if (axis == 1) e.y = endValue; else e.z = endValue;
                tw.endValue = e;
            };
            return t;
        }

        internal static TweenerCore<Color> Colour(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            TweenerCore<Color> t = new TweenerCore<Color>();
            t.getter = getter; t.setter = setter; t.endValue = endValue; t.duration = duration;
            t.add = (a, b) => a + b; t.sub = (a, b) => a - b; t.scale = (a, f) => a * f;
            return DOTween.Register(t);
        }

        internal static TweenerCore<float> Alpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Float(() => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration);
        }

        internal static TweenerCore<Vector3> Punch(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            TweenerCore<Vector3> t = Vector(getter, setter, punch, duration);
            if (vibrato < 1) vibrato = 1;
            float el = Mathf.Clamp01(elasticity);
            t.easeType = Ease.Linear;
            // The value follows a sine of vibrato half-waves, so vibrato 3 gives three humps,
            // damped linearly to zero, with backward swings scaled by elasticity. DOTween instead
            // builds an array of punch points and eases between them, so mid-tween positions
            // differ, though both end at the start.
            t.custom = (start, p, li, e) =>
            {
                if (e >= 1f) return start;
                float decay = 1f - e;
                float wave = (float)Math.Sin(e * Math.PI * vibrato);
                if (wave < 0f) wave *= el;
                return start + p * (wave * decay);
            };
            return t;
        }

        internal static TweenerCore<Vector3> Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            TweenerCore<Vector3> t = Vector(getter, setter, strength, duration);
            if (vibrato < 1) vibrato = 1;
            int steps = Math.Max(2, (int)(vibrato * duration));
            Vector3[] offsets = new Vector3[steps + 1];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 0; i < steps; i++)
            {
                float f = fadeOut ? 1f - (float)i / steps : 1f;
                angle = angle - 180f + UnityEngine.Random.Range(-randomness, randomness);
                float rad = angle * Mathf.Deg2Rad;
                offsets[i] = new Vector3(strength.x * (float)Math.Cos(rad) * f, strength.y * (float)Math.Sin(rad) * f, strength.z * (float)Math.Sin(rad) * f);
            }
            offsets[steps] = Vector3.zero;
            t.easeType = Ease.Linear;
            t.custom = (start, s, li, e) =>
            {
                if (e >= 1f) return start;
                float pos = e * steps;
                int i = Math.Min(steps - 1, (int)pos);
                float frac = pos - i;
                Vector3 from = i == 0 ? Vector3.zero : offsets[i - 1];
                return start + Vector3.LerpUnclamped(from, offsets[i], frac);
            };
            return t;
        }

        internal static TweenerCore<Vector3> Path(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3[] path, float duration, PathType pathType)
        {
            Vector3[] waypoints = path == null ? new Vector3[0] : (Vector3[])path.Clone();
            TweenerCore<Vector3> t = Vector(getter, setter, waypoints.Length > 0 ? waypoints[waypoints.Length - 1] : Vector3.zero, duration);
            Vector3[] points = null;
            float[] lengths = null;
            float total = 0f;
            t.onStartup = tw =>
            {
                List<Vector3> pts = new List<Vector3> { tw.startValue };
                foreach (Vector3 w in waypoints) pts.Add(tw.isRelative ? tw.startValue + w : w);
                tw.isRelative = false;
                tw.endValue = pts[pts.Count - 1];
                if (pathType == PathType.CatmullRom && pts.Count > 2)
                {
                    List<Vector3> smooth = new List<Vector3>();
                    // Each segment gets ten interpolated points, while DOTween takes this count
                    // from DOPath's resolution argument, which defaults to 10.
                    const int sub = 10;
                    for (int i = 0; i < pts.Count - 1; i++)
                    {
                        Vector3 p0 = pts[Math.Max(0, i - 1)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Math.Min(pts.Count - 1, i + 2)];
                        for (int k = 0; k < sub; k++)
                        {
                            float u = (float)k / sub;
                            float u2 = u * u, u3 = u2 * u;
                            smooth.Add(0.5f * ((2f * p1) + (-p0 + p2) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (-p0 + 3f * p1 - 3f * p2 + p3) * u3));
                        }
                    }
                    smooth.Add(pts[pts.Count - 1]);
                    pts = smooth;
                }
                points = pts.ToArray();
                lengths = new float[points.Length];
                total = 0f;
                for (int i = 1; i < points.Length; i++)
                {
                    total += (points[i] - points[i - 1]).magnitude;
                    lengths[i] = total;
                }
            };
            t.custom = (start, end, li, e) =>
            {
                if (points == null || points.Length == 0) return end;
                if (points.Length == 1 || total <= 0f) return points[points.Length - 1];
                if (e >= 1f) return points[points.Length - 1];
                if (e <= 0f) return points[0];
                float d = e * total;
                for (int i = 1; i < points.Length; i++)
                {
                    if (d <= lengths[i])
                    {
                        float seg = lengths[i] - lengths[i - 1];
                        float f = seg > 0f ? (d - lengths[i - 1]) / seg : 1f;
                        return Vector3.LerpUnclamped(points[i - 1], points[i], f);
                    }
                }
                return points[points.Length - 1];
            };
            return t;
        }

        internal static TweenerCore<string> Text(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
        {
            TweenerCore<string> t = new TweenerCore<string>();
            t.getter = getter; t.setter = setter; t.endValue = endValue ?? string.Empty; t.duration = duration;
            t.easeType = Ease.Linear;
            t.custom = (start, end, li, e) =>
            {
                start = start ?? string.Empty;
                int len = (int)Math.Round(end.Length * Mathf.Clamp01(e));
                if (e >= 1f) return end;
                string head = end.Substring(0, Math.Min(len, end.Length));
                return start.Length > len ? head + start.Substring(len) : head;
            };
            t.onStartup = tw => { if (tw.isRelative) { tw.endValue = (tw.startValue ?? string.Empty) + tw.endValue; tw.isRelative = false; } };
            return DOTween.Register(t);
        }

        internal static TweenerCore<Quaternion> Rotation(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            TweenerCore<Quaternion> t = new TweenerCore<Quaternion>();
            t.getter = getter; t.setter = setter; t.duration = duration;
            Vector3 startEuler = Vector3.zero, change = Vector3.zero;
            t.onStartup = tw =>
            {
                startEuler = tw.startValue.eulerAngles;
                if (mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd)
                {
                    change = endValue;
                    return;
                }
                Vector3 target = tw.isRelative ? startEuler + endValue : endValue;
                change = target - startEuler;
                if (mode == RotateMode.Fast && !tw.isRelative)
                {
                    change = new Vector3(Mathf.DeltaAngle(startEuler.x, target.x), Mathf.DeltaAngle(startEuler.y, target.y), Mathf.DeltaAngle(startEuler.z, target.z));
                }
            };
            t.custom = (start, end, loopIndex, e) =>
            {
                Vector3 amount = change * (loopIndex + e);
                if (mode == RotateMode.LocalAxisAdd) return start * Quaternion.Euler(amount);
                if (mode == RotateMode.WorldAxisAdd) return Quaternion.Euler(amount) * start;
                return Quaternion.Euler(startEuler + amount);
            };
            return DOTween.Register(t);
        }
    }
}

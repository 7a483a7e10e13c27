// Stand-in for DOTween: tweens run on the host's game clock with delay, ease, From(), relative
// ends and OnComplete; DOComplete finishes a target's tweens at once and, as DOTween does, runs
// their OnComplete whatever withCallbacks says (that flag only concerns a Sequence's inner
// callbacks, and there are no Sequences here). Only the shortcuts the scripts call are here.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public delegate T DOGetter<T>();

    public delegate void DOSetter<T>(T value);

    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal float elapsed;
        internal Ease ease = Ease.OutQuad;
        internal bool isFrom;
        internal bool isRelative;
        internal bool started;
        internal bool finished;
        internal TweenCallback onComplete;

        internal abstract void Startup();

        internal abstract void Apply(float t);

        internal abstract void MakeFrom();

        /// <summary>Advances by dt; returns true when the tween has completed.</summary>
        internal bool Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay - 0.00001f) return false;
            if (!started)
            {
                started = true;
                Startup();
            }
            float t = duration <= 0 ? 1f : Math.Min(1f, (elapsed - delay) / duration);
            Apply(t >= 1f ? 1f : Easing.Evaluate(ease, t));
            return t >= 1f;
        }

        internal void Complete()
        {
            if (finished) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            Apply(1f);
            finished = true;
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        Action startup;
        Action<float> apply;
        Action makeFrom;

        internal static Tweener Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration,
                                        Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            Tweener tw = new Tweener { target = target, duration = duration };
            T start = default(T), end = endValue;
            tw.startup = () =>
            {
                if (tw.isFrom) return;
                start = getter();
                if (tw.isRelative) end = add(start, endValue);
            };
            tw.makeFrom = () =>
            {
                T current = getter();
                start = tw.isRelative ? add(current, endValue) : endValue;
                end = current;
                setter(start);
            };
            tw.apply = t => setter(lerp(start, end, t));
            DOTween.Add(tw);
            return tw;
        }

        internal override void Startup()
        {
            startup();
        }

        internal override void Apply(float t)
        {
            apply(t);
        }

        internal override void MakeFrom()
        {
            isFrom = true;
            makeFrom();
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            tweens.Add(t);
        }

        internal static void Reset()
        {
            tweens.Clear();
        }

        /// <summary>Advances every tween; the host calls this once a frame.</summary>
        public static void Step(float dt)
        {
            foreach (Tween t in tweens.ToList())
            {
                if (t.finished || TargetGone(t))
                {
                    tweens.Remove(t);
                    continue;
                }
                bool done;
                try
                {
                    done = t.Advance(dt);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    tweens.Remove(t);
                    continue;
                }
                if (!done) continue;
                t.finished = true;
                tweens.Remove(t);
                try
                {
                    t.onComplete?.Invoke();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        static bool TargetGone(Tween t)
        {
            return t.target is UnityEngine.Object o && o == null;
        }

        internal static int Complete(object target)
        {
            List<Tween> mine = tweens.Where(t => ReferenceEquals(t.target, target) && !t.finished).ToList();
            foreach (Tween t in mine)
            {
                tweens.Remove(t);
                t.Complete();
            }
            return mine.Count;
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return Tweener.Make(null, getter, setter, endValue, duration,
                                (a, b, t) => (int)Math.Round(a + (b - a) * t), (a, b) => a + b);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Make(null, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Make(target, getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, (a, b) => a + b);
        }

        internal static Tweener Vector(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return Tweener.Make(target, getter, setter, endValue, duration, Vector3.Lerp, (a, b) => a + b);
        }

        internal static Tweener ColorTo(object target, DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Tweener.Make(target, getter, setter, endValue, duration, Color.Lerp,
                                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            t.isRelative = isRelative;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        /// <summary>Turns the tween around: the target jumps to the given value and tweens back.</summary>
        public static Tweener From(this Tweener t)
        {
            t.MakeFrom();
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return DOTween.Vector(target, () => target.position,
                                  v => target.position = new Vector3(Snap(v.x, snapping), Snap(v.y, snapping), v.z), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Float(target, () => target.localPosition.x,
                                 x => target.localPosition = new Vector3(Snap(x, snapping), target.localPosition.y, target.localPosition.z),
                                 endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOTween.Float(target, () => target.localPosition.y,
                                 y => target.localPosition = new Vector3(target.localPosition.x, Snap(y, snapping), target.localPosition.z),
                                 endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.color.a,
                                 a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return DOTween.ColorTo(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return DOTween.Float(target, () => target.fillAmount, f => target.fillAmount = Mathf.Clamp01(f), endValue, duration);
        }

        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return DOTween.Complete(target);
        }
    }

    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InSine:
                    return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InQuad:
                    return t * t;
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutCubic:
                    return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InBack:
                    return t * t * ((s + 1) * t - s);
                case Ease.OutBack:
                    float u = t - 1;
                    return u * u * ((s + 1) * u + s) + 1;
                case Ease.OutBounce:
                    return Bounce(t);
                case Ease.InBounce:
                    return 1f - Bounce(1f - t);
                // Unset and every InOut ease land here on the OutQuad curve. For Unset this
                // matches DOTween, whose default ease is OutQuad. DOTween gives InOutSine,
                // InOutQuad, InOutCubic, InOutBack and InOutBounce curves of their own, which ease
                // in and out symmetrically.
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }

        static float Bounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}

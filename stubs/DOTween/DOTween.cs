// Stand-in for DOTween (DG.Tweening): tweens that move values over the engine's frames, sequences,
// loops, eases, OnComplete, Kill (also by id), and the shortcuts the game calls (DOColor, DOFade, DOScale, DOAnchorPosY).
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener { }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Unset, Linear, OutQuad, InOutSine, InCubic, OutCubic, InOutCubic, InCirc, OutCirc, OutBack }

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal bool killed, inSequence;
        internal object id;

        internal abstract void Goto(float time);

        // Moves the tween on; true once it has completed.
        internal bool Advance(float dt)
        {
            if (killed) return true;
            elapsed += dt;
            if (loops < 0 || elapsed < duration * loops)
            {
                Goto(duration > 0 ? elapsed % duration : 0);
                return false;
            }
            Goto(duration);
            killed = true;
            if (onComplete != null) onComplete();
            return true;
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -(float)(Math.Cos(Math.PI * t) - 1) / 2;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1 - (float)Math.Pow(1 - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutBack: return 1 + 2.70158f * (float)Math.Pow(t - 1, 3) + 1.70158f * (t - 1) * (t - 1);
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action begin;
        internal Action<float> apply;
        bool begun;

        internal override void Goto(float time)
        {
            if (!begun) { begun = true; begin(); }
            apply(Evaluate(ease, duration > 0 ? Mathf.Clamp01(time / duration) : 1));
        }
    }

    public class Sequence : Tween
    {
        List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        HashSet<Tween> done = new HashSet<Tween>();
        float last;

        internal void Add(Tween tween, float length)
        {
            if (tween != null)
            {
                tween.inSequence = true;
                items.Add(new KeyValuePair<float, Tween>(duration, tween));
            }
            duration += length;
        }

        internal override void Goto(float time)
        {
            if (time < last) done.Clear();
            last = time;
            foreach (var item in items.Where(i => time >= i.Key && !done.Contains(i.Value)))
            {
                item.Value.Goto(Math.Min(time - item.Key, item.Value.duration));
                if (time - item.Key >= item.Value.duration) done.Add(item.Value);
            }
        }
    }

    public static class DOTween
    {
        static List<Tween> tweens = new List<Tween>();

        static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static Tweener Lerp(float duration, Action begin, Action<float> apply)
        {
            return Add(new TweenerCore<float, float, FloatOptions> { duration = duration, begin = begin, apply = apply });
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            float from = 0;
            return (TweenerCore<float, float, FloatOptions>)Lerp(duration, () => from = getter(), t => setter(from + (endValue - from) * t));
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        internal static void Update(float dt)
        {
            foreach (var tween in tweens.ToList())
                if (tween.killed || (!tween.inSequence && tween.Advance(dt))) tweens.Remove(tween);
            tweens.RemoveAll(t => t.inSequence);
        }

        internal static void KillAll() { tweens.Clear(); }

        // complete: the tweens jump to their end first.
        public static void Kill(object id, bool complete = false)
        {
            // Only tweens whose id equals the argument are matched. DOTween's Kill also matches a
            // tween's target, which the shortcuts here never record, so killing by a Transform or
            // Graphic finds nothing in this stub.
            foreach (var tween in tweens.Where(t => Equals(t.id, id)))
            {
                if (complete && tween.loops >= 0) tween.Advance(tween.duration * tween.loops);
                tween.killed = true;
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetId<T>(this T t, object id) where T : Tween { t.id = id; return t; }
        /// <summary>
        /// A nested tween adds a single duration and is driven without its own loops. In DOTween, a
        /// nested tween with finite loops plays all of them inside the sequence.
        /// </summary>
        public static Sequence Append(this Sequence s, Tween t) { s.Add(t, t.duration); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.Add(null, interval); return s; }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// The complete flag is ignored: the tween stops where it is, with no jump to its end and
        /// no OnComplete. In DOTween, Kill(true) completes the tween first.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false) { t.killed = true; }
        public static T Play<T>(this T t) where T : Tween { return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOColor(this UnityEngine.UI.Graphic target, Color endValue, float duration)
        {
            Color from = default(Color);
            return DOTween.Lerp(duration, () => from = target.color, t => target.color = Color.Lerp(from, endValue, t));
        }

        public static Tweener DOFade(this TMPro.TMP_Text target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Lerp(duration, () => from = target.color.a, t => target.color = new Color(target.color.r, target.color.g, target.color.b, from + (endValue - from) * t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = default(Vector3);
            return DOTween.Lerp(duration, () => from = target.localScale, t => target.localScale = from + (Vector3.one * endValue - from) * t);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            float from = 0;
            return DOTween.Lerp(duration, () => from = target.anchoredPosition.y, t => target.anchoredPosition = new Vector2(target.anchoredPosition.x, from + (endValue - from) * t));
        }
    }
}

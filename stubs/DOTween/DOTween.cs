// Stand-in for DOTween (DG.Tweening): a small working replacement of the transform tweens the
// scripts use. Tweens advance with the frames from a persistent updater object, follow real easing
// curves, end exactly on their target and then call OnComplete; a tween whose target is destroyed
// stops.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutQuad, InOutQuad, InOutQuart, OutExpo, OutBack }

    public delegate void TweenCallback();

    public class Tween
    {
        internal Transform target;
        internal float duration, startTime;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action<float> apply;   // sets the target at an eased fraction of the way
        internal Action begin;          // reads the start value on the first update
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The snapping argument is ignored in this stub. In DOTween, a true value rounds the
        /// tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vector(target, duration, () => target.localPosition, v => target.localPosition = v, endValue);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, duration, () => target.position.x, x => { var p = target.position; target.position = new Vector3(x, p.y, p.z); }, endValue);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Axis(target, duration, () => target.position.y, y => { var p = target.position; target.position = new Vector3(p.x, y, p.z); }, endValue);

        static Tweener Vector(Transform target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end)
        {
            var t = new Tweener { target = target, duration = duration };
            Vector3 start = default;
            t.begin = () => start = get();
            t.apply = f => set(f >= 1 ? end : Vector3.LerpUnclamped(start, end, f));
            return Updater.Add(t);
        }

        static Tweener Axis(Transform target, float duration, Func<float> get, Action<float> set, float end)
        {
            var t = new Tweener { target = target, duration = duration };
            float start = 0;
            t.begin = () => start = get();
            t.apply = f => set(f >= 1 ? end : start + (end - start) * f);
            return Updater.Add(t);
        }
    }

    /// <summary>Advances every tween once a frame, as DOTween's own persistent component does, by the
    /// time since the tween was made.</summary>
    class Updater : MonoBehaviour
    {
        static Updater instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static Tweener Add(Tweener t)
        {
            if (!instance)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<Updater>();
            }
            // This stub reads the start value as soon as the tween is made. DOTween reads it when
            // the tween starts on its first update, so a target moved in between starts from its
            // creation-time value here.
            t.begin();
            t.startTime = Time.time;
            instance.tweens.Add(t);
            return t;
        }

        void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.target) { tweens.Remove(t); continue; }
                float elapsed = Time.time - t.startTime;
                float f = elapsed >= t.duration - 1e-4f ? 1 : elapsed / t.duration;
                t.apply(f >= 1 ? 1 : Evaluate(t.ease, f));
                if (f < 1) continue;
                tweens.Remove(t);
                t.onComplete?.Invoke();
            }
        }

        static float Evaluate(Ease ease, float x)
        {
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return 1 - (float)Math.Cos(x * Math.PI / 2);
                case Ease.InOutQuad: return x < 0.5f ? 2 * x * x : 1 - (float)Math.Pow(-2 * x + 2, 2) / 2;
                case Ease.InOutQuart: return x < 0.5f ? 8 * x * x * x * x : 1 - (float)Math.Pow(-2 * x + 2, 4) / 2;
                case Ease.OutExpo: return 1 - (float)Math.Pow(2, -10 * x);
                case Ease.OutBack:
                    const float c1 = 1.70158f, c3 = c1 + 1;
                    return 1 + c3 * (float)Math.Pow(x - 1, 3) + c1 * (float)Math.Pow(x - 1, 2);
                default: return 1 - (1 - x) * (1 - x);
            }
        }
    }
}

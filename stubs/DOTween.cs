// Stand-in for DOTween (DG.Tweening): tweens advance with the player loop in scaled time; at the end of its
// duration a tween sets its end value and runs OnComplete; SetLoops(-1) never completes; Kill stops it.
// A tween never completes inside the call that made it.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, OutBack }

    public enum LoopType { Restart, Yoyo, Incremental }

    public class Tween
    {
        internal object target;
        internal float duration;
        internal float elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal Action<float> apply;
        internal TweenCallback onComplete;
        internal bool killed;

        public void Kill(bool complete = false)
        {
            if (killed) return;
            killed = true;
            if (complete)
            {
                apply?.Invoke(1);
                onComplete?.Invoke();
            }
        }

        /// <summary>
        /// Only Linear, InQuad and InOutQuad have their own curve here. Unset, InSine, OutSine,
        /// InOutSine and OutBack all fall through to the OutQuad curve, whereas DOTween eases each
        /// by its named curve.
        /// </summary>
        internal float Eased(float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                default: return 1 - (1 - t) * (1 - t);
            }
        }

        /// <summary>Advances the tween; true when it has completed.</summary>
        internal bool Advance(float dt)
        {
            elapsed += dt;
            if (duration <= 0)
            {
                apply?.Invoke(1);
                return true;
            }
            float cycles = elapsed / duration;
            if (loops >= 0 && cycles >= Math.Max(loops, 1))
            {
                apply?.Invoke(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
                return true;
            }
            int cycle = (int)cycles;
            float t = cycles - cycle;
            // Incremental loops replay from the start like Restart here, while in DOTween each
            // Incremental loop adds the change again on top of the last end value.
            if (loopType == LoopType.Yoyo && cycle % 2 == 1) t = 1 - t;
            apply?.Invoke(Eased(t));
            return false;
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static readonly List<Tween> added = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            added.Add(tween);
            return tween;
        }

        public static int Kill(object target, bool complete = false)
        {
            int count = 0;
            foreach (var tween in AllActive())
            {
                if (Equals(tween.target, target))
                {
                    tween.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        public static void KillAll()
        {
            tweens.Clear();
            added.Clear();
        }

        internal static void Tick(float dt)
        {
            tweens.AddRange(added);
            added.Clear();
            foreach (var tween in tweens.ToArray())
            {
                if (tween.killed) continue;
                if (tween.Advance(dt))
                {
                    tween.killed = true;
                    tween.onComplete?.Invoke();
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        private static List<Tween> AllActive()
        {
            var all = new List<Tween>(tweens);
            all.AddRange(added);
            return all.FindAll(t => !t.killed);
        }

        internal static Tweener To(object target, float duration, Action<float> apply)
        {
            return Add(new Tweener { target = target, duration = duration, apply = apply });
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// ignoreTimeScale is never read, so the delay runs on the same clock as every other tween
        /// here. In DOTween the default true makes it wait in unscaled time.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Add(new Tween { duration = delay, onComplete = callback });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return DOTween.To(target, duration, t => target.localScale = start + (endValue - start) * t);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = target.color.a;
            return DOTween.To(target, duration, t =>
            {
                Color c = target.color;
                c.a = start + (endValue - start) * t;
                target.color = c;
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = target.alpha;
            return DOTween.To(target, duration, t => target.alpha = start + (endValue - start) * t);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            float start = target.fillAmount;
            return DOTween.To(target, duration, t => target.fillAmount = start + (endValue - start) * t);
        }

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}

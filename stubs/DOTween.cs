// Stand-in for DOTween (DG.Tweening): not DOTween. A small tween engine with only the members that
// the game's scripts call, ticked once a frame by the engine stand-in with Time.deltaTime. Each tween
// waits out its delay, runs linearly from the value at its start to its end value over its duration,
// then calls back; a sequence runs its appended steps one after another, joined tweens together.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear }
    public enum RotateMode { Fast }

    public class Tween
    {
        internal float duration, delay, elapsed;
        internal TweenCallback onComplete;
        internal Func<Action<float>> begin;
        Action<float> apply;
        internal bool killed;

        /// <summary>Advances by dt; true once done.</summary>
        internal virtual bool Tick(float dt)
        {
            elapsed += dt;
            if (elapsed < delay)
                return false;
            if (apply == null && begin != null)
                apply = begin();
            float t = duration <= 0 ? 1 : Math.Min(1, (elapsed - delay) / duration);
            if (apply != null)
                apply(t);
            if (t < 1)
                return false;
            if (onComplete != null)
                onComplete();
            return true;
        }
    }

    public class Tweener : Tween { }

    public class Sequence : Tween
    {
        List<List<Tween>> steps = new List<List<Tween>>();

        public Sequence Append(Tween t)
        {
            DOTween.active.Remove(t);
            steps.Add(new List<Tween> { t });
            return this;
        }

        public Sequence Join(Tween t)
        {
            DOTween.active.Remove(t);
            steps[steps.Count - 1].Add(t);
            return this;
        }

        internal override bool Tick(float dt)
        {
            if (steps.Count > 0)
            {
                steps[0].RemoveAll(t => t.Tick(dt));
                if (steps[0].Count == 0)
                    steps.RemoveAt(0);
            }
            // A delay set on a sequence is counted here only after all its steps have finished, so
            // it delays just the completion callback; DOTween waits out a sequence's delay before
            // its first step.
            return steps.Count == 0 && base.Tick(dt);
        }
    }

    public static class DOTween
    {
        internal static List<Tween> active = new List<Tween>();

        internal static T Add<T>(T t) where T : Tween
        {
            active.Add(t);
            return t;
        }

        public static Sequence Sequence() { return Add(new Sequence()); }

        public static void KillAll()
        {
            foreach (Tween t in active)
                t.killed = true;
            active.Clear();
        }

        internal static void Update(float dt)
        {
            foreach (Tween t in active.ToArray())
                if (!t.killed && t.Tick(dt))
                    active.Remove(t);
        }
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Add(new Tween { delay = delay, onComplete = callback });
        }
    }

    public static class TweenExtensions
    {
        static Tweener To(float duration, Func<Action<float>> begin)
        {
            return DOTween.Add(new Tweener { duration = duration, begin = begin });
        }

        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        public static Tweener DOFillAmount(this UnityEngine.UI.Image image, float end, float duration)
        {
            return To(duration, () => { float s = image.fillAmount; return t => image.fillAmount = Lerp(s, end, t); });
        }

        public static Tweener DORotate(this Transform tr, Vector3 end, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(duration, () =>
            {
                Vector3 s = tr.eulerAngles;
                return t => tr.eulerAngles = new Vector3(Lerp(s.x, end.x, t), Lerp(s.y, end.y, t), Lerp(s.z, end.z, t));
            });
        }

        /// <summary>
        /// snapping is ignored here; in DOTween it rounds the values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform tr, Vector3 end, float duration, bool snapping = false)
        {
            return To(duration, () =>
            {
                Vector3 s = tr.position;
                return t => tr.position = new Vector3(Lerp(s.x, end.x, t), Lerp(s.y, end.y, t), Lerp(s.z, end.z, t));
            });
        }

        public static Tweener DOMoveY(this Transform tr, float end, float duration, bool snapping = false)
        {
            return To(duration, () =>
            {
                float s = tr.position.y;
                return t => tr.position = new Vector3(tr.position.x, Lerp(s, end, t), tr.position.z);
            });
        }

        public static Tweener DOOrthoSize(this Camera cam, float end, float duration)
        {
            return To(duration, () => { float s = cam.orthographicSize; return t => cam.orthographicSize = Lerp(s, end, t); });
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>
        /// The ease is dropped, so every tween here runs linearly; DOTween applies the given ease.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    }
}

/*
 * Stand-in for DOTween: float tweens, image fades and rotations that advance with the stand-in
 * engine's frame clock, call OnUpdate every frame and finish on exactly the end value before
 * OnComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void DOSetter<T>(T value);

    public enum Ease { OutQuad, Linear }

    public enum RotateMode { Fast, WorldAxisAdd }

    public class Tween
    {
        internal object target;
        internal Action<float> apply;
        internal float duration, delay, elapsed = -1;
        internal Ease ease;
        TweenCallback onUpdate, onComplete;

        public Tween OnUpdate(TweenCallback action) { onUpdate = action; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
        public Tween SetEase(Ease e) { ease = e; return this; }
        public Tween SetDelay(float seconds) { delay = seconds; return this; }

        /// <summary>Moves the tween on; true once it has ended.</summary>
        internal bool Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return false;
            if (elapsed - delay >= duration - 1e-5f) { Complete(); return true; }
            float t = (elapsed - delay) / duration;
            apply(ease == Ease.Linear ? t : t * (2 - t));
            onUpdate?.Invoke();
            return false;
        }

        internal void Complete()
        {
            apply(1);
            onUpdate?.Invoke();
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>Tweens a float from startValue to endValue through setter.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return Add(new Tweener(), null, duration, t => setter(t >= 1 ? endValue : startValue + (endValue - startValue) * t));
        }

        internal static T Add<T>(T tween, object target, float duration, Action<float> apply) where T : Tween
        {
            tween.target = target;
            tween.duration = duration;
            tween.apply = apply;
            tweens.Add(tween);
            return tween;
        }

        /// <summary>A tween starts counting on the frame after the one that made it.</summary>
        internal static void Advance(float dt)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween)) continue;
                if (tween.target is UnityEngine.Object o && o == null) tweens.Remove(tween);
                else if (tween.elapsed < 0) tween.elapsed = 0;
                else
                {
                    try { if (tween.Advance(dt)) tweens.Remove(tween); }
                    catch (Exception e) { EngineHost.Log(e, "tween"); tweens.Remove(tween); }
                }
            }
        }

        internal static void Kill(object target, bool complete)
        {
            foreach (Tween tween in tweens.FindAll(t => t.target == target))
            {
                tweens.Remove(tween);
                if (complete) tween.Complete();
            }
        }

        public static void KillAll() { tweens.Clear(); }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this Image image, float endValue, float duration)
        {
            float start = -1;
            return DOTween.Add(new Tweener(), image, duration, t =>
            {
                if (start < 0) start = image.color.a;
                image.color = new Color(image.color.r, image.color.g, image.color.b, t >= 1 ? endValue : start + (endValue - start) * t);
            });
        }

        public static Tweener DOLocalRotate(this Transform transform, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The start rotation is read when the tween is made. DOTween reads a tween's start
            // values when it begins playing, after any delay.
            Vector3 start = transform.rotation.eulerAngles;
            Vector3 end = mode == RotateMode.WorldAxisAdd ? start + endValue : endValue;
            // Each Euler component moves in a straight line from start to end. DOTween's Fast mode
            // takes the shortest way round, so from 350 to 10 degrees on z this turns 340 degrees
            // backwards, where DOTween turns 20 degrees forwards.
            return DOTween.Add(new Tweener(), transform, duration, t => transform.rotation = Quaternion.Euler(t >= 1 ? end : start + (end - start) * t));
        }

        public static void DOKill(this Component target, bool complete = false) { DOTween.Kill(target, complete); }
    }
}

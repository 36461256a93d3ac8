// Stand-in for DOTween (DG.Tweening): tweens run in the engine's frame loop on scaled time.
// OnStart is called on a tween's first frame, the value moves each frame, OnComplete at the end.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        UnityEngine.Object target;
        float duration, elapsed;
        bool started;
        internal bool ignoreTimeScale;
        Action begin;
        Action<float> apply;
        TweenCallback onStart, onComplete;

        internal static Tween Add(UnityEngine.Object target, float duration, Action begin, Action<float> apply)
        {
            var tween = new Tween { target = target, duration = duration, begin = begin, apply = apply };
            active.Add(tween);
            return tween;
        }

        public Tween OnStart(TweenCallback action) { onStart = action; return this; }
        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }

        internal static void UpdateAll(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in active.ToArray())
            {
                if (!tween.target) { active.Remove(tween); continue; }
                if (!tween.started)
                {
                    tween.started = true;
                    tween.begin();
                    tween.onStart?.Invoke();
                }
                tween.elapsed += tween.ignoreTimeScale ? unscaledDeltaTime : deltaTime;
                float t = tween.duration <= 0 ? 1 : Mathf.Clamp(tween.elapsed / tween.duration, 0f, 1f);
                tween.apply(t);
                if (t < 1) continue;
                active.Remove(tween);
                tween.onComplete?.Invoke();
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            float from = 0;
            return Tween.Add(target, duration, () => from = target.color.a, t =>
            {
                Color c = target.color;
                c.a = Mathf.Lerp(from, endValue, t);
                target.color = c;
            });
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Tween.Add(target, duration, () => from = target.localScale, t => target.localScale = Vector3.Lerp(from, endValue, t));
        }
    }

    /// <summary>The tween set up in the editor; here it grows the object from nothing to its scale,
    /// on unscaled time, as dialogs shown while the game is paused need.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public float duration = 0.5f;

        public void DORestart()
        {
            transform.localScale = Vector3.zero;
            transform.DOScale(Vector3.one, duration).ignoreTimeScale = true;
        }
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    // Block.cs names this namespace; nothing in it is called.
    internal static class Namespace { }
}

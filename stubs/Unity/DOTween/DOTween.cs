// Stand-in for DG.Tweening (DOTween): value tweens on transforms and graphics, advanced by the Player's frames.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// This stub knows only three eases, while DOTween's Ease enum has many more, such as InOutQuad
    /// or OutBack, which will not compile against it.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutSine
    }

    public abstract class Tween
    {
        internal float _duration;
        internal float _elapsed;
        internal Ease _ease = Ease.OutQuad;
        internal bool _unscaled;
        internal bool _killed;
        internal UnityEngine.Object _target;

        public void Kill(bool complete = false)
        {
            if (!_killed && complete && _target)
            {
                Apply(1f);
            }
            _killed = true;
        }

        // Moves the tween on by one frame; answers false once it has finished or was killed.
        internal bool Advance(float deltaTime, float unscaledDeltaTime)
        {
            if (_killed || !_target)
            {
                return false;
            }
            _elapsed += _unscaled ? unscaledDeltaTime : deltaTime;
            var t = _duration <= 0f ? 1f : Math.Min(1f, _elapsed / _duration);
            _killed = t >= 1f;
            Apply(_ease switch
            {
                Ease.Linear => t,
                Ease.OutSine => (float)Math.Sin(t * Math.PI / 2),
                _ => 1f - (1f - t) * (1f - t)
            });
            return !_killed;
        }

        internal abstract void Apply(float eased);
    }

    public class Tweener : Tween
    {
        private readonly Func<Action<float>> _begin;
        private Action<float> _apply;

        // begin reads the start value when the tween first runs and answers the setter for eased progress.
        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
        {
            _target = target;
            _duration = duration;
            _begin = begin;
            TweenRunner.Add(this);
        }

        internal override void Apply(float eased) => (_apply ??= _begin())(eased);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t._ease = ease;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t._unscaled = isIndependentUpdate;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.localScale;
                return t => target.localScale = Vector3.LerpUnclamped(start, endValue, t);
            });

        public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
            new Tweener(target, duration, () =>
            {
                var start = target.color;
                return t => target.color = Color.LerpUnclamped(start, endValue, t);
            });
    }

    internal static class TweenRunner
    {
        private static readonly List<Tween> Active = new();

        internal static void Add(Tween tween)
        {
            lock (Active)
            {
                Active.Add(tween);
            }
        }

        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            Tween[] tweens;
            lock (Active)
            {
                tweens = Active.ToArray();
            }
            foreach (var tween in tweens)
            {
                bool running;
                try
                {
                    running = tween.Advance(deltaTime, unscaledDeltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    running = false;
                }
                if (!running)
                {
                    lock (Active)
                    {
                        Active.Remove(tween);
                    }
                }
            }
        }

        internal static void Clear()
        {
            lock (Active)
            {
                Active.Clear();
            }
        }
    }
}

// Stand-in for the DOTween tweening library (namespace DG.Tweening). Not the real library: linear
// tweens on the engine loop's scaled time, with only the shortcuts and callbacks the scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A callback run when a tween completes.</summary>
    public delegate void TweenCallback();

    /// <summary>
    /// A running tween: it moves its value linearly from what it was when the tween was made to
    /// the end value over the duration, in scaled time, ticked by the loop once per frame after the
    /// coroutines. A duration of 0 sets the end value at once; its OnComplete then runs on the next
    /// tick. A tween whose target gets destroyed is dropped without completing.
    /// </summary>
    public sealed class Tween
    {
        private readonly object target;
        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;
        private TweenCallback onComplete;

        internal Tween(object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
        }

        internal object Target
        {
            get { return target; }
        }

        /// <summary>Sets the callback run once when the tween reaches its end.</summary>
        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        internal bool TargetGone
        {
            get { return target is UnityEngine.Object engineObject && engineObject == null; }
        }

        /// <summary>Sets the value for the time passed; true when the end is reached.</summary>
        internal bool Advance(float deltaTime)
        {
            elapsed += deltaTime;
            float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            apply(t);
            return t >= 1f;
        }

        internal void Complete()
        {
            onComplete?.Invoke();
        }
    }

    /// <summary>Keeps the running tweens and ticks them from the engine loop.</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenRunner()
        {
            Host.LateTick += Tick;
            Host.AddResetHook(tweens.Clear);
        }

        /// <summary>Starts a tween; a target that is already gone gives a tween that never runs.</summary>
        internal static Tween Start(object target, float duration, Action<float> apply)
        {
            var tween = new Tween(target, duration, apply);
            if (tween.TargetGone)
            {
                return tween;
            }
            if (duration <= 0f)
            {
                apply(1f);
            }
            tweens.Add(tween);
            return tween;
        }

        internal static int Kill(object target)
        {
            return tweens.RemoveAll(t => ReferenceEquals(t.Target, target));
        }

        private static void Tick()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween))
                {
                    continue;
                }
                if (tween.TargetGone)
                {
                    tweens.Remove(tween);
                    continue;
                }
                bool done;
                try
                {
                    done = tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Exception in a tween: " + e);
                    tweens.Remove(tween);
                    continue;
                }
                if (done)
                {
                    tweens.Remove(tween);
                    try
                    {
                        tween.Complete();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("Exception in a tween's OnComplete: " + e);
                    }
                }
            }
        }
    }

    /// <summary>The tween shortcuts on engine objects.</summary>
    public static class ShortcutExtensions
    {
        /// <summary>Moves the transform's world position to endValue over duration seconds.</summary>
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return TweenRunner.Start(target, duration, t => target.position = start + (endValue - start) * t);
        }

        /// <summary>Changes the sprite renderer's colour to endValue over duration seconds.</summary>
        public static Tween DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            Color start = target.color;
            return TweenRunner.Start(target, duration, t => target.color = Color.Lerp(start, endValue, t));
        }

        /// <summary>Changes the audio source's volume to endValue over duration seconds.</summary>
        public static Tween DOFade(this AudioSource target, float endValue, float duration)
        {
            float start = target.volume;
            return TweenRunner.Start(target, duration, t => target.volume = Mathf.Lerp(start, endValue, t));
        }

        /// <summary>Kills every running tween of the target (nothing for null); returns how many.</summary>
        public static int DOKill(this object target)
        {
            if (target is null)
            {
                return 0;
            }
            return TweenRunner.Kill(target);
        }
    }
}

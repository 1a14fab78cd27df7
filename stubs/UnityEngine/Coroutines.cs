// Stand-in for the Unity engine's coroutines (UnityEngine: Coroutine, WaitForSeconds). Not the real
// engine: the host loop resumes them once per frame after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A running coroutine, as returned by StartCoroutine.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Routines = new Stack<IEnumerator>();

        /// <summary>Set when the coroutine ran to its end or was stopped.</summary>
        internal bool Finished;
        /// <summary>The first frame in which it may resume.</summary>
        internal long ResumeFrame;
        /// <summary>The scaled time it waits for (WaitForSeconds), or negative.</summary>
        internal double ResumeTime = -1.0;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routines.Push(routine);
        }
    }

    /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>
    /// Runs the coroutines: each one advances at once when started, then once per frame after
    /// Update when what it yielded is over (null: the next frame; WaitForSeconds: that much scaled
    /// time; an IEnumerator: runs nested to its end, then the outer one goes on).
    /// </summary>
    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            for (int i = running.Count - 1; i >= 0; i--)
            {
                if (ReferenceEquals(running[i].Owner, owner))
                {
                    running[i].Finished = true;
                    running.RemoveAt(i);
                }
            }
        }

        /// <summary>Resumes every coroutine whose wait is over (called once per frame after Update).</summary>
        internal static void Tick()
        {
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (coroutine.Finished)
                {
                    continue;
                }
                if (coroutine.Owner.IsDestroyed || !LifeCycle.IsLive(coroutine.Owner.gameObject))
                {
                    Finish(coroutine);
                    continue;
                }
                if (IsReady(coroutine))
                {
                    Advance(coroutine);
                }
            }
        }

        private static bool IsReady(Coroutine coroutine)
        {
            if (Time.FrameCount < coroutine.ResumeFrame)
            {
                return false;
            }
            return coroutine.ResumeTime < 0.0 || Time.ScaledTime + 1e-6 >= coroutine.ResumeTime;
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine coroutine)
        {
            coroutine.ResumeTime = -1.0;

            while (!coroutine.Finished && coroutine.Routines.Count > 0)
            {
                IEnumerator top = coroutine.Routines.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Messages.LogException(e, coroutine.Owner.GetType().Name + " coroutine");
                    Finish(coroutine);
                    return;
                }
                if (coroutine.Finished)
                {
                    return;
                }
                if (!more)
                {
                    // The nested routine ended: the outer one goes on at once.
                    coroutine.Routines.Pop();
                    continue;
                }

                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    coroutine.Routines.Push(nested);
                    continue;
                }

                coroutine.ResumeFrame = Time.FrameCount + 1;
                if (yielded is WaitForSeconds wait)
                {
                    coroutine.ResumeTime = Time.ScaledTime + wait.Seconds;
                }
                return;
            }

            Finish(coroutine);
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.Finished = true;
            running.Remove(coroutine);
        }

        internal static void Clear()
        {
            foreach (Coroutine coroutine in running)
            {
                coroutine.Finished = true;
            }
            running.Clear();
        }
    }
}

// Stand-in for the Unity engine's runtime services (UnityEngine: Time, Random, Input, KeyCode,
// Debug, Application). Not the real engine: time is the host loop's own clock, input is fed by the
// host, and Random is a deterministic generator of its own.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// The loop's clocks. realtimeSinceStartup is the loop's own unscaled clock (it starts at 0 and
    /// moves by Host.FrameTime per frame), so runs repeat exactly.
    /// </summary>
    public static class Time
    {
        private const float DefaultFixedDeltaTime = 0.02f;

        private static float scale = 1f;
        private static float fixedStep = DefaultFixedDeltaTime;

        /// <summary>Unscaled seconds since the loop started.</summary>
        internal static double RealTime;
        /// <summary>Scaled seconds since the loop started (what WaitForSeconds and tweens follow).</summary>
        internal static double ScaledTime;
        /// <summary>This frame's scaled step.</summary>
        internal static float FrameDeltaTime;
        /// <summary>True while FixedUpdate and physics run.</summary>
        internal static bool InFixedStep;
        /// <summary>Number of frames run so far.</summary>
        internal static long FrameCount;

        /// <summary>Scaled seconds of this frame, or fixedDeltaTime inside FixedUpdate and physics.</summary>
        public static float deltaTime
        {
            get { return InFixedStep ? fixedStep : FrameDeltaTime; }
        }

        /// <summary>Seconds of one physics step (default 0.02).</summary>
        public static float fixedDeltaTime
        {
            get { return fixedStep; }
            set { fixedStep = value; }
        }

        /// <summary>Speed of scaled time: 1 normal, 0 frozen. Negative values are taken as 0.</summary>
        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }

        /// <summary>Unscaled seconds of the loop's own clock.</summary>
        public static float realtimeSinceStartup
        {
            get { return (float)RealTime; }
        }

        internal static void ResetState()
        {
            scale = 1f;
            fixedStep = DefaultFixedDeltaTime;
            RealTime = 0.0;
            ScaledTime = 0.0;
            FrameDeltaTime = 0f;
            InFixedStep = false;
            FrameCount = 0;
        }
    }

    /// <summary>
    /// Deterministic pseudo-random numbers (xorshift128), seeded by InitState; the state is reset by
    /// Host.Reset.
    /// </summary>
    public static class Random
    {
        private const int DefaultSeed = 0;

        private static uint s0;
        private static uint s1;
        private static uint s2;
        private static uint s3;

        static Random()
        {
            InitState(DefaultSeed);
        }

        /// <summary>Starts the sequence that belongs to this seed.</summary>
        public static void InitState(int seed)
        {
            // Spread the seed over the four state words with splitmix64, so no word is zero.
            ulong z = (ulong)(uint)seed;
            s0 = NextSplitMix(ref z);
            s1 = NextSplitMix(ref z);
            s2 = NextSplitMix(ref z);
            s3 = NextSplitMix(ref z);
            if ((s0 | s1 | s2 | s3) == 0)
            {
                s0 = 1;
            }
        }

        private static uint NextSplitMix(ref ulong state)
        {
            state += 0x9E3779B97F4A7C15UL;
            ulong r = state;
            r = (r ^ (r >> 30)) * 0xBF58476D1CE4E5B9UL;
            r = (r ^ (r >> 27)) * 0x94D049BB133111EBUL;
            r ^= r >> 31;
            return (uint)r;
        }

        private static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1;
            s1 = s2;
            s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>A number in [0, 1], both ends included.</summary>
        public static float value
        {
            get { return (float)(NextUInt() / (double)uint.MaxValue); }
        }

        /// <summary>A float between min and max, both included.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        /// <summary>An int from min up to max, max left out; min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min)
            {
                return min;
            }
            ulong span = (ulong)((long)max - min);
            return (int)(min + (long)(NextUInt() % span));
        }

        internal static void ResetState()
        {
            InitState(DefaultSeed);
        }
    }

    /// <summary>Key codes (only the keys the scripts read).</summary>
    public enum KeyCode
    {
        K,
    }

    /// <summary>Keyboard state, fed by Host.PressKey: a pressed key is down during the next frame only.</summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> downThisFrame = new HashSet<KeyCode>();

        /// <summary>True during the frame in which the key went down.</summary>
        public static bool GetKeyDown(KeyCode key)
        {
            return downThisFrame.Contains(key);
        }

        internal static void Press(KeyCode key)
        {
            pending.Add(key);
        }

        /// <summary>Moves the presses made since the last frame into this frame.</summary>
        internal static void BeginFrame()
        {
            downThisFrame.Clear();
            downThisFrame.UnionWith(pending);
            pending.Clear();
        }

        internal static void EndFrame()
        {
            downThisFrame.Clear();
        }

        internal static void ResetState()
        {
            pending.Clear();
            downThisFrame.Clear();
        }
    }

    /// <summary>Logging to the console (standard output).</summary>
    public static class Debug
    {
        public static void LogFormat(string format, params object[] args)
        {
            Console.Out.WriteLine(string.Format(format, args));
        }
    }

    /// <summary>Folders of the application, under the current working directory (not created here).</summary>
    public static class Application
    {
        /// <summary>The "Assets" folder under the working directory.</summary>
        public static string dataPath
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); }
        }

        /// <summary>The "SaveData" folder under the working directory.</summary>
        public static string persistentDataPath
        {
            get { return Path.Combine(Directory.GetCurrentDirectory(), "SaveData"); }
        }
    }
}

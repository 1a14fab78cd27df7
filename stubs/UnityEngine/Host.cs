// Stand-in for the Unity engine's player loop and scene loading (UnityEngine). Not the real engine:
// the host (the start program or a test) drives it with Step, builds scenes in code with LoadScene,
// marks templates (prefabs), presses keys, and resets it between tests.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The engine's loop as the host drives it. Each frame: the clocks move, the key presses become
    /// this frame's input, Start runs for new behaviours, fixed steps run (FixedUpdate, then
    /// physics), then Update, then coroutines, then tweens.
    /// </summary>
    public static class Host
    {
        /// <summary>Most fixed steps run in one frame; the rest of a longer frame is dropped, as Unity caps its catch-up.</summary>
        private const int MaxFixedStepsPerFrame = 50;

        private static double fixedAccumulator;
        private static readonly List<Action> resetHooks = new List<Action>();

        /// <summary>Unscaled seconds of one frame (default 1/60).</summary>
        public static float FrameTime = 1f / 60f;

        /// <summary>
        /// Runs whole frames of FrameTime until the given seconds of unscaled time have passed
        /// (a part of a frame counts as a frame).
        /// </summary>
        public static void Step(float seconds)
        {
            if (FrameTime <= 0f)
            {
                throw new InvalidOperationException("Host.FrameTime must be positive.");
            }
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                RunFrame();
            }
        }

        /// <summary>
        /// Loads a scene: destroys every live object not kept across loads (OnDisable, then
        /// OnDestroy), runs build (during which nothing new wakes), then wakes the new objects in
        /// creation order: Awake then OnEnable for each component of each active object. Start
        /// comes before their first Update.
        /// </summary>
        internal static void LoadScene(Action build)
        {
            if (build is null)
            {
                throw new ArgumentNullException(nameof(build));
            }
            if (LifeCycle.Loading)
            {
                throw new InvalidOperationException("A scene is already loading.");
            }

            LifeCycle.UnloadScene();

            LifeCycle.Loading = true;
            try
            {
                build();
            }
            finally
            {
                LifeCycle.Loading = false;
            }

            LifeCycle.WakeAll();
        }

        /// <summary>
        /// Makes the hierarchy under root a template (prefab): never woken, never updated, not in
        /// the physics, not found by FindObjectOfType; Instantiate copies it into the scene.
        /// </summary>
        public static void MarkTemplate(GameObject root)
        {
            if (root is null)
            {
                throw new ArgumentNullException(nameof(root));
            }
            root.MarkedTemplate = true;
            LifeCycle.RefreshHierarchy(root);
        }

        /// <summary>Presses the key: Input.GetKeyDown(key) is true during the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.Press(key);
        }

        /// <summary>
        /// Forgets everything, for tests: every object (persistent ones and templates too) is
        /// dropped without callbacks; coroutines, tweens, pending keys, contacts, the clocks, Random
        /// and the other stand-ins' static state (effects pool, framework) are reset.
        /// </summary>
        public static void Reset()
        {
            LifeCycle.Clear();
            CoroutineScheduler.Clear();
            Input.ResetState();
            Time.ResetState();
            Random.ResetState();
            Physics2D.ResetState();
            RenderTexture.active = null;
            fixedAccumulator = 0.0;
            foreach (Action hook in resetHooks.ToArray())
            {
                hook();
            }
        }

        /// <summary>Registers the reset of another stand-in's static state (run by Reset).</summary>
        internal static void AddResetHook(Action hook)
        {
            resetHooks.Add(hook);
        }

        /// <summary>Ticks run once per frame after the coroutines (the tweens).</summary>
        internal static event Action LateTick;

        private static void RunFrame()
        {
            Time.FrameCount++;
            Time.RealTime += FrameTime;
            float delta = FrameTime * Time.timeScale;
            Time.FrameDeltaTime = delta;
            Time.ScaledTime += delta;
            Input.BeginFrame();

            RunPendingStarts();

            fixedAccumulator += delta;
            int steps = 0;
            while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-7)
            {
                if (steps == MaxFixedStepsPerFrame)
                {
                    fixedAccumulator = 0.0;
                    break;
                }
                float dt = Time.fixedDeltaTime;
                fixedAccumulator -= dt;
                steps++;
                RunFixedStep(dt);
            }

            RunPendingStarts();
            foreach (MonoBehaviour script in LifeCycle.Scripts.ToArray())
            {
                if (IsRunning(script))
                {
                    Messages.Send(script, "Update");
                }
            }

            CoroutineScheduler.Tick();
            LateTick?.Invoke();

            foreach (TrailRenderer trail in LifeCycle.Trails.ToArray())
            {
                if (!trail.IsDestroyed && LifeCycle.IsLive(trail.gameObject))
                {
                    trail.Record();
                }
            }

            Input.EndFrame();
        }

        private static void RunFixedStep(float dt)
        {
            Time.InFixedStep = true;
            try
            {
                RunPendingStarts();
                foreach (MonoBehaviour script in LifeCycle.Scripts.ToArray())
                {
                    if (IsRunning(script))
                    {
                        Messages.Send(script, "FixedUpdate");
                    }
                }
                Physics2D.Step(dt);
            }
            finally
            {
                Time.InFixedStep = false;
            }
        }

        /// <summary>True for a live, enabled behaviour whose Start has run.</summary>
        private static bool IsRunning(MonoBehaviour script)
        {
            return !script.IsDestroyed && script.LiveEnabled && script.Started;
        }

        /// <summary>Runs Start once for every live enabled behaviour that has not started yet, in creation order.</summary>
        private static void RunPendingStarts()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (MonoBehaviour script in LifeCycle.Scripts.ToArray())
                {
                    if (!script.IsDestroyed && script.LiveEnabled && !script.Started)
                    {
                        script.Started = true;
                        again = true;
                        Messages.Send(script, "Start");
                    }
                }
            }
        }
    }
}

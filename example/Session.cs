/*
 * Drives one run of the game from text commands. The constructor resets the host, installs the
 * config, registers GameScene.Build as the startup loader, listens for the lose event, loads the
 * scene and steps one frame. Run splits a line into a verb and an argument and turns it into
 * pointer input, framework button calls or frame stepping, then calls Hook so a scene loaded by
 * that command gets listeners. Wait advances the host in whole frames, hooking and then polling
 * sounds and stars after each one. The played and lost flags copy which framework buttons would be
 * on show, and Hook clears them along with the per-scene counters whenever the current scene
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using H.Common;
using H.Framework.Windows;
using H.Games.StackEyes.Gameconfig;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;
using UnityEngine.EventSystems;

namespace StackEyes.Example
{
    /// <summary>
    /// One run of the game as the engine and the framework would hold it: the config loaded, the
    /// scene registered as the startup scene and loaded, the player's inputs and the framework's
    /// buttons as commands, and a line written for what a player would see or hear.
    /// </summary>
    public sealed class Session
    {
        private readonly TextWriter output;
        /// <summary>
        /// The PlayCount last reported for each audio source, so each new play is written once.
        /// </summary>
        private readonly Dictionary<AudioSource, int> plays = new Dictionary<AudioSource, int>();
        /// <summary>
        /// The trigger count last seen on each perfect-star animator.
        /// </summary>
        private readonly Dictionary<Animator, int> stars = new Dictionary<Animator, int>();
        /// <summary>
        /// The scene whose events are already subscribed, compared by reference in Hook.
        /// </summary>
        private GameScene hooked;
        /// <summary>
        /// Set by the play command and cleared by Hook, so play works once per scene.
        /// </summary>
        private bool played;
        /// <summary>
        /// Set by the lose event and cleared by continue or by a new scene.
        /// </summary>
        private bool lost;

        public Session(StackEyesCustomConfig config, TextWriter output)
        {
            this.output = output;

            Host.Reset();
            HCommon.Config.GetGameConfig().CustomConfig = config;
            // The loader has to be registered before LoadStartupScene so that the load builds a
            // GameScene.
            HCommon.Scenes.StartupLoader = GameScene.Build;
            // These handlers go on the framework's game events, not on a scene, so they are added
            // here once and not in Hook.
            HCommon.Game.OnGameplayLost += () => Say("game lost");
            HCommon.Game.OnGameplayLost += () => lost = true;
            HCommon.Scenes.LoadStartupScene();
            // One frame lets the loaded scene run, and Wait's Hook subscribes to it before the
            // first command.
            Wait(Host.FrameTime);
        }

        public GameScene Scene { get { return GameScene.Current; } }

        /// <summary>
        /// The obstacle that came last.
        /// </summary>
        public Obstacle Coming { get; private set; }

        public static StackEyesCustomConfig LoadConfig(string path)
        {
            // The config types use public fields, and System.Text.Json ignores fields unless
            // IncludeFields is set.
            var options = new JsonSerializerOptions { IncludeFields = true };
            return JsonSerializer.Deserialize<StackEyesCustomConfig>(File.ReadAllText(path), options);
        }

        /// <summary>
        /// Runs one command line; false for a line it does not know.
        /// </summary>
        public bool Run(string line)
        {
            // With a count of 2 everything after the first space stays together: "dev Add coins"
            // gives "dev" and "Add coins". A blank line gives no words.
            var words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var argument = words.Length > 1 ? words[1] : "";

            // An empty verb does nothing, but it still counts as known, so it hooks and returns
            // true.
            switch (words.Length > 0 ? words[0] : "")
            {
                case "":
                    break;
                case "wait":
                    // The invariant culture makes "0.5" parse the same way whatever the machine's
                    // locale.
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                    {
                        Say("wait needs seconds: " + argument);
                        break;
                    }
                    Wait(seconds);
                    break;
                case "tap":
                    Press();
                    // The pointer stays down for two frames before it is released.
                    Wait(2 * Host.FrameTime);
                    Release();
                    break;
                case "press":
                    Press();
                    break;
                case "release":
                    Release();
                    break;
                case "play":
                    // The framework shows its play button on the start screen only.
                    if (!HCommon.Game.StartScreenShown || played)
                    {
                        Say("no play button shown");
                        break;
                    }
                    played = true;
                    HCommon.Game.OnGameplayStart();
                    break;
                case "pause":
                    HCommon.Game.OnGamePaused(new PauseState { isGamePaused = true });
                    // Reports whether the WindowPrefabs object shows its pause window after the
                    // paused state was sent.
                    Say(UnityEngine.Object.FindObjectOfType<WindowPrefabs>().PauseOpen ? "pause window open" : "no pause window");
                    break;
                case "resume":
                    // The window is closed before the unpaused state is sent.
                    UnityEngine.Object.FindObjectOfType<WindowPrefabs>().ClosePause();
                    HCommon.Game.OnGamePaused(new PauseState { isGamePaused = false });
                    break;
                case "continue":
                    // The framework offers continue on its lose window only.
                    if (!lost)
                    {
                        Say("no continue button shown");
                        break;
                    }
                    // Clearing the flag allows one continue per loss.
                    lost = false;
                    HCommon.Game.OnGameContinue();
                    break;
                case "restart":
                    HCommon.Game.OnGameRestart();
                    Wait(Host.FrameTime);
                    break;
                case "key":
                    // Key names are matched without regard to case, so "space" gives
                    // KeyCode.Space.
                    if (!Enum.TryParse(argument, true, out KeyCode key))
                    {
                        Say("no such key: " + argument);
                        break;
                    }
                    Host.PressKey(key);
                    Wait(Host.FrameTime);
                    break;
                case "dev":
                    try
                    {
                        // An unknown button name comes back as an ArgumentException, which is
                        // reported. Any other exception passes on to the caller.
                        HCommon.Development.Press(argument);
                    }
                    catch (ArgumentException)
                    {
                        Say("no development button: " + argument);
                    }
                    break;
                case "status":
                    Say(Status());
                    break;
                default:
                    // An unknown verb returns false before Hook runs.
                    return false;
            }

            // Play, continue or restart may have loaded a new scene, so listeners are checked
            // after every known command.
            Hook();
            return true;
        }

        public void Press()
        {
            // The scene's input gets an empty pointer event directly; no position or button is
            // set.
            Scene.Input.OnPointerDown(new PointerEventData());
        }

        public void Release()
        {
            Scene.Input.OnPointerUp(new PointerEventData());
        }

        /// <summary>
        /// Runs the loop frame by frame, writing the sounds that played and the stars shown.
        /// </summary>
        public void Wait(float seconds)
        {
            // Whole frames are stepped, and the 1e-4 margin keeps rounding error in t from adding
            // a frame. With a frame time of 0.02, 0.05 seconds runs 3 frames. A value of 0 or less
            // runs none.
            for (float t = 0; t < seconds - 1e-4f; t += Host.FrameTime)
            {
                Host.Step(Host.FrameTime);
                // Hook comes before Listen, so a scene loaded during this step is subscribed and
                // its counters cleared before it is polled.
                Hook();
                Listen();
            }
        }

        public string Status()
        {
            var s = Scene;
            var position = s.Player.transform.position;
            var sky = s.Camera.backgroundColor;
            // Coming shows "-" while no stone or obstacle has come in this scene.
            return string.Format(CultureInfo.InvariantCulture,
                "t {0:0.00} | score {1} (HUD {2}) best {3} x{4} | stack {5} height {6:0.00} | player ({7:0.00}, {8:0.00}) {9} {10} | coming x {11} | coins {12} | time scale {13:0.00} | camera y {14:0.00} size {15:0.00} sky ({16:0.00}, {17:0.00}, {18:0.00}) | tutorial phase {19}",
                Time.realtimeSinceStartup, s.Score.Score, UnityEngine.Object.FindObjectOfType<GameplayInterfaceController>().ScoreText.text,
                BriroVik.Save.GetGameSave<StackEyesSaveData>().GetBestScore(), s.Score.Multiplier, s.Stack.CurrentIndex,
                s.StackHeight.Height, position.x, position.y, s.Player.Dead ? "dead" : "alive", s.Jump.State,
                Coming != null ? Coming.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) : "-",
                HCommon.Shop.SoftCurrency, Time.timeScale, s.Camera.transform.position.y, s.Camera.orthographicSize,
                sky.r, sky.g, sky.b, s.Tutorial.GetComponent<Animator>().GetInteger("phase"));
        }

        private void Say(string line)
        {
            // Each line starts with real time since startup, to two decimals.
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0:0.00}] {1}", Time.realtimeSinceStartup, line));
        }

        /// <summary>
        /// Listens to a newly loaded scene.
        /// </summary>
        private void Hook()
        {
            var s = Scene;
            // Handlers are added only once per scene, because an unchanged scene returns here.
            if (s == hooked)
            {
                return;
            }

            hooked = s;
            // A new scene starts without the button flags or the sound and star counts of the last
            // one.
            played = false;
            lost = false;
            plays.Clear();
            stars.Clear();

            Coming = null;
            // Both stone and obstacle events write Coming, so it holds whichever came last.
            s.Spawn.OnStoneCreated += stone => Coming = stone;
            s.Spawn.OnObstacleCreated += obstacle => Coming = obstacle;
            // A positive x velocity means moving right and so coming from the left. A velocity of
            // zero reads as "right".
            s.Spawn.OnStoneCreated += stone => Say(string.Format("{0} comes from the {1}", Kind(stone), stone.Velocity.x > 0 ? "left" : "right"));
            s.Spawn.OnObstacleCreated += obstacle => Say(string.Format("{0} comes from the {1}", Kind(obstacle), obstacle.Velocity.x > 0 ? "left" : "right"));
            s.Spawn.OnExtraStonesCreated += () => Say("extra stones come");
            s.Gameplay.OnCorrectStackUp += () => Say("stacked up");
            s.Gameplay.OnPerfectStackUp += () => Say("perfect stack-up");
            s.Gameplay.OnExtraStackUp += () => Say("bonus round");
            s.Gameplay.OnWrongStackUp += () => Say("wrong stack-up");
            s.Gameplay.OnObstacleHit += () => Say("hit by a stone");
            s.Gameplay.OnSpikyStoneHit += () => Say("hit by a spiky stone");
            s.Gameplay.OnBallHit += () => Say("hit by a ball");
            s.Gameplay.OnFragileCrash += () => Say("the fragile stone crashed");
            s.Gameplay.OnCurrencyCollected += () => Say("coin collected, soft currency " + HCommon.Shop.SoftCurrency);
            s.Score.OnScoreUpdated += () => Say("score " + s.Score.Score);
            s.Score.OnMultiplierUpdated += () => Say("multiplier x" + s.Score.Multiplier);
            s.Score.OnHighScoreReached += () => Say("high score reached");
            s.Jump.OnStateChanged += state => Say("jump: " + state);
            s.Player.OnStateChanged += state => Say("player: " + state);
            foreach (var launcher in s.Launchers)
            {
                launcher.OnFireworkLaunched += () => Say("firework");
            }
        }

        private void Listen()
        {
            var s = Scene;
            // Each sound source is polled by its object name, then the music under a fixed label.
            foreach (var source in s.Sounds)
            {
                Heard(source, source.name);
            }
            Heard(s.GameMusic, "game music");

            for (int i = 0; i < s.PerfectStars.GetSize(); i++)
            {
                var star = s.PerfectStars.Get(i);
                var animator = star.GetComponent<Animator>();
                // A new animator gets 0, so its first trigger is reported.
                stars.TryGetValue(animator, out var shown);
                // Several triggers between two polls give one line, and the count jumps to the
                // current total.
                if (animator.Triggers.Count > shown)
                {
                    stars[animator] = animator.Triggers.Count;
                    // The star's first TextMesh among its children gives the text that is written.
                    Say("star " + star.GetComponentsInChildren<TextMesh>()[0].text);
                }
            }
        }

        private void Heard(AudioSource source, string name)
        {
            plays.TryGetValue(source, out var count);
            // Several plays within one frame likewise make one line.
            if (source.PlayCount > count)
            {
                plays[source] = source.PlayCount;
                Say("sound: " + name);
            }
        }

        /// <summary>
        /// The kind is the spawner whose pool holds the copy.
        /// </summary>
        public static string Kind(Obstacle obstacle)
        {
            var pool = obstacle.transform.parent.name;
            // The part of the pool's name before "Pool": "BallsPool" gives "Balls". A name without
            // "Pool" makes IndexOf return -1, and then Substring throws.
            return pool.Substring(0, pool.IndexOf("Pool", StringComparison.Ordinal));
        }
    }
}

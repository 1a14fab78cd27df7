/*
 * Tests that play the scene through the Play helpers and check one game rule each. Each test
 * builds a session from the shipped config with a few changes, drives it with named inputs ("tap",
 * "press", "release", "pause", "resume", "continue", "restart") and timed waits, then asserts on
 * score, jump states, time scale, tutorial phase, sky colour or the save. Sessions share
 * engine-wide state (the persistent data folder, Time.timeScale, static events), which is why the
 * assembly turns test parallelization off. After each test, Dispose fails it if any script logged
 * an error.
 */
using System.Collections.Generic;
using H.Common;
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Gameconfig;
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Controllers.Misc;
using H.Games.StackEyes.Gameplay.Game;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Stack.Spawners;
using StackEyes.Example;
using UnityEngine;
using Xunit;

namespace StackEyes.Tests
{
    /// <summary>
    /// The rules that play rests on, each where it can break.
    /// </summary>
    public class RuleTests : System.IDisposable
    {
        /// <summary>
        /// xUnit calls this after every Fact. Each Start clears Errors, so a test that starts a
        /// second session only checks the errors logged since that second start.
        /// </summary>
        public void Dispose()
        {
            Assert.Equal("", Play.Errors.ToString());
        }

        [Fact]
        public void StackUpMargins()
        {
            // A dead previous stone is not checked; a stone beyond its half width plus margin from
            // the centre is wrong.
            var session = Play.Started(c =>
            {
                // Only plain stones come, and with easy stack-up off the margin check below runs
                // at full strictness.
                Play.StonesOnly(c);
                c.DisableEasyStackUp = true;
            });
            var wrong = 0;
            // Counts wrong stack-ups through the gameplay event, so the assert can require exactly
            // one.
            session.Scene.Gameplay.OnWrongStackUp += () => wrong++;
            // Stone 0 is the start stone that Started already stacked; killing it leaves a dead
            // previous stone for the next landing.
            session.Scene.Stack.GetStone(0).Die();
            // Same lead as the default in Stack, so the timing matches a normal stack-up.
            session.TapAt(session.Coming, 0.9f);
            Assert.True(session.Until(() => session.Scene.Player.Dead));
            Assert.Equal(1, wrong);
            // The stone that is coming after the death sits more than 1 unit from the centre line.
            Assert.True(Mathf.Abs(session.Coming.transform.position.x) > 1);

            // A centred stone is right whatever lies below a dead previous stone.
            session = Play.Started(Play.StonesOnly);
            var previous = session.Scene.Stack.GetStone(0);
            // Shifts the dead stone 1.3 units off centre; the next centred landing must still
            // score, since Stack asserts a rise in score.
            previous.transform.position += Vector3.right * 1.3f;
            previous.Die();
            session.Stack();
            Assert.False(session.Scene.Player.Dead);
        }

        [Fact]
        public void MultiplierAndHighScore()
        {
            // A maximum of 1 never grows the multiplier, so a perfect landing scores one.
            var session = Play.Start(c =>
            {
                Play.StonesOnly(c);
                c.DisableEasyStackUp = true;
                c.MaxPerfectMultiplier = 1;
            });
            var scene = session.Scene;
            var highScores = 0;
            scene.Score.OnHighScoreReached += () => highScores++;
            session.Run("play");
            Assert.True(session.Until(() => scene.Score.Score > 0));
            // A 1.1 s lead gives a perfect landing, as the next assert shows.
            var stone = session.Stack(1.1f);

            Assert.True(stone.ShouldStackUpPerfectly);
            Assert.Equal(1, scene.Score.Multiplier);
            // Score 2 is the start stone plus this stone, each worth one because a maximum of 1
            // holds the multiplier at 1.
            Assert.Equal(2, scene.Score.Score);
            Assert.False(scene.Score.MaxMultiplierReached);

            // Without a saved best there is no high score.
            session.Stack(1.1f);
            // Start wiped the persistent data, so there is no saved best to beat.
            Assert.Equal(0, highScores);

            // A landing well short of the centre is plain, and clears the streak.
            session = Play.Started(c =>
            {
                Play.StonesOnly(c);
                c.DisableEasyStackUp = true;
                c.MaxPerfectMultiplier = 5;
            });
            // With a maximum of 5, the start stone from Started has already raised the multiplier
            // to 2.
            Assert.Equal(2, session.Scene.Score.Multiplier);
            var score = session.Scene.Score.Score;
            // A 1.0 s lead lands short of the perfect spot: the stone adds 1 and the multiplier
            // drops back to 1.
            session.Stack(1.0f);
            Assert.Equal(1, session.Scene.Score.Multiplier);
            Assert.Equal(score + 1, session.Scene.Score.Score);
        }

        [Fact]
        public void JumpStates()
        {
            var session = Play.Started(Play.StonesOnly);
            var scene = session.Scene;
            var states = new List<JumpController.StateEnum>();
            scene.Jump.OnStateChanged += states.Add;

            // The hold is sampled after 0.4 s and again after 1.0 s in all; the jump multiplier is
            // 1.2 and then 0.6, checked to three decimals.
            session.Run("press");
            session.Wait(0.4f);
            Assert.Equal(1.2f, scene.Jump.Multiplier, 3);
            session.Wait(0.6f);
            Assert.Equal(0.6f, scene.Jump.Multiplier, 3);
            session.Run("release");
            session.Wait(0.05f);
            // A tap 0.05 s after the release; the recorded states run from Jumping through the
            // three falls to Standing.
            session.Run("tap");
            Assert.True(session.Until(() => scene.Jump.State == JumpController.StateEnum.Standing));

            Assert.Equal(new[]
            {
                JumpController.StateEnum.Jumping, JumpController.StateEnum.SoftFlying,
                JumpController.StateEnum.SoftFalling, JumpController.StateEnum.SimpleFalling,
                JumpController.StateEnum.StrongFalling, JumpController.StateEnum.Standing
            }, states.ToArray());

            // A dead player ignores presses.
            session.Die();
            // Clears the list so that any state the tap caused would show.
            states.Clear();
            session.Run("tap");
            Assert.Empty(states);
        }

        [Fact]
        public void ValueControllerRampsThenStays()
        {
            // A linear ramp from 2 to 4 over 10: at 5 it gives 2 + (4 − 2) · 5 / 10 = 3, and at 10
            // it gives 4.
            var value = new ValueController { FromValue = 2, ToValue = 4, Duration = 10 };
            Assert.Equal(3, value.GetValue(5));
            Assert.Equal(4, value.GetValue(10));
        }

        [Fact]
        public void GroupSpawnerProbabilityAndInterval()
        {
            // Doubles the slow-stone multiplier before the spawners read the config.
            var session = Play.Start(c => c.SlowStones.ProbabilityMultiplier = 2);
            var slow = GameObject.Find("SlowStones").GetComponent<GroupSpawner>();
            var balls = GameObject.Find("Balls").GetComponent<GroupSpawner>();

            // At index 20, slow stones come with probability 0.5 and balls with 0.3.
            Assert.Equal(0.5f, slow.GetSpawnProbability(20), 3);
            Assert.Equal(0.3f, balls.GetSpawnProbability(20), 3);

            // From index 1 on, the value at index 0 stays.
            slow.ModifySpawnProbability(10, new FloatRange { Min = 0, Max = 0.8f }, 1);
            // After the change, index 0 gives 0.3 and index 40 gives 0.8.
            Assert.Equal(0.3f, slow.GetSpawnProbability(0), 3);
            Assert.Equal(0.8f, slow.GetSpawnProbability(40), 3);

            // A spawn at index 20 sets the next index, 21, to zero; index 22 gives the ramped 0.8
            // again.
            slow.Spawn(-6, 6, 0, 20, false);
            Assert.Equal(0, slow.GetSpawnProbability(21));
            Assert.Equal(0.8f, slow.GetSpawnProbability(22), 3);
        }

        [Fact]
        public void SkyColorBands()
        {
            var session = Play.Start();
            var camera = session.Scene.Camera;
            // The follower is off, so the camera stays at the height the test gives it.
            session.Scene.Follower.enabled = false;
            var sky = new[] { new Color(0.55f, 0.8f, 0.95f), new Color(0.15f, 0.3f, 0.6f) };
            var space = new[] { new Color(0.05f, 0.05f, 0.2f), new Color(0.1f, 0.02f, 0.15f) };

            // The first band is flat, the first space band comes from the last sky band, and the
            // space bands go round.
            var heights = new[] { 1f, 23f, 43f };
            // Worked values: at 23 the colour is halfway from sky[1] to space[0], r = (0.15 +
            // 0.05) / 2 = 0.1 and b = (0.6 + 0.2) / 2 = 0.4; at 43 it is halfway from space[1] to
            // space[0], r = 0.075 and b = 0.175.
            var expected = new[] { sky[0], Color.Lerp(sky[1], space[0], 0.5f), Color.Lerp(space[1], space[0], 0.5f) };
            for (int i = 0; i < heights.Length; i++)
            {
                camera.transform.position = new Vector3(0, heights[i], -10);
                // One frame so the background is worked out for the new height; only r and b are
                // compared, to three decimals.
                session.Wait(Host.FrameTime);
                Assert.Equal(expected[i].r, camera.backgroundColor.r, 3);
                Assert.Equal(expected[i].b, camera.backgroundColor.b, 3);
            }
        }

        [Fact]
        public void EndWindowStartsAgainOnEachDeath()
        {
            var session = Play.Started(Play.StonesOnly);
            var lost = 0;
            // A static event, so the count holds only gameplay losses raised after this line.
            HCommon.Game.OnGameplayLost += () => lost++;
            session.Die();
            session.Wait(2.5f);
            session.Run("tap");
            // After the first end window is left with a tap and "continue", the second death
            // starts a new window.
            session.Run("continue");
            session.Die();

            // A tap right after the second death, and 2.9 s more of waiting, still leave only the
            // first loss.
            session.Run("tap");
            Assert.Equal(1, lost);

            session.Wait(2.9f);
            Assert.Equal(1, lost);
        }

        [Fact]
        public void PauseKeepsTheSlowedTime()
        {
            var session = Play.Start();
            // Pausing before play changes neither the time scale nor the pause window.
            session.Run("pause");
            Assert.Equal(1, Time.timeScale);
            Assert.False(Object.FindObjectOfType<H.Framework.Windows.WindowPrefabs>().PauseOpen);

            session = Play.Started(c => Play.ObstaclesOnly(c, c.SpikyStones));
            var spike = session.Coming;
            Assert.True(session.Until(() => Play.TimeToCenter(spike) <= 0.6f));
            // Pressing at 0.6 s from the centre slows time, so the scale has dropped below 1 after
            // 0.1 s.
            session.Run("press");
            session.Wait(0.1f);
            var slowed = Time.timeScale;
            Assert.True(slowed < 1);

            // Each ramp holds while paused and goes on after.
            session.Run("pause");
            session.Run("pause");
            session.Wait(0.5f);
            Assert.Equal(0, Time.timeScale);
            session.Run("resume");

            Assert.Equal(slowed, Time.timeScale);
            // The slow-down ramp goes on after resuming; Until compares with ==, so the scale has
            // to land on exactly 0.3.
            Assert.True(session.Until(() => Time.timeScale == 0.3f, 1));

            // Releases only in tutorial phase 3; after a pause in that state, resuming ramps the
            // scale back to exactly 1.
            Assert.True(session.Until(() => session.Scene.Tutorial.GetComponent<Animator>().GetInteger("phase") == 3, 1));
            session.Run("release");
            session.Wait(0.1f);
            session.Run("pause");
            session.Wait(0.5f);
            Assert.Equal(0, Time.timeScale);
            session.Run("resume");
            Assert.True(session.Until(() => Time.timeScale == 1, 1));

            // A second slow-down while slowed still speeds up to the normal scale.
            var time = Object.FindObjectOfType<TimeController>();
            // A second SlowDown during the first, then SpeedUp, still has to reach exactly 1
            // within a second.
            time.SlowDown();
            session.Wait(0.5f);
            time.SlowDown();
            time.SpeedUp();
            Assert.True(session.Until(() => Time.timeScale == 1, 1));
        }

        [Fact]
        public void TutorialPhaseOrder()
        {
            // With no group named, spiky stones and balls are off, which leaves fragile stones as
            // the only obstacles.
            var session = Play.Started(c => Play.ObstaclesOnly(c, null));
            var phase = session.Scene.Tutorial.GetComponent<Animator>();

            // Fragile stones are no spikes: the soft-fall phase keeps waiting.
            session.Stack(0.6f);
            Assert.Equal(1, phase.GetInteger("phase"));

            session = Play.Started(c => Play.ObstaclesOnly(c, c.SpikyStones));
            var scene = session.Scene;
            phase = scene.Tutorial.GetComponent<Animator>();
            // Starts from the phase shown now; each jump state change, obstacle spawn and stone
            // spawn records the phase.
            var seen = new List<int> { phase.GetInteger("phase") };
            scene.Jump.OnStateChanged += state => Seen(seen, phase);
            scene.Spawn.OnObstacleCreated += obstacle => Seen(seen, phase);
            scene.Spawn.OnStoneCreated += stone => Seen(seen, phase);
            session.TapAt(session.Coming, 0.6f);

            // The next spawn ends the soft-fall phase, the next jump state skips the strong fall.
            Assert.True(session.Until(() => phase.GetInteger("phase") == 3));
            session.Stack();

            // A fragile stone arms the forbidden strong fall, which any fall ends.
            GameObject.Find("SpikyStones").GetComponent<GroupSpawner>().ModifySpawnProbability(0, new FloatRange { Min = 0, Max = 1 }, 0);
            while (session.Coming.GetComponent<FragileStone>() == null)
            {
                session.Stack();
            }
            session.TapAt(session.Coming, 0.9f);
            Assert.True(session.Until(() => phase.GetInteger("phase") == 7));
            // Records the final phase, which no event may have caught; phase 4 never shows in the
            // list.
            Seen(seen, phase);
            Assert.Equal(new[] { 1, 2, 3, 5, 6, 7 }, seen);
        }

        /// <summary>
        /// Adds the current phase only when it differs from the last entry, so the events called
        /// between phase changes add nothing.
        /// </summary>
        private static void Seen(List<int> seen, Animator phase)
        {
            if (phase.GetInteger("phase") != seen[seen.Count - 1])
            {
                seen.Add(phase.GetInteger("phase"));
            }
        }

        [Fact]
        public void SaveKeepsTheBestScore()
        {
            // One stack after the start stone gives 2, and the death ends that run.
            var session = Play.Started(Play.StonesOnly);
            session.Stack();
            session.Die();
            session.Wait(1);
            session.Run("tap");

            // The restarted run stops at 1, below the best, so the saved best and HighScore both
            // stay at 2.
            session.Run("restart");
            session.Run("play");
            Assert.True(session.Until(() => session.Scene.Score.Score == 1));
            session.Die();
            Assert.Equal(2, BriroVik.Save.GetGameSave<StackEyesSaveData>().GetBestScore());
            Assert.Equal(2, session.Scene.Score.HighScore);
        }
    }
}

using System;
using System.IO;
using H.Games.StackEyes.Gameconfig;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using StackEyes.Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StackEyes.Tests
{
    /// <summary>
    /// Plays the start's scene as a player would: the shipped config (changed where a test says),
    /// presses timed to the coming stone, and waits for what the player would see.
    /// </summary>
    public static class Play
    {
        /// <summary>
        /// What the scripts threw while the loop ran; the engine writes it to the error output.
        /// </summary>
        public static readonly StringWriter Errors = new StringWriter();

        /// <summary>
        /// A new start of the program; the save of an earlier test is gone unless kept.
        /// </summary>
        public static Session Start(Action<StackEyesCustomConfig> change = null, bool keepSave = false)
        {
            if (!keepSave && Directory.Exists(Application.persistentDataPath))
            {
                Directory.Delete(Application.persistentDataPath, true);
            }
            Errors.GetStringBuilder().Clear();
            Console.SetError(Errors);
            var config = Session.LoadConfig(Path.Combine(AppContext.BaseDirectory, "Gameconfig", "StackEyesCustomConfig.json"));
            change?.Invoke(config);
            return new Session(config, TextWriter.Null);
        }

        /// <summary>
        /// Steps frame by frame until the condition holds; false when the time runs out.
        /// </summary>
        public static bool Until(this Session session, Func<bool> condition, float seconds = 10)
        {
            for (float t = 0; t < seconds; t += Host.FrameTime)
            {
                if (condition())
                {
                    return true;
                }
                session.Wait(Host.FrameTime);
            }
            return condition();
        }

        /// <summary>
        /// Seconds until the obstacle reaches the tower's centre line.
        /// </summary>
        public static float TimeToCenter(Obstacle obstacle)
        {
            return -obstacle.transform.position.x / obstacle.Velocity.x;
        }

        /// <summary>
        /// Taps when the obstacle is lead seconds from the centre.
        /// </summary>
        public static void TapAt(this Session session, Obstacle obstacle, float lead)
        {
            Assert.True(session.Until(() => TimeToCenter(obstacle) <= lead));
            session.Run("tap");
        }

        /// <summary>
        /// Only plain stones come.
        /// </summary>
        public static void StonesOnly(StackEyesCustomConfig config)
        {
            config.Obstacles.Disabled = true;
            config.SlowStones.Disabled = true;
        }

        /// <summary>
        /// Only the one group of obstacles comes (fragile stones for none), every other time.
        /// </summary>
        public static void ObstaclesOnly(StackEyesCustomConfig config, GroupSpawnerData group)
        {
            config.SlowStones.Disabled = true;
            config.Obstacles.ProbabilityMultiplier = 10;
            config.SpikyStones.Disabled = group != config.SpikyStones;
            config.Balls.Disabled = group != config.Balls;
            if (group != null)
            {
                group.ProbabilityMultiplier = 10;
            }
        }

        /// <summary>
        /// Jumps for the coming stone and waits until it is stacked.
        /// </summary>
        public static Stone Stack(this Session session, float lead = 0.9f)
        {
            var stone = (Stone)session.Coming;
            var score = session.Scene.Score.Score;
            Assert.True(session.Until(() => session.Scene.Jump.State == H.Games.StackEyes.Gameplay.Game.Player.JumpController.StateEnum.Standing));
            session.TapAt(stone, lead);
            Assert.True(session.Until(() => session.Scene.Score.Score > score));
            return stone;
        }

        /// <summary>
        /// Lets the coming obstacle hit the player.
        /// </summary>
        public static void Die(this Session session)
        {
            Assert.True(session.Until(() => session.Scene.Player.Dead));
        }

        /// <summary>
        /// Plays and stacks the start stone.
        /// </summary>
        public static Session Started(Action<StackEyesCustomConfig> change = null)
        {
            var session = Start(change);
            session.Run("play");
            Assert.True(session.Until(() => session.Scene.Score.Score > 0));
            return session;
        }
    }
}

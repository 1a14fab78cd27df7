using H.Common;
using H.Framework.Windows;
using H.Games.StackEyes.Gameplay.Game.Player;
using UnityEngine;
using Xunit;

namespace StackEyes.Tests
{
    /// <summary>
    /// One test for each job a player can do, on the start's scene.
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartARun()
        {
            var session = Play.Start();
            var scene = session.Scene;

            Assert.True(HCommon.Game.StartScreenShown);
            Assert.Equal("0", Object.FindObjectOfType<GameplayInterfaceController>().ScoreText.text);
            Assert.True(scene.GameMusic.isPlaying);
            Assert.Equal(-1, scene.Stack.CurrentIndex);

            session.Run("play");

            Assert.Equal(0, scene.Stack.CurrentIndex);
            Assert.Equal(JumpController.StateEnum.Jumping, scene.Jump.State);
            Assert.True(session.Until(() => scene.Score.Score == 1));
            Assert.True(scene.Stack.GetStone(0).StackedUp);
        }
    }
}

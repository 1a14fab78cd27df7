/*
 * Starts every configured fireworks launcher at the player when ScoreController reports that the
 * saved best score has been beaten.
 */
using UnityEngine;

using H.Games.StackEyes.Gameplay.Controllers;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;

using DG.Tweening;

namespace H.Games.StackEyes.Gameplay.Effects
{
    public class HighScoreFireworksController : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField] private Transform player;
        [SerializeField] private ScoreController scoreController;
        [SerializeField] private FireworksLauncher[] fireworksLaunchers;

        private void Start()
        { }

        private void OnEnable()
        {
            // Subscribed while enabled and removed in OnDisable, so a disabled controller launches
            // nothing.
            scoreController.OnHighScoreReached += ProcessHighScoreReached;
        }

        private void OnDisable()
        {
            if (scoreController != null)
            {
                scoreController.OnHighScoreReached -= ProcessHighScoreReached;
            }
        }

        private void ProcessHighScoreReached()
        {
            foreach (var launcher in fireworksLaunchers)
            {
                launcher.LaunchFireworks(player);
            }
        }
    }
}

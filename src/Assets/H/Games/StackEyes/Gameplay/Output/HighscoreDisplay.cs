/*
 * Moves this object to the height the stack would reach at the high score, tweening it there on
 * each score update. The target is the current stack height plus one stone height for each point
 * still missing. Once the score reaches the high score, the object is no longer moved.
 */
using DG.Tweening;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Controllers;
using H.Games.StackEyes.Gameplay.Game.Stack;
using UnityEngine;

namespace Assets.H.Games.StackEyes.Gameplay.Output
{
    public class HighscoreDisplay : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private float moveDuration;

        [Header("Dependencies")]
        [SerializeField] private GameObject stoneTemplate;
        [SerializeField] private ScoreController scoreController;
        [SerializeField] private StackHeightController stackHeightController;

        private float stoneHeight;
        /// <summary>
        /// Stays false until Start runs, so score updates that arrive after OnEnable but before
        /// Start are ignored.
        /// </summary>
        private bool updateHighScore;

        private void Start()
        {
            stoneHeight = stoneTemplate.transform.GetHeight();
            updateHighScore = true;

            UpdateHighscore(0f);
        }

        private void OnEnable()
        {
            scoreController.OnScoreUpdated += ProcessScoreUpdated;
        }

        private void OnDisable()
        {
            if (scoreController != null)
            {
                scoreController.OnScoreUpdated -= ProcessScoreUpdated;
            }
        }

        private void ProcessScoreUpdated()
        {
            UpdateHighscore(moveDuration);
        }

        private void UpdateHighscore(float duration)
        {
            if (updateHighScore && scoreController.HighScore > 0)
            {
                var diff = scoreController.HighScore - scoreController.Score;
                // Example: stack height 3, stone height 0.5, high score 10 and score 7 give y = 3
                // + 0.5 * 3 = 4.5.
                var y = stackHeightController.Height + stoneHeight * Mathf.Max(diff, 0);
                var position = new Vector3(transform.position.x, y, transform.position.z);
                transform.DOMove(position, duration);

                updateHighScore = diff > 0;
            }
        }
    }
}

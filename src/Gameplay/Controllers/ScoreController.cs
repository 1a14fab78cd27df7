/*
 * Tracks the running score, a capped multiplier and whether the saved best score has been beaten
 * in this run, pushing every new score to HCommon.GameplayInterface and raising events for
 * listeners. Start loads the best score from gameSaveController and the multiplier cap from the
 * game's custom config. Reset must run before scoring so the multiplier starts at 1 rather than 0.
 * Every score change goes through IncreaseScoreInternal, and TrySetBestScore hands the current
 * score back to the save controller.
 */
using UnityEngine;
using UnityEngine.Events;

using HCommon = H.Common.HCommon;

using H.Games.StackEyes.Sound;
using H.Games.StackEyes.Gameconfig;

namespace H.Games.StackEyes.Gameplay.Controllers
{
    public class ScoreController : MonoBehaviour,
                                   Common.IResettable
    {
        public UnityAction OnScoreUpdated;
        public UnityAction OnHighScoreReached;
        public UnityAction OnMultiplierUpdated;

        [Header("Settings")]
        [SerializeField] private int maxMultiplayer;
        [SerializeField] private int bonusMultiplayer;

        [Header("Dependencies")]
        [SerializeField] private GameSaveController gameSaveController;

        private long score;
        private long highScore;
        private bool highScoreReached;

        private int multiplier;
        private bool maxMultiplierReached;

        public long Score { get { return score; } }
        public long HighScore                                     { get { return highScore; } }

        public int Multiplier                                     { get { return multiplier; } }
        public bool MaxMultiplierReached                          { get { return maxMultiplierReached; } }

        private void Start()
        {
            highScore = gameSaveController.BestScore;

            StackEyesCustomConfig customConfig = (HCommon.Config.GetGameConfig().CustomConfig as StackEyesCustomConfig);
            // The config value replaces whatever cap was set in the Inspector.
            maxMultiplayer = customConfig.MaxPerfectMultiplier;
        }

        public void Reset()
        {
            multiplier = 1;
            maxMultiplierReached = false;
            score = 0;
        }

        public void IncreaseMultiplier()
        {
            // A cap of 1 or less keeps the multiplier fixed. With a cap of 3, two calls take it
            // from 1 to 2 to 3; the second call sets maxMultiplierReached, so later calls do
            // nothing until ClearMultiplier or Reset.
            if ((maxMultiplayer > 1) && (!maxMultiplierReached))
            {
                multiplier++;
                maxMultiplierReached = (multiplier >= maxMultiplayer);
                if (OnMultiplierUpdated != null)
                {
                    OnMultiplierUpdated();
                }
            }
        }

        public void ClearMultiplier()
        {
            multiplier = 1;
            maxMultiplierReached = false;
            if (OnMultiplierUpdated != null)
            {
                OnMultiplierUpdated();
            }
        }

        public void IncreaseScore()
        {
            IncreaseScoreInternal(1);
        }

        public void IncreaseScoreByMultiplier()
        {
            IncreaseScoreInternal(multiplier);
        }

        public void IncreaseScoreByBonusMultiplier()
        {
            IncreaseScoreInternal(bonusMultiplayer);
        }

        private void IncreaseScoreInternal(int dScore)
        {
            score += dScore;

            HCommon.GameplayInterface.UpdateScore(score);

            if (OnScoreUpdated != null)
            {
                OnScoreUpdated();
            }

            // highScoreReached latches after the first crossing, so the event fires once. With a
            // best of 10, the score going from 10 to 11 fires it; with a best of 0 it never fires.
            if ((!highScoreReached) &&
                (score > highScore) && (highScore > 0)) // Need to check high score > 0 to avoid awarding fireworks on start for low scored players
            {
                highScoreReached = true;
                if (OnHighScoreReached != null)
                {
                    OnHighScoreReached();
                }
            }
        }

        /// <summary>
        /// Passes the current score on; the highScore field here is not changed by this call.
        /// </summary>
        public void TrySetBestScore()
        {
            gameSaveController.TrySetBestScore(score);
        }
    }
}

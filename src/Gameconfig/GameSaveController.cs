/*
 * Gets the save object once in Awake and works on it from then on. TrySetBestScore stores only a
 * higher score, and each lost game, heard while enabled, adds one game played. Both changes are
 * written to the file at once.
 */
using H.Common;
using UnityEngine;

namespace H.Games.StackEyes.Gameconfig
{
    /// <summary>
    /// Keeps the best score and counts every lost game in the saved progress.
    /// </summary>
    public class GameSaveController : MonoBehaviour
    {
        private StackEyesSaveData save;

        public long BestScore { get { return save.GetBestScore(); } }

        private void Awake()
        {
            save = BriroVik.Save.GetGameSave<StackEyesSaveData>();
        }

        private void OnEnable()
        {
            HCommon.Game.OnGameplayLost += ProcessGameplayLost;
        }

        private void OnDisable()
        {
            HCommon.Game.OnGameplayLost -= ProcessGameplayLost;
        }

        public void TrySetBestScore(long score)
        {
            // An equal score is not stored and does not rewrite the file.
            if (score > save.GetBestScore())
            {
                save.SetBestScore(score);
                save.SaveLocally();
            }
        }

        private void ProcessGameplayLost()
        {
            save.AddGamePlayed();
            save.SaveLocally();
        }
    }
}

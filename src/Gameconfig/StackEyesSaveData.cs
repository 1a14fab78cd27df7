using System.IO;
using H.Common;
using UnityEngine;

namespace H.Games.StackEyes.Gameconfig
{
    /// <summary>
    /// The player's saved progress: games played and the best score.
    /// </summary>
    [System.Serializable]
    public class StackEyesSaveData : AbstractSaveData
    {
        [SerializeField] private long gamesPlayed;
        [SerializeField] private long bestScore;

        public override bool IsLocal { get { return isLocal; } }

        private static string SavePath
        {
            get { return Path.Combine(Application.persistentDataPath, "StackEyesSave.txt"); }
        }

        /// <summary>
        /// Reads back what was last saved locally; no file leaves the save empty.
        /// </summary>
        private void OnEnable()
        {
            if (File.Exists(SavePath))
            {
                string[] lines = File.ReadAllLines(SavePath);
                gamesPlayed = long.Parse(lines[0]);
                bestScore = long.Parse(lines[1]);
                isLocal = true;
            }
        }

        public long GetGamesPlayed()
        {
            return gamesPlayed;
        }

        public long GetBestScore()
        {
            return bestScore;
        }

        public void AddGamePlayed()
        {
            gamesPlayed++;
        }

        public void SetBestScore(long score)
        {
            bestScore = score;
        }

        /// <summary>
        /// Keeps the larger count and the better score of the two saves.
        /// </summary>
        public override void MergeSave(AbstractSaveData mergeWith)
        {
            var other = mergeWith as StackEyesSaveData;
            if (other != null)
            {
                gamesPlayed = System.Math.Max(gamesPlayed, other.gamesPlayed);
                bestScore = System.Math.Max(bestScore, other.bestScore);
            }
        }

        public override void SaveLocally()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(SavePath, string.Format("{0}\n{1}\n", gamesPlayed, bestScore));
            isLocal = true;
        }
    }
}

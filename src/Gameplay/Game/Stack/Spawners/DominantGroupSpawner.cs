/*
 * Chooses between optional group spawners and a main spawner for each spawn. One random draw is
 * compared with the running sum of the optional spawners' probabilities at this index, and the
 * first spawner whose sum reaches the draw spawns. The main spawner spawns otherwise, and always
 * when forceStandard is set.
 */
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using System;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Spawners
{
    // Spawns when no other spawners spawn.
    [Serializable]
    public class DominantGroupSpawner : GroupSpawner
    {
        [SerializeField]
        private Spawner mainSpawner;
        [SerializeField]
        private GroupSpawner[] optionalSpawners;

        protected override Obstacle SpawnInternal(float leftBound, float rightBound, float height, int index, bool forceStandard)
        {
            // Try spawn optional spawners.

            if (!forceStandard)
            {
                // Example: optional spawners at 0.1 and 0.2 take draws up to 0.1 and up to 0.3,
                // and a draw of 0.5 goes to the main spawner. If the sum reaches 1, the main
                // spawner runs only on forced spawns.
                var probability = UnityEngine.Random.value;
                float probabilityTotal = 0;

                foreach (var optionalSpawner in optionalSpawners)
                {
                    probabilityTotal += optionalSpawner.GetSpawnProbability(index);

                    if (probability <= probabilityTotal)
                    {
                        // Optional spawners are always called with forceStandard false.
                        return optionalSpawner.Spawn(leftBound, rightBound, height, index, false);
                    }
                }
            }

            // Spawn main spawner.

            return mainSpawner.Spawn(leftBound, rightBound, height, index, forceStandard);
        }
    }
}

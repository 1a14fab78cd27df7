/*
 * At Start, applies the game's custom config to the scene's spawners, spawn bounds and zoom. The
 * DefaultStones data adjusts speed and shifts indices starting from index 1. Its FirstHardIndex
 * also moves the spawn bound and zoom indices. Each obstacle group then gets its probability,
 * interval, speed and index changes starting from index 0.
 */
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Gameconfig;
using H.Games.StackEyes.Gameplay.Game.Stack.Spawners;
using UnityEngine;
using H.Common;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    public class SpawnerCustomConfig : MonoBehaviour
    {
        [SerializeField]
        private Spawner defaultStonesSpawner;
        [SerializeField]
        private Spawner continueSpawner;
        [SerializeField]
        private ExtraSpawner extraSpawner;

        [SerializeField]
        private GroupSpawner obstaclesSpawner;
        [SerializeField]
        private GroupSpawner slowStonesSpawner;
        [SerializeField]
        private GroupSpawner spikyStonesSpawner;
        [SerializeField]
        private GroupSpawner ballSpawner;

        [SerializeField]
        private SpawnController spawnController;

        [SerializeField]
        private Zoomer zoomer;

        void Start()
        {
            var config = HCommon.Config.GetGameConfig().CustomConfig as StackEyesCustomConfig;

            // The default, continue and extra spawners all read the same DefaultStones data.
            ModifySpawner(defaultStonesSpawner, config.DefaultStones, 1);
            ModifyContinueSpawner(continueSpawner, config.DefaultStones, 1);
            ModifyExtraSpawner(extraSpawner, config.DefaultStones, 1);
            spawnController.MoveSpawnBoundsIndicies(config.DefaultStones.FirstHardIndex);
            zoomer.MoveZoomIndex(config.DefaultStones.FirstHardIndex);

            ModifyGroupSpawner(obstaclesSpawner, config.Obstacles, 0);
            ModifyGroupSpawner(slowStonesSpawner, config.SlowStones, 0);
            ModifyGroupSpawner(spikyStonesSpawner, config.SpikyStones, 0);
            ModifyGroupSpawner(ballSpawner, config.Balls, 0);
        }

        private void ModifyGroupSpawner(GroupSpawner spawner, GroupSpawnerData data, int fromIndex)
        {
            // A disabled group gets a probability multiplier of 0 and keeps its interval. Its
            // speed and indices are still modified below.
            if (data.Disabled)
            {
                spawner.ModifySpawnProbability(0, GetAllowedProbability(), 0);
            }
            else
            {
                spawner.ModifySpawnProbability(data.ProbabilityMultiplier, GetAllowedProbability(), 0);
                spawner.ModifySpawnInterval(data.IntervalMultiplier, GetAllowedInterval(), 0);
            }

            ModifySpawner(spawner, data, fromIndex);
        }

        /// <summary>
        /// Scales speed by the multiplier within SpeedRange and shifts indices, both starting from
        /// fromIndex.
        /// </summary>
        private void ModifySpawner(Spawner spawner, SpawnerData data, int fromIndex)
        {
            spawner.ModifySpeed(data.SpeedMultiplier, data.SpeedRange, fromIndex);
            spawner.MoveAllIndicies(fromIndex, data.FirstHardIndex);
        }

        private void ModifyContinueSpawner(Spawner spawner, SpawnerData data, int fromIndex)
        {
            // Passes FirstHardIndex first and fromIndex second, the opposite order to
            // ModifySpawner, and leaves speed unchanged.
            spawner.MoveAllIndicies(data.FirstHardIndex, fromIndex);
        }

        private void ModifyExtraSpawner(ExtraSpawner spawner, SpawnerData data, int fromIndex)
        {
            spawner.MoveAllIndicies(data.FirstHardIndex, fromIndex);
        }

        /// <summary>
        /// The 0 to 1 range passed with every probability change.
        /// </summary>
        private FloatRange GetAllowedProbability()
        {
            return new FloatRange
            {
                Min = 0,
                Max = 1f
            };
        }

        /// <summary>
        /// The 0 to 10 range passed with every interval change.
        /// </summary>
        private FloatRange GetAllowedInterval()
        {
            return new FloatRange
            {
                Min = 0,
                Max = 10f
            };
        }
    }
}

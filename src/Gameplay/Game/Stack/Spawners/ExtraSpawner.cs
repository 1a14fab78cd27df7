/*
 * Alternates spawns between a left config and a right config, splitting the spawn area at x = 0.
 */
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Spawners
{
    public class ExtraSpawner : Spawner
    {
        [SerializeField]
        private SpawnerConfig leftSpawnerConfig;
        [SerializeField]
        private SpawnerConfig rightSpawnerConfig;

        /// <summary>
        /// Counts spawns since Reset. It is separate from Spawn's index parameter, which is passed
        /// on unchanged.
        /// </summary>
        private int index;

        public override void Reset()
        {
            leftSpawnerConfig.Clear();
            rightSpawnerConfig.Clear();

            index = -1;
        }

        public override Obstacle Spawn(float leftBound, float rightBound, float stackHeight, int index, bool forceStandard)
        {
            this.index++;

            // After Reset the first count is 0, which is even, so spawns go left, then right, and
            // so on.
            if (this.index % 2 == 0)
            {
                return leftSpawnerConfig.Spawn(leftBound, 0, stackHeight, index, forceStandard);
            }

            return rightSpawnerConfig.Spawn(0, rightBound, stackHeight, index, forceStandard);
        }
    }
}

using H.Games.StackEyes.Common;
using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Spawners
{
    /// <summary>
    /// Spawns from one of its configs, picked at random, e.g. one for each side.
    /// </summary>
    public class Spawner : MonoBehaviour, IResettable
    {
        [Header("Configs")]
        [SerializeField] private SpawnerConfig[] spawnerConfigs;

        public virtual void Reset()
        {
            foreach (var config in spawnerConfigs)
            {
                config.Clear();
            }
        }

        public virtual Obstacle Spawn(float leftBound, float rightBound, float stackHeight, int index, bool forceStandard)
        {
            var config = spawnerConfigs[Random.Range(0, spawnerConfigs.Length)];

            return config.Spawn(leftBound, rightBound, stackHeight, index, forceStandard);
        }

        public void ModifySpeed(float multiplier, FloatRange allowed, int fromIndex)
        {
            foreach (var config in spawnerConfigs)
            {
                Modify(config.SpeedController, multiplier, allowed, fromIndex);
            }
        }

        /// <summary>
        /// Moves the stack index where the speeds stop changing by toIndex - fromIndex.
        /// </summary>
        public void MoveAllIndicies(int fromIndex, int toIndex)
        {
            foreach (var config in spawnerConfigs)
            {
                config.SpeedController.Duration += toIndex - fromIndex;
            }
        }

        /// <summary>
        /// Multiplies both ends of the value within the allowed range; from an index above 0 on, the
        /// value at index 0 is kept.
        /// </summary>
        protected static void Modify(ValueController value, float multiplier, FloatRange allowed, int fromIndex)
        {
            if (fromIndex <= 0)
            {
                value.FromValue = Mathf.Clamp(value.FromValue * multiplier, allowed.Min, allowed.Max);
            }

            value.ToValue = Mathf.Clamp(value.ToValue * multiplier, allowed.Min, allowed.Max);
        }
    }
}

/*
 * Makes a spawner pickable only at spaced stack indices. The group reads GetSpawnProbability,
 * which is 0 while the last spawn is still within the interval. Spawn records the index and then
 * defers to SpawnInternal, so subclasses override that method and keep the bookkeeping. Both
 * values can be scaled within a range through the base class's Modify.
 */
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Spawners
{
    /// <summary>
    /// A spawner that a group picks by chance; after it spawned it is not picked again within its
    /// interval of stack indices.
    /// </summary>
    public class GroupSpawner : Spawner
    {
        [Header("Group")]
        [SerializeField] private ValueController spawnProbability;
        [SerializeField] private ValueController spawnInterval;

        private int lastSpawnIndex;

        public override void Reset()
        {
            base.Reset();

            // Half of int.MinValue lets index - lastSpawnIndex stay within int. With index 0 the
            // difference is about 1.07 billion, larger than any interval, so the first pick is
            // allowed.
            lastSpawnIndex = int.MinValue / 2;
        }

        public float GetSpawnProbability(int index)
        {
            // For example, with an interval of 3 and a last spawn at 5, index 7 gives 2 < 3 and
            // returns 0, while index 8 gives 3 and returns the probability.
            if (index - lastSpawnIndex < spawnInterval.GetValue(index))
            {
                return 0;
            }

            return spawnProbability.GetValue(index);
        }

        public void ModifySpawnProbability(float multiplier, FloatRange allowed, int fromIndex)
        {
            Modify(spawnProbability, multiplier, allowed, fromIndex);
        }

        public void ModifySpawnInterval(float multiplier, FloatRange allowed, int fromIndex)
        {
            Modify(spawnInterval, multiplier, allowed, fromIndex);
        }

        public override Obstacle Spawn(float leftBound, float rightBound, float stackHeight, int index, bool forceStandard)
        {
            // This is recorded before spawning, so the interval counts from this index whatever
            // the subclass does.
            lastSpawnIndex = index;

            return SpawnInternal(leftBound, rightBound, stackHeight, index, forceStandard);
        }

        protected virtual Obstacle SpawnInternal(float leftBound, float rightBound, float stackHeight, int index, bool forceStandard)
        {
            return base.Spawn(leftBound, rightBound, stackHeight, index, forceStandard);
        }
    }
}

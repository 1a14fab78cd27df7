/*
 * Picks one of its scalers at random, weighted by each entry's probability, and applies that
 * scaler to the item.
 */
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Scalers
{
    public class CompoundScaler : ItemScaler
    {
        [SerializeField]
        private ScalerEntry[] scalers;

        public override void Scale(Component item)
        {
            // The weights do not need to sum to 1. Example: weights 1 and 3 give a total of 4. A
            // draw of 2.5 is not under the first running sum of 1 but is under 4, so the second
            // scaler runs. An entry with weight 0 is never picked.
            var rnd = Random.value * GetTotalProbability();
            var probability = 0f;

            foreach (var entry in scalers)
            {
                probability += entry.probability;

                if (rnd < probability)
                {
                    entry.scaler.Scale(item);
                    break;
                }
            }
        }

        private float GetTotalProbability()
        {
            var result = 0f;

            foreach (var entry in scalers)
            {
                result += entry.probability;
            }

            return result;
        }
    }
}

/*
 * Pairs a scaler with its relative weight for CompoundScaler's random choice.
 */
using System;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Scalers
{
    [Serializable]
    public class ScalerEntry
    {
        public float probability;
        public ItemScaler scaler;
    }
}

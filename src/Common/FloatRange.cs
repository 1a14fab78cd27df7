using UnityEngine;

namespace H.Games.StackEyes.Common
{
    /// <summary>
    /// A range of floats, both ends included.
    /// </summary>
    [System.Serializable]
    public class FloatRange
    {
        public float Min;
        public float Max;

        public float GetRandom()
        {
            return Random.Range(Min, Max);
        }
    }
}

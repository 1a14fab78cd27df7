using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Common.Math
{
    /// <summary>
    /// A random value between two bounds that both move with the stack index.
    /// </summary>
    [System.Serializable]
    public class RangeController
    {
        public ValueController Min;
        public ValueController Max;

        public void Init()
        {
            Min.Init();
            Max.Init();
        }

        public float GetValue(int index)
        {
            return Random.Range(Min.GetValue(index), Max.GetValue(index));
        }
    }
}

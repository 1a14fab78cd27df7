using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Common.Math
{
    /// <summary>
    /// A value that moves linearly from FromValue at stack index 0 to ToValue at index Duration and
    /// stays there. It is read from the fields at every call, so changes to them count at once.
    /// </summary>
    [System.Serializable]
    public class ValueController
    {
        public float FromValue;
        public float ToValue;
        public float Duration;

        /// <summary>
        /// Takes the values of the config when one is given; without one the values set on this
        /// object stand.
        /// </summary>
        public void Init(ValueController config = null)
        {
            if (config != null)
            {
                FromValue = config.FromValue;
                ToValue = config.ToValue;
                Duration = config.Duration;
            }
        }

        /// <summary>
        /// Indices below 0 give FromValue; a Duration of 0 gives ToValue from index 0 on.
        /// </summary>
        public float GetValue(int index)
        {
            if (index >= Duration)
            {
                return ToValue;
            }

            return Mathf.Lerp(FromValue, ToValue, index / Duration);
        }
    }
}

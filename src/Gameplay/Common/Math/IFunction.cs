using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Common.Math
{
    /// <summary>
    /// A function of one variable defined by points it passes through.
    /// </summary>
    public interface IFunction
    {
        void Init(Vector2[] points);

        float F(float x);
    }
}

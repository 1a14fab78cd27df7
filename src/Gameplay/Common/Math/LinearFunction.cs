using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Common.Math
{
    /// <summary>
    /// Straight lines between consecutive points, sorted by x; outside them the end lines go on.
    /// </summary>
    public class LinearFunction : IFunction
    {
        private Vector2[] points;

        public void Init(Vector2[] points)
        {
            this.points = points;
        }

        public float F(float x)
        {
            int i = 1;
            while (i < points.Length - 1 && x > points[i].x)
            {
                i++;
            }

            Vector2 a = points[i - 1];
            Vector2 b = points[i];

            return a.y + (x - a.x) * (b.y - a.y) / (b.x - a.x);
        }
    }
}

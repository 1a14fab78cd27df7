/*
 * Vector3 is a struct, so each method changes its own copy and returns it. The caller's vector
 * stays the same unless they assign the result, as in p = p.SetY(0).
 */
using UnityEngine;

namespace H.Games.StackEyes.Extensions
{
    /// <summary>
    /// Copies of a vector with some coordinates changed.
    /// </summary>
    public static class VectorExtensions
    {
        public static Vector3 SetX(this Vector3 vector, float x)
        {
            vector.x = x;
            return vector;
        }

        public static Vector3 SetY(this Vector3 vector, float y)
        {
            vector.y = y;
            return vector;
        }

        public static Vector3 SetXY(this Vector3 vector, float x, float y)
        {
            vector.x = x;
            vector.y = y;
            return vector;
        }
    }
}

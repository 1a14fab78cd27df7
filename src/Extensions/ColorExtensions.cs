using UnityEngine;

namespace H.Games.StackEyes.Extensions
{
    /// <summary>
    /// Copies of a colour with one channel changed.
    /// </summary>
    public static class ColorExtensions
    {
        public static Color SetAlpha(this Color color, float alpha)
        {
            color.a = alpha;
            return color;
        }
    }
}

/*
 * Returns the CircleCollider2D's radius times the local Y scale times two, which is the scaled
 * diameter, or 0 when no circle collider is present.
 */
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Common.Utils
{
    public class CircleColliderUtils
    {
        public static float GetYRadius(Component component)
        {
            CircleCollider2D circleCollider = component.GetComponent<CircleCollider2D>();

            if (circleCollider != null)
            {
                // Radius 0.5 at Y scale 2 gives 2.
                return circleCollider.radius * component.transform.localScale.y * 2;
            }

            return 0;
        }
    }
}

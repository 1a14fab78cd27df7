/*
 * Extension methods that turn a BoxCollider2D's local size into scaled dimensions by multiplying
 * it by the transform's local scale. Each method looks up the collider on the component's own
 * object and returns zero when there is none.
 */
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Common.Utils
{
    public static class BoxColliderUtils
    {
        public static Vector2 GetSize(this Component component)
        {
            BoxCollider2D boxCollider = component.GetComponent<BoxCollider2D>();

            if (boxCollider != null)
            {
                // Only localScale is applied, so parent scale and rotation are ignored. For
                // example, size 2x1 at scale 3x0.5 gives 6x0.5.
                return new Vector2(boxCollider.size.x * component.transform.localScale.x,
                                   boxCollider.size.y * component.transform.localScale.y);
            }

            return Vector2.zero;
        }

        public static float GetWidth(this Component component)
        {
            BoxCollider2D boxCollider = component.GetComponent<BoxCollider2D>();

            if (boxCollider != null)
            {
                return boxCollider.size.x * component.transform.localScale.x;
            }

            return 0;
        }

        public static float GetHeight(this Component component)
        {
            BoxCollider2D boxCollider = component.GetComponent<BoxCollider2D>();

            if (boxCollider != null)
            {
                return boxCollider.size.y * component.transform.localScale.y;
            }

            return 0;
        }
    }
}

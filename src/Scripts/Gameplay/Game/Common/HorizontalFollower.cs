/*
 * Keeps this object horizontally near a target by moving it in steps of three widths whenever the
 * target is more than one and a half widths away. The position is written only when the change
 * exceeds 0.05 units.
 */
using UnityEngine;

namespace H.Games.StackEyes.Scripts.Gameplay.Game.Common
{
    public class HorizontalFollower : MonoBehaviour
    {
        #region Values

        [SerializeField] private Transform target;
        [SerializeField] private float width;

        #endregion

        #region MonoBehaviour

        private void Update ()
        {
            float centerX = transform.position.x;
            while (target.position.x - centerX < -1.5f * width)
                centerX -= 3f * width;

            while (target.position.x - centerX > 1.5f * width)
                centerX += 3f * width;

            if (System.Math.Abs (centerX - transform.position.x) > 0.05f)
                transform.position = new Vector3 (centerX, transform.position.y, transform.position.z);

        }

        #endregion
    }
}

/*
 * Drifts a decorative object sideways at a fixed speed while it is within a vertical band around a
 * target, wrapping its x so it stays inside a window that moves with the target. In the spawner's
 * flow, Init supplies the target, bounds and speed right after instantiation, and Start then
 * derives the window width from them. Outside the band, an object set to repeat jumps by twice
 * repeatDistance toward the target, but only if the new height stays more than errorTolerance
 * above the height recorded at Init.
 */
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Extensions;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Level
{
    public class FlyObject : MonoBehaviour
    {
        #region Values

        private Transform target;
        private float leftBound;
        private float rightBound;
        private float width;
        private float velocity;
        private float activeOffsetY;

        [SerializeField] private bool repeatVertically;
        [SerializeField] private float repeatDistance;
        private float minY;

        private readonly float errorTolerance = 1f;

        #endregion

        #region MonoBehaviour

        private void Start ()
        {
            width = rightBound - leftBound;
        }

        #endregion

        #region API

        public void Init (Transform target, float leftBound, float rightBound, float velocity, float activeOffsetY)
        {
            this.target = target;
            this.leftBound = leftBound;
            this.rightBound = rightBound;
            this.velocity = velocity;
            this.activeOffsetY = activeOffsetY;

            minY = transform.position.y;
        }
        #endregion

        #region Logic

        private void Update ()
        {
            float yDifference = transform.position.y - target.transform.position.y;

            if (Mathf.Abs (yDifference) < activeOffsetY)
            {
                float x = transform.position.x + velocity * Time.deltaTime;
                float lx = target.transform.position.x + leftBound;
                float rx = target.transform.position.x + rightBound;

                // Wraps by whole widths. With bounds -10 to 10 (width 20) around a target at x 0,
                // an x of 10.5 becomes -9.5.
                while (x < lx)
                    x += width;
                while (x > rx)
                    x -= width;

                transform.position = transform.position.SetX (x);
            }
            else if (repeatVertically && Mathf.Abs (yDifference) > repeatDistance)
            {
                float newY = transform.position.y - 2f * Mathf.Sign (yDifference) * repeatDistance;

                if (newY - minY > errorTolerance)
                    transform.position = transform.position.SetY (newY);
            }
        }
        #endregion
    }
}

/*
 * Adjusts this object's trail every updateFrequency seconds to fit a rectangle of rectSize moving
 * along its path. Each tick it takes the movement since the last tick. If that step is too short,
 * or the direction turned by more than maxChangeAngle radians, the trail is cleared. Otherwise its
 * width is set from the direction relative to the object's rotation.
 */
using System.Collections;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Renderers
{
    [RequireComponent(typeof(TrailRenderer))]
    public class RectTrailRenderer : MonoBehaviour
    {
        [SerializeField] private Vector2 rectSize;
        [SerializeField] private float minTrailSpeed;
        [SerializeField] private float maxChangeAngle;
        [SerializeField] private float updateFrequency;

        private Vector3 prevPosition;
        private Vector3 prevDirection;
        private float rectAngle;
        private TrailRenderer trailRenderer;

        private void Awake()
        {
            trailRenderer = GetComponent<TrailRenderer>();
        }

        private void Start()
        {
            prevPosition = transform.position;
            prevDirection = Vector3.zero;
            // rectAngle is the angle of the rectangle's diagonal, which splits directions into the
            // two cases that IsHorizontalAngle tells apart.
            rectAngle = CalculateAngle(rectSize);

            StartCoroutine(UpdateTrail());
        }

        private IEnumerator UpdateTrail()
        {
            while (true)
            {
                var direction = CalculateDirection();

                if (ShouldClearRenderer(direction))
                {
                    trailRenderer.Clear();
                }
                else
                {
                    trailRenderer.startWidth = CalculateTrailWidth(direction);
                    trailRenderer.endWidth = trailRenderer.startWidth;
                }

                prevPosition = transform.position;
                prevDirection = direction;

                yield return new WaitForSeconds(updateFrequency);
            }
        }

        private Vector2 CalculateDirection()
        {
            // The z part of the movement is dropped in the conversion to Vector2.
            return transform.position - prevPosition;
        }

        private bool ShouldClearRenderer(Vector2 direction)
        {
            if (direction.magnitude < minTrailSpeed)
            {
                return true;
            }

            // prevDirection starts as zero and Atan2 of zero is 0, so the first tick compares
            // against the x direction.
            var prevAngle = CalculateAngle(prevDirection);
            var currentAngle = CalculateAngle(direction);

            // A turn across minus pi and pi is the short way round.
            var angleChange = Mathf.Abs(prevAngle - currentAngle);
            // Example: angles 3.0 and -3.0 differ by 6.0, but the short way round is 2π - 6.0,
            // about 0.28.
            if (Mathf.Min(angleChange, 2 * Mathf.PI - angleChange) > maxChangeAngle)
            {
                return true;
            }

            return false;
        }

        private float CalculateTrailWidth(Vector2 direction)
        {
            var angle = CalculateAngle(direction);
            // The z rotation is cut to whole degrees and then turned into radians, so 90.7 degrees
            // becomes π/2.
            var delta = (int)transform.rotation.eulerAngles.z % 360 * 2f * Mathf.PI / 360f;

            var relativeAngle = angle - delta;

            // Atan2 gives at most π and delta is below 2π, so this brings the angle into the range
            // from 0 up to, but not including, 2π.
            while (relativeAngle < 0)
            {
                relativeAngle += 2f * Mathf.PI;
            }

            if (IsHorizontalAngle(relativeAngle))
            {
                var horizontalWidth = CalculateHorizontalWidth(relativeAngle);
                var verticalWidth = CalculateVerticalWidth(relativeAngle);

                // For rectSize (1, 1) at angle 0 the sine is 0, so the horizontal width is
                // infinite and the result is 1.
                return Mathf.Min(horizontalWidth, verticalWidth);
            }
            else
            {
                var horizontalWidth = CalculateHorizontalWidth(relativeAngle);
                var verticalWidth = CalculateVerticalWidth(relativeAngle);

                return Mathf.Min(horizontalWidth, verticalWidth);
            }
        }

        private float CalculateAngle(Vector2 vector)
        {
            return Mathf.Atan2(vector.y, vector.x);
        }

        private bool IsHorizontalAngle(float angle)
        {
            return angle > rectAngle && angle < Mathf.PI - rectAngle || angle > Mathf.PI + rectAngle && angle < 2 * Mathf.PI - rectAngle;
        }

        private float CalculateVerticalWidth(float angle)
        {
            return Mathf.Abs(rectSize.y / Mathf.Cos(angle));
        }

        private float CalculateHorizontalWidth(float angle)
        {
            return Mathf.Abs(rectSize.x / Mathf.Sin(angle));
        }
    }
}

/*
 * Clears this object's trail each frame unless the object moved at least minTrailSpeed since the
 * previous frame. The move must also run along the configured axis, or against it when
 * ignoreDirection is set.
 */
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Renderers
{
    [RequireComponent(typeof(TrailRenderer))]
    public class AxisTrailRenderer : MonoBehaviour
    {
        [SerializeField] private Vector3 axis;
        [SerializeField] private bool ignoreDirection;
        [SerializeField] private float minTrailSpeed;
        [SerializeField] private float errorTolerance;

        private Vector3 prevPosition;
        private TrailRenderer trailRenderer;

        private void Awake()
        {
            trailRenderer = GetComponent<TrailRenderer>();
        }

        private void Start()
        {
            prevPosition = transform.position;
            axis = axis.normalized;
        }

        private void Update()
        {
            if (ShouldClearRenderer())
            {
                trailRenderer.Clear();
            }

            prevPosition = transform.position;
        }

        private bool ShouldClearRenderer()
        {
            // The movement since the last frame.
            var delta = transform.position - prevPosition;

            // minTrailSpeed is compared to the distance moved in one frame, not to a speed per
            // second.
            if (delta.magnitude < minTrailSpeed)
            {
                return true;
            }

            delta = delta.normalized;

            if ((axis - delta).magnitude <= errorTolerance)
            {
                return false;
            }

            // Example: with axis (0, 1, 0), a downward move gives axis + delta = 0, so the trail
            // is kept only when ignoreDirection is set.
            if ((axis + delta).magnitude <= errorTolerance && ignoreDirection)
            {
                return false;
            }

            return true;
        }
    }
}

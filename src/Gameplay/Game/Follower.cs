/*
 * Moves this object each frame toward the average position of a list of targets plus an offset,
 * clamped on each side whose constraint flag is set. Targets can be added or removed at run time.
 * Every Update recomputes the goal and steps a fixed fraction of the remaining gap, so the object
 * eases toward the goal rather than snapping to it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game
{
    public class Follower : MonoBehaviour
    {
        #region Values

        [Header ("Following")]
        [SerializeField] private List<Transform> targets;
        [SerializeField] private Vector3 offset;
        [SerializeField] private float minFollowDistance;
        [SerializeField][Range (0, 1)] private float distanceRatio;

        [Header ("Constraints")]
        [SerializeField] public bool ConstrainTop;
        [SerializeField] public bool ConstrainLeft;
        [SerializeField] public bool ConstrainRight;
        [SerializeField] public bool ConstrainBottom;

        [SerializeField] public float Top;
        [SerializeField] public float Left;
        [SerializeField] public float Right;
        [SerializeField] public float Bottom;
        
        #endregion

        #region API

        public void AddTarget (Transform target)
        {
            targets.Add (target);
        }

        public void RemoveTarget (Transform target)
        {
            targets.Remove (target);
        }

        #endregion

        #region Logic

        private void Update ()
        {
            UpdatePosition ();
        }

        private void UpdatePosition ()
        {
            Vector3 targetPosition = CalculateTargetPosition ();
            Vector3 difference = targetPosition - transform.position;

            // Movement starts only when the gap exceeds minFollowDistance. With distanceRatio 0.1
            // and a gap of 5, the object moves 0.5 this frame, then 10 percent of the smaller gap
            // on the next frame.
            if (difference.magnitude > minFollowDistance)
                transform.position += difference * distanceRatio;
        }

        private Vector3 CalculateTargetPosition ()
        {
            Vector3 newTarget = Vector3.zero;
            foreach (Transform target in targets)
                newTarget += target.position;
            newTarget /= targets.Count;

            newTarget += offset;

            // Clamps apply after the offset and only when their flag is on, using world
            // coordinates. For example, a goal y of 12 with Top 10 becomes 10.
            if (ConstrainTop && newTarget.y > Top)
                newTarget = new Vector3 (newTarget.x, Top, newTarget.z);
            if (ConstrainLeft && newTarget.x < Left)
                newTarget = new Vector3 (Left, newTarget.y, newTarget.z);
            if (ConstrainRight && newTarget.x > Right)
                newTarget = new Vector3 (Right, newTarget.y, newTarget.z);
            if (ConstrainBottom && newTarget.y < Bottom)
                newTarget = new Vector3 (newTarget.x, Bottom, newTarget.z);

            return newTarget;
        }
        #endregion
    }
}

/*
 * Repeatedly shows a Star sparkle at a random preset local position for a random duration, waiting
 * a random interval between tries. A try shows nothing while the star is still visible. It also
 * shows nothing while Target is at least offset away vertically. The loop starts from Start, so it
 * begins the first time the component is enabled.
 */
using System.Collections;
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Gameplay.Game.Level;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Obstacles
{
    public class StoneShine : MonoBehaviour
    {
        [SerializeField]
        private FloatRange interval;

        [SerializeField]
        private FloatRange duration;

        [SerializeField]
        private float offset;

        [SerializeField]
        private Star shine;

        [SerializeField]
        private Vector3[] positions;

        public Transform Target;

        private void Start()
        {
            StartCoroutine(Shine());
        }

        private IEnumerator Shine()
        {
            while (true)
            {
                if (CanShine())
                {
                    // Needs at least one position. The int Random.Range excludes its upper bound,
                    // so every drawn index is valid.
                    var position = positions[Random.Range(0, positions.Length)];
                    shine.transform.localPosition = position;
                    shine.Show(duration.GetRandom());
                }

                yield return new WaitForSeconds(interval.GetRandom());
            }
        }

        private bool CanShine()
        {
            var isIdle = (shine.State == Star.StateEnum.Hidden);
            if (!isIdle)
            {
                return false;
            }

            // Example: with an offset of 0.5, a Target 0.3 higher passes and one 0.7 higher does
            // not.
            var isOnTheSameLevel = Mathf.Abs(Target.transform.position.y - transform.position.y) < offset;

            return isOnTheSameLevel;
        }
    }
}

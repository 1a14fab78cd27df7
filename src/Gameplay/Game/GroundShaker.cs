/*
 * Shakes the shaker transform after a hard landing from high enough above the stack. Jump state
 * changes drive a small state machine: entering StrongFalling records whether the player is more
 * than minShakeHeight above the stack height, entering Standing starts a shake if so, and any
 * other state clears the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack;

namespace H.Games.StackEyes.Gameplay.Game
{
    public class GroundShaker : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private float minShakeHeight;
        [SerializeField] private float shakeStrength;
        [SerializeField] private float duration;
        [SerializeField] private float interval;

        [Header("Dependencies")]
        [SerializeField] private Transform shaker;

        [SerializeField] private JumpController jumpController;
        [SerializeField] private StackHeightController stackHeightController;

        private bool shakeOnLanding;

        private void OnEnable()
        {
            jumpController.OnStateChanged += ProcessJumpStateChanged;
        }

        private void OnDisable()
        {
            if (jumpController != null)
            {
                jumpController.OnStateChanged -= ProcessJumpStateChanged;
            }
        }

        private void ProcessJumpStateChanged(JumpController.StateEnum state)
        {
            switch (state)
            {
                case JumpController.StateEnum.StrongFalling:
                    ProcessStrongFalling();
                    break;

                case JumpController.StateEnum.Standing:
                    ProcessLanded();
                    break;

                default:
                    // Any other state between StrongFalling and Standing cancels the pending
                    // shake, so only a fall that goes straight to Standing shakes.
                    shakeOnLanding = false;
                    break;

            }
        }

        private void ProcessStrongFalling()
        {
            // The height is measured when the strong fall begins. With the player at y 12, a stack
            // height of 5 and minShakeHeight 4, the gap of 7 arms the shake.
            shakeOnLanding = jumpController.transform.position.y - stackHeightController.Height > minShakeHeight;
        }

        private void ProcessLanded()
        {
            if (shakeOnLanding)
            {
                // Cleared before starting, so one landing starts only one shake.
                shakeOnLanding = false;
                StartCoroutine(Shake());
            }
        }

        private IEnumerator Shake()
        {
            float time = 0.0f;
            // Time advances by interval, not by real elapsed time. With duration 0.5 and interval
            // 0.25, the shaker gets two random offsets, at time 0 and 0.25, each within plus or
            // minus shakeStrength on both axes.
            while (time < duration)
            {
                float dx = Random.Range(-shakeStrength, shakeStrength);
                float dy = Random.Range(-shakeStrength, shakeStrength);
                shaker.transform.localPosition = new Vector2(dx, dy);

                yield return new WaitForSeconds(interval);
                time += interval;
            }
            // Puts the shaker back at its local origin once the shake ends.
            shaker.transform.localPosition = Vector2.zero;
        }
    }
}

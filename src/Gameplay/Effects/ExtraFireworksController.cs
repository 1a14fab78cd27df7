/*
 * Starts every configured fireworks launcher at the player when the jump controller enters the
 * ExtraJumping state; other state changes are ignored.
 */
using UnityEngine;

using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Player;

namespace H.Games.StackEyes.Gameplay.Effects
{
    public class ExtraFireworksController : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField] private Transform player;
        [SerializeField] private JumpController jumpController;
        [SerializeField] private FireworksLauncher[] fireworksLaunchers;

        private void Start()
        { }

        private void OnEnable()
        {
            jumpController.OnStateChanged += ProcessJumpStateChanged;
        }

        private void OnDisable()
        {
            if (jumpController != null)
            {
                // Destroyed Unity objects compare equal to null, so this skips unsubscribing from
                // a jump controller that is already gone.
                jumpController.OnStateChanged -= ProcessJumpStateChanged;
            }
        }

        private void ProcessJumpStateChanged(JumpController.StateEnum state)
        {
            if (state == JumpController.StateEnum.ExtraJumping)
            {
                // Each launcher runs its own delayed sequence, so launchers with different
                // settings play out independently and can overlap.
                foreach (var launcher in fireworksLaunchers)
                {
                    launcher.LaunchFireworks(player);
                }
            }
        }
    }
}

/*
 * Starts every configured fireworks launcher at the player for both perfect and extra stack-ups
 * reported by GameplayController, using one handler for the two events.
 */
using UnityEngine;

using H.Games.StackEyes.Gameplay.Controllers;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;

namespace H.Games.StackEyes.Gameplay.Effects
{
    public class PerfectFireworksController : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField] private Transform player;
        [SerializeField] private GameplayController gameplayController;
        [SerializeField] private FireworksLauncher[] fireworksLaunchers;

        private void Start()
        { }

        private void OnEnable()
        {
            gameplayController.OnExtraStackUp += ProcessPerfectStackUp;
            // If both events are raised for the same stack-up, each launcher is started twice.
            gameplayController.OnPerfectStackUp += ProcessPerfectStackUp;
        }

        private void OnDisable()
        {
            if (gameplayController != null)
            {
                gameplayController.OnExtraStackUp -= ProcessPerfectStackUp;
                gameplayController.OnPerfectStackUp -= ProcessPerfectStackUp;
            }
        }

        private void ProcessPerfectStackUp()
        {
            foreach (var launcher in fireworksLaunchers)
            {
                launcher.LaunchFireworks(player);
            }
        }
    }
}

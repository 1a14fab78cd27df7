/*
 * Runs a grace period after the player dies. StartGameEnding arms it and zeroes both timers. While
 * armed, the round ends either on a tap released after minDuration seconds or once the player has
 * been nearly still for more than minIdleDuration seconds. EndGame disarms it, then either revives
 * the player through GameplayController when the customizer's AlwaysContinue is set, or reports
 * the loss to HCommon.Game.
 */
using H.Common;
using H.Games.StackEyes.Gameplay.Customizing;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Input;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Controllers
{
    public class EndGameController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField]
        private float minDuration;
        [SerializeField]
        private float minIdleDuration;
        [Header("Dependencies")]
        [SerializeField]
        private InputController input;
        [SerializeField]
        private GameplayController gameplayController;
        [SerializeField]
        private Transform player;
        [Header("Customizing")]
        [SerializeField]
        private GameCustomizer gameCustomizer;

        private bool active;
        private float time;
        private float idleTime;
        private Vector3 prevPlayerPosition;

        private void OnEnable()
        {
            input.OnPressedUp += ProcessTapUp;
        }

        private void OnDisable()
        {
            if (input != null)
            {
                input.OnPressedUp -= ProcessTapUp;
            }
        }

        private void ProcessTapUp()
        {
            // Both limits are strict, so a release at exactly minDuration is ignored.
            if (active && time > minDuration)
            {
                EndGame();
            }
        }

        private void Update()
        {
            if (active)
            {
                // This check runs before the timers advance, so the round ends on the frame after
                // idleTime passes the limit.
                if (idleTime > minIdleDuration)
                {
                    EndGame();
                }

                UpdateTime();
                UpdateIdleTime();
            }
        }

        private void UpdateTime()
        {
            time += Time.deltaTime;
        }

        private void UpdateIdleTime()
        {
            // A frame with less than 0.1 units of movement counts as idle. Frames with more
            // movement don't reset idleTime, so still periods add up across the whole grace
            // period.
            if ((player.transform.position - prevPlayerPosition).magnitude < 0.1f)
            {
                idleTime += Time.deltaTime;
            }

            prevPlayerPosition = player.transform.position;
        }

        public void StartGameEnding()
        {
            active = true;
            time = 0;
            idleTime = 0;
        }

        private void EndGame()
        {
            // Cleared first so that Update and later tap releases stop calling EndGame.
            active = false;

            if (gameCustomizer.AlwaysContinue)
            {
                gameplayController.ContinueGame();
            }
            else
            {
                HCommon.Game.GameLost();
            }
        }
    }
}

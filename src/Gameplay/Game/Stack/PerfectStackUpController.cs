/*
 * On each physics step, decides whether the stack's current stone should stop at centerX and then
 * stops it when it gets there. In easy mode every unstacked current stone is marked. Otherwise a
 * stone is marked, and flagged to stack perfectly, only when the player's predicted fall lands on
 * it within a margin that depends on the stack index. TryStackUp then stops a marked stone on the
 * step it would reach or cross centerX, and snaps it to that line. Both modes are switched by the
 * game's custom config.
 */
using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Extensions;
using UnityEngine;
using H.Games.StackEyes.Gameconfig;
using H.Common;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    public class PerfectStackUpController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField]
        private float centerX;
        [SerializeField]
        private float maxCheckDistance;
        [SerializeField]
        private float maxPlayerVelocity;

        [SerializeField]
        private ValueController perfectStackUpMargin;

        [Header("Dependencies")]
        [SerializeField]
        private StackController stackController;
        [SerializeField]
        private PlayerController playerController;

        private JumpController playerJumpController;
        private Rigidbody2D playerBody;

        private Stone stoneToStackUp;

        private float halfPlayerHeight;

        private bool disablePerfectStackUp;
        private bool disableEasyStackUp;

        /// <summary>
        /// Caches the player's components in Awake so they are ready before any FixedUpdate.
        /// </summary>
        void Awake()
        {
            playerBody = playerController.GetComponent<Rigidbody2D>();
            playerJumpController = playerController.GetComponent<JumpController>();
        }

        private void Start()
        {
            var customConfig = HCommon.Config.GetGameConfig().CustomConfig as StackEyesCustomConfig;

            disablePerfectStackUp = customConfig.DisablePerfectStackUp;
            disableEasyStackUp = customConfig.DisableEasyStackUp;

            // Disabling stops FixedUpdate, but the rest of Start still runs.
            if (disablePerfectStackUp && disableEasyStackUp)
            {
                enabled = false;
            }

            perfectStackUpMargin.Init();

            halfPlayerHeight = playerController.GetHeight() / 2;
        }

        private void FixedUpdate()
        {
            // Marking runs first so a stone marked in this step can be stopped in the same step.
            TryMarkToStackUp();
            TryStackUp();
        }

        private void TryMarkToStackUp()
        {
            if (!playerController.Dead)
            {
                var stackMaxIndex = stackController.CurrentIndex;
                var stackStone = stackController.GetCurrentStone();

                if (stackMaxIndex >= 0 && stackStone != null && !stackStone.StackedUp)
                {
                    // Easy mode marks the stone again on every step, which has no further effect.
                    if (!disableEasyStackUp)
                    {
                        StackUpEasily(stackStone);
                    }
                    else if (!disablePerfectStackUp && !stackStone.ShouldStackUpPerfectly)
                    {
                        if (IsPerfectStackUp(stackStone, stackMaxIndex))
                        {
                            StackUpPerfectly(stackStone);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the player, falling from where it is now, will be at the stone's top
        /// height, within the margin, at the moment the stone reaches centerX. Both the stone's and
        /// the player's distances must first be within maxCheckDistance.
        /// </summary>
        private bool IsPerfectStackUp(Stone stone, int index)
        {
            var stoneBody = stone.GetComponent<Rigidbody2D>();
            var stoneDistance = GetStoneDistance(stoneBody);
            if (Mathf.Abs(stoneDistance) > maxCheckDistance)
            {
                return false;
            }

            var playerDistance = GetPlayerDistance(stone, stoneBody);
            if (Mathf.Abs(playerDistance) > maxCheckDistance)
            {
                return false;
            }

            // Obstacle ticks calculations.

            var stoneDisplacement = stone.Velocity.x * Time.deltaTime;

            // Inside FixedUpdate, Time.deltaTime is the fixed step, so this counts physics steps.
            // Example: a stone at x -3 with centerX 0, velocity 6 and step 0.02 gives 3 / 0.12 =
            // 25 steps. A negative result means the stone is moving away from centerX.
            var stoneTime = stoneDistance / stoneDisplacement; // Frames.

            if (stoneTime < 0)
            {
                return false;
            }

            // Player ticks calculations.

            float playerSpeedY;

            // The limit on rising speed applies except while the player is soft falling.
            if (playerJumpController.State != JumpController.StateEnum.SoftFalling)
            {
                playerSpeedY = playerBody.velocity.y;

                if (playerSpeedY > maxPlayerVelocity)
                {
                    return false;
                }
            }

            var playerDisplacementY = playerBody.velocity.y * Time.deltaTime;
            // Gravity scaled by the jump multiplier, expressed per step squared so it matches
            // stoneTime, which is measured in steps.
            var playerAccelerationY = Physics2D.gravity.y * playerJumpController.Multiplier * Time.deltaTime * Time.deltaTime;

            // Replace 'playerDisplacement * playerTime' with 'Distance = a * t^2 / 2 + v * t'.

            var playerDistanceOnCheck = (playerDisplacementY * stoneTime) + (playerAccelerationY * stoneTime * stoneTime / 2);
            // Example: a needed distance of -1.0 and a predicted -0.95 give a delta of 0.05. That
            // passes when perfectStackUpMargin gives 0.1 at this index.
            var distanceDelta = Mathf.Abs(playerDistance - playerDistanceOnCheck);
            var maxDistanceDelta = perfectStackUpMargin.GetValue(index);

            return distanceDelta < maxDistanceDelta;
        }

        private float GetStoneDistance(Rigidbody2D stoneBody)
        {
            return centerX - stoneBody.position.x;
        }

        /// <summary>
        /// Vertical gap from the player's center to where it would rest on the stone: the stone's
        /// center plus both half heights. It is negative while the player is above that point.
        /// </summary>
        private float GetPlayerDistance(Component stone, Rigidbody2D stoneBody)
        {
            var stoneHalfHeight = stone.GetHeight() / 2;

            return (stoneBody.position.y + halfPlayerHeight + stoneHalfHeight) - playerBody.position.y;
        }

        private void StackUpEasily(Stone stone)
        {
            stoneToStackUp = stone;
        }

        private void StackUpPerfectly(Stone stone)
        {
            stoneToStackUp = stone;
            // Flags the stone so that Stone.StackUp takes its perfect branch later.
            stone.StackUpPerfectly();
        }

        private void TryStackUp()
        {
            if (stoneToStackUp != null && ShouldStackUp(stoneToStackUp))
            {
                stoneToStackUp.StopMoving();
                // Snapping x to centerX aligns the stone even when its last step carried it past
                // the line.
                stoneToStackUp.transform.position = stoneToStackUp.transform.position.SetX(centerX);
                // Clearing the mark keeps the stone from being stopped and snapped again.
                stoneToStackUp = null;
            }
        }

        /// <summary>
        /// True when the stone's next step reaches or crosses centerX in its direction of travel.
        /// Example: x -0.05, velocity 5 and step 0.02 give 0.05, which is at least 0. A stone with
        /// zero x velocity is never stacked here.
        /// </summary>
        private bool ShouldStackUp(Stone stone)
        {
            if (playerController.Dead)
            {
                return false;
            }

            var stoneBody = stone.GetComponent<Rigidbody2D>();

            if (stoneBody.velocity.x > 0)
            {
                return stoneBody.position.x + stoneBody.velocity.x * Time.deltaTime >= centerX;
            }

            if (stoneBody.velocity.x < 0)
            {
                return stoneBody.position.x + stoneBody.velocity.x * Time.deltaTime <= centerX;
            }

            return false;
        }
    }
}

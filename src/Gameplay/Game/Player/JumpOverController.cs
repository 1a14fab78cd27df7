/*
 * Watches only the most recently created obstacle. On creation it stores which side of the player
 * the obstacle is on, and each physics step compares the current side with that. When the side
 * flips, it fires OnJumpedOver if the player is not standing and the obstacle is below the player,
 * then drops the target, so each obstacle is judged at most once. A newer obstacle replaces the
 * target, and an older one that has not crossed yet is never judged.
 */
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Stack.Spawners;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game.Player
{
    /// <summary>
    /// Reports each obstacle that crosses under the player while it is in the air.
    /// </summary>
    [RequireComponent(typeof(JumpController))]
    public class JumpOverController : MonoBehaviour
    {
        public UnityAction OnJumpedOver;

        [Header("Dependencies")]
        [SerializeField] private SpawnController spawnController;

        private JumpController jumpController;
        private Obstacle target;
        /// <summary>
        /// Mathf.Sign gives 1 for zero, so an obstacle exactly at the player's x counts as on the
        /// right.
        /// </summary>
        private float targetSide;

        private void Awake()
        {
            jumpController = GetComponent<JumpController>();
        }

        private void OnEnable()
        {
            spawnController.OnObstacleCreated += ProcessObstacleCreated;
        }

        private void OnDisable()
        {
            if (spawnController != null)
            {
                spawnController.OnObstacleCreated -= ProcessObstacleCreated;
            }
        }

        private void ProcessObstacleCreated(Obstacle obstacle)
        {
            target = obstacle;
            targetSide = GetSide(obstacle);
        }

        private void FixedUpdate()
        {
            // Each obstacle counts once, when it crosses the player's x.
            if (target != null && GetSide(target) != targetSide)
            {
                // An obstacle created at x 5 with the player at 0 stores 1. The first step at
                // which it is left of the player gives -1, and it is judged then.
                if (jumpController.State != JumpController.StateEnum.Standing &&
                    target.transform.position.y < transform.position.y &&
                    OnJumpedOver != null)
                {
                    OnJumpedOver();
                }

                // The target is dropped even when the player was standing or below it.
                target = null;
            }
        }

        private float GetSide(Obstacle obstacle)
        {
            return Mathf.Sign(obstacle.transform.position.x - transform.position.x);
        }
    }
}

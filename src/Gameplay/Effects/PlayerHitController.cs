/*
 * Places a hit effect on the border of the player's box collider, where the line from the player's
 * centre toward the colliding obstacle's centre leaves the box. Awake caches the player's
 * Rigidbody2D. On each collision, GetOffset compares the direction angle with the box's corner
 * angle to choose the edge, then scales the direction to reach it.
 */
using UnityEngine;

using H.Games.StackEyes.Gameplay.Common.Utils;

using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;

namespace H.Games.StackEyes.Gameplay.Effects
{
    public class PlayerHitController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private GameObject template;

        [Header("Dependencies")]
        [SerializeField] private PlayerController player;

        /// <summary>
        /// Cached in Awake, so the player object needs a Rigidbody2D.
        /// </summary>
        private Rigidbody2D playerBody;

        private void Awake()
        {
            playerBody = player.GetComponent<Rigidbody2D>();
        }

        private void Start()
        { }

        private void OnEnable()
        {
            player.OnCollided += ProcessPlayerHit;
        }

        private void OnDisable()
        {
            if (player != null)
            {
                player.OnCollided -= ProcessPlayerHit;
            }
        }

        private void ProcessPlayerHit(Obstacle obstacle)
        {
            var instance = CFX_SpawnSystem.GetNextObject(template, true);
            instance.transform.position = (Vector3)playerBody.position + GetOffset(obstacle);
        }

        private Vector3 GetOffset(Obstacle obstacle)
        {
            var playerSize = BoxColliderUtils.GetSize(player);
            // The angle of the box's corner diagonal, which lies between 0 and π/2 for a box with
            // positive size.
            var playerSizeAngle = GetAngle(playerSize);
            var distance = GetDistance(obstacle);
            var distanceAngle = GetAngle(distance);
            // Directions between the corner angle and π minus it cross the top edge, and those
            // between π plus it and 2π minus it cross the bottom edge; all others reach a side.
            // For a 2×2 box the corner angle is π/4, so an obstacle straight above gives an offset
            // of 1 unit up. An obstacle at the exact centre gives a zero offset.
            if (((playerSizeAngle < distanceAngle) && (distanceAngle < Mathf.PI - playerSizeAngle)) ||
                ((Mathf.PI + playerSizeAngle < distanceAngle) && (distanceAngle < 2 * Mathf.PI - playerSizeAngle)))
            {
                // Top or bottom edge: the half height is divided by the sine of the direction
                // angle.
                return distance.normalized * playerSize.y / 2 / Mathf.Abs(Mathf.Sin(distanceAngle));
            }
            else
            {
                // Left or right edge: the half width is divided by the cosine of the direction
                // angle.
                return distance.normalized * playerSize.x / 2 / Mathf.Abs(Mathf.Cos(distanceAngle));
            }
        }

        private Vector2 GetDistance(Obstacle obstacle)
        {
            var obstacleBody = obstacle.GetComponent<Rigidbody2D>();
            return obstacleBody.position - playerBody.position;
        }

        private float GetAngle(Vector2 vector)
        {
            // Atan2 returns values from -π to π, so the first loop adds 2π at most once and the
            // result lies in 0 to 2π.
            var angle = Mathf.Atan2(vector.y, vector.x);
            while (angle < 0.0f)
            {
                angle += 2 * Mathf.PI;
            }
            while (angle > 2 * Mathf.PI)
            {
                angle -= 2 * Mathf.PI;
            }
            return angle;
        }
    }
}

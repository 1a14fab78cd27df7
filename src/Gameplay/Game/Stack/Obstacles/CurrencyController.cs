/*
 * Keeps a coin pinned to a stone at a fixed offset and lets the player collect it. Init places it
 * on the stone, and Update then follows the stone every frame for as long as a stone is set.
 * Activate makes it kinematic and collectable. Drop clears the stone and makes it dynamic, so
 * gravity takes over. A coin that was never activated, or was dropped, ignores the player.
 */
using H.Games.StackEyes.Gameplay.Game.Player;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Obstacles
{
    /// <summary>
    /// A coin that rides a stone until the player touches it, or falls when dropped.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class CurrencyController : MonoBehaviour
    {
        public UnityAction<Transform> OnCollected;

        private Rigidbody2D body;
        private Stone stone;
        private Vector3 offset;
        private bool active;

        private void Awake()
        {
            body = GetComponent<Rigidbody2D>();
        }

        public void Init(Stone stone, Vector2 offset)
        {
            this.stone = stone;
            // The Vector2 offset becomes a Vector3 with z 0, so the coin stays in the stone's
            // depth.
            this.offset = offset;
            // Placed at once, so the coin is already on the stone before the first Update runs.
            transform.position = stone.transform.position + this.offset;
        }

        public void Activate()
        {
            active = true;
            // Kinematic means physics does not move it, and Update alone carries it with the
            // stone.
            body.bodyType = RigidbodyType2D.Kinematic;
            body.velocity = Vector2.zero;
        }

        /// <summary>
        /// Lets go of the stone and falls.
        /// </summary>
        public void Drop()
        {
            active = false;
            stone = null;
            body.bodyType = RigidbodyType2D.Dynamic;
        }

        private void Update()
        {
            if (stone != null)
            {
                transform.position = stone.transform.position + offset;
            }
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (active && other.GetComponent<PlayerController>() != null)
            {
                active = false;
                // The flag is cleared and the coin hidden before listeners run, so a second
                // trigger in the same step cannot collect it twice.
                gameObject.SetActive(false);

                if (OnCollected != null)
                {
                    OnCollected(transform);
                }
            }
        }
    }
}

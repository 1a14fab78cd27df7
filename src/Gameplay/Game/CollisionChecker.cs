/*
 * Republishes 2D collisions on this object's collider to whoever sets OnCollided, passing the
 * other collider.
 */
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game
{
	[RequireComponent(typeof(Collider2D))]
	public class CollisionChecker : MonoBehaviour
	{
		public UnityAction<Collider2D> OnCollided { get; set; }


		private void Start()
		{

		}

        void OnCollisionEnter2D(Collision2D other)
        {
			// With no listener set, collisions are ignored.
			if (OnCollided != null)
			{
				OnCollided(other.collider);
			}
        }
	}
}

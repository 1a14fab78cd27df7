/*
 * Caches the required Rigidbody2D in Awake so that SetFree can later clear all of its position and
 * rotation constraints, leaving the body's movement to physics.
 */
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game
{
    [RequireComponent (typeof (Rigidbody2D))]
    public class Freeable : MonoBehaviour
    {
        #region Values

        private Rigidbody2D rigidBody;

        #endregion

        #region MonoBehaviour

        private void Awake ()
        {
            rigidBody = GetComponent<Rigidbody2D> ();
        }

        #endregion

        public void SetFree ()
        {
            rigidBody.constraints = RigidbodyConstraints2D.None;
        }
    }
}

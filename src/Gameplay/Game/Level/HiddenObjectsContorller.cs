/*
 * Waits for the player's collision checker to report a collision, then reveals every Showable
 * child that is still hidden and disables itself. Disabling runs OnDisable, which unsubscribes the
 * handler, so the reveal happens once per enable; re-enabling the component subscribes it again.
 */
using H.Games.StackEyes.Gameplay.Animations;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Level
{
    public class HiddenObjectsContorller : MonoBehaviour
    {
        #region Values

        [Header ("Dependencies")]
        [SerializeField] private CollisionChecker playerCollisionChecker;

        #endregion

        #region MonoBehaviour

        private void OnEnable ()
        {
            playerCollisionChecker.OnCollided += ProcessPlayerCollided;
        }

        private void OnDisable ()
        {
            if (playerCollisionChecker != null)
                playerCollisionChecker.OnCollided -= ProcessPlayerCollided;
        }

        #endregion

        #region Logic

        private void ProcessPlayerCollided (Collider2D other)
        {
            ShowHidden ();
            enabled = false;
        }

        private void ShowHidden ()
        {
            Showable[] hiddens = GetComponentsInChildren<Showable> ();
            foreach (Showable hidden in hiddens)
            {
                if (hidden.Hidden)
                    hidden.Show ();
            }
        }
        #endregion
    }
}

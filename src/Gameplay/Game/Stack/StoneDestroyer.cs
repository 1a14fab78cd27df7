/*
 * Damages stones of the stack while the player is falling strongly. Any stack-up outcome, correct
 * or wrong, and any crash damage the stones at indices 0 up to damageStonesLimit - 1, and landing
 * damages one stone more. Outside a strong fall these events change nothing.
 */
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    public class StoneDestroyer : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private int damageStonesLimit;

        [Header("Dependencies")]
        [SerializeField] private PlayerController playerController;
        [SerializeField] private StackUpController stackUpController;
        [SerializeField] private StackController stackController;

        private void OnEnable()
        {
            stackUpController.OnStackedUpCorrectly += ProcessStackedUp;
            stackUpController.OnStackedUpWrongly += ProcessStackedUp;
            stackUpController.OnCrashed += ProcessCrashed;

            playerController.OnLanded += ProcessLanded;
        }

        private void OnDisable()
        {
            if (stackUpController != null)
            {
                stackUpController.OnStackedUpCorrectly -= ProcessStackedUp;
                stackUpController.OnStackedUpWrongly -= ProcessStackedUp;
                stackUpController.OnCrashed -= ProcessCrashed;
            }

            if (playerController != null)
            {
                playerController.OnLanded -= ProcessLanded;
            }
        }

        private void ProcessStackedUp(Stone stone)
        {
            if (playerController.StrongFalling)
            {
                DamageStones(damageStonesLimit);
            }
        }

        private void ProcessCrashed(Stone stone, FragileStone fragileStone)
        {
            if (playerController.StrongFalling)
            {
                DamageStones(damageStonesLimit);
            }
        }

        private void ProcessLanded(Component component)
        {
            if (playerController.StrongFalling)
            {
                // Example: with a limit of 2, landing damages the stones at indices 0, 1 and 2.
                DamageStones (damageStonesLimit + 1);
            }
        }

        /// <summary>
        /// Stones that come back null or report that they cannot be damaged are skipped, while the
        /// loop still visits every index below size. A size of 0 or less damages nothing.
        /// </summary>
        private void DamageStones(int size)
        {
            for (int i = 0; i < size; i++)
            {
                var stone = stackController.GetStone(i);
                if (stone != null && stone.CanDamage())
                {
                    stone.Damage();
                }
            }
        }
    }
}

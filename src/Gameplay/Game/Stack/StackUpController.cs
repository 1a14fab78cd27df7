/*
 * Judges each stone the player stacks up and reports the result through one of three events. A
 * fragile stone hit during a strong fall is crashed. Any other stone is checked for horizontal
 * alignment, then either stacked up, and added to the stack when it is extra, or killed. The
 * stone's state is changed before its event fires, so listeners see the outcome already applied.
 */
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    public class StackUpController : MonoBehaviour
    {
        public UnityAction<Stone> OnStackedUpCorrectly;
        public UnityAction<Stone> OnStackedUpWrongly;
        public UnityAction<Stone, FragileStone> OnCrashed;

        [Header("Settings")]
        [SerializeField] private float centerX;
        [SerializeField] private ValueController stackUpMarginController;
        [SerializeField] private ValueController prevStackUpMarginController;

        [Header("Dependencies")]
        [SerializeField] private PlayerController playerController;
        [SerializeField] private StackController stackController;

        private void Start()
        {
            stackUpMarginController.Init();
        }

        private void OnEnable()
        {
            playerController.OnStackedUp += ProcessPlayerStackedUp;
        }

        private void OnDisable()
        {
            if (playerController != null)
            {
                playerController.OnStackedUp -= ProcessPlayerStackedUp;
            }
        }

        private void ProcessPlayerStackedUp(Stone stone)
        {
            FragileStone fragileStone = stone.GetComponent<FragileStone>();

            if (fragileStone != null && playerController.StrongFalling)
            {
                stone.Die();
                fragileStone.Crash();

                OnCrashed?.Invoke(stone, fragileStone);
            }
            else
            {
                int index = stackController.CurrentIndex;
                var prevStone = stackController.GetPreviousStone();

                if (IsStackedUpCorrectly(stone, prevStone, index))
                {
                    stone.StackUp();

                    if (stone.Extra)
                    {
                        stackController.AddStone(stone);
                    }

                    OnStackedUpCorrectly?.Invoke(stone);
                }
                else
                {
                    stone.Die();

                    OnStackedUpWrongly?.Invoke(stone);
                }
            }
        }

        /// <summary>
        /// A stone passes only if it lies close enough both to the stone below it and to the fixed
        /// centre line. The allowed margins come from the two value controllers for the current
        /// index.
        /// </summary>
        private bool IsStackedUpCorrectly(Stone stone, Stone prev, int index)
        {
            var stoneRigidbody = stone.GetComponent<Rigidbody2D>();

            // The check against the previous stone is skipped when there is none, or when it is
            // inactive or dead, which leaves only the centre check.
            if (prev != null && prev.gameObject.activeSelf && !prev.Dead)
            {
                var prevRigidbody = prev.GetComponent<Rigidbody2D>();
                var diff = Mathf.Abs(stoneRigidbody.position.x - prevRigidbody.position.x);
                var prevWidth = prev.GetWidth();
                var margin = prevStackUpMarginController.GetValue(index);

                // Example: a previous width of 2 and a margin of 0.1 allow an offset of up to 1.1,
                // so an offset of 1.05 passes and 1.2 fails.
                if (diff > prevWidth / 2f + margin)
                {
                    return false;
                }
            }

            {
                var diff = Mathf.Abs(stoneRigidbody.position.x - centerX);
                var width = stone.GetWidth();
                var margin = stackUpMarginController.GetValue(index);

                // Here the stone's own width is used, so a wider stone may sit further from
                // centerX.
                if (diff > width / 2f + margin)
                {
                    return false;
                }
            }

            return true;
        }
    }
}

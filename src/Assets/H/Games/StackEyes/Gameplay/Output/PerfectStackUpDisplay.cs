/*
 * Shows a numbered star next to the stack each time the score multiplier is updated to a value
 * above 1. Each star is created from the container under the next index, starting at 0, and placed
 * at the right edge of the stone that was just stacked.
 */
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Controllers;
using H.Games.StackEyes.Gameplay.Game.Stack;
using H.Games.StackEyes.Gameplay.Game.Stack.Containers;
using UnityEngine;

namespace Assets.H.Games.StackEyes.Gameplay.Output
{
    public class PerfectStackUpDisplay : MonoBehaviour
    {
        [Header("Dependencies")]
        [SerializeField] private ScoreController scoreController;
        [SerializeField] private StackController stackController;
        [SerializeField] private ObjectContainer container;

        private int index;

        private void Start()
        {
            index = -1;
        }

        private void OnEnable()
        {
            scoreController.OnMultiplierUpdated += ProcessMultiplierUpdated;
        }

        private void OnDisable()
        {
            if (scoreController != null)
            {
                scoreController.OnMultiplierUpdated -= ProcessMultiplierUpdated;
            }
        }

        private void ProcessMultiplierUpdated()
        {
            if (scoreController.Multiplier > 1)
            {
                index++;

                var star = container.Create(index);
                var stone = stackController.GetCurrentStone();
                // If the current stone did not end up stacked, the star goes beside the previous
                // stone instead.
                if (!stone.StackedUp)
                {
                    stone = stackController.GetPreviousStone();
                }
                var width = stone.GetWidth();
                var perfectStar = star.GetComponent<PerfectStar>();
                // Half the width to the right of the stone's centre is its right edge.
                perfectStar.Show(stone.transform.position + Vector3.right * width * 0.5f, scoreController.Multiplier);
            }
        }
    }
}

/*
 * Scales an item to a random width and a random height. Each is chosen independently within min
 * and max bounds that ValueControllers give for the current stack index, so the item's proportions
 * vary from item to item.
 */
using H.Games.StackEyes.Gameplay.Common.Math;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Scalers
{
    public class FreeRatioScaler : ItemScaler
    {
        [Header("Settings")]
        [SerializeField]
        private ValueController minScaleXController;
        [SerializeField]
        private ValueController maxScaleXController;
        [SerializeField]
        private ValueController minScaleYController;
        [SerializeField]
        private ValueController maxScaleYController;

        [Header("Dependencies")]
        [SerializeField]
        private StackController stackController;

        /// <summary>
        /// The controllers are initialized here, so Scale relies on Start having run.
        /// </summary>
        private void Start()
        {
            minScaleXController.Init();
            maxScaleXController.Init();

            minScaleYController.Init();
            maxScaleYController.Init();
        }

        public override void Scale(Component item)
        {
            // X.

            var minScaleX = minScaleXController.GetValue(stackController.CurrentIndex);
            var maxScaleX = maxScaleXController.GetValue(stackController.CurrentIndex);
            // The float Random.Range includes both bounds. Example: X bounds of 1 to 2 and Y
            // bounds of 0.5 to 1 could give 1.4 by 0.6.
            var scaleX = Random.Range(minScaleX, maxScaleX);

            var minScaleY = minScaleYController.GetValue(stackController.CurrentIndex);
            var maxScaleY = maxScaleYController.GetValue(stackController.CurrentIndex);
            var scaleY = Random.Range(minScaleY, maxScaleY);

            // Keeps the Z scale and replaces only X and Y.
            item.transform.localScale = new Vector3(scaleX, scaleY, item.transform.localScale.z);
        }
    }
}

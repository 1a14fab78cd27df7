/*
 * Scales an item uniformly by one random factor between the min and max values that
 * ValueControllers give for the current stack index, so the item keeps its proportions.
 */
using H.Games.StackEyes.Gameplay.Common.Math;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Scalers
{
    public class RatioHoldingScaler : ItemScaler
    {
        [Header("Settings")]
        [SerializeField]
        private ValueController minScaleController;
        [SerializeField]
        private ValueController maxScaleController;

        [Header("Dependencies")]
        [SerializeField]
        private StackController stackController;

        private void Start()
        {
            minScaleController.Init();
            maxScaleController.Init();
        }

        public override void Scale(Component item)
        {
            var min = minScaleController.GetValue(stackController.CurrentIndex);
            var max = maxScaleController.GetValue(stackController.CurrentIndex);
            var scale = Random.Range(min, max);

            // All three axes, Z included, get the same factor; for example, 1.3 gives (1.3, 1.3,
            // 1.3).
            item.transform.localScale = Vector3.one * scale;
        }
    }
}

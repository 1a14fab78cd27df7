using System.Collections.Generic;
using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack
{
    /// <summary>
    /// Keeps the height of the tower's top, and freezes each stacked stone once it has settled at
    /// the height it should have.
    /// </summary>
    public class StackHeightController : MonoBehaviour, IResettable
    {
        [Header("Settings")]
        [SerializeField] private float groundHeight;
        [SerializeField] private float heightMargin;
        [SerializeField] private float heightTolerance;

        [Header("Dependencies")]
        [SerializeField] private StoneFreezer stoneFreezer;
        [SerializeField] private StackController stackController;
        [SerializeField] private StackUpController stackUpController;

        private readonly List<StonePositionData> positions = new List<StonePositionData>();
        private float height;

        public float Height { get { return height; } }
        public float HeightMargin { get { return heightMargin; } }

        private void OnEnable()
        {
            stackUpController.OnStackedUpCorrectly += ProcessStackedUpCorrectly;
        }

        private void OnDisable()
        {
            if (stackUpController != null)
            {
                stackUpController.OnStackedUpCorrectly -= ProcessStackedUpCorrectly;
            }
        }

        public void Reset()
        {
            height = groundHeight;
            positions.Clear();
        }

        /// <summary>
        /// The stone should settle on the old top; the new top is taken from the stone itself, since
        /// an extra stone stands on a column of other extra stones.
        /// </summary>
        private void ProcessStackedUpCorrectly(Stone stone)
        {
            var halfHeight = stone.GetHeight() * 0.5f;

            positions.Add(new StonePositionData
            {
                Stone = stone,
                TargetHeight = height + halfHeight
            });

            height = stone.transform.position.y + halfHeight;
        }

        private void FixedUpdate()
        {
            foreach (var data in positions)
            {
                if (!data.TargetHeightAchieved &&
                    data.Stone.transform.position.y <= data.TargetHeight + heightTolerance)
                {
                    data.TargetHeightAchieved = true;
                    stoneFreezer.Freeze(data.Stone);
                }
            }
        }

        /// <summary>
        /// Takes the top of the highest stone still standing in the tower, or the ground.
        /// </summary>
        public void UpdateToActualHeight()
        {
            height = groundHeight;

            for (int i = 0; i <= stackController.CurrentIndex; i++)
            {
                var stone = stackController.GetStone(i);
                if (stone.StackedUp && !stone.Dead && stone.gameObject.activeInHierarchy)
                {
                    height = Mathf.Max(height, stone.transform.position.y + stone.GetHeight() * 0.5f);
                }
            }
        }
    }
}

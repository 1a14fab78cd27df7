using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Game.Common;
using H.Games.StackEyes.Gameplay.Game.Stack.Containers;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Stack.Scalers;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Spawners
{
    /// <summary>
    /// One kind of obstacle from one side: its pool, its size and its speed by stack index.
    /// </summary>
    public class SpawnerConfig : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private bool fromRight;
        [SerializeField] private ValueController speedController;

        [Header("Dependencies")]
        [SerializeField] private ObjectContainer container;
        [SerializeField] private ItemScaler scaler;
        [SerializeField] private SpriteCollectionProvider spriteCollectionProvider;
        [SerializeField] private Transform player;

        private int current = -1;

        public ValueController SpeedController { get { return speedController; } }

        /// <summary>
        /// Hides every pooled obstacle.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < container.GetSize(); i++)
            {
                container.Get(i).SetActive(false);
            }

            current = -1;
        }

        /// <summary>
        /// Sends the next pooled obstacle across, its bottom on the stack's top. A standard one keeps
        /// the template's size.
        /// </summary>
        public Obstacle Spawn(float leftBound, float rightBound, float stackHeight, int index, bool forceStandard)
        {
            current++;

            var obstacle = container.Create(current).GetComponent<Obstacle>();
            obstacle.ResetWithChildren();

            // A pooled copy may come back frozen in the stack or freed after a death.
            var body = obstacle.GetComponent<Rigidbody2D>();
            body.bodyType = RigidbodyType2D.Dynamic;
            body.constraints = RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;

            if (scaler != null && !forceStandard)
            {
                scaler.Scale(obstacle);
            }

            obstacle.Speed = speedController.GetValue(index);

            // Prefabs cannot hold scene objects, so the copy gets them here.
            var initializer = obstacle.GetComponent<RandomSpriteCollectionInitializer>();
            if (initializer != null)
            {
                initializer.Provider = spriteCollectionProvider;
            }

            var shine = obstacle.GetComponent<StoneShine>();
            if (shine != null)
            {
                shine.Target = player;
            }

            var height = Mathf.Max(obstacle.GetHeight(), CircleColliderUtils.GetYRadius(obstacle));
            var y = stackHeight + height * 0.5f;
            var start = new Vector3(fromRight ? rightBound : leftBound, y, 0);
            var end = new Vector3(fromRight ? leftBound : rightBound, y, 0);

            obstacle.InitMoveConstraints(start, end);
            obstacle.StartMoving();

            return obstacle;
        }
    }
}

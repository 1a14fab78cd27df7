using H.Games.StackEyes.Gameplay.Common;
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game.Stack.Spawners
{
    /// <summary>
    /// Sends the obstacles one after another at the stack's height, between bounds that widen with
    /// the stack. Stones join the stack as they come; extra stones come as a column of their own.
    /// </summary>
    public class SpawnController : MonoBehaviour, IResettable
    {
        public UnityAction<Stone> OnStoneCreated;
        public UnityAction<Obstacle> OnObstacleCreated;
        public UnityAction OnExtraStonesCreated;

        /// <summary>
        /// Set by a continue: the next obstacle comes from the continue spawner, at once.
        /// </summary>
        [HideInInspector] public bool ShouldSpawnContinueStone;

        [Header("Settings")]
        [SerializeField] private ValueController spawnBound;
        [SerializeField] private int extraStonesCount;

        [Header("Spawners")]
        [SerializeField] private Spawner obstaclesSpawner;
        [SerializeField] private Spawner continueSpawner;
        [SerializeField] private Spawner extraSpawner;

        [Header("Dependencies")]
        [SerializeField] private StackController stackController;
        [SerializeField] private StackHeightController stackHeightController;

        private Obstacle current;

        public void Reset()
        {
            ShouldSpawnContinueStone = false;
            current = null;
        }

        /// <summary>
        /// The bounds reach their widest at toIndex, like the zoom.
        /// </summary>
        public void MoveSpawnBoundsIndicies(int toIndex)
        {
            spawnBound.Duration = toIndex;
        }

        public void SpawnStartStone()
        {
            Spawn(obstaclesSpawner, true);
        }

        public void StartNextObstacle()
        {
            Spawn(obstaclesSpawner, false);
        }

        /// <summary>
        /// Extra stones come from both sides, one above the other, and stop in the middle.
        /// </summary>
        public void SpawnExtraStones()
        {
            var index = stackController.CurrentIndex + 1;
            var bound = spawnBound.GetValue(index);
            var height = stackHeightController.Height;

            for (int i = 0; i < extraStonesCount; i++)
            {
                var stone = (Stone)extraSpawner.Spawn(-bound, bound, height, i, false);
                stone.MakeExtraJumpable();
                stone.OnDeactivated -= ProcessExtraStoneStopped;
                stone.OnDeactivated += ProcessExtraStoneStopped;
                height += stone.GetHeight();

                if (OnStoneCreated != null)
                {
                    OnStoneCreated(stone);
                }
            }

            if (OnExtraStonesCreated != null)
            {
                OnExtraStonesCreated();
            }
        }

        private void Update()
        {
            if (ShouldSpawnContinueStone)
            {
                ShouldSpawnContinueStone = false;
                Spawn(continueSpawner, false);
            }
        }

        private void Spawn(Spawner spawner, bool forceStandard)
        {
            var index = stackController.CurrentIndex + 1;
            var bound = spawnBound.GetValue(index);

            current = spawner.Spawn(-bound, bound, stackHeightController.Height, index, forceStandard);
            current.OnDeactivated -= ProcessDeactivated;
            current.OnDeactivated += ProcessDeactivated;

            var stone = current.GetComponent<Stone>();
            if (stone != null)
            {
                stackController.AddStone(stone);

                if (OnStoneCreated != null)
                {
                    OnStoneCreated(stone);
                }
            }
            else if (OnObstacleCreated != null)
            {
                OnObstacleCreated(current);
            }
        }

        /// <summary>
        /// An obstacle that went all the way across is put away, and the next one comes.
        /// </summary>
        private void ProcessDeactivated(Obstacle obstacle)
        {
            obstacle.gameObject.SetActive(false);

            if (obstacle == current)
            {
                StartNextObstacle();
            }
        }

        private void ProcessExtraStoneStopped(Obstacle obstacle)
        {
            ((Stone)obstacle).StopMoving();
        }
    }
}

/*
 * Moves an eye around its parent's center so that it looks toward the most recently spawned stone
 * or obstacle. The eye's offset grows linearly with the target's distance, from minRadius at
 * minTargetDistance to maxRadius at maxTargetDistance. Spawn events set the target. Stacking that
 * same stone, or the player dying, clears it, and the eye then drifts back to center. Each Update
 * computes the desired point and steps toward it by at most velocity.
 */
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Gameplay.Game.Stack;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Stack.Spawners;
using H.Games.StackEyes.Gameconfig;
using H.Common;
using H.Games.StackEyes.Extensions;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Game.Player
{
	public class EyeTracker : MonoBehaviour
	{
		[Header("Eye settings")]
		[SerializeField]
		private Vector3 center;
		[SerializeField]
		private float minRadius;
		[SerializeField]
		private float maxRadius;
		/// <summary>
		/// This value, like targetDistanceRangeLength, is computed once in Awake. Inspector changes
		/// made at runtime therefore don't update it.
		/// </summary>
		private float radiusRangeLength;

		[Header("Track settings")]
		[SerializeField]
		private Vector2 targetOffset;
		[SerializeField]
		private float minTargetDistance;
		[SerializeField]
		private float maxTargetDistance;
		private float targetDistanceRangeLength;
		/// <summary>
		/// This is a distance moved per frame, not per second, because Update does not scale it by
		/// deltaTime.
		/// </summary>
		[SerializeField]
		private float velocity;

		[Header("Dependencies")]
		[SerializeField]
		private PlayerController playerController;
		[SerializeField]
		private SpawnController spawnController;
		[SerializeField]
		private StackUpController stackUpController;

		/// <summary>
		/// Holds only the latest spawned object, so each new spawn replaces the previous target.
		/// </summary>
		private Transform target;


		//==============================================================


		private void Awake()
		{
			radiusRangeLength = maxRadius - minRadius;
			targetDistanceRangeLength = maxTargetDistance - minTargetDistance;
		}

		private void Start()
		{
		}

		//==============================================================


		private void OnEnable()
		{
			playerController.OnStateChanged += ProcessPlayerStateChanged;
			spawnController.OnStoneCreated += ProcessStoneCreated;
			spawnController.OnObstacleCreated += ProcessObstacleCreated;
			stackUpController.OnStackedUpCorrectly += ProcessStackedUpCorrectly;
			stackUpController.OnStackedUpWrongly += ProcessStackedUpWrongly;
		}
    	private void OnDisable()
		{
			if (playerController != null)
			{
				playerController.OnStateChanged -= ProcessPlayerStateChanged;
			}
			if (spawnController != null)
			{
				spawnController.OnStoneCreated -= ProcessStoneCreated;
				spawnController.OnObstacleCreated -= ProcessObstacleCreated;
			}
			if (stackUpController != null)
			{
				stackUpController.OnStackedUpCorrectly -= ProcessStackedUpCorrectly;
				stackUpController.OnStackedUpWrongly -= ProcessStackedUpWrongly;
			}
		}


		//==============================================================


		private void ProcessPlayerStateChanged(PlayerController.StateEnum state)
		{
			if (state == PlayerController.StateEnum.Dead)
			{
				// After death the eye stops tracking and settles back at center.
				target = null;
			}
		}
		private void ProcessStoneCreated(Stone stone)
		{
			StartWatching(stone.transform);
		}
		private void ProcessObstacleCreated(Obstacle obstacle)
		{
			StartWatching(obstacle.transform);
		}
		private void StartWatching(Transform targetTransform)
		{
			target = targetTransform;
		}
		private void ProcessStackedUpCorrectly(Stone stone)
		{
			StopWatching(stone.transform);
		}
		private void ProcessStackedUpWrongly(Stone stone)
		{
			StopWatching(stone.transform);
		}
		private void StopWatching(Transform targetTransform)
		{
			// The target is cleared only if the stacked stone is the one being watched, so
			// stacking an older stone can't drop a newer target.
			if (target == targetTransform)
			{
				target = null;
			}
		}

		//==============================================================
		
		
		private void Update()
		{
			Vector3 newPosition = CalculateNewPosition();
			MoveToPosition(newPosition);
		}
		private Vector3 CalculateNewPosition()
		{
			Vector3 newPosition = transform.parent.position + center;

			if (target != null)
			{
				// The direction is measured from the parent, not from the eye, and aims at the
				// target plus targetOffset.
				Vector2 targetDirVec = (Vector2)target.position + targetOffset - (Vector2)transform.parent.position;
				float targetDistance = targetDirVec.magnitude;

				// Outside the distance band, the eye goes back to the plain center.
				if(targetDistance >= minTargetDistance && targetDistance <= maxTargetDistance)
				{
					// Take distances 1 to 5, radii 0.1 to 0.3, and a distance of 3. That gives 2 ×
					// 0.2 / 4 + 0.1, which is 0.2.
					float radius = (targetDistance - minTargetDistance) * radiusRangeLength / targetDistanceRangeLength + minRadius;
					newPosition += (Vector3)targetDirVec.normalized * radius;
				}
			}

			return newPosition;
		}
		private void MoveToPosition(Vector3 position)
		{
			Vector3 dirVec = position - transform.position;

			// The eye snaps to the point when it is closer than one step, so it doesn't overshoot
			// or jitter.
			if (dirVec.magnitude < velocity)
			{
				transform.position = position;
			}
			else
			{
				transform.position += dirVec.normalized * velocity;
			}
		}
	}
}

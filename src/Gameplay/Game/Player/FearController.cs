/*
 * Judges each frame whether the most recently spawned stone or obstacle threatens this object. The
 * object is in danger if the target is not far enough below and is moving sideways toward it. The
 * result is published as a Safe/InDanger state plus a fear ratio from 0 to 1. The target comes
 * from spawn events and is cleared when that stone is stacked or when StopWatching() is called.
 * The distance thresholds for the ratio depend on the current stack height.
 */
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Game.Stack;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Stack.Spawners;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Game.Player
{
	public class FearController : MonoBehaviour
	{
		public UnityAction<StateEnum> OnStateChanged;

		[Header("Settings")]
		[SerializeField]
		private ValueController minTargetDistance;
		[SerializeField]
		private ValueController maxTargetDistance;
		[SerializeField]
		private float safeHeight;

		[Header("Dependencies")]
		[SerializeField]
		private SpawnController spawnController;
		[SerializeField]
		private StackController stackController;
		[SerializeField]
		private StackUpController stackUpController;

		private Movable target;
		private StateEnum state;
		/// <summary>
		/// This stays 0 whenever the state is Safe.
		/// </summary>
		private float fearRatio;


		//==============================================================


		public StateEnum State
		{
			// Subscribers hear only real transitions. Since state starts as Safe, the first Safe
			// assignment raises nothing.
			set
			{
				if(state != value)
				{
					state = value;
					if (OnStateChanged != null)
					{
						OnStateChanged(state);
					}
				}
			}
		}

		public float FearRatio
		{
			get {
				return fearRatio;
			}
		}


		//==============================================================


		private void Start()
		{
		}
		private void OnEnable()
		{
			spawnController.OnStoneCreated += ProcessStoneCreated;
			spawnController.OnObstacleCreated += ProcessObstacleCreated;
			stackUpController.OnStackedUpCorrectly += ProcessStackedUpCorrectly;
			stackUpController.OnStackedUpWrongly += ProcessStackedUpWrongly;
		}
		private void OnDisable()
		{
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


		private void ProcessStoneCreated(Stone stone)
		{
			StartWatching(stone.GetComponent<Movable>());
		}
		private void ProcessObstacleCreated(Obstacle obstacle)
		{
			StartWatching(obstacle.GetComponent<Movable>());
		}
		private void StartWatching(Movable targetMovable)
		{
			target = targetMovable;
		}
		private void ProcessStackedUpWrongly(Stone stone)
		{
			StopWatching(stone.GetComponent<Movable>());
		}
		private void ProcessStackedUpCorrectly(Stone stone)
		{
			StopWatching(stone.GetComponent<Movable>());
		}
		private void StopWatching(Movable targetMovable)
		{
			// The target is cleared only when the stacked stone is the current target.
			if (target == targetMovable)
			{
				target = null;
			}
		}
		public void StopWatching()
		{
			target = null;
			// Recomputes at once so that State and FearRatio are Safe/0 without waiting for the
			// next Update.
			UpdateFear();
		}

		//==============================================================
		
		
		private void Update()
		{
			UpdateFear();
		}
		private void UpdateFear()
		{
			bool inDanger = IsInDanger();

			if (inDanger)
			{
				State = StateEnum.InDanger;
				fearRatio = CalculateFearRatio();
			}
			else
			{
				State = StateEnum.Safe;
				fearRatio = 0;
			}
		}
		private bool IsInDanger()
		{
			if (target == null)
			{
				return false;
			}

			// A target that is at least safeHeight below this object never counts as danger.
			if (transform.position.y - target.transform.position.y >= safeHeight)
			{
				return false;
			}

			// Danger requires horizontal approach, meaning the target is left and moving right, or
			// right and moving left. Zero horizontal velocity or equal x counts as safe.
			if ((target.transform.position.x < transform.position.x && target.Velocity.x > 0) ||
				(target.transform.position.x > transform.position.x && target.Velocity.x < 0))
			{
				return true;
			}

			return false;
		}
		private float CalculateFearRatio()
		{
			int stackHeight = stackController.CurrentIndex;

			float minDist = minTargetDistance.GetValue(stackHeight);
			float maxDist = maxTargetDistance.GetValue(stackHeight);
			float distRange = maxDist - minDist;
			// The Vector2 conversion drops z, so only the 2D distance counts.
			Vector2 distVec = target.transform.position - transform.position;
			float dist = distVec.magnitude;
			// Both thresholds are scaled by the target's speed, so fear is 1 at or below minDist ×
			// speed and 0 at or beyond maxDist × speed. With minDist 1, maxDist 3, speed 2 and a
			// distance of 4, the result is (4 − 2) / 2 / 2 = 0.5, so fear is 0.5.
			float result = (dist - minDist * target.Speed) / distRange / target.Speed;

			return 1 - Mathf.Clamp(result, 0, 1);
		}


		//==============================================================


		public enum StateEnum
		{
			Safe,
			InDanger
		}
	}
}

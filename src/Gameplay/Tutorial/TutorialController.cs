/*
 * Drives the in-game tutorial as a phase machine: jump, spawn and player events advance a phase
 * value, which is pushed to the Animator as the integer "phase". In each Pre phase a matching
 * spawned obstacle becomes the target and is moved 10 units along negative z. The next jump then
 * enters the main phase with slow motion and a fade-in. Stone spawns, extra stones, death or the
 * phase's own jump state end it through EndPhase, which undoes the offset and the slow motion and
 * steps to the next phase. While a main phase runs, Update places the highlight circle on the
 * target or the player.
 */
using UnityEngine;
using H.Games.StackEyes.Gameplay.Controllers.Misc;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Stack.Spawners;
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Game.Stack;

namespace H.Games.StackEyes.Gameplay.Tutorial
{
	[RequireComponent(typeof(Animator))]
	public class TutorialController : MonoBehaviour, Common.IResettable
	{
		/// <summary>
		/// Values are stepped with ++ and += 2, so the declaration order is the tutorial order:
		/// Start (0) moves to PreSoftFall (1), StrongFallForbidden (6) ends at None (7), and
		/// Continue (8) is reached only through SwitchToContinue.
		/// </summary>
		private enum PhaseEnum
		{
			Start,
			PreSoftFall,
			SoftFall,
			PreStrongFall,
			StrongFall,
			PreStrongFallForbidden,
			StrongFallForbidden,
			None,
			Continue
		}

		#region Inspector variables

		[Header("Common Settings")]
		[SerializeField] private Vector3 textOffset;
		[SerializeField] private Vector3 continueTextOffset;
		[SerializeField] private ValueController circleBound;

		[Header("Strong Fall Settings")]
		[SerializeField] private SpriteRenderer strongFallCircle;
		[SerializeField] private TextMesh strongFallText;

		[Header("Soft Fall Settings")]
		[SerializeField] private SpriteRenderer softFallCircle;
		[SerializeField] private TextMesh softFallText;

		[Header("Strong Fall Forbitten Settings")]
		[SerializeField] private SpriteRenderer strongFallForbiddenCircle;
		[SerializeField] private TextMesh strongFallForbiddenText;

		[Header("Continue Settings")]
		[SerializeField] private SpriteRenderer continueCircle;
		[SerializeField] private TextMesh continueText;

		[Header("Dependencies")]
		[SerializeField] private TimeController timeController;
		[SerializeField] private FadeController fadeController;
		[SerializeField] private JumpController jumpController;
		[SerializeField] private SpawnController spawnController;
		[SerializeField] private PlayerController playerController;
		[SerializeField] private StackController stackController;

		#endregion

		/// <summary>
		/// Moves the followed obstacle 10 units along negative z while it is highlighted; EndPhase
		/// subtracts the same amount to restore it.
		/// </summary>
		private readonly Vector3 obstacleDepthOffset = Vector3.back * 10.0f;

		private Animator animator;

		private PhaseEnum phase;
		private PhaseEnum previousPhase;
		private Obstacle targetToFollow;
		/// <summary>
		/// True between StartSlowMotion and EndPhase, so SlowDown/FadeIn and SpeedUp/FadeOut each
		/// run once per main phase.
		/// </summary>
		private bool slowMotion;
		/// <summary>
		/// Set only when a qualifying target has been picked in a Pre phase, and a jump needs it to
		/// enter the main phase; this keeps targetToFollow set while the circle updates read it.
		/// </summary>
		private bool canLaunchMainPhase;

		private PhaseEnum Phase
		{
			get { return phase; }
			set
			{
				// The Animator is written only when the value actually changes, so assigning the
				// current phase makes no Animator call.
				if (phase != value)
				{
					phase = value;
					animator.SetInteger("phase", (int)phase);
				}
			}
		}

		private void Awake()
		{
			animator = GetComponent<Animator>();
		}

		private void Start()
		{
			circleBound.Init();
		}

		/// <summary>
		/// Returns the tutorial to its first phase; because the setter skips equal values, the
		/// Animator is not touched if the phase is already Start.
		/// </summary>
		public void Reset()
		{
			Phase = PhaseEnum.Start;
		}

		private void OnEnable()
		{
			jumpController.OnStateChanged += ProcessJumpStateChanged;
			spawnController.OnStoneCreated += ProcessStoneCreated;
			spawnController.OnObstacleCreated += ProcessObstacleCreated;
			spawnController.OnExtraStonesCreated += ProcessExtraStonesCreated;
			playerController.OnStateChanged += ProcessPlayerStateChanged;
		}

		/// <summary>
		/// The controllers may already be destroyed when this runs during teardown, hence the Unity
		/// null checks before unsubscribing.
		/// </summary>
		private void OnDisable()
		{
			if (jumpController != null)
			{
				jumpController.OnStateChanged -= ProcessJumpStateChanged;
			}

			if (spawnController != null)
			{
				spawnController.OnStoneCreated -= ProcessStoneCreated;
				spawnController.OnObstacleCreated -= ProcessObstacleCreated;
				spawnController.OnExtraStonesCreated -= ProcessExtraStonesCreated;
			}

			if (playerController != null)
			{
				playerController.OnStateChanged -= ProcessPlayerStateChanged;
			}
		}

		#region handle jump controller

		/// <summary>
		/// Routes each jump state change to the handler for the current phase; in None the change
		/// is ignored.
		/// </summary>
		private void ProcessJumpStateChanged(JumpController.StateEnum state)
		{
			switch (Phase)
			{
				case PhaseEnum.Start:
					ProcessStartJumpStateChanged(state);
					break;

				case PhaseEnum.Continue:
					ProcessContinueJumpStateChanged(state);
					break;

				case PhaseEnum.PreSoftFall:
					ProcessPreSoftFallJumpStateChanged(state);
					break;

				case PhaseEnum.SoftFall:
					ProcessSoftFallJumpStateChanged(state);
					break;

				case PhaseEnum.PreStrongFall:
					ProcessPreStrongFallJumpStateChanged(state);
					break;

				case PhaseEnum.StrongFall:
					ProcessStrongFallJumpStateChanged(state);
					break;

				case PhaseEnum.PreStrongFallForbidden:
					ProcessPreStrongFallForbiddenJumpStateChanged(state);
					break;

				case PhaseEnum.StrongFallForbidden:
					ProcessStrongFallForbiddenJumpStateChanged(state);
					break;
			}
		}

		private void ProcessStartJumpStateChanged(JumpController.StateEnum state)
		{
			if (state == JumpController.StateEnum.Jumping)
			{
				Phase++;
			}
		}

		/// <summary>
		/// Resumes the phase saved by SwitchToContinue as soon as the player jumps again.
		/// </summary>
		private void ProcessContinueJumpStateChanged(JumpController.StateEnum state)
		{
			if (state == JumpController.StateEnum.Jumping)
			{
				Phase = previousPhase;
			}
		}

		/// <summary>
		/// A jump starts SoftFall only after a spiky target has been chosen; otherwise the phase
		/// waits for a later jump.
		/// </summary>
		private void ProcessPreSoftFallJumpStateChanged(JumpController.StateEnum state)
		{
			switch (state)
			{
				case JumpController.StateEnum.Jumping:
					if (canLaunchMainPhase)
					{
						StartSlowMotion();
						Phase++;
					}
					break;
			}
		}

		private void ProcessSoftFallJumpStateChanged(JumpController.StateEnum state)
		{
			switch (state)
			{
				case JumpController.StateEnum.SoftFlying:
					EndPhase();
					break;
			}
		}

		private void ProcessPreStrongFallJumpStateChanged(JumpController.StateEnum state)
		{
			// Any jump state here adds 2, turning PreStrongFall (3) into PreStrongFallForbidden
			// (5).
			Phase += 2;
		}

		private void ProcessStrongFallJumpStateChanged(JumpController.StateEnum state)
		{
			switch (state)
			{
				case JumpController.StateEnum.StrongFalling:
					EndPhase();
					break;
			}
		}

		private void ProcessPreStrongFallForbiddenJumpStateChanged(JumpController.StateEnum state)
		{
			switch (state)
			{
				case JumpController.StateEnum.Jumping:
					if (canLaunchMainPhase)
					{
						StartSlowMotion();
						Phase++;
					}
					break;
			}
		}

		/// <summary>
		/// Any kind of fall ends the forbidden strong fall phase.
		/// </summary>
		private void ProcessStrongFallForbiddenJumpStateChanged(JumpController.StateEnum state)
		{
			switch (state)
			{
				case JumpController.StateEnum.SoftFalling:
				case JumpController.StateEnum.SimpleFalling:
				case JumpController.StateEnum.StrongFalling:
					EndPhase();
					break;
			}
		}

		#endregion

		#region handle spawn controller

		private void ProcessStoneCreated(Stone stone)
		{
			ProcessTargetCreated(stone);
		}

		private void ProcessObstacleCreated(Obstacle obstacle)
		{
			ProcessTargetCreated(obstacle);
		}

		/// <summary>
		/// Extra stones appearing end any running main phase.
		/// </summary>
		private void ProcessExtraStonesCreated()
		{
			switch (Phase)
			{
				case PhaseEnum.SoftFall:
				case PhaseEnum.StrongFall:
				case PhaseEnum.StrongFallForbidden:
					EndPhase();
					break;
			}
		}

		/// <summary>
		/// In a Pre phase a new stone or obstacle may become the tutorial target; during a main
		/// phase, any new one ends that phase.
		/// </summary>
		private void ProcessTargetCreated(Obstacle obstacle)
		{
			switch (Phase)
			{
				case PhaseEnum.PreSoftFall:
					TryStartTutorialPhase(softFallText, obstacle, IsSpiky(obstacle));
					break;

				case PhaseEnum.PreStrongFallForbidden:
					TryStartTutorialPhase(strongFallForbiddenText, obstacle, IsFragile(obstacle));
					break;

				case PhaseEnum.SoftFall:
					EndPhase();
					break;

				case PhaseEnum.StrongFall:
				case PhaseEnum.StrongFallForbidden:
					EndPhase();
					break;
			}
		}

		/// <summary>
		/// canStart is the target check for the phase: IsSpiky for the soft fall, IsFragile for the
		/// forbidden strong fall.
		/// </summary>
		private void TryStartTutorialPhase(TextMesh text, Obstacle target, bool canStart)
		{
			if (canStart)
			{
				canLaunchMainPhase = true;
				InitObstacleTutorial(text, target);
			}
		}
		
		private void InitObstacleTutorial(TextMesh text, Obstacle target)
		{
			targetToFollow = target;
			targetToFollow.transform.position += obstacleDepthOffset;
			// Keeps the text's x and z, moves it to the target's height, then adds textOffset.
			text.transform.position = new Vector3(text.transform.position.x, targetToFollow.transform.position.y, text.transform.position.z) + textOffset;
		}

		private void StartSlowMotion()
		{
			if (!slowMotion)
			{
				slowMotion = true;
				timeController.SlowDown();
				fadeController.FadeIn();
			}
		}

		/// <summary>
		/// This is the exit shared by every main phase. It restores the target's depth, undoes the
		/// slow motion, clears the launch flag and steps the phase by one, so SoftFall (2) becomes
		/// PreStrongFall (3).
		/// </summary>
		private void EndPhase()
		{
			if (targetToFollow != null)
			{
				targetToFollow.transform.position -= obstacleDepthOffset;
				targetToFollow = null;
			}

			if (slowMotion)
			{
				slowMotion = false;
				timeController.SpeedUp();
				fadeController.FadeOut();
			}

			canLaunchMainPhase = false;
			Phase++;
		}

		/// <summary>
		/// Any obstacle without a Stone component counts as spiky.
		/// </summary>
		private bool IsSpiky(Obstacle obstacle)
		{
			return obstacle.GetComponent<Stone>() == null;
		}

		private bool IsFragile(Obstacle obstacle)
		{
			return obstacle.GetComponent<FragileStone>() != null;
		}

		#endregion

		#region handle player controller

		/// <summary>
		/// Death during a main phase ends it, the same way a finished step does.
		/// </summary>
		private void ProcessPlayerStateChanged(PlayerController.StateEnum state)
		{
			switch (state)
			{
				case PlayerController.StateEnum.Dead:
					switch (Phase)
					{
						case PhaseEnum.SoftFall:
						case PhaseEnum.StrongFall:
						case PhaseEnum.StrongFallForbidden:
							EndPhase();
							break;
					}
					break;
			}
		}

		#endregion

		private void Update()
		{
			UpdateCircleSprite();
		}

		#region handle circle sprite

		/// <summary>
		/// Only main phases move a circle; in all other phases the circles stay where they are.
		/// </summary>
		private void UpdateCircleSprite()
		{
			switch (Phase)
			{
				case PhaseEnum.SoftFall:
					UpdateObstacleTutorial(softFallCircle.transform);
					break;

				case PhaseEnum.StrongFall:
					UpdatePlayerTutorial(strongFallCircle.transform, strongFallText.transform);
					break;

				case PhaseEnum.StrongFallForbidden:
					UpdateObstacleTutorial(strongFallForbiddenCircle.transform);
					break;
			}
		}

		/// <summary>
		/// Places the circle at the target's upper corner on the side it moves toward: half the
		/// collider size, with x mirrored when the target moves left, then x clamped to
		/// ±circleBound for the current stack index. Example: a target at x = -4 with half width 1,
		/// moving left, gives -5, and a bound of 3 clamps that to -3.
		/// </summary>
		private void UpdateObstacleTutorial(Transform circle)
		{
			var circlePosition = (Vector3)(BoxColliderUtils.GetSize(targetToFollow) * 0.5f);

			if (targetToFollow.Velocity.x < 0.0f)
			{
				circlePosition.x *= -1.0f;
			}

			circlePosition += targetToFollow.transform.position;

			float circleBoundValue = circleBound.GetValue(stackController.CurrentIndex);

			if (circlePosition.x > circleBoundValue)
			{
				circlePosition.x = circleBoundValue;
			}
			else if (circlePosition.x < -circleBoundValue)
			{
				circlePosition.x = -circleBoundValue;
			}

			circle.position = circlePosition;
		}

		/// <summary>
		/// Puts the circle on the player's lower-right corner (half size with y negated) and the
		/// text at the circle's position plus textOffset.
		/// </summary>
		private void UpdatePlayerTutorial(Transform circle, Transform text)
		{
			var circlePosition = (Vector3)(BoxColliderUtils.GetSize(playerController) * 0.5f);
			circlePosition.y *= -1.0f;
			circle.position = playerController.transform.position + circlePosition;
			text.position = circle.position + textOffset;
		}

		#endregion

		/// <summary>
		/// Marks the player's lower-right corner with the continue circle and aligns the text to
		/// its height plus continueTextOffset. It saves the current phase so that the next jump
		/// returns to it.
		/// </summary>
		public void SwitchToContinue()
		{
			var position = playerController.transform.position;
			var size = BoxColliderUtils.GetSize(playerController);
			position += new Vector3(size.x, -size.y, 0.0f) * 0.5f;

			continueCircle.transform.position = position;
			continueText.transform.position = new Vector3(continueText.transform.position.x, position.y, continueText.transform.position.z) + continueTextOffset;

			previousPhase = Phase;
			Phase = PhaseEnum.Continue;
		}
	}
}

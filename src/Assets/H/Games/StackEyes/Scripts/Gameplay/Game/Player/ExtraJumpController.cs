/*
 * Makes the player's jump controller allow an extra jump once scoring reaches its top multiplier.
 * The component subscribes to the score controller's multiplier updates while enabled, and
 * unsubscribes when disabled.
 */
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Controllers;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.H.Games.StackEyes.Scripts.Gameplay.Game.Player
{
	public class ExtraJumpController : MonoBehaviour
	{
		[Header("Dependencies")]
		[SerializeField]
		private JumpController jumpController;
		[SerializeField]
		private ScoreController scoreController;


		private void OnEnable()
		{
			scoreController.OnMultiplierUpdated += ProcessMultiplierUpdated;
		}
		private void OnDisable()
		{
			// The null check covers teardown, when the score controller may already be destroyed.
			if (scoreController != null)
			{
				scoreController.OnMultiplierUpdated -= ProcessMultiplierUpdated;
			}
		}

		
		/// <summary>
		/// This runs on every multiplier change but acts only when the maximum is reached.
		/// </summary>
		private void ProcessMultiplierUpdated()
		{
			if (scoreController.MaxMultiplierReached)
			{
				jumpController.MakeExtraJumpable();
			}
		}
		
	}
}

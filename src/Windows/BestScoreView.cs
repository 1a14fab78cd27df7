/*
 * Shows the saved best score, or hides itself when no game has been played yet.
 */
using H.Common;
using H.Games.StackEyes.Gameconfig;
using UnityEngine;
using UnityEngine.UI;

namespace H.Games.StackEyes.Windows
{
	public class BestScoreView : MonoBehaviour
	{
		[SerializeField] private Text scoreField;

		private void Start()
		{
			StackEyesSaveData save = BriroVik.Save.GetGameSave<StackEyesSaveData>();

			if (save.GetGamesPlayed() == 0)
			{
				DisableView();
			}
			else
			{
				SetScore(save.GetBestScore());
			}
		}

		private void DisableView()
		{
			gameObject.SetActive(false);
		}

		private void SetScore(long score)
		{
			// The custom format "0" prints the whole number without group separators.
			scoreField.text = score.ToString("0");
		}
	}
}

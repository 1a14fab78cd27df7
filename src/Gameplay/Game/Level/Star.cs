/*
 * Fades a star's sprite through a list of alpha values, one tween after another. It then reports
 * back through OnShown so a spawner can reuse it.
 */
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Extensions;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

namespace H.Games.StackEyes.Gameplay.Game.Level
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class Star : MonoBehaviour
	{
		public UnityAction<Star> OnShown;
		[SerializeField]
		private float[] alphas;

		private SpriteRenderer spriteRenderer;


		//==============================================================


		public StateEnum State { get; private set; }


		//==============================================================


		private void Awake()
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
		}


		private void Start()
		{
		}


		//==============================================================


		public void Show(float duration)
		{
            State = StateEnum.Visible;
            // The total duration is split evenly across the steps. For example, 1.5 seconds with
            // three alphas gives 0.5 seconds per step.
            ShowNextAnimation(duration / alphas.Length, 0);
		}
		private void ShowNextAnimation(float duration, int index)
		{
            if (index < alphas.Length)
            {
			    spriteRenderer.DOColor(spriteRenderer.color.SetAlpha(alphas[index]), duration)
			    	.OnComplete(() =>{
			    		// Each completed tween starts the next one, so the steps run strictly in
			    		// array order.
			    		ShowNextAnimation(duration, index + 1);
			    	});
            }
            else
            {
                // The star counts as Visible only while its fade sequence runs. Returning to
                // Hidden marks it as free for the next spawn.
                State = StateEnum.Hidden;
				if (OnShown != null)
				{
					OnShown(this);
				}
            }
		}


		//==============================================================


		public enum StateEnum {
			/// <summary>
			/// Hidden is the default value, so a newly created star is available at once.
			/// </summary>
			Hidden,
			Visible
		}
	}
}

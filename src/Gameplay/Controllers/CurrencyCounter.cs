/*
 * Adds one unit of soft currency to the shop each time GameplayController raises its
 * currency-collected event, subscribing only while this component is enabled.
 */
using H.Common;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Controllers
{
    public class CurrencyCounter : MonoBehaviour
    {
        [SerializeField]
        private GameplayController gameplayController;

        private void OnEnable()
        {
            gameplayController.OnCurrencyCollected += ProcessCurrencyCollected;
        }

        private void OnDisable()
        {
            // On teardown the referenced controller may already be destroyed, and Unity's ==
            // reports a destroyed object as null, so unsubscribing is skipped then.
            if (gameplayController != null)
            {
                gameplayController.OnCurrencyCollected -= ProcessCurrencyCollected;
            }
        }

        private void ProcessCurrencyCollected()
        {
            HCommon.Shop.TryAddSoftCurrency(1);
        }
    }
}

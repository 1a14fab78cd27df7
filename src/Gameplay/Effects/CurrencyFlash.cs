/*
 * Shows an effect at each collected currency item after a set delay, listening to the spawner's
 * OnCurrencyCollected event only while enabled.
 */
using System.Collections;
using UnityEngine;

using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Stack.Spawners;

namespace H.Games.StackEyes.Gameplay.Effects
{
    public class CurrencyFlash : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private GameObject template;
        [SerializeField] private float delay;
        [SerializeField] private Vector3 offset;

        [Header("Dependencies")]
        [SerializeField] private CurrencySpawner currencySpawner;

        private void OnEnable()
        {
            currencySpawner.OnCurrencyCollected += ProcessCurrencyCollected;
        }

        private void OnDisable()
        {
            // Destroyed Unity objects compare equal to null, so this skips unsubscribing when the
            // spawner is already gone.
            if (currencySpawner != null)
            {
                currencySpawner.OnCurrencyCollected -= ProcessCurrencyCollected;
            }
        }

        private void ProcessCurrencyCollected(Transform currency)
        {
            // Each collection runs its own coroutine, so collections that overlap each get a
            // flash.
            StartCoroutine(ShowFlash(currency));
        }

        private IEnumerator ShowFlash(Transform currency)
        {
            yield return new WaitForSeconds(delay);

            var instance = CFX_SpawnSystem.GetNextObject(template, true);
            // The position is read after the delay, so the flash appears where the currency is at
            // that moment, shifted by offset.
            instance.transform.position = currency.position + offset;
        }
    }
}

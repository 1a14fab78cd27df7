/*
 * Spawns a timed series of firework effects around a target: after delay seconds, one effect per
 * entry in offsets with interval seconds between them, raising OnFireworkLaunched after each
 * spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace H.Games.StackEyes.Gameplay.Effects
{
    public class FireworksLauncher : MonoBehaviour
    {
        public UnityAction OnFireworkLaunched;

        [Header("Settings")]
        [SerializeField] private GameObject template;

        [SerializeField] private float delay;
        [SerializeField] private float interval;
        [SerializeField] private Vector3[] offsets;
        /// <summary>
        /// Set only from code, not the Inspector; it raises every spawn position by this many
        /// units.
        /// </summary>
        [System.NonSerialized] public float PlayerHeightOffset = 0;

        private void Start()
        { }

        public void LaunchFireworks(Transform target)
        {
            StartCoroutine(LaunchFireworksCoroutine(target));
        }

        private IEnumerator LaunchFireworksCoroutine(Transform target)
        {
            yield return new WaitForSeconds(delay);

            // target.position is read at each step, so the bursts follow a moving target. With
            // three offsets, delay 0.5 and interval 0.2, effects appear 0.5, 0.7 and 0.9 seconds
            // after the call. An empty offsets array spawns nothing.
            foreach (var offset in offsets)
            {
                var instance = CFX_SpawnSystem.GetNextObject(template, true);
                instance.transform.position = target.position
                    + offset + Vector3.up * PlayerHeightOffset;
                if (OnFireworkLaunched != null)
                {
                    OnFireworkLaunched();
                }

                yield return new WaitForSeconds(interval);
            }
        }
    }
}

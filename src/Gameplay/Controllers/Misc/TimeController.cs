/*
 * Smoothly ramps Time.timeScale, one step per rendered frame. SlowDown lowers it to minTimeScale,
 * and SpeedUp raises it back to the remembered normal scale. Starting either ramp cancels the
 * running one through StopAllCoroutines. fixedDeltaTime is kept at 0.02 times the scale, so
 * physics steps shrink along with time.
 */
using System.Collections;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Controllers.Misc
{
    public class TimeController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField]
        private float minTimeScale;
        [SerializeField]
        private float slowDownStep;
        [SerializeField]
        private float speedUpStep;

        /// <summary>
        /// Normal scale recorded by SlowDown. It stays 0 until SlowDown has run once.
        /// </summary>
        private float defaultTimeScale;

        public void SlowDown()
        {
            StopAllCoroutines();
            StartCoroutine(SlowDownCoroutine());
        }

        private IEnumerator SlowDownCoroutine()
        {
            // A second SlowDown while already slowed keeps the normal scale as the default.
            defaultTimeScale = Mathf.Max(defaultTimeScale, Time.timeScale);

            while (Time.timeScale > minTimeScale)
            {
                Time.timeScale -= slowDownStep;
                // With a scale of 0.5 this gives 0.01 game seconds per step, which is still 0.02
                // real seconds, so the physics rate per real second stays constant.
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
                
                // Clamped so the ramp stops exactly at minTimeScale.
                if (Time.timeScale < minTimeScale)
                {
                    Time.timeScale = minTimeScale;
                    Time.fixedDeltaTime = 0.02f * Time.timeScale;
                }

                yield return null;
                // A paused game (time scale 0) holds the ramp until it resumes.
                while (Time.timeScale == 0)
                {
                    yield return null;
                }
            }
        }

        public void SpeedUp()
        {
            StopAllCoroutines();
            StartCoroutine(SpeedUpCoroutine());
        }

        private IEnumerator SpeedUpCoroutine()
        {
            // Before any SlowDown the target is 0, so the loop doesn't run and the scale is left
            // unchanged.
            while (Time.timeScale < defaultTimeScale)
            {
                Time.timeScale += speedUpStep;
                Time.fixedDeltaTime = 0.02f * Time.timeScale;

                if (Time.timeScale > defaultTimeScale)
                {
                    Time.timeScale = defaultTimeScale;
                    Time.fixedDeltaTime = 0.02f * Time.timeScale;
                }

                yield return null;
                // A paused game (time scale 0) holds the ramp until it resumes.
                while (Time.timeScale == 0)
                {
                    yield return null;
                }
            }
        }
    }
}

/*
 * Ramps a SpriteRenderer's alpha one fixed step per frame. FadeIn raises it to maxFadeAlpha and
 * remembers the alpha it started from. FadeOut lowers it back to that remembered value.
 * defaultFade is only set when a fade-in begins, and before that it is 0, so FadeOut would fade to
 * fully transparent.
 */
using H.Games.StackEyes.Extensions;
using System.Collections;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Controllers.Misc
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class FadeController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField]
        private float maxFadeAlpha;
        [SerializeField]
        private float fadeInStep;
        [SerializeField]
        private float fadeOutStep;

        private SpriteRenderer spriteRenderer;
        private float defaultFade;

        private void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        public void FadeIn()
        {
            StartCoroutine(FadeInCoroutine());
        }

        private IEnumerator FadeInCoroutine()
        {
            float alpha = spriteRenderer.color.a;
            defaultFade = alpha;

            // Steps are per frame and not scaled by time, so the duration depends on frame rate.
            // For example, rising from 0 to 0.5 with step 0.1 takes 5 frames.
            while (alpha < maxFadeAlpha)
            {
                alpha += fadeInStep;

                // Clamped so the last step lands exactly on the target instead of overshooting.
                if (alpha > maxFadeAlpha)
                {
                    alpha = maxFadeAlpha;
                }

                spriteRenderer.color = spriteRenderer.color.SetAlpha(alpha);

                yield return null;
            }
        }

        public void FadeOut()
        {
            StartCoroutine(FadeOutCoroutine());
        }
        
        private IEnumerator FadeOutCoroutine()
        {
            float alpha = spriteRenderer.color.a;

            while (alpha > defaultFade)
            {
                alpha -= fadeOutStep;

                // Clamped for the same reason, stopping exactly at the remembered starting alpha.
                if (alpha < defaultFade)
                {
                    alpha = defaultFade;
                }

                spriteRenderer.color = spriteRenderer.color.SetAlpha(alpha);

                yield return null;
            }
        }
    }
}

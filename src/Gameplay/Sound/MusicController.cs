using DG.Tweening;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Sound
{
    /// <summary>
    /// Cross-fades between menu and game music sources.
    /// </summary>
    public class MusicController : MonoBehaviour
    {
        [SerializeField] private AudioSource gameSource;
        [SerializeField] private AudioSource menuSource;
        private AudioSource currentSource;

        [SerializeField] private float tweenDuration = 0.5f;

        public void PlayGameMusic()
        {
            Tween(currentSource, gameSource, tweenDuration);

            currentSource = gameSource;
        }

        public void PlayMenuMusic()
        {
            Tween(currentSource, menuSource, tweenDuration);

            currentSource = menuSource;
        }

        private void Tween(AudioSource from, AudioSource to, float duration)
        {
            // Asking for the source already playing does nothing.
            if (from != to)
            {
                // Killing running fades first stops an earlier fade from overriding this one.
                from.DOKill();
                to.DOKill();

                to.Play();
                // The source fading out is paused, not stopped, so it resumes from the same point
                // later.
                // Before the first call no source plays, so there is none to fade out.
                if (from != null)
                {
                    from.DOFade(0f, duration).OnComplete(() => from.Pause());
                }
                to.DOFade(1f, duration);
            }
        }
    }
}

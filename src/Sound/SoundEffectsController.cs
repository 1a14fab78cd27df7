/*
 * Turns gameplay and firework events into sounds by subscribing each AudioSource's Play method
 * directly as a handler. OnEnable adds the handlers and OnDisable removes the same ones. This
 * pairing means re-enabling the object does not stack duplicate subscriptions. Since Play takes no
 * arguments, each of these events must carry none either.
 */
using H.Games.StackEyes.Gameplay.Controllers;
using H.Games.StackEyes.Gameplay.Effects;
using UnityEngine;

namespace H.Games.StackEyes.Sound
{
    /// <summary>
    /// Plays a sound for each gameplay event that no effect shows, and for every firework.
    /// </summary>
    public class SoundEffectsController : MonoBehaviour
    {
        [Header("Sounds")]
        [SerializeField] private AudioSource stackUpSound;
        [SerializeField] private AudioSource wrongStackUpSound;
        [SerializeField] private AudioSource obstacleHitSound;
        [SerializeField] private AudioSource spikyStoneHitSound;
        [SerializeField] private AudioSource ballHitSound;
        [SerializeField] private AudioSource fragileCrashSound;
        [SerializeField] private AudioSource fireworkSound;

        [Header("Dependencies")]
        [SerializeField] private GameplayController gameplayController;
        [SerializeField] private FireworksLauncher[] fireworksLaunchers;

        private void OnEnable()
        {
            // A delegate made from the same method on the same source compares equal, which is why
            // the matching -= in OnDisable removes it.
            gameplayController.OnCorrectStackUp += stackUpSound.Play;
            gameplayController.OnWrongStackUp += wrongStackUpSound.Play;
            gameplayController.OnObstacleHit += obstacleHitSound.Play;
            gameplayController.OnSpikyStoneHit += spikyStoneHitSound.Play;
            gameplayController.OnBallHit += ballHitSound.Play;
            gameplayController.OnFragileCrash += fragileCrashSound.Play;

            foreach (var launcher in fireworksLaunchers)
            {
                // All launchers share one source, and Play restarts a source that is already
                // playing, so fireworks launched close together cut each other short rather than
                // overlap.
                launcher.OnFireworkLaunched += fireworkSound.Play;
            }
        }

        private void OnDisable()
        {
            // During teardown the controller may already be destroyed, and Unity's overloaded null
            // check then reports it as null.
            if (gameplayController != null)
            {
                gameplayController.OnCorrectStackUp -= stackUpSound.Play;
                gameplayController.OnWrongStackUp -= wrongStackUpSound.Play;
                gameplayController.OnObstacleHit -= obstacleHitSound.Play;
                gameplayController.OnSpikyStoneHit -= spikyStoneHitSound.Play;
                gameplayController.OnBallHit -= ballHitSound.Play;
                gameplayController.OnFragileCrash -= fragileCrashSound.Play;
            }

            foreach (var launcher in fireworksLaunchers)
            {
                // The same check applies to each launcher, which may be destroyed before this
                // object.
                if (launcher != null)
                {
                    launcher.OnFireworkLaunched -= fireworkSound.Play;
                }
            }
        }
    }
}

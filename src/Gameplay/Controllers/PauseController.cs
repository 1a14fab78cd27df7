/*
 * Freezes game time by setting Time.timeScale to 0 and, on unpause, restores the scale saved at
 * pause, so a slowed-down scale comes back as it was. Repeated Pause or Unpause calls are ignored
 * through the paused flag.
 */
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Controllers
{
    public class PauseController : MonoBehaviour
    {
        private float prevTimeScale;
        private bool paused;

        private void Start()
        {
            // Time.timeScale persists across scene loads, so the scene starts from scale 1.
            Time.timeScale = 1;
        }

        public void Pause()
        {
            if (paused == false)
            {
                prevTimeScale = Time.timeScale;
                Time.timeScale = 0;
                paused = true;
            }
        }

        public void Unpause()
        {
            if (paused)
            {
                Time.timeScale = prevTimeScale;
                paused = false;
            }
        }
    }
}

// Stand-in for the maker's framework UI objects (H.Common.GameplayInterfaceController,
// H.Framework.Windows.WindowPrefabs). Not the real framework: two persistent canvases, one with the
// score text and one with the pause window.
using UnityEngine;
using UnityEngine.UI;

namespace H.Common
{
    /// <summary>The score HUD: a canvas with a Text that shows the score.</summary>
    public class GameplayInterfaceController : MonoBehaviour
    {
        [SerializeField] private Text scoreText;

        /// <summary>The Text showing the score.</summary>
        public Text ScoreText
        {
            get { return scoreText; }
        }

        internal void SetScoreText(Text text)
        {
            scoreText = text;
        }

        internal void UpdateScore(long score)
        {
            scoreText.text = score.ToString();
        }
    }

    /// <summary>Makes and finds the framework's persistent objects ("GameplayInterface" and "Windows").</summary>
    internal static class FrameworkObjects
    {
        private static GameplayInterfaceController gameplayInterface;
        private static H.Framework.Windows.WindowPrefabs windows;

        /// <summary>The HUD controller; the object is made (and kept across loads) if it does not exist.</summary>
        internal static GameplayInterfaceController GameplayInterface()
        {
            if (gameplayInterface == null)
            {
                var root = new GameObject("GameplayInterface");
                root.AddComponent<RectTransform>();
                root.AddComponent<Canvas>();

                var score = new GameObject("Score");
                score.AddComponent<RectTransform>();
                score.transform.parent = root.transform;
                Text text = score.AddComponent<Text>();

                gameplayInterface = root.AddComponent<GameplayInterfaceController>();
                gameplayInterface.SetScoreText(text);
                root.MarkedPersistent = true;
            }
            return gameplayInterface;
        }

        /// <summary>The windows object; made (and kept across loads) if it does not exist.</summary>
        internal static H.Framework.Windows.WindowPrefabs Windows()
        {
            if (windows == null)
            {
                var root = new GameObject("Windows");
                root.AddComponent<RectTransform>();
                root.AddComponent<Canvas>();

                var pause = new GameObject("PauseWindow");
                pause.AddComponent<RectTransform>();
                pause.transform.parent = root.transform;
                pause.SetActive(false);

                windows = root.AddComponent<H.Framework.Windows.WindowPrefabs>();
                windows.SetPauseWindow(pause);
                root.MarkedPersistent = true;
            }
            return windows;
        }

        internal static void Forget()
        {
            gameplayInterface = null;
            windows = null;
        }
    }
}

namespace H.Framework.Windows
{
    /// <summary>The framework's windows: a canvas holding the pause window, open or closed.</summary>
    public class WindowPrefabs : MonoBehaviour
    {
        [SerializeField] private GameObject pauseWindow;

        /// <summary>True while the pause window is open.</summary>
        public bool PauseOpen
        {
            get { return pauseWindow.activeSelf; }
        }

        internal void SetPauseWindow(GameObject window)
        {
            pauseWindow = window;
        }

        internal void OpenPause()
        {
            pauseWindow.SetActive(true);
        }

        /// <summary>Closes the pause window (the host's resume button).</summary>
        public void ClosePause()
        {
            pauseWindow.SetActive(false);
        }
    }
}

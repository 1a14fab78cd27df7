/*
 * Connects the shared HCommon game lifecycle to this scene's GameplayController. On Start it
 * resets the game, starts the music, announces the game start and builds the gameplay interface.
 * While enabled it reacts to restart, continue, gameplay-start, pause and loss events. Restart
 * reloads the startup scene unless the customizer asks to always continue, in which case the
 * player is revived in place. Pause events are ignored until gameplay has started.
 */
using H.Common;
using H.Games.StackEyes.Gameplay.Customizing;
using H.Games.StackEyes.Gameplay.Sound;
using UnityEngine;

namespace H.Games.StackEyes.Gameplay.Controllers
{
    public class GameStateController : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField]
        private Font font;
        [Header("Dependencies")]
        [SerializeField]
        private GameplayController game;
        [SerializeField]
        private MusicController music;
        [Header("Customizing")]
        [SerializeField]
        private GameCustomizer gameCustomizer;

        private bool gameplayStarted;
        private bool isQuitting;

        private void Start()
        {
            game.ResetGame();
            music.PlayGameMusic();
            HCommon.Game.GameStart();
            HCommon.GameplayInterface.Create(font);
        }

        private void OnEnable()
        {
            HCommon.Game.OnGameRestart += RestartGame;
            HCommon.Game.OnGameContinue += ContinueGame;
            HCommon.Game.OnGameplayStart += StartGameplay;
            HCommon.Game.OnGamePaused += PauseGame;
            HCommon.Game.OnGameplayLost += StopGameplay;
        }

        private void OnDisable()
        {
            // Unity calls OnApplicationQuit before disabling objects at shutdown, so isQuitting is
            // already set and HCommon.Game is left untouched during quit.
            if (isQuitting == false)
            {
                HCommon.Game.OnGameRestart -= RestartGame;
                HCommon.Game.OnGameContinue -= ContinueGame;
                HCommon.Game.OnGameplayStart -= StartGameplay;
                HCommon.Game.OnGamePaused -= PauseGame;
                HCommon.Game.OnGameplayLost -= StopGameplay;
            }
        }

        private void OnApplicationQuit()
        {
            isQuitting = true;
        }

        private void RestartGame()
        {
            // With AlwaysContinue the scene is kept and the player is revived on the current stack
            // instead of reloading.
            if (gameCustomizer.AlwaysContinue)
            {
                ContinueGame();
            }
            else
            {
                HCommon.Scenes.LoadStartupScene();
            }
        }

        private void ContinueGame()
        {
            game.ContinueGame();
        }

        private void StartGameplay()
        {
            game.StartGame();
            // The flag is set only after StartGame has spawned the start stone and made the player
            // jump.
            gameplayStarted = true;
        }

        private void StopGameplay()
        {
        }

        private void PauseGame(PauseState state)
        {
            // Pause events that arrive before StartGameplay are dropped, so neither the time
            // freeze nor the pause window happens then.
            if (gameplayStarted == false)
            {
                return;
            }

            if (state.isGamePaused)
            {
                game.PauseGame();
                // Only pausing opens the window. Unpausing just restores the time scale through
                // GameplayController.
                HCommon.Windows.OpenPause();
            }
            else
            {
                game.UnpauseGame();
            }
        }
    }
}

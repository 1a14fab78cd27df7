// Stand-in for the maker's shared game framework (namespace H.Common: HCommon and its services,
// PauseState). Not the real framework: small working services the game calls; the host plays the
// framework's buttons by raising the Game events itself. All of it is cleared by Host.Reset.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace H.Common
{
    /// <summary>The framework's entry point: one service per area.</summary>
    public static class HCommon
    {
        static HCommon()
        {
            Host.AddResetHook(ResetState);
        }

        public static GameService Game { get; private set; } = new GameService();
        public static ShopService Shop { get; private set; } = new ShopService();
        public static GameplayInterfaceService GameplayInterface { get; private set; } = new GameplayInterfaceService();
        public static WindowsService Windows { get; private set; } = new WindowsService();
        public static ScenesService Scenes { get; private set; } = new ScenesService();
        public static ConfigService Config { get; private set; } = new ConfigService();
        public static DevelopmentService Development { get; private set; } = new DevelopmentService();

        private static void ResetState()
        {
            Game = new GameService();
            Shop = new ShopService();
            GameplayInterface = new GameplayInterfaceService();
            Windows = new WindowsService();
            Scenes = new ScenesService();
            Config = new ConfigService();
            Development = new DevelopmentService();
            FrameworkObjects.Forget();
        }
    }

    /// <summary>The pause state sent with OnGamePaused.</summary>
    public sealed class PauseState
    {
        public bool isGamePaused;
    }

    /// <summary>
    /// The game flow: the game reports its start screen and its losses; the framework's buttons
    /// (played by the host) raise the events.
    /// </summary>
    public sealed class GameService
    {
        public UnityAction OnGameRestart;
        public UnityAction OnGameContinue;
        public UnityAction OnGameplayStart;
        public UnityAction OnGameplayLost;
        public UnityAction<PauseState> OnGamePaused;

        /// <summary>True once the game has reported that its start screen is shown.</summary>
        public bool StartScreenShown { get; private set; }

        /// <summary>The game is ready and shows its start screen.</summary>
        public void GameStart()
        {
            StartScreenShown = true;
        }

        /// <summary>The run is lost: raises OnGameplayLost.</summary>
        public void GameLost()
        {
            OnGameplayLost?.Invoke();
        }
    }

    /// <summary>The shop's soft-currency balance.</summary>
    public sealed class ShopService
    {
        /// <summary>The soft currency owned.</summary>
        public long SoftCurrency { get; private set; }

        /// <summary>Adds the amount (negative spends it); false, and no change, if the balance would go below zero.</summary>
        public bool TryAddSoftCurrency(long amount)
        {
            if (SoftCurrency + amount < 0)
            {
                return false;
            }
            SoftCurrency += amount;
            return true;
        }
    }

    /// <summary>The score HUD (the persistent "GameplayInterface" object).</summary>
    public sealed class GameplayInterfaceService
    {
        /// <summary>Shows the HUD at score 0 (the font is not kept).</summary>
        public void Create(Font font)
        {
            FrameworkObjects.GameplayInterface().UpdateScore(0);
        }

        /// <summary>Shows the score in the HUD's text.</summary>
        public void UpdateScore(long score)
        {
            FrameworkObjects.GameplayInterface().UpdateScore(score);
        }
    }

    /// <summary>The framework's windows (the persistent "Windows" object).</summary>
    public sealed class WindowsService
    {
        /// <summary>Opens the pause window.</summary>
        public void OpenPause()
        {
            FrameworkObjects.Windows().OpenPause();
        }
    }

    /// <summary>Scene loading: the host registers how the game scene is built.</summary>
    public sealed class ScenesService
    {
        /// <summary>Builds the game scene (set by the host; run inside Host.LoadScene).</summary>
        public Action StartupLoader { get; set; }

        /// <summary>
        /// Makes sure the persistent framework objects exist, then loads the game scene again with
        /// StartupLoader (the old scene is unloaded first).
        /// </summary>
        public void LoadStartupScene()
        {
            if (StartupLoader is null)
            {
                throw new InvalidOperationException("HCommon.Scenes.StartupLoader is not set.");
            }
            FrameworkObjects.GameplayInterface();
            FrameworkObjects.Windows();
            Host.LoadScene(StartupLoader);
        }
    }

    /// <summary>The game's configuration as the framework hands it out.</summary>
    public sealed class ConfigService
    {
        private readonly GameConfig config = new GameConfig();

        public GameConfig GetGameConfig()
        {
            return config;
        }
    }

    /// <summary>A game configuration; CustomConfig holds the game's own settings (set by the host).</summary>
    public sealed class GameConfig
    {
        public object CustomConfig { get; set; }
    }

    /// <summary>Developer buttons, kept by name; the host presses them.</summary>
    public sealed class DevelopmentService
    {
        private readonly Dictionary<string, UnityAction> buttons = new Dictionary<string, UnityAction>();

        /// <summary>Adds the button, or replaces the one of the same name.</summary>
        public void AddDevelopmentButton(string name, UnityAction action)
        {
            buttons[name] = action;
        }

        /// <summary>Presses the named button: runs its action.</summary>
        public void Press(string name)
        {
            if (!buttons.TryGetValue(name, out UnityAction action))
            {
                throw new ArgumentException("No development button named '" + name + "'.", nameof(name));
            }
            action?.Invoke();
        }
    }
}

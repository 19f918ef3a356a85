/*
 * Runs the game's top-level state machine. ChangeStateTo does the one-time transition work for a
 * new state: it unloads the screens being left, loads the next scene and switches which scene is
 * active. Update is polled every frame and routes input and updates to whichever menu or
 * Level.Current owns the current state. Each menu object is created once in the constructor and
 * loads or unloads its own scene on demand, so the same instances are reused across transitions.
 */
using IceCream;
using IceCream.Farseer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Zenvozo.Input;
using Zenvozo.Gameplay;

namespace Zenvozo
{
    public class StatesManager
    {
        GameState _gameState;

        MenuManager _countdownIntro;
        MenuManager _mainMenu;
        PauseMenu _pauseMenu;
        ContinueMenu _continueMenu;
        LoadingMenu _loadingMenu;
        CreditsMenu _creditsMenu;
        UnlockScreen _unlockScreen;

        public GameState GameState { get { return _gameState; } }

        public StatesManager()
        {
            _countdownIntro = new CountdownMenu();
            _mainMenu = new MainMenu();
            _pauseMenu = new PauseMenu();
            _continueMenu = new ContinueMenu();
            _loadingMenu = new LoadingMenu();
            _creditsMenu = new CreditsMenu();
            _unlockScreen = new UnlockScreen();  
        }
        /// <summary>
        /// Asking for the current state again does nothing. The field is set before the switch, so
        /// the nested ChangeStateTo call in ContinueLevel sees ContinueLevel as the current state
        /// and proceeds to InLevel.
        /// </summary>
        public void ChangeStateTo(GameState newState)
        {
            // Captured before any transition work, so IntroCountdown unloads whatever scene was
            // active on entry.
            IceScene activeScene = SceneManager.ActiveScene;
            if (_gameState != newState)
            {
                _gameState = newState;
                switch (newState)
                {
                    case GameState.IntroCountdown:
                        UnloadScene(activeScene);
                        _countdownIntro.LoadScene("Content/Scenes/Introduction.icescene");
                        break;
                    case GameState.MainMenu:
                        // MainMenu can be reached from several states, such as B on the unlock
                        // screen, so it tears down the intro, the level and every overlay that
                        // still has a scene.
                        if (_countdownIntro != null) _countdownIntro.UnloadScene();
                        if (Level.Current != null) { Level.Current.Unload(); Level.Current = null; }
                        if (_unlockScreen != null && _unlockScreen.Scene != null) _unlockScreen.UnloadScene();
                        if (_pauseMenu != null && _pauseMenu.Scene != null) _pauseMenu.UnloadScene();
                        if (_continueMenu != null && _continueMenu.Scene != null) _continueMenu.UnloadScene();
                        if (_creditsMenu != null && _creditsMenu.Scene != null) _creditsMenu.UnloadScene();
                        _mainMenu.LoadScene("Content/Scenes/MainMenu.icescene");
                        break;
                    case GameState.ShowCredits:
                        if (_mainMenu != null) _mainMenu.UnloadScene();
                        if(Level.Current != null) { Level.Current.Unload(); Level.Current = null; }
                        _creditsMenu.LoadScene("Content/Scenes/CreditsMenu.icescene");
                        break;
                    case GameState.LoadingNewGame:
                        if(_mainMenu != null) _mainMenu.UnloadScene();
                        _loadingMenu.LoadScene("Content/Scenes/LoadingMenu.icescene");
                        break;
                    // Expects Level.Current to have been created while the loading screen ran;
                    // lives are refilled to MAX_LIVES before the level initializes.
                    case GameState.StartNewGame:
                        if (_loadingMenu != null) _loadingMenu.UnloadScene();
                        GM_Game.Instance.Lives = GM_Game.MAX_LIVES;
                        Level.Current.Initialize();
                        break;
                    case GameState.ContinueChoice:
                        // The level is not unloaded; it stays in Level.Current, so ContinueLevel
                        // can make its scene active again.
                        _continueMenu.LoadScene("Content/Scenes/ContinueMenu.icescene");
                        IceCream.SceneManager.ActiveScene = _continueMenu.Scene;
                        break;
                    case GameState.ContinueLevel:
                        if (_continueMenu != null && _continueMenu.Scene != null) _continueMenu.UnloadScene();
                        IceCream.SceneManager.ActiveScene = Level.Current.Scene;                       
                        Level.Current.OnLevelContinue();
                        // Moves straight on to InLevel after the level has been continued.
                        ChangeStateTo(GameState.InLevel);
                        break;
                    case GameState.TrialEnd:
                        // The trial-end and pause overlays both freeze physics and stop vibration,
                        // and then make their own scene the active one.
                        FarseerManager.Instance.IsPaused = true;
                        InputManager.DeactivateVibration();
                        _unlockScreen.LoadScene("Content/Scenes/UnlockScreen.icescene");
                        IceCream.SceneManager.ActiveScene = _unlockScreen.Scene;
                        break;
                    case GameState.PausedGame:
                        FarseerManager.Instance.IsPaused = true;
                        InputManager.DeactivateVibration();
                        // Records whether the Guide overlay was visible when the pause happened.
                        _pauseMenu.PausedByGuide = Guide.IsVisible;
                        _pauseMenu.LoadScene("Content/Scenes/PauseMenu.icescene");
                        IceCream.SceneManager.ActiveScene = _pauseMenu.Scene;
                        break;
                    case GameState.ResumingGame:
                        // Either overlay may be the one being closed, so each is unloaded only if
                        // it holds a scene.
                        if (_pauseMenu.Scene != null) _pauseMenu.UnloadScene();
                        if (_unlockScreen.Scene != null) _unlockScreen.UnloadScene();
                        Level.Current.ResumeLevel();
                        FarseerManager.Instance.IsPaused = false;
                        Level.Current.WasPaused = true;
                        break;
                    case GameState.SwitchToNextLevel:
                        // Order matters: the old level is unloaded first, then the new level,
                        // numbered CurrentLevel + 1, is made active, loaded and initialized.
                        Level.Current.Unload();
                        Level newLevel = new Level(GM_Game.Instance.CurrentLevel + 1);                    
                        newLevel.SetActive();
                        newLevel.LoadScene();
                        newLevel.Initialize();
                        break;
                    case GameState.LevelNameIntro:
                        Level.Current.ShowNameIntro();
                        break;
                }
            }

        }
        /// <summary>
        /// Accepts null, so callers can pass an empty active scene.
        /// </summary>
        public void UnloadScene(IceScene scene)
        {
            if (scene != null) { SceneManager.UnLoadScene(scene); }
        }

        /// <summary>
        /// Called every frame; states not listed do nothing here. Gameplay states read the
        /// controller through InputManager, cutscene-like states update the level without reading
        /// input, and menus handle input only while the game window is active.
        /// </summary>
        public void Update()
        {
            switch(GameState)
            {
                case GameState.Startup:
                    ChangeStateTo(GameState.IntroCountdown);
                    break;
                case GameState.PressStart:
                    if (GM_Game.Instance.IsActive)
                    {
                        // Whichever controller shows activity becomes the active controller for
                        // the rest of the game.
                        int? activeController = IceCream.Input.InputCore.PollControllersForActiveOne();
                        if (activeController.HasValue)
                            GM_Game.Instance.ActiveController = activeController.Value;
                        _countdownIntro.Update();
                    }
                    break;
                case GameState.MainMenu:
                    if (GM_Game.Instance.IsActive) _mainMenu.HandleInput(GM_Game.Instance.ActiveController);
                    _mainMenu.Update();
                    break;
                case GameState.Tutorial:
                case GameState.InLevel:
                case GameState.BossFight:
                    InputManager.HandleInput(GM_Game.Instance.ActiveController);
                    Level.Current.Update();
                    break;
                case GameState.Cutscene:
                case GameState.BossTransition:
                case GameState.Death:
                case GameState.LevelNameIntro:
                case GameState.LevelVictory:
                    Level.Current.Update();
                    break;
                case GameState.ContinueChoice:
                    if (GM_Game.Instance.IsActive) _continueMenu.HandleInput(Zenvozo.GM_Game.Instance.ActiveController);
                    break;
                case GameState.PausedGame:
                    if (GM_Game.Instance.IsActive) _pauseMenu.HandleInput(GM_Game.Instance.ActiveController);
                    _pauseMenu.Update();
                    break;
                case GameState.TrialEnd:
                    if (GM_Game.Instance.IsActive) _unlockScreen.HandleInput();
                    _unlockScreen.Update();
                    break;
                case GameState.ShowCredits:
                    _creditsMenu.Update();
                    if (GM_Game.Instance.IsActive) _creditsMenu.HandleInput(GM_Game.Instance.ActiveController);
                    break;
            }
        }
    }
}

/*
 * Names the top-level game states that the states manager switches between; the gamepad handler
 * requests PausedGame and checks for Tutorial before it handles play input.
 */
namespace Zenvozo
{
    public enum GameState
    {
        Startup,
        IntroCountdown,

        PressStart,
        MainMenu,

        StartNewGame,
        LoadingNewGame,
        Cutscene,

        ResumingGame,
        PausedGame,

        Tutorial,

        ShowTrialScreen,
        TrialEnd,
        ShowCredits,
        GameOver,

        ContinueChoice,
        ContinueLevel,

        Death,
        InLevel,

        BossFight,
        BossTransition,

        LevelNameIntro,
        LevelVictory,
        SwitchToNextLevel,

        Ending, 
    }
}

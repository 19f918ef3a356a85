namespace Rebound
{
    /// <summary>
    /// The screens StateManager moves between. LOADING is the first, until Main sends START.
    /// </summary>
    public enum State
    {
        LOADING,
        PRESS_START,
        MAIN_MENU,
        EXIT_MENU,
        STAGE_MENU,
        TRAINING_MENU,
        LOAD_STAGE,
        LOAD_TRAINING_STAGE,
        TRAINING_MESSAGES,
        TRAINING,
        FIGHTING,
        PAUSE_MENU,
        ERROR,
        AFTER_TRAINING_MENU,
        AFTER_FIGHTING_MENU,
        EXIT
    }

    /// <summary>
    /// What StateManager.NextState reacts to: pad presses from Input, START from Main once the
    /// game or a stage has loaded, END when a round is over.
    /// </summary>
    public enum Event
    {
        START,
        PRESS_START,
        MENU_A,
        MENU_B,
        MENU_UP,
        MENU_DOWN,
        END
    }
}

/*
 * Screen lifecycle: transitioning on, active, transitioning off, hidden.
 */
namespace The7Strains
{
    public enum ScreenState
    {
        TransitionOn,
        Active,
        TransitionOff,
        Hidden,
    }
}

/*
 * Shared state values for the player's mode and the music, each with a NONE member.
 */
namespace ChangeOfColor
{
    public enum PlayerStates
    {
        LOBBY,
        GAME,
        WORLD,
        MODAL,
        NONE
    }
    
    public enum MusicState
    {
        MENU,
        LEVEL,
        NONE,
    }
}

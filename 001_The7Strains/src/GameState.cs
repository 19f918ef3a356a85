/*
 * Game phases, from round start through round over to game over.
 */
namespace The7Strains
{
    enum GameState
    {
        RoundStart,
        GameInSession,
        RoundOver,
        GameOver
    }
}

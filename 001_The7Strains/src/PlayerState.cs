/*
 * Infection status; strains chase and infect only NotInfected players.
 */
namespace The7Strains
{
    public enum PlayerState
    {
        NotInfected, 
        Infected,
    }
}

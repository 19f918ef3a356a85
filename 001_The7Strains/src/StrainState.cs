/*
 * Strain lifecycle in order; StrainGameAsset skips drawing the strain once it is Dead.
 */
namespace The7Strains
{
    public enum StrainState
    {
        Puff,
        Alive,
        Dieing,
        Dead
    }
}

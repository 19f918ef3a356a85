/*
 * The seven strain levels; StrainGameAsset sets stats and behavior by level.
 */
namespace The7Strains
{
    public enum StrainLevel
    {
        One,
        Two,
        Three,
        Four,
        Five,
        Six,
        Seven
    }
}

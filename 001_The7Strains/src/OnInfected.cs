/*
 * Infection outcomes: becoming a strain, or death.
 */
namespace The7Strains
{
    public enum OnInfected
    {
        Strain,
        Death
    }
}

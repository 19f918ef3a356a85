/*
 * A setting with two values, On or Off.
 */
namespace The7Strains
{
    public enum OnOff
    {
        On,
        Off,
    }
}

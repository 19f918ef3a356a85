/*
 * Five quantity settings, ordered from None up through Tons.
 */
namespace The7Strains
{
    public enum GameQuantity
    {
        None,
        Few,
        Average,
        Many,
        Tons
    }
}

/*
 * The two menu modes, Simple and Advance.
 */
namespace The7Strains
{
    public enum MenuMode
    {
        Simple,
        Advance,
    }
}

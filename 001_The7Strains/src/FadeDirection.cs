/*
 * The direction of a fade: on, off, or holding steady.
 */
namespace The7Strains
{
    enum FadeDirection
    {
        On,
        Off,
        Hold
    }
}

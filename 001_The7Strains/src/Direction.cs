/*
 * Left or right; strains use it for ping-pong animation and dodge side.
 */
namespace The7Strains
{
    public enum Direction
    {
        Left,
        Right,
    }
}

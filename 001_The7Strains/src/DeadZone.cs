using Microsoft.Xna.Framework;

namespace The7Strains
{
    /// <summary>
    /// A circular area of the game board described by its origin and radius.
    /// </summary>
    public struct DeadZone
    {
        public Vector2 Origin { get; set; }
        public float Radius { get; set; }
    }
}

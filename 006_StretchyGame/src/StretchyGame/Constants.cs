/*
 * Pairs of Farseer collision masks for each kind of object: CollisionCategoryOf gives each kind
 * its own category, and CollidableWith, under the same name, gives the categories it collides
 * with.
 */
using FarseerGames.FarseerPhysics;

namespace StretchyGame
{
    /// <summary>
    /// For things that can collide with things.
    /// </summary>
    class CollisionCategoryOf
    {
        public const CollisionCategory SolidWorld = CollisionCategory.Cat1;
        public const CollisionCategory Hero = CollisionCategory.Cat2;
        public const CollisionCategory Grabbing = CollisionCategory.Cat3;
        public const CollisionCategory Grabable = CollisionCategory.Cat4;
        public const CollisionCategory Rubble = CollisionCategory.Cat5;
        public const CollisionCategory Background = CollisionCategory.Cat6;
    }

    class CollidableWith
    {
        public const CollisionCategory SolidWorld = CollisionCategory.All;

        /// <summary>
        /// The hero and rubble collide only with Cat1, the solid world, while grabbing and grabable
        /// geometry each accept only the other's category.
        /// </summary>
        public const CollisionCategory Hero = CollisionCategory.Cat1;
        public const CollisionCategory Grabbing = CollisionCategory.Cat4;
        public const CollisionCategory Grabable = CollisionCategory.Cat3;
        public const CollisionCategory Rubble = CollisionCategory.Cat1;
        public const CollisionCategory Background = CollisionCategory.Cat6;
    }
}

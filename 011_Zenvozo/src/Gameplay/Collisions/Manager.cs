/*
 * Maps the game's CollisionType roles onto Farseer collision category bits, giving each listed
 * role its own category. All maps to every category, while None and any unlisted type share Cat31.
 */
using FarseerGames.FarseerPhysics;

namespace Zenvozo.Gameplay.Collisions
{
    public static class Manager
    {
        #region System

        /// <summary>
        /// Because each role is a single distinct bit, callers can combine roles with |, as
        /// PlatformComponent does for its CollidesWith mask.
        /// </summary>
        public static CollisionCategory GetCollisionGroupFromType(CollisionType type)
        {
            switch (type)
            {
                case CollisionType.All:
                    return CollisionCategory.All;

                case CollisionType.None:
                    return CollisionCategory.Cat31;

                case CollisionType.Ground:
                    return CollisionCategory.Cat1;

                case CollisionType.Enemy:
                    return CollisionCategory.Cat2;

                case CollisionType.FlyingEnemy:
                    return CollisionCategory.Cat3;

                case CollisionType.Player:
                    return CollisionCategory.Cat4;

                case CollisionType.PlayerAttack:
                    return CollisionCategory.Cat5;

                case CollisionType.EnemyAttack:
                    return CollisionCategory.Cat6;

                case CollisionType.Hole:
                    return CollisionCategory.Cat7;

                case CollisionType.BossDoor:
                    return CollisionCategory.Cat8;

                default:
                    return CollisionCategory.Cat31;
            }
        }

        #endregion
    }
}

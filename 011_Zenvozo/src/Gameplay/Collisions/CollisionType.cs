/*
 * Collision roles that Manager maps to collision groups for categories and masks.
 */
namespace Zenvozo.Gameplay.Collisions
{
    public enum CollisionType
    {
        All,
        None,
        Ground,
        Player,
        Enemy,
        FlyingEnemy,
        PlayerAttack,
        EnemyAttack,
        Hole,
        BossDoor
    }
}

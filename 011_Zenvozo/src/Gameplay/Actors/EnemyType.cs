/*
 * Names the enemy kinds an enemy actor can be.
 */
namespace Zenvozo.Gameplay.Actors
{
    public enum EnemyType
    {
        Goat,
        Eagle,
        SnowBall,
        Yeti,
        Coconut,
        Parrot,
        Hawk,
        Bear,
        Wolf,
        SeaShell
    }
}

/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace Zenvozo.Gameplay.Actors
{
    public class AttackPattern
    {
        public AttackPattern()
        {

        }
    }
}

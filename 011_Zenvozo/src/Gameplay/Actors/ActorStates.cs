/*
 * Lists the states an actor can be in, covering idle, walking, jumping, attacks, crouching, hits,
 * death, flying and climbing; the shark boss forces Idle after its laser.
 */
namespace Zenvozo.Gameplay.Actors
{
    public enum ActorStates
    {
        Idle,
        Walk,
        JumpStart,
        JumpFall,
        JumpLand,
        Fall,
        Attack1,
        Attack2,
        Attack3,
        Attack4,
        CrouchedAttack1,
        CrouchedAttack2,
        Crouch,
        CrouchUp,
        CrouchedIdle,
        Hit,
        Death,
        FlyUp,
        FlyDown,
        ClimbStand,
        Climb,
        ClimbEnd,
        ClimbDownStart,
    }
}

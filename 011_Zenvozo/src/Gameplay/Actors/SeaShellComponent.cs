/*
 * Defines a shell enemy that keeps walking with IsReverse set and jumps whenever its counter of
 * 120 runs out. After each fly-down it flies straight back up. It disables itself once it is more
 * than 1280 units left of the player.
 */
using IceCream;
using IceCream.Attributes;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;

namespace Zenvozo.Gameplay.Actors
{
    [IceComponent( "SeaShellComponent" )]
    public class SeaShellComponent : EnemyComponent
    {
        IceCounter _jumpCounter;

        public SeaShellComponent()
        {
            CollisionPolyOffset = new Vector2( 0, -20 );
            PolygonData = "0 0;90 0;90 110;0 110";
            MaxHealth = 3;
            ActivationDistance = new Vector2( 1000, 400 );

            _jumpCounter = new IceCounter( 120 );
            // Jump power scales with Mass, so a heavier body gets a proportionally stronger jump.
            JumpPower = 350 * Mass;
            MaxMoveSpeed = 20;
        }

        public override void RestoreInitialValues()
        {
            base.RestoreInitialValues();

            // A restored shell starts a fresh jump interval instead of carrying over the old
            // count.
            _jumpCounter.Reset();
        }

        public override void UpdateAI( Vector2 playerPos )
        {
            base.UpdateAI( playerPos );

            if ( _jumpCounter.Decrement() )
            {
                Jump( false );
                _jumpCounter.Reset();
            }

            DoWalk( false );
            IsReverse = true;

            float diff = Owner.Position.X - playerPos.X;

            // diff is negative when the shell is left of the player. With the shell at X 0 and the
            // player at 1300, diff is -1300, which is past the limit.
            if ( diff < -1280 )
            {
                Disable();
            }
        }

        public override void OnFlyDownDone()
        {
            base.OnFlyDownDone();
            FlyUp();
        }
    }
}

/*
 * Defines an enemy that dies on contact with anything except a player attack, and plays a falling
 * sound at half volume when it activates.
 */
using FarseerGames.FarseerPhysics.Collisions;
using IceCream;
using IceCream.Attributes;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Zenvozo.Gameplay.Collisions;

namespace Zenvozo.Gameplay.Actors
{
    [IceComponent( "FallingCoconutComponent" )]
    public class FallingCoconutComponent : EnemyComponent
    {
        public FallingCoconutComponent()
        {
            CollisionPolyOffset = new Vector2(0, 0);
            PolygonData = "-10 0;20 0;20 40;-10 40";
            MaxHealth = 100;
            ActivationDistance = new Vector2( 160, 400 );
            FlipOverWhenDead = false;
        }

        public override bool OnCollision( Geom geom1, Geom geom2, ContactList contactList )
        {
            // The check is an exact match on categories, so a geom holding the player-attack bit
            // together with other bits counts as other contact and kills the coconut. A player
            // attack returns false.
            if ( geom2.CollisionCategories != Manager.GetCollisionGroupFromType( CollisionType.PlayerAttack ) )
            {
                OnDie();
                return true;
            }
            return false;
        }

        public override void OnActivation()
        {
            base.OnActivation();
            GM_Game.PlaySound( GlobalSoundEffects.Falling, 0.5f );
        }

    }
}

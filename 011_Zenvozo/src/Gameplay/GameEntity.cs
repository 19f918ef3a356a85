/*
 * A base component that holds a CollisionType. ActorComponent turns this type into its geom's
 * collision category. OnRegister only enables the component, and OnCollision's default keeps every
 * contact. Update does nothing here.
 */
using IceCream;
using IceCream.Attributes;
using IceCream.Debugging;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using IceCream.SceneItems;
using FarseerGames.FarseerPhysics.Collisions;
using Microsoft.Xna.Framework.Input;
using IceCream.Input;
using IceCream.SceneItems.Physics;
using IceCream.Framework;
using IceCream.Components;
using IceCream.Tweening;
using IceCream.Tweening.Cameras;
using IceCream.Farseer;
using Zenvozo.Gameplay.Collisions;
using Zenvozo.Gameplay.Cutscenes;
using IceCream.Framework.Managers;


namespace Zenvozo.Gameplay {
    /// <summary>
    /// Entité de base, qui donne des proprietes de collision
    /// </summary>
    public class GameEntity : IceComponent {
        // -----------
        // PROPERTIES
        // -----------

        public CollisionType CollisionType { get; set; }
         
        // -----------
        // CONSTRUCTOR
        // -----------

        public GameEntity() {
            // None until a subclass sets it, as EnemyComponent does with Enemy.
            CollisionType = CollisionType.None;
        }
        
        // -------
        // METHODS
        // -------

        public override void Update(float elapsedTime) {
        }

        public override void OnRegister() {
            Enabled = true;
        }

        /// <summary>
        /// Returning true lets the physics engine resolve the contact normally; overrides return
        /// false to drop it.
        /// </summary>
        public virtual bool OnCollision(Geom geom1, Geom geom2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList){
            return true;
        }
    }
}

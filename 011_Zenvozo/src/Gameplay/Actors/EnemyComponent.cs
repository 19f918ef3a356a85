/*
 * Gives enemies a dormant-then-active lifecycle on top of the actor base. An enemy starts visible
 * but with its physics body disabled. It becomes Activated once the player's horizontal distance
 * falls within ActivationDistance.X, and from then on it runs UpdateAI each frame while alive, not
 * Disabled, and the level has AI enabled. Collisions with a hole kill it, and hits from player
 * attacks hurt it. Both cases skip the base ground and wall handling. When the "Death" animation
 * loop ends, the enemy is hidden, and RestoreInitialValues brings it back to the dormant state.
 */
using System;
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


namespace Zenvozo.Gameplay.Actors {
    /// <summary>
    /// Ce composant partage le même résonnement que le ActorComponent, c'est un boilerplate à ajouter pour
    /// les comportements des ennemis.
    /// </summary>
    [IceComponent("EnemyComponent")]
    public class EnemyComponent : ActorComponent {
        // -----------
        // PROPERTIES
        // -----------
        public virtual bool Activated { get; set; }
        /// <summary>
        /// Set by OnDie and Disable, and cleared by RestoreInitialValues; while true, Update
        /// neither activates the enemy nor runs its AI.
        /// </summary>
        public virtual bool Disabled { get; set; }
        /// <summary>
        /// Only X is read, as the absolute horizontal gap to the player.
        /// </summary>
        public Vector2 ActivationDistance { get; set; }
        public Vector2 DeactivationDistance { get; set; }
        public float ImpactPitch { get; set; }
        /// <summary>
        /// When true, a killing hit taken in the air defers OnDie until OnLand.
        /// </summary>
        public bool DieOnLand { get; set; }

        // -----------
        // CONSTRUCTOR
        // -----------

        public EnemyComponent() {
            // Set before base OnRegister runs, because OnRegister turns this into the geom's
            // collision category.
            CollisionType = CollisionType.Enemy;

            // Valeurs par défaut...
            CollisionPolyOffset = new Vector2(40, -74);
            // Collision outline in local coordinates; it is non-empty, so OnRegister builds the
            // geom from it unless a subclass constructor replaces it.
            PolygonData = "0 0;140 0;140 116;70 132;0 116";

            Activated = false;
            Disabled = false;
            ActivationDistance = new Vector2(1000, 400);
            DeactivationDistance = new Vector2(2200, 800);

            // With the one-argument Hurt dealing 1 damage, a single hit kills.
            MaxHealth = 1;

            ImpactPitch = 1.0f;
            DieOnLand = false;
        }

        // -------
        // METHODS
        // -------
        public override void OnRegister() {
            // Base creates the body and sets CollidesWith to Ground, so the next lines override
            // those settings.
            base.OnRegister();

            OwnerEntity.EndOfAnimLoopReached += OnAnimEnded;
            CollisionEntity.Geom.CollidesWith = Manager.GetCollisionGroupFromType(CollisionType.PlayerAttack);

            // Valeurs par défaut...
            Owner.FlipHorizontal = true;
            // The body stays off until OnActivation turns it on.
            CollisionEntity.Body.Enabled = false;
        }

        public override void RestoreInitialValues() {
            base.RestoreInitialValues();

            Activated = false;
            Disabled = false;

            // Base RestoreInitialValues re-enables the body, so it is switched off again to wait
            // for reactivation; Visible undoes Disable.
            CollisionEntity.Body.Enabled = false;
            Owner.Visible = true;
        }

        /// <summary>
        /// Returning false makes the physics engine drop the contact, so a hit does not push the
        /// enemy.
        /// </summary>
        public override bool OnCollision(Geom geom1, Geom geom2, FarseerGames.FarseerPhysics.Collisions.ContactList contactList) {

            // Hole
            if (geom2.CollisionCategories == Manager.GetCollisionGroupFromType(CollisionType.Hole)) {
                // Mort!
                Health = 0;
                // Health is set directly, bypassing Hurt and OnHurt; base Update calls OnDie once
                // this countdown runs out.
                _deathTimeoutCounter.Reset();
                return false;
            }
            // Ennemi attack
            else if (geom2.CollisionCategories == Manager.GetCollisionGroupFromType(CollisionType.PlayerAttack)) {
                // Get hurt...
                if (CanBeHurt) {
                    // The angle is taken from the vector pointing from this enemy toward the
                    // attack geom.
                    float angle = IceCreamExtensions.Angle(geom2.Position - geom1.Position);
                    this.Hurt(angle);
                    GM_Game.PlaySound(GlobalSoundEffects.GM_HairImpact, ImpactPitch);
                }

                // Apres un impact, on n'appelle pas la méthode de base qui ajustera la position de l'ennemi!
                return false;
            }

            return base.OnCollision(geom1, geom2, contactList);
        }

        public override void OnHurt(float damageAngle) {
            base.OnHurt(damageAngle);

            if (!IsAlive) {
                // Without DieOnLand, the enemy dies at once; with it, it dies now only if already
                // grounded, otherwise OnLand finishes it.
                if (!DieOnLand || IsOnGround) {
                    this.OnDie();
                }
            }
        }

        public override void OnDie() {
            base.OnDie();
            // Disabled stops AI, but the sprite stays visible until the Death animation ends.
            Disabled = true;
        }

        public virtual void OnAnimEnded(object sender, EventArgs events) {
            // Any loop end clears IsAttacking, which lets attack animations close the attack
            // state.
            var anim = sender as CompositeAnimation;

            // C'est la fin de l'animation de death, on vire l'ennemi
            if (anim.Name == "Death") {
                this.Disable();
            }

            IsAttacking = false;
        }

        public virtual void Disable() {
            Disabled = true;

            CollisionEntity.Body.Enabled = false;
            Owner.Visible = false;
        }

        public virtual void OnActivation() {
            CollisionEntity.Body.Enabled = true;
        }

        public override void Update(float elapsedTime) {
            base.Update(elapsedTime);

            // The player is reached through the current level's Zenvozo actor.
            Vector2 playerPos = Level.Current.Zenvozo.Owner.Position;

            if (!Disabled && !Activated) {
                // Test activation
                if (Math.Abs(Owner.Position.X - playerPos.X) <= ActivationDistance.X) {
                    Activated = true;
                    OnActivation();
                }
            }

            // On n'est update que si les AI sont activées sur la map
            if (Level.Current.AIEnabled && !Disabled && Activated) {
                // This keeps AI off during the gap between health reaching 0 and OnDie.
                if (IsAlive) {
                    UpdateAI(playerPos);
                }
            }
        }

        /// <summary>
        /// An empty hook that subclasses fill with per-frame behavior, given the player's position.
        /// </summary>
        public virtual void UpdateAI(Vector2 playerPos) {

        }

        public override void OnLand() {
            base.OnLand();

            // Completes the death deferred by DieOnLand.
            if (!IsAlive) {
                this.OnDie();
            }
        }
    }
}

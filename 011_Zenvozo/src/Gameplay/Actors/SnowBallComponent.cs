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
    /// Ennemi tres simple: Une boule de neige qui vient vers vous une fois que vous avez passé sa position initiale
    /// </summary>
    [IceComponent("SnowBallComponent")]
    public class SnowBallComponent : EnemyComponent {
        // -----------
        // CONSTRUCTOR
        // -----------

        public SnowBallComponent() {
            CollisionPolyOffset = new Vector2(0, 0);
            PolygonData = "-85 0;-80 30;-60 60;-30 80;0 85;30 80;60 60;80 30;85 0;80 -30;60 -60;30 -80;0 -85;-30 -80;-60 -60;-80 -30";

            MaxHealth = 1;

            FlipOverWhenDead = false;
            ImpactPitch = 0;
        }

        // -------
        // METHODS
        // -------

        public override void OnRegister() {
            base.OnRegister();

            // Petit hack crade mais notable !
            CollisionEntity.Body.MomentOfInertia = 1000;
        }

        public override void RestoreInitialValues() {
            base.RestoreInitialValues();

            // Repeats the base disable so the ball stays still until activated again.
            CollisionEntity.Body.Enabled = false;
        }

        public override void OnDie() {
            // Forcer la rotation a 0 (Sinon la boule s'arretera sur le cote!)
            Owner.Rotation = 0;
            CollisionEntity.Body.Rotation = 0;

            base.OnDie();
        }

        public override void OnActivation() {
            base.OnActivation();
            CollisionEntity.Body.Enabled = true;
        }

        public override void UpdateAI(Vector2 playerPos) {
            base.UpdateAI(playerPos);

            // "Calage"
            Owner.Rotation = CollisionEntity.Body.Rotation;

            // La vitesse en Y est revenu a la normal, on marche
            if (CollisionEntity.Body.LinearVelocity.Y.IsWithinValue(0, 10)) {
                this.DoWalk(false);
            }
        }
    }
}

/*
 * Makes a level boss door an invisible, static rectangle collider in the BossDoor category that
 * collides only with the player. The size comes from the owner's Scale, so Scale (64, 200) gives a
 * 64 by 200 rectangle.
 */
using Zenvozo.Gameplay.Actors;
using Microsoft.Xna.Framework;
using IceCream.Attributes;
using IceCream.Farseer;
using Zenvozo.Gameplay.Collisions;
using IceCream.SceneItems;
using IceCream.Common;

namespace Zenvozo.Gameplay.Platforms
{
    [IceComponent("BossDoorComponent")]
    public class BossDoorComponent : GameEntity
    {
        #region Properties
        
        public FarseerEntity FarseerEntity { get; set; }

        #endregion

        public BossDoorComponent()
            : base()
        {
            this.CollisionType = CollisionType.BossDoor;
        }

        public override void Update(float elapsedTime)
        {
            // Only forwards to the base update and adds no per-frame logic.
            base.Update(elapsedTime);
        }

        public override void OnRegister()
        {
            base.OnRegister();
            // Builds the collider only once Owner is available at registration, then hides the
            // owner so only the collision area stays.
            this.CreatePolygon();
            this.Owner.Visible = false;
        }

        public void CreatePolygon()
        {
            Vector2 scale = this.Owner.Scale;
            // Half the scale is passed to the constructor, the same half-size pattern as the shark
            // beam. The casts to int drop any fraction, so a Scale X of 64.7 gives a width of 64.
            Vector2 pos = new Vector2(scale.X / 2.0f, scale.Y / 2.0f);
            this.FarseerEntity = new FarseerEntity(pos);
            this.FarseerEntity.InitFromPolygon(Polygon.FromRectangle(new Rectangle(0, 0, (int)scale.X, (int)scale.Y)));
            this.FarseerEntity.SetStatic();
            this.FarseerEntity.Position = this.Owner.Position;
            this.FarseerEntity.Geom.CollisionCategories = Manager.GetCollisionGroupFromType(this.CollisionType);
            this.FarseerEntity.Geom.CollidesWith = Manager.GetCollisionGroupFromType(CollisionType.Player);
        }

    }
}

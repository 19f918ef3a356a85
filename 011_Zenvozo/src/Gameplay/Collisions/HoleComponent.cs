/*
 * Turns an invisible scene marker into a static collision rectangle in the hole category, sized by
 * the marker's scale and placed at its position.
 */
using IceCream;
using IceCream.Attributes;
using IceCream.Components;
using IceCream.SceneItems;
using IceCream.Farseer;
using IceCream.Farseer.Collision;
using Microsoft.Xna.Framework;

namespace Zenvozo.Gameplay.Collisions
{
    [IceComponent("HoleComponent")]
    public class HoleComponent : IceComponent
    {
        FarseerEntity _entity;

        public override void OnRegister()
        {
            _entity = new FarseerEntity();

            //Startup polygon
            var rect = new Rectangle(0, 0, (int)Owner.Scale.X, (int)Owner.Scale.Y);
            // Scale is used as the size in pixels and truncated to whole numbers: a scale of
            // (300.7, 50) gives a 300 by 50 rectangle.
            _entity.InitFromPolygon(IceCream.SceneItems.Polygon.FromRectangle(rect));

            _entity.SetStatic();
            _entity.Position = Owner.Position;
            _entity.Geom.CollisionCategories = Manager.GetCollisionGroupFromType(CollisionType.Hole);

            Owner.Visible = false;
        }

        /// <summary>
        /// The body is static and never moved, so nothing needs doing per frame.
        /// </summary>
        public override void Update(float elapsedTime)
        {
        }
    }
}

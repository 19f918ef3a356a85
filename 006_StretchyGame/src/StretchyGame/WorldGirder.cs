/*
 * Builds a thin static platform one tile wide and 10 units high, with its body offset from the
 * tile's logical position. It collides only with Cat3 geometry and snaps grab points onto its
 * centre line.
 */
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;

using Obbenix.Geometry;

namespace StretchyGame
{
    class WorldGirder : SimplePhysicsTile
    {
        public const float GirderHeight = 10.0f;
        public const float GirderYOffset = -51;

        public WorldGirder() : base()
		{
            body = BodyFactory.Instance.CreateRectangleBody(WorldTile.tileSize, GirderHeight, 1);
            body.IsStatic = true;
            geom = GeomFactory.Instance.CreateRectangleGeom(body, WorldTile.tileSize, GirderHeight);

            geom.Tag = this;
            geom.CollisionCategories = CollisionCategory.Cat4;
            geom.CollidesWith = CollisionCategory.Cat3;
		}

        /// <summary>
        /// The body is kept 51 units lower in Y than the tile position; the getter adds that back,
        /// so reading returns what was set.
        /// </summary>
        public override Vector2 Position
        {
            get
            {
                return body.Position - new Vector2(0, GirderYOffset);
            }
            set
            {
                body.Position = value + new Vector2(0, GirderYOffset);
            }
        }

        /// <summary>
        /// Built from the body position and size, so it covers the offset body itself rather than
        /// the logical tile position.
        /// </summary>
        public override AABB AABB
        {
            get
            { 
                // We don't include the Y offset here, as this is used for
                //  collision calculations with Hero grab point.
                return AABB.CreateBySize(body.Position, new Vector2(WorldTile.tileSize, GirderHeight));
            }
        }

        /// <summary>
        /// Clamps X to within 56 units, half a tile, of the body centre and moves Y onto the body's
        /// centre line; e.g. a body at (0,0) and a point at (80,30) give (56,0).
        /// </summary>
        public override Vector2 SnapGrabPosition(Vector2 from)
        {
            from.X = MathHelper.Clamp(from.X, body.Position.X - 56, body.Position.X + 56);
            from.Y = body.Position.Y;
            return from;
        }
    }
}

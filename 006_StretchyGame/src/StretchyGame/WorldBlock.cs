/*
 * Builds a static square physics tile one tile wide that collides with every category and can move
 * a grab point onto its outline.
 */
using System;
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
    class WorldBlock : SimplePhysicsTile
    {
        public WorldBlock() : base()
		{
            body = BodyFactory.Instance.CreateRectangleBody(WorldTile.tileSize, WorldTile.tileSize, 1);
            body.IsStatic = true;
            geom = GeomFactory.Instance.CreateRectangleGeom(body, WorldTile.tileSize, WorldTile.tileSize);

            // The Tag links the geometry back to this tile object.
            geom.Tag = this;
            geom.CollisionCategories = CollisionCategory.Cat1 | CollisionCategory.Cat4;
            geom.CollidesWith = CollisionCategory.All;
		}

        public override Obbenix.Geometry.AABB AABB
        {
            get { return AABB.CreateBySize(body.Position, new Vector2(WorldTile.tileSize)); }
        }

        /// <summary>
        /// Moves a point onto the square's edge. A point inside is pushed out along its larger
        /// offset, and a point outside is clamped to the square on each axis; e.g. with the center
        /// at (0,0), (10,-30) becomes (10,-56) and (100,20) becomes (56,20). A point exactly at the
        /// center stays there, since Math.Sign(0) is 0.
        /// </summary>
        public override Vector2 SnapGrabPosition(Vector2 from)
        {
            var pivot = body.Position;
            var halfTile = WorldTile.tileSize * 0.5f;
            var delta = from - pivot;
            var r = VectorHelper.Abs(delta);

            if (r.X < halfTile && r.Y < halfTile)
            {
                if (r.X > r.Y)
                {
                    r.X = halfTile;
                }
                else
                {
                    r.Y = halfTile;
                }
            }
            else
            {
                if (r.X > halfTile) { r.X = halfTile; }
                if (r.Y > halfTile) { r.Y = halfTile; }
            }

            delta.X = r.X * Math.Sign(delta.X);
            delta.Y = r.Y * Math.Sign(delta.Y);

            return delta + pivot;
        }
    }
}

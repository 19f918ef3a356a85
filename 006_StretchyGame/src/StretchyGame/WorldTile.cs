/*
 * Provides base types for grid tiles. A tile carries grid coordinates, a texture index, a world
 * position and a box, and by default leaves grab points unchanged. The physics variant backs its
 * position with a Farseer body and adds or removes that body and its geometry together.
 */
using System.Collections.Generic;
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
    abstract class WorldTile
    {
        public const float tileSize = 112.0f;

        /// <summary>
        /// The tile's grid column and row.
        /// </summary>
        public int X;
        public int Y;

        public int texture;

        public virtual Vector2 SnapGrabPosition(Vector2 from)
        {
            // Default implementation, no alteration.
            return from;
        }

        public abstract Vector2 Position { get; set; }
        public abstract AABB AABB { get; }
    }

    abstract class SimplePhysicsTile : WorldTile, PhysicsObject
    {
        /// <summary>
        /// Subclass constructors must create both before Position or the simulator methods are
        /// used.
        /// </summary>
        protected Body body;
        protected Geom geom;

        public override Vector2 Position
        {
            get { return body.Position; }
            set { body.Position = value; }
        }

        public void AddToPhysicsSimulator(PhysicsSimulator physics)
        {
            physics.Add(body);
            physics.Add(geom);
        }

        public void RemoveFromPhysicsSimulator(PhysicsSimulator physics)
        {
            physics.Remove(body);
            physics.Remove(geom);
        }
    }
}

/*
 * Base for pieces of terrain, holding the tint and optional shared services that a TerrainManager
 * or subclass assigns through write-only properties.
 */
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace The7Strains
{
    /// <summary>
    /// This abstract base class is used to describe our physiscal terrain.
    /// </summary>
    public abstract class Terrain
    {
        #region Fields

        protected Color color = Color.White;

        protected PhysicsSimulator physicsSimulator;
        /// <summary>
        /// Records whether the setter was ever called, since the property has no getter to check
        /// against.
        /// </summary>
        protected bool hasPhysicsSimulator;

        protected AudioManager audioManager;
        protected bool hasAudioManager;
        
        #endregion

        protected Terrain()
        { }

        public PhysicsSimulator PhysicsSimulator { set { physicsSimulator = value; hasPhysicsSimulator = true; } }
        /// <summary>
        /// Only red, green and blue are taken from the new value; the existing alpha is kept, so
        /// assigning Color.Red to a half-transparent terrain keeps it half-transparent.
        /// </summary>
        public Color Color { get { return color; } set { color = new Color(value.R, value.G, value.B, color.A); } }
        public AudioManager AudioManager { set { audioManager = value; hasAudioManager = true; } }
        public TerrainManager terrainManager { get; set; }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;

namespace Rebound
{
	/// <summary>
	/// Base for a stage: static platforms in the physics simulator plus one drawn model.
	/// </summary>
	abstract class Scenario
    {
		/// <summary>
        /// Scale factor between model and physics models
        /// </summary>
        public static float SCALE = 171.5f;

        /// <summary>
        /// Model's origin is centered around the floor, not the model's origin
        /// Since we draw using the model's origin, this variable provides an
        /// offset that can be used when drawing pieces to correct
        /// </summary>
        public static float Y_OFFSET = 0.5f;
		
        /// <summary>
        /// The arguments are not used here. Derived constructors use them to build their platforms.
        /// </summary>
        public Scenario(GraphicsDevice graphicsDevice, PhysicsSimulator physicsSimulator, ContentManager content)
		{
		}
		
        /// <summary>
        /// Draw piece of level
        /// </summary>
        /// <param name="graphics">The graphics device</param>
        public abstract void Draw(GraphicsDevice graphics, Matrix view, Matrix projection);

        /// <summary>
        /// Draw debug colliision grids
        /// </summary>
        /// <param name="spriteBatch">The sprite batch</param>
        public abstract void DrawDebug(SpriteBatch spriteBatch);

        /// <summary>
        /// Update
        /// </summary>
        public abstract void Update();
		
		/// <summary>
        /// Gets the initial position of the Avatar
        /// </summary>
        /// <param name="idx">Index of the avatar (to prevent multiple people
        /// from being created in the same place)</param>
        public abstract Vector2 AvatarInitialPosition(int idx);
		
        /// <summary>
        /// Dispose resources
        /// </summary>
        public abstract void Dispose();
		
		/// <summary>
        /// Returns the center of the scenario
        /// </summary>
        public abstract Vector3 Center();
    }
}

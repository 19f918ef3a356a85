#region File Description
//-----------------------------------------------------------------------------
// GameAsset.cs
//-----------------------------------------------------------------------------
#endregion

namespace The7Strains
{
    #region Using Directives
    using System;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using FarseerGames.FarseerPhysics.Factories;
    using FarseerGames.FarseerPhysics.Collisions;
    using FarseerGames.FarseerPhysics.Dynamics;
    #endregion

    /// <summary>
    /// This is the base class for all the different game assets.
    /// </summary>
    public abstract class GameAsset
    {
        #region Game Asset Management

        /// <summary>
        /// Holds a reference to the game asset manager.
        /// </summary>
        protected GameAssetManager gameAssetManager;

        /// <summary>
        /// Returns the DeadZone field.
        /// </summary>
        /// <value>The DeadZone field. DeadZone is used by the strain's A.I. in order to know where to turn away from.</value>
        public abstract DeadZone DeadZone { get; }

        #endregion

        #region Basic Texture and Color Information

        /// <summary>
        /// Returns the Texture.
        /// </summary>
        /// <value>The Texture associated with the game asset.</value>
        public Texture2D Texture
        {
            // Assigning null throws here, because the setter reads Width and Height to rebuild the
            // origin.
            get { return texture; }
            set 
            { 
                texture = value;

                //Recalculate the origin, so we're always drawing from the center for simplicity (and for accuracy reasons for the asset's Geom).
                origin = new Vector2(texture.Width / 2, texture.Height / 2);
            }
        }

        /// <summary>
        /// A reference to the Texture associated with this game asset.
        /// </summary>
        protected Texture2D texture;

        /// <summary>
        /// Returns the Color.
        /// </summary>
        /// <value>The Color associated with the game asset.</value>
        public Color Color
        {
            get { return color; }
            // The incoming alpha is ignored and the current one is kept. With a current A of 128,
            // assigning Color.Red stores (255, 0, 0, 128). Fades must change the color field
            // directly.
            set 
            {
                //We need to keep track of the color and alpha separately, because we use the alpha channel to adjust the alpha for fading in and out, etc.
                color = new Color(value.R, value.G, value.B, color.A);
            }
        }

        #endregion

        #region Physics

        /// <summary>
        /// True if the game asset has physics generated for it; false otherwise.
        /// </summary>
        protected bool hasGeneratedPhysics;

        /// <summary>
        /// Holds a reference to the geometry that the Farseer Physics Engine uses for collision detection, in FarseerPhysics.Collisions.Geom format.
        /// </summary>
        public Geom Geometry;

        /// <summary>
        /// Holds a reference to the body that the Farseer Physics Engine uses for collision detection, in FarseerPhysics.Dynamics.Body format.
        /// </summary>
        public Body Body;

        #endregion

        #region Drawing Information

        /// <summary>
        /// Holds the origin of the asset.
        /// </summary>
        protected Vector2 origin = Vector2.Zero;

        /// <summary>
        /// Holds the color of the asset.
        /// </summary>
        protected Color color = Color.White;

        /// <summary>
        /// Holds the DeadZone for this asset.
        /// </summary>
        protected DeadZone deadZone = new DeadZone();

        #endregion

        /// <summary>
        /// Holds a reference to an instance of the System.Random class.
        /// </summary>
        protected Random randomNumber = new Random();

        /// <summary>
        /// Constructor for base game asset class.
        /// </summary>
        public GameAsset(GameAssetManager gameAssetManager)
        {
            // Subclasses reach content, physics, audio and options through this manager. A null
            // manager only fails when one of those is first used.
            this.gameAssetManager = gameAssetManager;
        }

        /// <summary>
        /// Initializes a game asset by loading its content.
        /// </summary>
        public virtual void Initialize()
        {
            // LoadContent is virtual, so the subclass override runs here. Any values it depends on
            // must be set before calling base.Initialize.
            LoadContent();
        }

        /// <summary>
        /// Loads particular content needed for a game asset.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Updates the game asset based on the game asset's behavior.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
        }

        /// <summary>
        /// Handles input from the game asset manager.
        /// </summary>
        public virtual void HandleInput(InputState input)
        {
        }

        /// <summary>
        /// Draws the game asset.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }

        /// <summary>
        /// Generates the physics of a game asset; if generated, this method returns true, otherwise it returns false.
        /// </summary>
        public virtual bool GeneratePhysics()
        {
            // Overrides return this after creating their Body and Geom. Their own early false
            // return signals failure.
            return true;
        }
    }
}

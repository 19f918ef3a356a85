using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using MiveFen.Managers;
using MiveFen.GameObjects;
using MiveFen.PlayerUtils;
using MiveFen.Graphics;


namespace MiveFen
{
    /// <summary>
    /// This is the MiveFen main class
    /// </summary>
    public class MiveFen_Game : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// AddNewPlayer keys this by PlayerGameIndex. A second player with the same index makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        private Dictionary<int, MiveFen_Player> m_players = new Dictionary<int, MiveFen_Player>(); //<this player's controller index, the corresponding player>

  
        #region setters and getters

        public Dictionary<int, MiveFen_Player> Players
        {
            get { return m_players; }
            set { m_players = value; }
        }

        public GraphicsDeviceManager GraphicsDeviceManager
        {
            get { return graphics; }
        }

        public MiveFen_SceneHandler SceneHandler
        {
            get { return m_sceneHandler; }
            set { m_sceneHandler = value; }
        }

        #endregion

        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        MiveFen_SceneHandler m_sceneHandler;

        public MiveFen_Game()
        {
            graphics = new GraphicsDeviceManager(this);          
            // XNA 3.1's default back buffer, which the layouts assume.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 600;
            Content.RootDirectory = "Content";
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // A derived game makes its managers in its own Initialize, before this runs.
            if (ManagerManager.GameManager != this)
                ManagerManager.CreateManagers(this, false);
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);       
            // Sprites draw through this shared batch, so it must be set before any sprite Draw
            // runs.
            ManagerManager.GraphicsManager.SpriteBatch = spriteBatch;
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Content managers are cleaned up before the sprite batch and device are disposed.
            ManagerManager.CleanUp();

            if (spriteBatch != null)
            {
                spriteBatch.Dispose();
                spriteBatch = null;
            }

            GraphicsDevice.Dispose();
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // Order per frame: managers first, then player input, then scenes, so scenes see this
            // frame's input.
            ManagerManager.Update(gameTime);

            //update all players
            foreach (KeyValuePair<int, MiveFen_Player> playerPair in m_players)
            {
                playerPair.Value.CheckForPlayerInput();
            }
   
            if (m_sceneHandler != null)
            {
                m_sceneHandler.Update(gameTime);
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            ManagerManager.FPS.DrawCall();

            GraphicsDevice.Clear(Color.Black);
            
            // Standard non-premultiplied blending: result = source * srcAlpha + destination * (1 -
            // srcAlpha). A source alpha of 0.25 keeps 75% of what lies beneath.
            this.graphics.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            graphics.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            graphics.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            // Scenes draw first and 2D objects draw over them. Post-processing runs last, over
            // everything.
            if (m_sceneHandler != null)
            {
               m_sceneHandler.Draw();
            }

            //draw all 2D objects
            Draw2D();    

            ManagerManager.GraphicsManager.PostProcess();
        }

        /// <summary>
        /// Override to draw extra 2D layers. The scene handler's 2D pass runs only when a handler
        /// is set.
        /// </summary>
        public virtual void Draw2D()
        {
            if (m_sceneHandler != null)
            {
                m_sceneHandler.Draw2D();
            }
        }

        public virtual void AddNewPlayer(ActivatedController newPlayer)
        {
            Players.Add(newPlayer.PlayerGameIndex, new MiveFen_Player(newPlayer));
        }

        public virtual void HandleGamePadDisconnect(PlayerIndex index)
        {
        }
    }
}

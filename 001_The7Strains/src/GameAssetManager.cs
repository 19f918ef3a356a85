/*
 * Base for managers that each own a private ContentManager and can optionally share a physics
 * simulator and an audio manager. The constructor calls Initialize, which calls LoadContent, so a
 * subclass's overrides run before the subclass constructor body. A subclass's field initializers
 * have already run by then, so its lists exist when its LoadContent fills them. Assigning
 * PhysicsSimulator or AudioManager also sets the matching Has flag, which subclasses test before
 * using them.
 */
using System;
using FarseerGames.FarseerPhysics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace The7Strains
{
    public abstract class GameAssetManager
    {
        protected PhysicsSimulator physicsSimulator;
        public bool HasPhysicsSimulator;
        protected AudioManager audioManager;
        public bool HasAudioManager;
        public Game Game { get; private set; }
        public ContentManager Content { get; private set; }
        /// <summary>
        /// The flag records that a simulator was assigned through this setter. Subclasses check it
        /// rather than testing the field.
        /// </summary>
        public PhysicsSimulator PhysicsSimulator { get { return physicsSimulator; } set { physicsSimulator = value; HasPhysicsSimulator = true; } }
        public AudioManager AudioManager { get { return audioManager; } set { audioManager = value; HasAudioManager = true; } }
        public GameBoard GameBoard { get; private set; }
        public GameOptions GameOptions { get; private set; }
        protected Random randomNumber = new Random();

        public GameAssetManager(Game game, GameBoard gameBoard, GameOptions gameOptions)
        {
            Game = game;
            GameBoard = gameBoard;
            GameOptions = gameOptions;
            Initialize();
        }

        public virtual void Initialize()
        {
            LoadContent();
        }

        public virtual void LoadContent()
        {
            // Each manager gets its own ContentManager over the game's services, so UnloadContent
            // releases only this manager's assets.
            Content = new ContentManager(Game.Services, "Content");
        }

        public virtual void UnloadContent()
        {
            Content.Unload();
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void HandleInput(InputState input)
        {
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {
        }
    }
}

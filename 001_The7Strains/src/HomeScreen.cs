/*
 * Draws a decorative game board with generated terrain to serve as a backdrop, and preloads many
 * textures that later screens load by the same asset names. Initialize creates the board;
 * LoadContent registers two dead zones and then generates mountains and trees through a
 * TerrainManager given a fresh default GameOptions. Update and Draw keep the board's and terrain's
 * alpha in step with the screen's transition.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace The7Strains
{
    internal class HomeScreen : Screen
    {
        #region Fields
        
        ContentManager content;
        Viewport viewport;
        SpriteBatch spriteBatch;

        GameBoard gameBoard;
        TerrainManager terrainManager;

        #endregion

        public HomeScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        public override void Initialize()
        {
            // The board must exist before LoadContent runs, because LoadContent adds dead zones to
            // it and hands it to the TerrainManager.
            gameBoard = new GameBoard(ScreenManager.Game, new Vector2(3, 2));

            base.Initialize();
        }

        public override void LoadContent()
        {
            // Keeps an existing manager if LoadContent runs again on the same instance.
            if (content == null)
                content = ScreenManager.Game.Content;

            spriteBatch = ScreenManager.SpriteBatch;
            viewport = ScreenManager.Game.GraphicsDevice.Viewport;

            // Game board's deadzone nearest the Blue Ring
            DeadZone deadZone1 = new DeadZone();
            // Two circles of radius 250 centred 100 pixels above and below the viewport centre; on
            // a 1280x720 viewport the origins are (640, 260) and (640, 460).
            deadZone1.Origin = new Vector2(viewport.Width / 2, viewport.Height / 2 - 100);
            deadZone1.Radius = 250;
            gameBoard.AddDeadZone(deadZone1);

            // Game board's deadzone nearest the Orange Ring
            DeadZone deadZone2 = new DeadZone();
            deadZone2.Origin = new Vector2(viewport.Width / 2, viewport.Height / 2 + 100);
            deadZone2.Radius = 250;
            gameBoard.AddDeadZone(deadZone2);

            // A fresh default GameOptions feeds the backdrop terrain only; it is not shared with
            // any menu.
            GameOptions gameOptions = new GameOptions();
            terrainManager = new TerrainManager(ScreenManager.Game, gameBoard, gameOptions);
            terrainManager.NumberOfMountains = 10;
            terrainManager.NumberOfTrees = 20;
            // Runs after both dead zones are registered, so they are already on the board when
            // terrain is generated.
            terrainManager.GenerateTerrain();

            // Load Strain Images
            content.Load<Texture2D>("Images/Strains/DisplayStrain1");
            content.Load<Texture2D>("Images/Strains/DisplayStrain2");
            content.Load<Texture2D>("Images/Strains/DisplayStrain3");
            content.Load<Texture2D>("Images/Strains/DisplayStrain4");
            content.Load<Texture2D>("Images/Strains/DisplayStrain5");
            content.Load<Texture2D>("Images/Strains/DisplayStrain6");
            content.Load<Texture2D>("Images/Strains/DisplayStrain7");

            // Load Instructions Images
            content.Load<Texture2D>("Images/Instructions/HowToPlay");
            content.Load<Texture2D>("Images/Instructions/AboutTheStrains");
            content.Load<Texture2D>("Images/Instructions/GameControls");

            // Load Player Images
            content.Load<Texture2D>("Images/Players/PlayerBlue");
            content.Load<Texture2D>("Images/Players/PlayerGreen");
            content.Load<Texture2D>("Images/Players/PlayerOrange");
            content.Load<Texture2D>("Images/Players/PlayerPurple");
            content.Load<Texture2D>("Images/Players/PlayerRed");

            // Load Player Index Images
            content.Load<Texture2D>("Images/Players/PlayerIndexBlue");
            content.Load<Texture2D>("Images/Players/PlayerIndexGreen");
            content.Load<Texture2D>("Images/Players/PlayerIndexOrange");
            content.Load<Texture2D>("Images/Players/PlayerIndexPurple");
            content.Load<Texture2D>("Images/Players/PlayerIndexRed");

            // Load menu instruction images
            content.Load<Texture2D>("Images/Instructions/GeneralMenuScreen");
            content.Load<Texture2D>("Images/Instructions/PlayMenuScreen");
            content.Load<Texture2D>("Images/Instructions/SimplePlayMenuScreen");
            content.Load<Texture2D>("Images/Instructions/StrainSettingsMenuScreen");
            content.Load<Texture2D>("Images/Instructions/AdvancePlayMenuScreen");

            content.Load<Texture2D>("Images/Menu/ButtonBackground");
            content.Load<Texture2D>("Images/Menu/ButtonBackgroundSelected");
            content.Load<Texture2D>("Images/Menu/ButtonNext");

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            // Releases the board's content when this screen is unloaded.
            gameBoard.UnloadContent();

            base.UnloadContent();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false instead of coveredByOtherScreen means base.Update is never told that
            // another screen covers this one.
            base.Update(gameTime, otherScreenHasFocus, false);

            gameBoard.Color = new Color(gameBoard.Color, TransitionAlpha);
        }

        public override void Draw(GameTime gameTime)
        {
            gameBoard.Color = new Color(gameBoard.Color, TransitionAlpha);

            // Only during a transition are the terrain and the board reset to white at the current
            // alpha, so both fade in and out together.
            if ((ScreenState == ScreenState.TransitionOff) || (ScreenState == ScreenState.TransitionOn))
            {
                terrainManager.UpdateColor(new Color(Color.White, TransitionAlpha));
                gameBoard.Color = new Color(Color.White, TransitionAlpha);
            }

            // BackToFront sorting lets layer depth, not the order of the two Draw calls below,
            // decide what appears on top.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None); // Needs to always start with an alpha blend

            gameBoard.Draw(spriteBatch);
            terrainManager.Draw(spriteBatch);

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}

/*
 * Draws the in-game heads-up display: a row of stat panels across the top of the title-safe area,
 * one per player, and edge arrows that point toward living players outside the camera's view. The
 * constructor keeps the shared screen manager, camera and player array and loads every texture,
 * font and colour once. Colour-keyed assets sit in five-entry collections in the same order, so a
 * player's ColorIndex picks a matching background, health bar, arrow and score colour. Draw only
 * issues sprite calls, so the caller must have begun the SpriteBatch. Arrow angles are kept in
 * arrowRotations and carry over from one Draw call to the next.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace The7Strains
{
    /// <summary>
    /// HUD class proper. 
    /// </summary>
    public class HUD
    {
        #region Local Variables
        /// <summary>
        /// Shared objects passed in by the owner; the HUD reads from them each frame but never
        /// replaces them.
        /// </summary>
        ScreenManager screenManager;
        /// <summary>
        /// Captured once in the constructor, so later viewport changes are not seen by the arrow
        /// placement maths.
        /// </summary>
        Viewport viewport;
        Camera camera;
        ContentManager content;
        /// <summary>
        /// Filled in the order Blue, Green, Orange, Purple, Red and indexed by a player's
        /// ColorIndex, which therefore has to be 0 to 4.
        /// </summary>
        List<Texture2D> playerStatsBackground = new List<Texture2D>();
        Texture2D playerStatsBackgroundInfected;
        List<Texture2D> playerHealthBar = new List<Texture2D>();
        Texture2D rockTexture;
        Texture2D[] arrows = new Texture2D[5];
        /// <summary>
        /// One entry per player, added in LoadContent, which holds the arrow angle between frames;
        /// it is indexed by the count of living players seen so far rather than by array position.
        /// </summary>
        List<float> arrowRotations = new List<float>();
        SpriteFont rockFont;
        SpriteFont scoreFont;
        SpriteFont deadFont;
        /// <summary>
        /// Score text colours, one per ColorIndex slot, in the same order as the colour textures.
        /// </summary>
        List<Color> scoreFontColors = new List<Color>();
        /// <summary>
        /// The same array the caller holds, so health, rocks, state and position changes show up on
        /// the next Draw without any refresh call.
        /// </summary>
        PlayerGameAsset[] players;
        Vector2 position;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the HUD class.
        /// </summary>
        /// <param name="screenManager">The ScreenManager instance.</param>
        /// <param name="players">The PlayerGameAssets array to check.</param>
        public HUD(ScreenManager screenManager, Camera camera, PlayerGameAsset[] players)
        {
            this.screenManager = screenManager;
            this.camera = camera;
            this.players = players;
            // Must come after the fields are set, because LoadContent loops over players to size
            // arrowRotations.
            viewport = this.screenManager.GraphicsDevice.Viewport;
            Initialize();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Initializes this instance of HUD.
        /// </summary>
        private void Initialize()
        {
            LoadContent();
        }
        #endregion
        #region Content Loading
        /// <summary>
        /// Loads the HUD's necessary content.
        /// </summary>
        private void LoadContent()
        {
            // A private ContentManager on the game's services, so these assets are loaded through
            // this instance rather than the game's shared Content.
            content = new ContentManager(screenManager.Game.Services, "Content");
            // The add order here defines what each ColorIndex value means for every colour-keyed
            // lookup in Draw.
            playerStatsBackground.Add(content.Load<Texture2D>(@"Images/HUD/PlayerStatsBackgroundBlue"));
            playerStatsBackground.Add(content.Load<Texture2D>(@"Images/HUD/PlayerStatsBackgroundGreen"));
            playerStatsBackground.Add(content.Load<Texture2D>(@"Images/HUD/PlayerStatsBackgroundOrange"));
            playerStatsBackground.Add(content.Load<Texture2D>(@"Images/HUD/PlayerStatsBackgroundPurple"));
            playerStatsBackground.Add(content.Load<Texture2D>(@"Images/HUD/PlayerStatsBackgroundRed"));
            playerStatsBackgroundInfected = content.Load<Texture2D>(@"Images/HUD/PlayerStatsBackgroundInfected");
            // Same colour order as the backgrounds, so one ColorIndex selects both.
            playerHealthBar.Add(content.Load<Texture2D>(@"Images/Players/HealthBarBlue"));
            playerHealthBar.Add(content.Load<Texture2D>(@"Images/Players/HealthBarGreen"));
            playerHealthBar.Add(content.Load<Texture2D>(@"Images/Players/HealthBarOrange"));
            playerHealthBar.Add(content.Load<Texture2D>(@"Images/Players/HealthBarPurple"));
            playerHealthBar.Add(content.Load<Texture2D>(@"Images/Players/HealthBarRed"));
            rockTexture = content.Load<Texture2D>(@"Images/Terrain/Rocks/Rock1");
            // Fixed array of five, filled in the same colour order as the lists above.
            arrows[0] = content.Load<Texture2D>(@"Images/Players/ArrowBlue");
            arrows[1] = content.Load<Texture2D>(@"Images/Players/ArrowGreen");
            arrows[2] = content.Load<Texture2D>(@"Images/Players/ArrowOrange");
            arrows[3] = content.Load<Texture2D>(@"Images/Players/ArrowPurple");
            arrows[4] = content.Load<Texture2D>(@"Images/Players/ArrowRed");
            // Five score colours, one for each colour slot above, in the same order.
            scoreFontColors.Add(new Color(212, 222, 238));
            scoreFontColors.Add(new Color(226, 237, 199));
            scoreFontColors.Add(new Color(244, 236, 222));
            scoreFontColors.Add(new Color(206, 192, 219));
            scoreFontColors.Add(new Color(230, 205, 207));
            rockFont = content.Load<SpriteFont>(@"Fonts/Miramonte14Regular");
            // Rock and score text use the same font asset; they are kept as separate fields, so
            // either can be swapped on its own.
            scoreFont = content.Load<SpriteFont>(@"Fonts/Miramonte14Regular");
            deadFont = content.Load<SpriteFont>(@"Fonts/Miramonte22Bold");
            // Seeds one starting angle of zero for each player; Draw never adds to this list, so
            // it is sized by players.Length.
            foreach (PlayerGameAsset asset in players)
            {
                arrowRotations.Add(0);
            }
        }
        #endregion
        #region Update
        /// <summary>
        /// Draws all stat panels first, then the off-screen arrows, using only sprite calls with
        /// layer depths and alpha tints.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            // Counts the panels already drawn; each new panel is pushed 179 pixels to the right,
            // so panels pack left to right with no gaps.
            int shiftX = 0;
            // Loops over the four PlayerIndex values in order, so panels are ordered by controller
            // index, not by the order of the players array.
            for (int playerIndex = 0; playerIndex < 4; playerIndex++)
            {
                foreach (PlayerGameAsset playerGameAsset in players)
                {
                    // PlayerIndex.One casts to 0 and PlayerIndex.Four casts to 3, which matches
                    // the outer counter.
                    if ((int)playerGameAsset.PlayerIndex == playerIndex)
                    {
                        // Every panel is measured from the top-left of the title-safe area; only
                        // shiftX moves it sideways.
                        position = new Vector2(screenManager.TitleSafe.Left,
                                               screenManager.TitleSafe.Top);
                        // An infected player gets an extra overlay at layer depth 0.11 under the
                        // normal background at 0.1; whether that order shows depends on the sort
                        // mode the caller began with.
                        if (playerGameAsset.PlayerState == PlayerState.Infected)
                        {
                            // Adding half the size to the position and using the centre as origin
                            // puts the texture's top-left on the panel corner; for a
                            // 170-pixel-wide texture in panel two, X = left + 85 + 179 with an
                            // origin of 85.
                            spriteBatch.Draw(playerStatsBackgroundInfected,
                                             new Vector2(position.X + playerStatsBackgroundInfected.Width / 2 + 179 * shiftX, position.Y + playerStatsBackgroundInfected.Height / 2),
                                             null,
                                             new Color(Color.White, 0.8f),
                                             0,
                                             new Vector2(playerStatsBackgroundInfected.Width / 2, playerStatsBackgroundInfected.Height / 2),
                                             1f,
                                             SpriteEffects.None,
                                             0.11f);
                        }
                        // Each panel's backdrop, drawn at 0.8 alpha in the player's colour.
                        spriteBatch.Draw(playerStatsBackground[playerGameAsset.ColorIndex],
                                         new Vector2(position.X + playerStatsBackground[playerGameAsset.ColorIndex].Width / 2 + 179 * shiftX, position.Y + playerStatsBackground[playerGameAsset.ColorIndex].Height / 2),
                                         null,
                                         new Color(Color.White,0.8f),
                                         0,
                                         new Vector2(playerStatsBackground[playerGameAsset.ColorIndex].Width / 2, playerStatsBackground[playerGameAsset.ColorIndex].Height / 2),
                                         1f,
                                         SpriteEffects.None,
                                         0.1f);
                        // Player One keeps 0 degrees, while Two, Three and Four turn the index
                        // badge by 90, 270 and 180 degrees; the angle is converted to radians
                        // before drawing.
                        float rotation = 0;
                        switch (playerGameAsset.PlayerIndex)
                        {
                            case PlayerIndex.Two:
                                rotation = 90;
                                break;
                            case PlayerIndex.Three:
                                rotation = 270;
                                break;
                            case PlayerIndex.Four:
                                rotation = 180;
                                break;
                        }
                        rotation = MathHelper.ToRadians(rotation);
                        // The controller badge is centred 23 pixels in and 25 down within the
                        // panel.
                        spriteBatch.Draw(playerGameAsset.PlayerIndexTexture,
                                         new Vector2(position.X + 23 + shiftX * 179, position.Y + 25),
                                         null,
                                         Color.White,
                                         rotation,
                                         new Vector2(playerGameAsset.PlayerIndexTexture.Width / 2, playerGameAsset.PlayerIndexTexture.Height / 2),
                                         1f,
                                         SpriteEffects.None,
                                         0);
                        // A living player gets a health bar and a rock count; at zero or below,
                        // the panel switches to the dead layout.
                        if (playerGameAsset.Health > 0)
                        {
                            // One bar segment per health point, 7 pixels apart from offset 42; a
                            // health of 3 puts segments at 42, 49 and 56.
                            for (int i = 0; i < playerGameAsset.Health; i++)
                            {
                                spriteBatch.Draw(playerHealthBar[playerGameAsset.ColorIndex],
                                                 new Vector2(position.X + 42 + i * 7 + shiftX * 179, position.Y + 25),
                                                 null,
                                                 Color.White,
                                                 0,
                                                 new Vector2(playerHealthBar[playerGameAsset.ColorIndex].Width / 2, playerHealthBar[playerGameAsset.ColorIndex].Height / 2),
                                                 1f,
                                                 SpriteEffects.None,
                                                 0);
                            }
                            // The rock count followed by an "x", drawn at offset 77 in the
                            // player's own font colour.
                            spriteBatch.DrawString(rockFont,
                                                   playerGameAsset.Rocks.Count.ToString() + @"x",
                                                   new Vector2(position.X + 77 + shiftX * 179, position.Y + 15),
                                                   playerGameAsset.FontColor);
                            string text = string.Empty;
                            // The singular label is used only for exactly one rock; zero and any
                            // larger count get "Rocks".
                            if (playerGameAsset.Rocks.Count() == 1)
                            {
                                text = "Rock";
                            }
                            else
                            {
                                text = "Rocks";
                            }
                            spriteBatch.DrawString(rockFont,
                                                   text,
                                                   new Vector2(position.X + 98 + shiftX * 179, position.Y + 15),
                                                   playerGameAsset.FontColor);
                        }
                        else
                        {
                            // The dead layout shows the player's own sprite at offset 50 in place
                            // of the health bar.
                            spriteBatch.Draw(playerGameAsset.PlayerTexture,
                                             new Vector2(position.X + 50 + shiftX * 179, position.Y + 24),
                                             null,
                                             Color.White,
                                             0,
                                             new Vector2(playerGameAsset.PlayerTexture.Width / 2, playerGameAsset.PlayerTexture.Height / 2),
                                             1f,
                                             SpriteEffects.None,
                                             0);
                            // The "DEAD" label uses the larger bold font at 0.8 alpha.
                            spriteBatch.DrawString(deadFont,
                                                   "DEAD",
                                                   new Vector2(position.X + 65 + shiftX * 179, position.Y + 7),
                                                   new Color(playerGameAsset.FontColor, 0.8f));
                        }
                        // The score is drawn whether the player is alive or dead, in the score
                        // colour for the player's slot.
                        spriteBatch.DrawString(scoreFont,
                                               playerGameAsset.StatsScore.ToString(),
                                               new Vector2(position.X + 60 + shiftX * 179, position.Y + 40),
                                               scoreFontColors[playerGameAsset.ColorIndex]);

                        // Only grows after a panel is drawn, so the next matching player lands in
                        // the next slot.
                        shiftX++;
                    }
                }
            }
            // Only grows for living players, so it picks the nth living player's stored angle; if
            // a player earlier in the array dies, later players shift onto other entries.
            int countIndex = 0;
            foreach (PlayerGameAsset playerGameAsset in players)
            {
                // Dead players get no arrow and do not use up a rotation slot.
                if (playerGameAsset.IsAlive)
                {
                    // The camera's view in world coordinates, centred on camera.Position; a camera
                    // at (1000, 800) with a 1280×720 viewport gives a rectangle from (360, 440) to
                    // (1640, 1160).
                    Rectangle cameraBoundsRectangle = new Rectangle((int)(camera.Position.X - viewport.Width / 2), (int)(camera.Position.Y - viewport.Height / 2), viewport.Width, viewport.Height);
                    // Only the 36×36 size is used, as a margin that keeps arrows that far inside
                    // the screen edges.
                    Rectangle arrowBounds = new Rectangle(0, 0, 36, 36);
                    // Stays at (-20, -20), just past the top-left of the screen, when the player's
                    // centre is outside the view but the sprite still overlaps an edge, because
                    // then none of the four edge tests fire and the rotation is not updated.
                    Vector2 drawPosition = new Vector2(-20, -20);
                    // The test uses the player's centre point, while the edge tests below add half
                    // the sprite size, so a sprite counts as off the left edge only once all of it
                    // is past that edge.
                    if (!cameraBoundsRectangle.Contains((int)playerGameAsset.Position.X, (int)playerGameAsset.Position.Y))
                    {
                        // Edges are tested in the order left, bottom, right, top, so a player past
                        // two edges is handled by the earlier branch, which pins both coordinates
                        // into that corner.
                        if (playerGameAsset.Position.X + playerGameAsset.PlayerTexture.Width / 2 < cameraBoundsRectangle.Left)
                        {
                            drawPosition.X = arrowBounds.Width;
                            if (playerGameAsset.Position.Y + playerGameAsset.PlayerTexture.Height / 2 < cameraBoundsRectangle.Top)
                            {
                                drawPosition.Y = arrowBounds.Height;
                            }
                            else if (playerGameAsset.Position.Y - playerGameAsset.PlayerTexture.Height / 2 > cameraBoundsRectangle.Bottom)
                            {
                                drawPosition.Y = viewport.Height - arrowBounds.Height;
                            }
                            else
                            {
                                // Converts the world Y to an offset from the view's top edge; a
                                // player at world Y 600 with the view top at 440 gives 160, which
                                // is then clamped to between 36 and the viewport height minus 36.
                                drawPosition.Y = playerGameAsset.Position.Y - cameraBoundsRectangle.Top;
                                if (drawPosition.Y < arrowBounds.Height)
                                {
                                    drawPosition.Y = arrowBounds.Height;
                                }
                                else if (drawPosition.Y > viewport.Height - arrowBounds.Height)
                                {
                                    drawPosition.Y = viewport.Height - arrowBounds.Height;
                                }
                            }
                            // The stored angle goes into TurnToFace and the result is written
                            // back, so the arrow turns from its previous angle; the screen-space
                            // draw position is shifted by camera.Difference before it is passed
                            // next to the player's world position.
                            arrowRotations[countIndex] = HelperFunctions.TurnToFace(drawPosition - camera.Difference, playerGameAsset.Position, arrowRotations[countIndex], 0.2f);
                        }
                        else if (playerGameAsset.Position.Y - playerGameAsset.PlayerTexture.Height / 2 > cameraBoundsRectangle.Bottom)
                        {
                            // Player below the view: the arrow sits 36 pixels above the bottom
                            // edge and its X follows the same corner or clamp rule as the
                            // left-edge case.
                            drawPosition.Y = viewport.Height - arrowBounds.Height;
                            if (playerGameAsset.Position.X + playerGameAsset.PlayerTexture.Width / 2 < cameraBoundsRectangle.Left)
                            {
                                drawPosition.X = arrowBounds.Width;
                            }
                            else if (playerGameAsset.Position.X - playerGameAsset.PlayerTexture.Width / 2 > cameraBoundsRectangle.Right)
                            {
                                drawPosition.X = viewport.Width - arrowBounds.Width;
                            }
                            else
                            {
                                // World X less the view's left edge gives the on-screen X, which
                                // is then clamped to the 36-pixel margin on each side.
                                drawPosition.X = playerGameAsset.Position.X - cameraBoundsRectangle.Left;
                                if (drawPosition.X < arrowBounds.Width)
                                {
                                    drawPosition.X = arrowBounds.Width;
                                }
                                else if (drawPosition.X > viewport.Width - arrowBounds.Width)
                                {
                                    drawPosition.X = viewport.Width - arrowBounds.Width;
                                }
                            }
                            arrowRotations[countIndex] = HelperFunctions.TurnToFace(drawPosition - camera.Difference, playerGameAsset.Position, arrowRotations[countIndex], 0.2f);
                        }
                        else if (playerGameAsset.Position.X - playerGameAsset.PlayerTexture.Width / 2 > cameraBoundsRectangle.Right)
                        {
                            // Player right of the view: the arrow sits 36 pixels inside the right
                            // edge, with Y pinned or clamped as in the left-edge case.
                            drawPosition.X = viewport.Width - arrowBounds.Width;
                            if (playerGameAsset.Position.Y + playerGameAsset.PlayerTexture.Height / 2 < cameraBoundsRectangle.Top)
                            {
                                drawPosition.Y = arrowBounds.Height;
                            }
                            else if (playerGameAsset.Position.Y - playerGameAsset.PlayerTexture.Height / 2 > cameraBoundsRectangle.Bottom)
                            {
                                drawPosition.Y = viewport.Height - arrowBounds.Height;
                            }
                            else
                            {
                                drawPosition.Y = playerGameAsset.Position.Y - cameraBoundsRectangle.Top;
                                if (drawPosition.Y < arrowBounds.Height)
                                {
                                    drawPosition.Y = arrowBounds.Height;
                                }
                                else if (drawPosition.Y > viewport.Height - arrowBounds.Height)
                                {
                                    drawPosition.Y = viewport.Height - arrowBounds.Height;
                                }
                            }
                            arrowRotations[countIndex] = HelperFunctions.TurnToFace(drawPosition - camera.Difference, playerGameAsset.Position, arrowRotations[countIndex], 0.2f);
                        }
                        else if (playerGameAsset.Position.Y + playerGameAsset.PlayerTexture.Height / 2 < cameraBoundsRectangle.Top)
                        {
                            // Player above the view: the arrow sits 36 pixels below the top edge,
                            // with X handled as in the bottom-edge case.
                            drawPosition.Y = arrowBounds.Height;
                            if (playerGameAsset.Position.X + playerGameAsset.PlayerTexture.Width / 2 < cameraBoundsRectangle.Left)
                            {
                                drawPosition.X = arrowBounds.Width;
                            }
                            else if (playerGameAsset.Position.X - playerGameAsset.PlayerTexture.Width / 2 > cameraBoundsRectangle.Right)
                            {
                                drawPosition.X = viewport.Width - arrowBounds.Width;
                            }
                            else
                            {
                                drawPosition.X = playerGameAsset.Position.X - cameraBoundsRectangle.Left;
                                if (drawPosition.X < arrowBounds.Width)
                                {
                                    drawPosition.X = arrowBounds.Width;
                                }
                                else if (drawPosition.X > viewport.Width - arrowBounds.Width)
                                {
                                    drawPosition.X = viewport.Width - arrowBounds.Width;
                                }
                            }
                            arrowRotations[countIndex] = HelperFunctions.TurnToFace(drawPosition - camera.Difference, playerGameAsset.Position, arrowRotations[countIndex], 0.2f);
                        }
                        // Only drawn while the player's centre is outside the view, using the
                        // arrow in the player's colour at 0.8 alpha, turned about its centre by
                        // the stored angle.
                        spriteBatch.Draw(arrows[playerGameAsset.ColorIndex],
                                         drawPosition,
                                         null,
                                         new Color(Color.White, 0.8f),
                                         arrowRotations[countIndex],
                                         new Vector2(arrows[playerGameAsset.ColorIndex].Width / 2, arrows[playerGameAsset.ColorIndex].Height / 2),
                                         1f,
                                         SpriteEffects.None,
                                         0);
                    }
                    // Increments for every living player, whether or not an arrow was drawn, so
                    // each living player keeps its rotation slot while it stays on screen.
                    countIndex++;
                }
            }
        }
        #endregion
    }
}

/*
 * Renders one frame of the game by branching on gamestate: title, main menu, team select,
 * gameplay, level select, upgrades and settings. Each branch reads fields that the update and
 * loading code keep up to date, such as selection, the computer flags, the physics bodies and
 * cameraposition. The gameplay branch picks one of three horizontal offsets from cameraposition,
 * then draws the world in a fixed back-to-front order. The heads-up display, result and pause
 * panels go over the world. Everything is queued into one SpriteBatch between Begin and End, with
 * the splash fade drawn last so it covers every state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using FarseerPhysics;
using FarseerPhysics.Collision;
using FarseerPhysics.Collision.Shapes;
using FarseerPhysics.Controllers;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Dynamics.Joints;
using FarseerPhysics.Common;
using FarseerPhysics.Common.Decomposition;
using FarseerPhysics.Common.PolygonManipulation;
using EasyStorage;

namespace SimpleGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>

        protected override void Draw(GameTime gameTime)
        {
            // Wipes the back buffer to black first, so any area no sprite covers this frame (for
            // example around a background texture smaller than the viewport) shows black rather
            // than the previous frame.
            GraphicsDevice.Clear(Color.Black);

            // Begin with no arguments queues sprites in call order, so whatever is drawn later
            // appears on top. The layer depth of 1 passed to many Draw and DrawString calls below
            // does not change that order in this mode. Every call that follows must stay before
            // the End call at the bottom of the method.
            spriteBatch.Begin();

            // Draw Background

            spriteBatch.Draw(currentbackground, viewportRect, new Color(255, 255, 255, 255));



            // Any gamestate of zero or below shows the title image centred. Centring uses integer
            // division: with a right edge of 1280 and a title 600 wide, x = 640 - 300 = 340.
            if (gamestate <= 0)
            {

                spriteBatch.Draw(title, new Vector2((backgroundRectangle.Right / 2) - (title.Width / 2), (backgroundRectangle.Bottom / 2) - (title.Height / 2)), Color.White);
            }

            // Main menu: a fixed frame image at (380,70) with five text entries on top of it.
            if (gamestate == 1)
            {
                spriteBatch.Draw(menuFrame, new Vector2(380, 70), Color.White);
                // The five entries sit 40 pixels apart, starting 194 pixels above the vertical
                // centre. The extra x offsets (23, 34, 44, 6, 0) shift each label by a different
                // amount inside the frame. The entry whose index equals selection is drawn white
                // and the others black, so a selection outside 0 to 4 leaves every entry black.
                if (selection == 0) { spriteBatch.DrawString(fonttimer, "Trickshot", new Vector2((backgroundRectangle.Right / 2) - 136 + 23, (backgroundRectangle.Bottom / 2) - 220 + 26), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                else { spriteBatch.DrawString(fonttimer, "Trickshot", new Vector2((backgroundRectangle.Right / 2) - 136 + 23, (backgroundRectangle.Bottom / 2) - 220 + 26), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                if (selection == 1) { spriteBatch.DrawString(fonttimer, "Upgrades", new Vector2((backgroundRectangle.Right / 2) - 136 + 34, (backgroundRectangle.Bottom / 2) - 180 + 26), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                else { spriteBatch.DrawString(fonttimer, "Upgrades", new Vector2((backgroundRectangle.Right / 2) - 136 + 34, (backgroundRectangle.Bottom / 2) - 180 + 26), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                if (selection == 2) { spriteBatch.DrawString(fonttimer, "Settings", new Vector2((backgroundRectangle.Right / 2) - 136 + 44, (backgroundRectangle.Bottom / 2) - 140 + 26), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                else { spriteBatch.DrawString(fonttimer, "Settings", new Vector2((backgroundRectangle.Right / 2) - 136 + 44, (backgroundRectangle.Bottom / 2) - 140 + 26), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                if (selection == 3) { spriteBatch.DrawString(fonttimer, "Classic Play", new Vector2((backgroundRectangle.Right / 2) - 136 + 6, (backgroundRectangle.Bottom / 2) - 100 + 26), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                else { spriteBatch.DrawString(fonttimer, "Classic Play", new Vector2((backgroundRectangle.Right / 2) - 136 + 6, (backgroundRectangle.Bottom / 2) - 100 + 26), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                if (selection == 4) { spriteBatch.DrawString(fonttimer, "How to Play", new Vector2((backgroundRectangle.Right / 2) - 136 + 0, (backgroundRectangle.Bottom / 2) - 60 + 26), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                else { spriteBatch.DrawString(fonttimer, "How to Play", new Vector2((backgroundRectangle.Right / 2) - 136 + 0, (backgroundRectangle.Bottom / 2) - 60 + 26), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                // Confirmation dialog for clearing data: the instruction panel, then cleardata1 on
                // top of it. Both images use the instruction texture's size for centring, so
                // cleardata1 shares the panel's top-left corner whatever its own size.
                if (clearscreen)
                {
                    spriteBatch.Draw(instruction, new Vector2((backgroundRectangle.Right / 2) - (instruction.Width / 2), (backgroundRectangle.Bottom / 2) - (instruction.Height / 2)), Color.White);
                    spriteBatch.Draw(cleardata1, new Vector2((backgroundRectangle.Right / 2) - (instruction.Width / 2), (backgroundRectangle.Bottom / 2) - (instruction.Height / 2)), Color.White);
                }

                // While Guide reports trial mode, a purchase prompt and a lock image are drawn
                // over the menu every frame. The lock has fixed screen coordinates, so it does not
                // move if the menu layout changes.
                if (Guide.IsTrialMode)
                {
                    spriteBatch.Draw(buygame, new Vector2((backgroundRectangle.Right / 2) + 300, (backgroundRectangle.Bottom / 2) + 200), Color.White);
                    spriteBatch.Draw(lockimage, new Vector2(468, 285), Color.White);
                }

                // Trial notice dialog, placed the same way as the clear-data dialog: the panel
                // first, then showtrial1 aligned to the panel's top-left corner.
                if (showtrial)
                {
                    spriteBatch.Draw(instruction, new Vector2((backgroundRectangle.Right / 2) - (instruction.Width / 2), (backgroundRectangle.Bottom / 2) - (instruction.Height / 2)), Color.White);
                    spriteBatch.Draw(showtrial1, new Vector2((backgroundRectangle.Right / 2) - (instruction.Width / 2), (backgroundRectangle.Bottom / 2) - (instruction.Height / 2)), Color.White);
                }

                // Credits dialog: the instruction panel, then lines of black text starting 250
                // pixels left of centre and spaced 50 pixels apart vertically. The final line uses
                // the smaller font and a further 100-pixel x offset.
                if (showcredits)
                {
                    spriteBatch.Draw(instruction, new Vector2((backgroundRectangle.Right / 2) - (instruction.Width / 2), (backgroundRectangle.Bottom / 2) - (instruction.Height / 2)), Color.White);
                    spriteBatch.DrawString(fonttimer, "Game by", new Vector2((backgroundRectangle.Right / 2) - 500 + 250, (backgroundRectangle.Bottom / 2) - 230 + 60), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimer, "        Alex Morgan", new Vector2((backgroundRectangle.Right / 2) - 500 + 250, (backgroundRectangle.Bottom / 2) - 180 + 60), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimer, "        Syvovex.example", new Vector2((backgroundRectangle.Right / 2) - 500 + 250, (backgroundRectangle.Bottom / 2) - 130 + 60), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimer, "Music by", new Vector2((backgroundRectangle.Right / 2) - 500 + 250, (backgroundRectangle.Bottom / 2) - 80 + 60), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimer, "        Sam Parker", new Vector2((backgroundRectangle.Right / 2) - 500 + 250, (backgroundRectangle.Bottom / 2) - 30 + 60), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimer, "        composer@mail.example", new Vector2((backgroundRectangle.Right / 2) - 500 + 250, (backgroundRectangle.Bottom / 2) + 20 + 60), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimersmall, "please drink responsibly", new Vector2((backgroundRectangle.Right / 2) - 500 + 350, (backgroundRectangle.Bottom / 2) - 20 + 170), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                }


                // The overlay is drawn last in the menu branch, so it also covers the dialogs and
                // the trial lock drawn above. Anything that must appear over the overlay has to be
                // drawn after this call.
                spriteBatch.Draw(menuoverlay, new Vector2(0, 0), Color.White);
                //Main menu things here.
            }
            // Team selection screen. Each computer flag being true means that slot has not pressed
            // Start, and the screen reads these flags without changing them.
            if (gamestate == 2)
            {

                // Players one and two are labelled across the top and players three and four
                // across the bottom, each on the left (520 left of centre) or right (210 right of
                // centre). The label reads Press Start while the slot is still a computer and
                // Ready once it has joined.
                if (computer1) { spriteBatch.DrawString(fonttimersmall, "Player One: Press Start", new Vector2((backgroundRectangle.Right / 2) - 520, (backgroundRectangle.Bottom / 2) - 290), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                else { spriteBatch.DrawString(fonttimersmall, "Player One: Ready!", new Vector2((backgroundRectangle.Right / 2) - 520, (backgroundRectangle.Bottom / 2) - 290), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                if (computer2) { spriteBatch.DrawString(fonttimersmall, "Player Two: Press Start", new Vector2((backgroundRectangle.Right / 2) + 210, (backgroundRectangle.Bottom / 2) - 290), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                else { spriteBatch.DrawString(fonttimersmall, "Player Two: Ready!", new Vector2((backgroundRectangle.Right / 2) + 210, (backgroundRectangle.Bottom / 2) - 290), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                if (computer3) { spriteBatch.DrawString(fonttimersmall, "Player Three: Press Start", new Vector2((backgroundRectangle.Right / 2) - 520, (backgroundRectangle.Bottom / 2) + 240), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                else { spriteBatch.DrawString(fonttimersmall, "Player Three: Ready!", new Vector2((backgroundRectangle.Right / 2) - 520, (backgroundRectangle.Bottom / 2) + 240), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                if (computer4) { spriteBatch.DrawString(fonttimersmall, "Player Four: Press Start", new Vector2((backgroundRectangle.Right / 2) + 210, (backgroundRectangle.Bottom / 2) + 240), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                else { spriteBatch.DrawString(fonttimersmall, "Player Four: Ready!", new Vector2((backgroundRectangle.Right / 2) + 210, (backgroundRectangle.Bottom / 2) + 240), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                //TEAM 1
                spriteBatch.DrawString(fonttimersmall, "Team 1:", new Vector2((backgroundRectangle.Right / 2) + 150, (backgroundRectangle.Bottom / 2) - 130), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                // Team 1 is players one and three, listed in a column 150 right of centre.
                // Computer is shown only when both slots are computer, and it shares the first row
                // with Player One. The two never overlap, because Computer needs computer1 true
                // while Player One needs it false. Player Three always takes the second row, 90
                // pixels lower.
                if (computer1 && computer3) { spriteBatch.DrawString(fonttimersmall, "Computer", new Vector2((backgroundRectangle.Right / 2) + 150, (backgroundRectangle.Bottom / 2) - 130 + 60), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                if (!computer1) { spriteBatch.DrawString(fonttimersmall, "Player One", new Vector2((backgroundRectangle.Right / 2) + 150, (backgroundRectangle.Bottom / 2) - 130 + 60), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                if (!computer3) { spriteBatch.DrawString(fonttimersmall, "Player Three", new Vector2((backgroundRectangle.Right / 2) + 150, (backgroundRectangle.Bottom / 2) - 130 + 150), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                //TEAM 2
                spriteBatch.DrawString(fonttimersmall, "Team 2:", new Vector2((backgroundRectangle.Right / 2) + 400, (backgroundRectangle.Bottom / 2) - 130), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                // Team 2 uses the same layout for players two and four, in a column 400 right of
                // centre.
                if (computer2 && computer4) { spriteBatch.DrawString(fonttimersmall, "Computer", new Vector2((backgroundRectangle.Right / 2) + 400, (backgroundRectangle.Bottom / 2) - 130 + 60), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                if (!computer2) { spriteBatch.DrawString(fonttimersmall, "Player Two", new Vector2((backgroundRectangle.Right / 2) + 400, (backgroundRectangle.Bottom / 2) - 130 + 60), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                if (!computer4) { spriteBatch.DrawString(fonttimersmall, "Player Four", new Vector2((backgroundRectangle.Right / 2) + 400, (backgroundRectangle.Bottom / 2) - 130 + 150), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                // Extra vertical shift for the three option rows and the error text. With 100, the
                // rows land 100, 50 and 0 pixels above the vertical centre.
                int metrictemp = 100;
                // Selection 0 highlights the level row, 1 highlights Back, and any other value
                // highlights Start. Only the highlighted row is white and the other two are gray.
                if (selection == 0)
                {
                    spriteBatch.DrawString(fonttimersmall, "Level: " + backgroundselect, new Vector2((backgroundRectangle.Right / 2) - 110, (backgroundRectangle.Bottom / 2) - 200 + metrictemp), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimersmall, "Back", new Vector2((backgroundRectangle.Right / 2) - 110, (backgroundRectangle.Bottom / 2) - 150 + metrictemp), Color.Gray, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimersmall, "Start", new Vector2((backgroundRectangle.Right / 2) - 110, (backgroundRectangle.Bottom / 2) - 100 + metrictemp), Color.Gray, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                }
                else if (selection == 1)
                {
                    spriteBatch.DrawString(fonttimersmall, "Level: " + backgroundselect, new Vector2((backgroundRectangle.Right / 2) - 110, (backgroundRectangle.Bottom / 2) - 200 + metrictemp), Color.Gray, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimersmall, "Back", new Vector2((backgroundRectangle.Right / 2) - 110, (backgroundRectangle.Bottom / 2) - 150 + metrictemp), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimersmall, "Start", new Vector2((backgroundRectangle.Right / 2) - 110, (backgroundRectangle.Bottom / 2) - 100 + metrictemp), Color.Gray, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                }
                else
                {
                    spriteBatch.DrawString(fonttimersmall, "Level: " + backgroundselect, new Vector2((backgroundRectangle.Right / 2) - 110, (backgroundRectangle.Bottom / 2) - 200 + metrictemp), Color.Gray, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimersmall, "Back", new Vector2((backgroundRectangle.Right / 2) - 110, (backgroundRectangle.Bottom / 2) - 150 + metrictemp), Color.Gray, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fonttimersmall, "Start", new Vector2((backgroundRectangle.Right / 2) - 110, (backgroundRectangle.Bottom / 2) - 100 + metrictemp), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                }

                // Error line shown while showerror is set, positioned below and to the right of
                // the option rows.
                if (showerror) { spriteBatch.DrawString(fonttimersmall, "One player must press start!", new Vector2((backgroundRectangle.Right / 2) + 160, (backgroundRectangle.Bottom / 2) + 10 + metrictemp), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }

                // Level preview chosen from the backgroundselect string. Living Room always shows
                // small1. Dojo, City and Sunset show their own preview only outside trial mode. In
                // trial mode any name other than Living Room falls through to small5. Outside
                // trial mode, a name matching none of the four draws no preview at all.
                if (backgroundselect == "Living Room") { spriteBatch.Draw(small1, new Vector2((backgroundRectangle.Right / 2) - 550, (backgroundRectangle.Bottom / 2) - 140), Color.White); }
                else if (backgroundselect == "Dojo" && !Guide.IsTrialMode) { spriteBatch.Draw(small2, new Vector2((backgroundRectangle.Right / 2) - 550, (backgroundRectangle.Bottom / 2) - 140), Color.White); }
                else if (backgroundselect == "City" && !Guide.IsTrialMode) { spriteBatch.Draw(small3, new Vector2((backgroundRectangle.Right / 2) - 550, (backgroundRectangle.Bottom / 2) - 140), Color.White); }
                else if (backgroundselect == "Sunset" && !Guide.IsTrialMode) { spriteBatch.Draw(small4, new Vector2((backgroundRectangle.Right / 2) - 550, (backgroundRectangle.Bottom / 2) - 140), Color.White); }
                else if (Guide.IsTrialMode) { spriteBatch.Draw(small5, new Vector2((backgroundRectangle.Right / 2) - 550, (backgroundRectangle.Bottom / 2) - 140), Color.White); }
                //Select your team things here.

            }
            // Gameplay. The draw order is: the scrolled background, the held ball, then the world
            // (height marker, caps, walls, dots, cup backs, ball, rectangle, cup fronts, fans).
            // After that come the heads-up display, minimap, drink overlay, results panel and
            // pause panel.
            if (gamestate == 3)
            {
                //Draw background before everything
                if (cameraposition > 2700)
                {
                    // Past camera position 2700 the view stops scrolling and the background is
                    // pinned at x = -2050 (-2700 + 650). World x 2700 therefore always sits at
                    // screen x 650 at that end.
                    spriteBatch.Draw(currentbackground, new Vector2(-2700 + 650, 0), Color.White);
                }
                else if (cameraposition > 650)
                {
                    // Between 650 and 2700 the background scrolls with the camera. For example,
                    // camera position 1650 gives x = -(1650 - 650) = -1000.
                    spriteBatch.Draw(currentbackground, new Vector2(-(cameraposition - 650), 0), Color.White);
                }
                else
                {
                    // At camera position 650 or less the view is pinned to the left end with no
                    // offset.
                    spriteBatch.Draw(currentbackground, new Vector2(0, 0), Color.White);
                }
                //Draw pingpong ball for holding
                if (training)
                {
                    // Held-ball preview in training mode. Turns 1 and 2 belong to team 1 (players
                    // one and three) and turns 3 and 4 to team 2 (players two and four). When the
                    // slot whose turn it is is a computer and its teammate is human, the
                    // teammate's stored height is used instead. If both players of the team are
                    // computer, none of these branches draws anything.
                    if ((playerturn == 1 && !computer1) || (playerturn == 2 && !computer1 && computer3))
                    {
                        // Team 1 draws the ball at its physics x with no camera offset and at
                        // player one's last stored y, so this preview lines up with the world only
                        // while the view is at the left end.
                        spriteBatch.Draw(Pingpongball2Texture, new Vector2(PingpongballGeom.Position.X, lastYposition1), null, Color.White, PingpongballGeom.Rotation, PingpongballOrigin, 1.0f, SpriteEffects.None, 1);
                    }
                    else if ((playerturn == 2 && !computer3) || (playerturn == 1 && !computer3 && computer1))
                    {
                        spriteBatch.Draw(Pingpongball2Texture, new Vector2(PingpongballGeom.Position.X, lastYposition2), null, Color.White, PingpongballGeom.Rotation, PingpongballOrigin, 1.0f, SpriteEffects.None, 1);
                    }
                    else if ((playerturn == 3 && !computer2) || (playerturn == 4 && !computer2 && computer4))
                    {
                        // Team 2 always applies the fixed -2050 offset of the right end, whatever
                        // the camera is doing, together with player two's last stored y.
                        spriteBatch.Draw(Pingpongball2Texture, new Vector2(PingpongballGeom.Position.X - 2700 + 650, lastYposition3), null, Color.White, PingpongballGeom.Rotation, PingpongballOrigin, 1.0f, SpriteEffects.None, 1);
                    }
                    else if ((playerturn == 4 && !computer4) || (playerturn == 3 && !computer4 && computer2))
                    {
                        spriteBatch.Draw(Pingpongball2Texture, new Vector2(PingpongballGeom.Position.X - 2700 + 650, lastYposition4), null, Color.White, PingpongballGeom.Rotation, PingpongballOrigin, 1.0f, SpriteEffects.None, 1);
                    }
                }
                // The right-end, middle and left-end branches draw the same list of world objects.
                // They differ only in the x offset: -2050 here, 650 - cameraposition in the
                // middle, and none at the left end. A change to one branch generally has to be
                // repeated in the other two.
                if (cameraposition > 2700) // in BACK of table
                {
                    // When the ball rises above the top edge (negative y), a plate and an arrow
                    // are pinned near the top of the screen at the ball's x. The text shows the
                    // height as the positive value of -y, so the player can track the off-screen
                    // ball.
                    if (PingpongballBody.Position.Y < 0)
                    {
                        spriteBatch.Draw(nameback, new Vector2(PingpongballGeom.Position.X - 50 - 2700 + 650 + 0, 40), Color.Black);
                        spriteBatch.Draw(arrow, new Vector2(PingpongballGeom.Position.X - 50 - 2700 + 650, 20), Color.White);
                        // The "#" format rounds to a whole number and prints no digits for a zero
                        // result. A ball less than half a unit above the edge therefore shows an
                        // empty label.
                        spriteBatch.DrawString(fonttimersmall, "" + (PingpongballGeom.Position.Y * -1).ToString("#"), new Vector2(PingpongballGeom.Position.X - 50 - 2700 + 650 + 130, 70), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                    // Exactly three caps are drawn, each skipped once CapHit marks it as
                    // collected. Positions are cast to int before the offset is applied, so caps
                    // snap to whole pixels at half scale.
                    for (int i = 0; i < 3; i++)
                    {
                        if (CapHit[i] == false)
                        {
                            DrawCap((int)(CapPosition[i].X) - 2700 + 650, (int)(CapPosition[i].Y), Vector2.Zero, 0.5f);
                        }

                    }
                    // The wall count comes from GetNumberOfWalls for the current level, and the
                    // loop index is passed so DrawWalls can tell the walls apart. WallBody must
                    // hold at least that many entries for this level.
                    for (int i = 0; i < GetNumberOfWalls(level); i++)
                    {
                        DrawWalls((int)(WallBody[i].Position.X) - 2700 + 650, (int)(WallBody[i].Position.Y), i, 1, Vector2.Zero);
                    }
                    // The dots are given the same horizontal offset as every other object in this
                    // branch, so they scroll together with the world.
                    drawDots(-2700 + 650, 0, 1F, Vector2.Zero);

                    // Cup backs are drawn before the ball, and cup fronts after the ball and the
                    // rectangle. A ball inside a cup's outline therefore appears between the two
                    // layers. Level 1 uses the ten cups, with one shared back texture for the 1x
                    // cups and another for the 2x cups.
                    if (level == 1)
                    {

                        if (cup11ontable)
                        {
                            // An ontable flag of false hides both the back and front layer of that
                            // cup. Each sprite rotates with its physics body about its stored
                            // origin.
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup11Geom.Position.X - 2700 + 650, cup11Geom.Position.Y), null, Color.White, cup11Geom.Rotation, cup11Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup12ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup12Geom.Position.X - 2700 + 650, cup12Geom.Position.Y), null, Color.White, cup12Geom.Rotation, cup12Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup13ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup13Geom.Position.X - 2700 + 650, cup13Geom.Position.Y), null, Color.White, cup13Geom.Rotation, cup13Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup14ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup14Geom.Position.X - 2700 + 650, cup14Geom.Position.Y), null, Color.White, cup14Geom.Rotation, cup14Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup15ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup15Geom.Position.X - 2700 + 650, cup15Geom.Position.Y), null, Color.White, cup15Geom.Rotation, cup15Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup21ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup21Geom.Position.X - 2700 + 650, cup21Geom.Position.Y), null, Color.White, cup21Geom.Rotation, cup21Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup22ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup22Geom.Position.X - 2700 + 650, cup22Geom.Position.Y), null, Color.White, cup22Geom.Rotation, cup22Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup23ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup23Geom.Position.X - 2700 + 650, cup23Geom.Position.Y), null, Color.White, cup23Geom.Rotation, cup23Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup24ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup24Geom.Position.X - 2700 + 650, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup25ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup25Geom.Position.X - 2700 + 650, cup25Geom.Position.Y), null, Color.White, cup25Geom.Rotation, cup25Origin, 1.0f, SpriteEffects.None, 1);
                        }
                    }
                    else if (level >= 2)
                    {

                        // From level 2 on, only cup 24 is drawn, and without checking
                        // cup24ontable, so it shows even if that flag is false.
                        spriteBatch.Draw(cup2backTexture, new Vector2(cup24Geom.Position.X - 2700 + 650, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                    }
                    // The ball is hidden while isincup is set. Elsewhere in this method the same
                    // flag also turns on the level 1 drink overlay.
                    if (!isincup)
                    {
                        spriteBatch.Draw(PingpongballTexture, new Vector2(PingpongballGeom.Position.X - 2700 + 650, PingpongballGeom.Position.Y), null, Color.White, PingpongballGeom.Rotation, PingpongballOrigin, 1.0f, SpriteEffects.None, 1);
                    }
                    // The rectangle body's sprite goes over the ball and cup backs but under the
                    // cup fronts drawn next.
                    spriteBatch.Draw(rectangleTexture, new Vector2(rectangleGeom.Position.X - 2700 + 650, rectangleGeom.Position.Y), null, Color.White, rectangleGeom.Rotation, rectangleOrigin, 1.0f, SpriteEffects.None, 1);
                    // Front layer of each cup, using a separate texture per cup, under the same
                    // ontable rules as the backs.
                    if (level == 1)
                    {

                        if (cup11ontable)
                        {
                            spriteBatch.Draw(cup11Texture, new Vector2(cup11Geom.Position.X - 2700 + 650, cup11Geom.Position.Y), null, Color.White, cup11Geom.Rotation, cup11Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup12ontable)
                        {
                            spriteBatch.Draw(cup12Texture, new Vector2(cup12Geom.Position.X - 2700 + 650, cup12Geom.Position.Y), null, Color.White, cup12Geom.Rotation, cup12Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup13ontable)
                        {
                            spriteBatch.Draw(cup13Texture, new Vector2(cup13Geom.Position.X - 2700 + 650, cup13Geom.Position.Y), null, Color.White, cup13Geom.Rotation, cup13Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup14ontable)
                        {
                            spriteBatch.Draw(cup14Texture, new Vector2(cup14Geom.Position.X - 2700 + 650, cup14Geom.Position.Y), null, Color.White, cup14Geom.Rotation, cup14Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup15ontable)
                        {
                            spriteBatch.Draw(cup15Texture, new Vector2(cup15Geom.Position.X - 2700 + 650, cup15Geom.Position.Y), null, Color.White, cup15Geom.Rotation, cup15Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup21ontable)
                        {
                            spriteBatch.Draw(cup21Texture, new Vector2(cup21Geom.Position.X - 2700 + 650, cup21Geom.Position.Y), null, Color.White, cup21Geom.Rotation, cup21Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup22ontable)
                        {
                            spriteBatch.Draw(cup22Texture, new Vector2(cup22Geom.Position.X - 2700 + 650, cup22Geom.Position.Y), null, Color.White, cup22Geom.Rotation, cup22Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup23ontable)
                        {
                            spriteBatch.Draw(cup23Texture, new Vector2(cup23Geom.Position.X - 2700 + 650, cup23Geom.Position.Y), null, Color.White, cup23Geom.Rotation, cup23Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup24ontable)
                        {
                            spriteBatch.Draw(cup24Texture, new Vector2(cup24Geom.Position.X - 2700 + 650, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup25ontable)
                        {
                            spriteBatch.Draw(cup25Texture, new Vector2(cup25Geom.Position.X - 2700 + 650, cup25Geom.Position.Y), null, Color.White, cup25Geom.Rotation, cup25Origin, 1.0f, SpriteEffects.None, 1);
                        }

                    }
                    else if (level >= 2)
                    {

                        // Front layer of the single cup used from level 2 on, again drawn without
                        // its ontable flag.
                        spriteBatch.Draw(cup24Texture, new Vector2(cup24Geom.Position.X - 2700 + 650, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                    }

                    // Fan x values here are world positions already shifted by -2050: level 4's
                    // fan at world 2000 becomes 2000 - 2050 = -50. They match the world positions
                    // in the middle and left branches. Levels 1, 2, 3, 5, 6, 9 and any level above
                    // 15 have no case and draw no fans.
                    if (level == 4)
                    {
                        DrawFan(-50, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 7)
                    {
                        // Level 7 has three fans at world x 500, 1500 and 2500, shown here as
                        // -1550, -550 and 450.
                        DrawFan(-1550, 500, Vector2.Zero, 0.5f);
                        DrawFan(-550, 500, Vector2.Zero, 0.5f);
                        DrawFan(450, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 8)
                    {
                        DrawFan(300, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 10)
                    {
                        DrawFan(-260, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 11)
                    {
                        DrawFan(-260, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 12)
                    {
                        DrawFan(-650, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 13)
                    {
                        // Level 13 has ten fans, every 200 units from world x 500 to 2300, which
                        // is -1550 to 250 after the fixed shift.
                        DrawFan(-1550, 500, Vector2.Zero, 0.5f);
                        DrawFan(-1350, 500, Vector2.Zero, 0.5f);
                        DrawFan(-1150, 500, Vector2.Zero, 0.5f);
                        DrawFan(-950, 500, Vector2.Zero, 0.5f);
                        DrawFan(-750, 500, Vector2.Zero, 0.5f);
                        DrawFan(-550, 500, Vector2.Zero, 0.5f);
                        DrawFan(-350, 500, Vector2.Zero, 0.5f);
                        DrawFan(-150, 500, Vector2.Zero, 0.5f);
                        DrawFan(50, 500, Vector2.Zero, 0.5f);
                        DrawFan(250, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 14)
                    {
                        DrawFan(-50, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 15)
                    {
                        DrawFan(-1450, 500, Vector2.Zero, 0.5f);
                    }
                }
                else if (cameraposition > 650) // in MIDDLE of table
                {
                    // Middle branch: every object gets the offset 650 - cameraposition, which
                    // moves smoothly with the camera between the two pinned ends.
                    if (PingpongballBody.Position.Y < 0)
                    {
                        spriteBatch.Draw(nameback, new Vector2(PingpongballGeom.Position.X - 50 - cameraposition + 650 + 0, 40), Color.Black);
                        spriteBatch.Draw(arrow, new Vector2(PingpongballGeom.Position.X - 50 - cameraposition + 650, 20), Color.White);
                        spriteBatch.DrawString(fonttimersmall, "" + (PingpongballGeom.Position.Y * -1).ToString("#"), new Vector2(PingpongballGeom.Position.X - 50 - cameraposition + 650 + 120, 70), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }

                    for (int i = 0; i < 3; i++)
                    {
                        if (CapHit[i] == false)
                        {
                            // Example: a cap at world x 2000 with camera position 1650 is drawn at
                            // 2000 - 1650 + 650 = 1000.
                            DrawCap((int)(CapPosition[i].X) - cameraposition + 650, (int)(CapPosition[i].Y), Vector2.Zero, 0.5f);
                        }

                    }
                    for (int i = 0; i < GetNumberOfWalls(level); i++)
                    {
                        DrawWalls((int)(WallBody[i].Position.X) - cameraposition + 650, (int)(WallBody[i].Position.Y), i, 1, Vector2.Zero);
                    }
                    // The dots get the same running offset, so they scroll in step with the walls
                    // and cups.
                    drawDots(-cameraposition + 650, 0, 1F, Vector2.Zero);

                    if (level == 1)
                    {

                        if (cup11ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup11Geom.Position.X - cameraposition + 650, cup11Geom.Position.Y), null, Color.White, cup11Geom.Rotation, cup11Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup12ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup12Geom.Position.X - cameraposition + 650, cup12Geom.Position.Y), null, Color.White, cup12Geom.Rotation, cup12Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup13ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup13Geom.Position.X - cameraposition + 650, cup13Geom.Position.Y), null, Color.White, cup13Geom.Rotation, cup13Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup14ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup14Geom.Position.X - cameraposition + 650, cup14Geom.Position.Y), null, Color.White, cup14Geom.Rotation, cup14Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup15ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup15Geom.Position.X - cameraposition + 650, cup15Geom.Position.Y), null, Color.White, cup15Geom.Rotation, cup15Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup21ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup21Geom.Position.X - cameraposition + 650, cup21Geom.Position.Y), null, Color.White, cup21Geom.Rotation, cup21Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup22ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup22Geom.Position.X - cameraposition + 650, cup22Geom.Position.Y), null, Color.White, cup22Geom.Rotation, cup22Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup23ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup23Geom.Position.X - cameraposition + 650, cup23Geom.Position.Y), null, Color.White, cup23Geom.Rotation, cup23Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup24ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup24Geom.Position.X - cameraposition + 650, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup25ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup25Geom.Position.X - cameraposition + 650, cup25Geom.Position.Y), null, Color.White, cup25Geom.Rotation, cup25Origin, 1.0f, SpriteEffects.None, 1);
                        }
                    }
                    else if (level >= 2)
                    {

                        // From level 2 on only cup 24's back is drawn, as in the other two
                        // branches.
                        spriteBatch.Draw(cup2backTexture, new Vector2(cup24Geom.Position.X - cameraposition + 650, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                    }
                    if (!isincup)
                    {
                        spriteBatch.Draw(PingpongballTexture, new Vector2(PingpongballGeom.Position.X - cameraposition + 650, PingpongballGeom.Position.Y), null, Color.White, PingpongballGeom.Rotation, PingpongballOrigin, 1.0f, SpriteEffects.None, 1);
                    }
                    spriteBatch.Draw(rectangleTexture, new Vector2(rectangleGeom.Position.X - cameraposition + 650, rectangleGeom.Position.Y), null, Color.White, rectangleGeom.Rotation, rectangleOrigin, 1.0f, SpriteEffects.None, 1);
                    if (level == 1)
                    {

                        if (cup11ontable)
                        {
                            spriteBatch.Draw(cup11Texture, new Vector2(cup11Geom.Position.X - cameraposition + 650, cup11Geom.Position.Y), null, Color.White, cup11Geom.Rotation, cup11Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup12ontable)
                        {
                            spriteBatch.Draw(cup12Texture, new Vector2(cup12Geom.Position.X - cameraposition + 650, cup12Geom.Position.Y), null, Color.White, cup12Geom.Rotation, cup12Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup13ontable)
                        {
                            spriteBatch.Draw(cup13Texture, new Vector2(cup13Geom.Position.X - cameraposition + 650, cup13Geom.Position.Y), null, Color.White, cup13Geom.Rotation, cup13Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup14ontable)
                        {
                            spriteBatch.Draw(cup14Texture, new Vector2(cup14Geom.Position.X - cameraposition + 650, cup14Geom.Position.Y), null, Color.White, cup14Geom.Rotation, cup14Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup15ontable)
                        {
                            spriteBatch.Draw(cup15Texture, new Vector2(cup15Geom.Position.X - cameraposition + 650, cup15Geom.Position.Y), null, Color.White, cup15Geom.Rotation, cup15Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup21ontable)
                        {
                            spriteBatch.Draw(cup21Texture, new Vector2(cup21Geom.Position.X - cameraposition + 650, cup21Geom.Position.Y), null, Color.White, cup21Geom.Rotation, cup21Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup22ontable)
                        {
                            spriteBatch.Draw(cup22Texture, new Vector2(cup22Geom.Position.X - cameraposition + 650, cup22Geom.Position.Y), null, Color.White, cup22Geom.Rotation, cup22Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup23ontable)
                        {
                            spriteBatch.Draw(cup23Texture, new Vector2(cup23Geom.Position.X - cameraposition + 650, cup23Geom.Position.Y), null, Color.White, cup23Geom.Rotation, cup23Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup24ontable)
                        {
                            spriteBatch.Draw(cup24Texture, new Vector2(cup24Geom.Position.X - cameraposition + 650, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup25ontable)
                        {
                            spriteBatch.Draw(cup25Texture, new Vector2(cup25Geom.Position.X - cameraposition + 650, cup25Geom.Position.Y), null, Color.White, cup25Geom.Rotation, cup25Origin, 1.0f, SpriteEffects.None, 1);
                        }

                    }
                    else if (level >= 2)
                    {

                        spriteBatch.Draw(cup24Texture, new Vector2(cup24Geom.Position.X - cameraposition + 650, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                    }

                    if (level == 4)
                    {
                        // Fan positions use the same world x values as the left-end branch, minus
                        // the running offset. Level 4's fan at 2000 with camera position 1650
                        // lands at screen x 1000.
                        DrawFan(2000 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 7)
                    {
                        DrawFan(500 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(1500 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(2500 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 8)
                    {
                        DrawFan(2350 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 10)
                    {
                        DrawFan(1790 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 11)
                    {
                        DrawFan(1790 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 12)
                    {
                        DrawFan(1400 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 13)
                    {
                        DrawFan(500 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(700 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(900 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(1100 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(1300 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(1500 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(1700 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(1900 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(2100 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                        DrawFan(2300 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 14)
                    {
                        DrawFan(2000 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 15)
                    {
                        DrawFan(600 - cameraposition + 650, 500, Vector2.Zero, 0.5f);
                    }
                }
                else // at FRONT of table
                {
                    // Left-end branch: world coordinates are used directly as screen coordinates.
                    if (PingpongballBody.Position.Y < 0)
                    {
                        spriteBatch.Draw(nameback, new Vector2(PingpongballGeom.Position.X - 50 + 0, 40), Color.Black);
                        spriteBatch.Draw(arrow, new Vector2(PingpongballGeom.Position.X - 50, 20), Color.White);
                        spriteBatch.DrawString(fonttimersmall, "" + (PingpongballGeom.Position.Y * -1).ToString("#"), new Vector2(PingpongballGeom.Position.X - 50 + 120, 70), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        if (CapHit[i] == false)
                        {
                            DrawCap((int)(CapPosition[i].X), (int)(CapPosition[i].Y), Vector2.Zero, 0.5f);
                        }

                    }
                    for (int i = 0; i < GetNumberOfWalls(level); i++)
                    {
                        DrawWalls((int)(WallBody[i].Position.X), (int)(WallBody[i].Position.Y), i, 1, Vector2.Zero);
                    }
                    // No offset is needed here, because the view is at the left end of the world.
                    drawDots(0, 0, 1F, Vector2.Zero);

                    if (level == 1)
                    {

                        if (cup11ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup11Geom.Position.X, cup11Geom.Position.Y), null, Color.White, cup11Geom.Rotation, cup11Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup12ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup12Geom.Position.X, cup12Geom.Position.Y), null, Color.White, cup12Geom.Rotation, cup12Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup13ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup13Geom.Position.X, cup13Geom.Position.Y), null, Color.White, cup13Geom.Rotation, cup13Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup14ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup14Geom.Position.X, cup14Geom.Position.Y), null, Color.White, cup14Geom.Rotation, cup14Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup15ontable)
                        {
                            spriteBatch.Draw(cup1backTexture, new Vector2(cup15Geom.Position.X, cup15Geom.Position.Y), null, Color.White, cup15Geom.Rotation, cup15Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup21ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup21Geom.Position.X, cup21Geom.Position.Y), null, Color.White, cup21Geom.Rotation, cup21Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup22ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup22Geom.Position.X, cup22Geom.Position.Y), null, Color.White, cup22Geom.Rotation, cup22Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup23ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup23Geom.Position.X, cup23Geom.Position.Y), null, Color.White, cup23Geom.Rotation, cup23Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup24ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup24Geom.Position.X, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup25ontable)
                        {
                            spriteBatch.Draw(cup2backTexture, new Vector2(cup25Geom.Position.X, cup25Geom.Position.Y), null, Color.White, cup25Geom.Rotation, cup25Origin, 1.0f, SpriteEffects.None, 1);
                        }
                    }
                    else if (level >= 2)
                    {

                        spriteBatch.Draw(cup2backTexture, new Vector2(cup24Geom.Position.X, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                    }
                    if (!isincup)
                    {
                        // The ball is hidden while isincup is set, as in the other branches.
                        spriteBatch.Draw(PingpongballTexture, new Vector2(PingpongballGeom.Position.X, PingpongballGeom.Position.Y), null, Color.White, PingpongballGeom.Rotation, PingpongballOrigin, 1.0f, SpriteEffects.None, 1);
                    }

                    spriteBatch.Draw(rectangleTexture, new Vector2(rectangleGeom.Position.X, rectangleGeom.Position.Y), null, Color.White, rectangleGeom.Rotation, rectangleOrigin, 1.0f, SpriteEffects.None, 1);
                    if (level == 1)
                    {

                        if (cup11ontable)
                        {
                            spriteBatch.Draw(cup11Texture, new Vector2(cup11Geom.Position.X, cup11Geom.Position.Y), null, Color.White, cup11Geom.Rotation, cup11Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup12ontable)
                        {
                            spriteBatch.Draw(cup12Texture, new Vector2(cup12Geom.Position.X, cup12Geom.Position.Y), null, Color.White, cup12Geom.Rotation, cup12Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup13ontable)
                        {
                            spriteBatch.Draw(cup13Texture, new Vector2(cup13Geom.Position.X, cup13Geom.Position.Y), null, Color.White, cup13Geom.Rotation, cup13Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup14ontable)
                        {
                            spriteBatch.Draw(cup14Texture, new Vector2(cup14Geom.Position.X, cup14Geom.Position.Y), null, Color.White, cup14Geom.Rotation, cup14Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup15ontable)
                        {
                            spriteBatch.Draw(cup15Texture, new Vector2(cup15Geom.Position.X, cup15Geom.Position.Y), null, Color.White, cup15Geom.Rotation, cup15Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup21ontable)
                        {
                            spriteBatch.Draw(cup21Texture, new Vector2(cup21Geom.Position.X, cup21Geom.Position.Y), null, Color.White, cup21Geom.Rotation, cup21Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup22ontable)
                        {
                            spriteBatch.Draw(cup22Texture, new Vector2(cup22Geom.Position.X, cup22Geom.Position.Y), null, Color.White, cup22Geom.Rotation, cup22Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup23ontable)
                        {
                            spriteBatch.Draw(cup23Texture, new Vector2(cup23Geom.Position.X, cup23Geom.Position.Y), null, Color.White, cup23Geom.Rotation, cup23Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup24ontable)
                        {
                            spriteBatch.Draw(cup24Texture, new Vector2(cup24Geom.Position.X, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                        }
                        if (cup25ontable)
                        {
                            spriteBatch.Draw(cup25Texture, new Vector2(cup25Geom.Position.X, cup25Geom.Position.Y), null, Color.White, cup25Geom.Rotation, cup25Origin, 1.0f, SpriteEffects.None, 1);
                        }

                    }
                    else if (level >= 2)
                    {

                        spriteBatch.Draw(cup24Texture, new Vector2(cup24Geom.Position.X, cup24Geom.Position.Y), null, Color.White, cup24Geom.Rotation, cup24Origin, 1.0f, SpriteEffects.None, 1);
                    }

                    if (level == 4)
                    {
                        // Fans are drawn at their raw world x. Any that lie past the viewport's
                        // right edge are still queued, just drawn off screen.
                        DrawFan(2000, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 7)
                    {
                        DrawFan(500, 500, Vector2.Zero, 0.5f);
                        DrawFan(1500, 500, Vector2.Zero, 0.5f);
                        DrawFan(2500, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 8)
                    {
                        DrawFan(2350, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 10)
                    {
                        DrawFan(1790, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 11)
                    {
                        DrawFan(1790, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 12)
                    {
                        DrawFan(1400, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 13)
                    {
                        DrawFan(500, 500, Vector2.Zero, 0.5f);
                        DrawFan(700, 500, Vector2.Zero, 0.5f);
                        DrawFan(900, 500, Vector2.Zero, 0.5f);
                        DrawFan(1100, 500, Vector2.Zero, 0.5f);
                        DrawFan(1300, 500, Vector2.Zero, 0.5f);
                        DrawFan(1500, 500, Vector2.Zero, 0.5f);
                        DrawFan(1700, 500, Vector2.Zero, 0.5f);
                        DrawFan(1900, 500, Vector2.Zero, 0.5f);
                        DrawFan(2100, 500, Vector2.Zero, 0.5f);
                        DrawFan(2300, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 14)
                    {
                        DrawFan(2000, 500, Vector2.Zero, 0.5f);
                    }
                    else if (level == 15)
                    {
                        DrawFan(600, 500, Vector2.Zero, 0.5f);
                    }
                }
                //This is the for the trick mode cup counting
                if (training && results == false)
                {
                    // The cup and drink tally bars appear only on level 1 in training while
                    // results are not showing. Each bar is a black backing plate with a label and
                    // a bar image, and the icons start 5 pixels inside the bar (455 and 855).
                    if (level == 1)
                    {
                        spriteBatch.Draw(barback, new Vector2(150, 30), Color.Black);
                        spriteBatch.DrawString(fonttimersmall, "cups", new Vector2((backgroundRectangle.Right / 2) - 300, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.Draw(bar, new Vector2(450, 50), Color.White);

                        spriteBatch.Draw(barback, new Vector2(550, 30), Color.Black);
                        spriteBatch.DrawString(fonttimersmall, "drinks", new Vector2((backgroundRectangle.Right / 2) + 100, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.Draw(bar, new Vector2(850, 50), Color.White);
                        // Name plate at the top left, behind the name of the player whose turn it
                        // is.
                        spriteBatch.Draw(nameback, new Vector2(80, 30), Color.Black);
                        // Picks whose tallies to show, using the same turn-to-player mapping as
                        // the held ball: turn 1 prefers player one, 2 prefers three, 3 prefers
                        // two, 4 prefers four, each falling back to the teammate. This writes the
                        // totalcups and totaldrinks fields during Draw, so their values follow
                        // whichever player was shown last.
                        if (playerturn == 1)
                        {
                            if (!computer1)
                            {
                                totalcups = player1cups;
                                totaldrinks = player1drink;
                                spriteBatch.DrawString(fonttimersmall, "Player One", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                            }
                            else if (!computer3)
                            {
                                totalcups = player3cups;
                                totaldrinks = player3drink;
                                spriteBatch.DrawString(fonttimersmall, "Player Three", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                            }
                            else
                            {
                                // Falls back to the shared computer tallies when both slots of the
                                // team are computer.
                                totalcups = computercups;
                                totaldrinks = computerdrink;
                                spriteBatch.DrawString(fonttimersmall, "Computer", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                        }
                        else if (playerturn == 2)
                        {
                            if (!computer3)
                            {
                                totalcups = player3cups;
                                totaldrinks = player3drink;
                                spriteBatch.DrawString(fonttimersmall, "Player Three", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                            }
                            else if (!computer1)
                            {
                                totalcups = player1cups;
                                totaldrinks = player1drink;
                                spriteBatch.DrawString(fonttimersmall, "Player One", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                            }
                            else
                            {
                                totalcups = computercups;
                                totaldrinks = computerdrink;
                                spriteBatch.DrawString(fonttimersmall, "Computer", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                            }
                        }
                        else if (playerturn == 3)
                        {
                            if (!computer2)
                            {
                                totalcups = player2cups;
                                totaldrinks = player2drink;
                                spriteBatch.DrawString(fonttimersmall, "Player Two", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                            }
                            else if (!computer4)
                            {
                                totalcups = player4cups;
                                totaldrinks = player4drink;
                                spriteBatch.DrawString(fonttimersmall, "Player Four", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                            }
                            else
                            {
                                totalcups = computercups;
                                totaldrinks = computerdrink;
                                spriteBatch.DrawString(fonttimersmall, "Computer", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                        }
                        else if (playerturn == 4)
                        {
                            if (!computer4)
                            {
                                totalcups = player4cups;
                                totaldrinks = player4drink;
                                spriteBatch.DrawString(fonttimersmall, "Player Four", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                            }
                            else if (!computer2)
                            {
                                totalcups = player2cups;
                                totaldrinks = player2drink;
                                spriteBatch.DrawString(fonttimersmall, "Player Two", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                            }
                            else
                            {
                                totalcups = computercups;
                                totaldrinks = computerdrink;
                                spriteBatch.DrawString(fonttimersmall, "Computer", new Vector2((backgroundRectangle.Right / 2) - 500, (backgroundRectangle.Bottom / 2) - 300), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                        }
                        // Up to five icons, 35 pixels apart. A count of zero shows none, and any
                        // count above five still shows exactly five.
                        if (totalcups > 0) { spriteBatch.Draw(smallcup, new Vector2(455, 55), Color.White); }
                        if (totalcups > 1) { spriteBatch.Draw(smallcup, new Vector2(455 + 35, 55), Color.White); }
                        if (totalcups > 2) { spriteBatch.Draw(smallcup, new Vector2(455 + 70, 55), Color.White); }
                        if (totalcups > 3) { spriteBatch.Draw(smallcup, new Vector2(455 + 105, 55), Color.White); }
                        if (totalcups > 4) { spriteBatch.Draw(smallcup, new Vector2(455 + 140, 55), Color.White); }

                        if (totaldrinks > 0) { spriteBatch.Draw(smallbeercup, new Vector2(855, 55), Color.White); }
                        if (totaldrinks > 1) { spriteBatch.Draw(smallbeercup, new Vector2(855 + 35, 55), Color.White); }
                        if (totaldrinks > 2) { spriteBatch.Draw(smallbeercup, new Vector2(855 + 70, 55), Color.White); }
                        if (totaldrinks > 3) { spriteBatch.Draw(smallbeercup, new Vector2(855 + 105, 55), Color.White); }
                        if (totaldrinks > 4) { spriteBatch.Draw(smallbeercup, new Vector2(855 + 140, 55), Color.White); }
                    }

                    // Shifts for the aiming display. Team 1 turns use 0 and 0. Team 2 turns use
                    // 2050 (the same amount as the right-end camera shift) and 1300, which
                    // together move the power bar 2050 - 1300 = 750 pixels right.
                    int tempint1;
                    int tempint2;
                    if (playerturn == 1 || playerturn == 2)
                    {
                        tempint1 = 0;
                        tempint2 = 0;
                    }
                    else
                    {
                        tempint1 = 2050;
                        tempint2 = 1300;
                    }

                    // Ghost of the human player's previous shot: the second cue-stick texture at
                    // that player's stored height and angle, plus a marker on the power bar at
                    // that player's last power. The turn-to-player mapping is the same as for the
                    // held ball.
                    if ((playerturn == 1 && !computer1) || (playerturn == 2 && !computer1 && computer3))
                    {
                        spriteBatch.Draw(cuestick2Texture, new Vector2(cuestickX, lastYposition1), null, Color.White, lastrotation1, cuestickOrigin, 1.0f, SpriteEffects.None, 1);
                        // The power bar starts 500 left of centre for team 1 and 250 right of
                        // centre for team 2, at 50 pixels below the cue stick's y.
                        spriteBatch.Draw(powerbar, new Vector2((backgroundRectangle.Right / 2) - 500 + tempint1 - tempint2, cuestickY + 50), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        // Marker for the last shot's power, offset from the bar's left end by
                        // powerlast1 pixels.
                        spriteBatch.DrawString(fontfinished, "|", new Vector2((backgroundRectangle.Right / 2) - 500 + powerlast1 + tempint1 - tempint2, cuestickY + 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                    else if ((playerturn == 2 && !computer3) || (playerturn == 1 && !computer3 && computer1))
                    {
                        spriteBatch.Draw(cuestick2Texture, new Vector2(cuestickX, lastYposition2), null, Color.White, lastrotation2, cuestickOrigin, 1.0f, SpriteEffects.None, 1);
                        spriteBatch.Draw(powerbar, new Vector2((backgroundRectangle.Right / 2) - 500 + tempint1 - tempint2, cuestickY + 50), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fontfinished, "|", new Vector2((backgroundRectangle.Right / 2) - 500 + powerlast2 + tempint1 - tempint2, cuestickY + 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                    else if ((playerturn == 3 && !computer2) || (playerturn == 4 && !computer2 && computer4))
                    {
                        // Team 2's ghost stick is placed at the ball's x shifted by the fixed
                        // -2050, matching where the held ball is drawn for that team.
                        spriteBatch.Draw(cuestick2Texture, new Vector2(PingpongballGeom.Position.X - 2700 + 650, lastYposition3), null, Color.White, lastrotation3, cuestickOrigin, 1.0f, SpriteEffects.None, 1);
                        spriteBatch.Draw(powerbar, new Vector2((backgroundRectangle.Right / 2) - 500 + tempint1 - tempint2, cuestickY + 50), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fontfinished, "|", new Vector2((backgroundRectangle.Right / 2) - 500 + powerlast3 + tempint1 - tempint2, cuestickY + 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                    else if ((playerturn == 4 && !computer4) || (playerturn == 3 && !computer4 && computer2))
                    {
                        spriteBatch.Draw(cuestick2Texture, new Vector2(PingpongballGeom.Position.X - 2700 + 650, lastYposition4), null, Color.White, lastrotation4, cuestickOrigin, 1.0f, SpriteEffects.None, 1);
                        spriteBatch.Draw(powerbar, new Vector2((backgroundRectangle.Right / 2) - 500 + tempint1 - tempint2, cuestickY + 50), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fontfinished, "|", new Vector2((backgroundRectangle.Right / 2) - 500 + powerlast4 + tempint1 - tempint2, cuestickY + 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                    else
                    {
                        // When neither player of the turning team is human, only the bar is drawn,
                        // with no ghost stick or last-power marker.
                        spriteBatch.Draw(powerbar, new Vector2((backgroundRectangle.Right / 2) - 500 + tempint1 - tempint2, cuestickY + 50), null, Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }

                    // The live cue stick uses the physics body's rotation. Its x is shifted left
                    // by tempint1, which is the full 2050 on team 2 turns.
                    spriteBatch.Draw(cuestickTexture, new Vector2(cuestickX - tempint1, cuestickY), null, Color.White, cuestickGeom.Rotation, cuestickOrigin, 1.0f, SpriteEffects.None, 1);

                    // The current-power marker is drawn three times at x offsets of 0, -1 and +1,
                    // so it appears three pixels thick instead of one glyph wide.
                    spriteBatch.DrawString(fontfinished, "|", new Vector2((backgroundRectangle.Right / 2) - 500 + power + tempint1 - tempint2, cuestickY + 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fontfinished, "|", new Vector2(((backgroundRectangle.Right / 2) - 501) + power + tempint1 - tempint2, cuestickY + 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.DrawString(fontfinished, "|", new Vector2(((backgroundRectangle.Right / 2) - 499) + power + tempint1 - tempint2, cuestickY + 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                }
                else if (setting[2] == 1) // this is if the settings are on spin. Then draw a preview of it.
                {
                    // The spin preview needs the spin setting on, and it is reached only when the
                    // training heads-up display above was skipped (training off, or results
                    // showing). A non-negative angular velocity picks the topspin image and a
                    // negative one the backspin image.
                    if (PingpongballBody.AngularVelocity >= 0) // Top spin
                    {
                        // Drawn at (538,63) with its pivot at (50,50), so the image turns about
                        // that point in step with the ball's rotation.
                        spriteBatch.Draw(spin, new Vector2(538, 63), null, Color.White, PingpongballGeom.Rotation, new Vector2(50, 50), 1, SpriteEffects.None, 1);
                    }
                    else // Backspin
                    {
                        spriteBatch.Draw(spin2, new Vector2(538, 63), null, Color.White, PingpongballGeom.Rotation, new Vector2(50, 50), 1, SpriteEffects.None, 1);
                    }
                    // The overlay is drawn after the spinning image, so its fixed frame stays on
                    // top.
                    spriteBatch.Draw(spinoverlay, new Vector2(438, 13), Color.White);
                }
                //
                // This is for the miniMap of the game, basically a recreation of the level with semi-accurate spots
                // 
                if (DrawMiniMapBool == true)
                {
                    // Only the map itself depends on DrawMiniMapBool. The label and the Y button
                    // below it are drawn in both cases.
                    DrawMiniMap();
                    spriteBatch.DrawString(fonttimersmall, "Mini map", new Vector2(backgroundRectangle.Right / 2 - 100 + 482 - 70, backgroundRectangle.Bottom / 2 - 50 + 317 + 5), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(YButton, new Vector2(907, 624), Color.White);
                }
                else
                {
                    // Same label and button as the other branch, so the toggle hint stays visible
                    // while the map is hidden.
                    spriteBatch.DrawString(fonttimersmall, "Mini map", new Vector2(backgroundRectangle.Right / 2 - 100 + 482 - 70, backgroundRectangle.Bottom / 2 - 50 + 317 + 5), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(YButton, new Vector2(907, 624), Color.White);
                }

                //This is for drinking the beer
                if (level == 1)
                {
                    // On level 1, while the ball is in a cup, a full-viewport image covers the
                    // world with a message about who drinks.
                    if (isincup)
                    {
                        spriteBatch.Draw(drink1, viewportRect, Color.White);

                        // A drink value of 1 names players two and four, and any other value names
                        // players one and three. Within each case, if only one teammate is human
                        // that player is named alone. If both are computer the message names the
                        // computer, and if both are human a two-line message names both.
                        if (drink == 1) // Player 2 & 4 win
                        {
                            if (computer2 && computer4)
                            {
                                spriteBatch.DrawString(levelfont, "Computer Drink!", new Vector2((backgroundRectangle.Right / 2) - 300 + 0, (backgroundRectangle.Bottom / 2) - 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                            else if (computer4)
                            {
                                spriteBatch.DrawString(levelfont, "Player 2 Drink!", new Vector2((backgroundRectangle.Right / 2) - 300 + 0, (backgroundRectangle.Bottom / 2) - 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                            else if (computer2)
                            {
                                spriteBatch.DrawString(levelfont, "Player 4 Drink!", new Vector2((backgroundRectangle.Right / 2) - 300 + 0, (backgroundRectangle.Bottom / 2) - 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                            else
                            {
                                spriteBatch.DrawString(levelfont, "Players 2 and 4", new Vector2((backgroundRectangle.Right / 2) - 300 + 0, (backgroundRectangle.Bottom / 2) - 150), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                                spriteBatch.DrawString(levelfont, "Drink!", new Vector2((backgroundRectangle.Right / 2) - 100 + 0, (backgroundRectangle.Bottom / 2) - 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                        }
                        else // Player 1 & 3 win
                        {
                            if (computer1 && computer3)
                            {
                                spriteBatch.DrawString(levelfont, "Computer Drink!", new Vector2((backgroundRectangle.Right / 2) - 300 + 0, (backgroundRectangle.Bottom / 2) - 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                            else if (computer3)
                            {
                                spriteBatch.DrawString(levelfont, "Player 1 Drink!", new Vector2((backgroundRectangle.Right / 2) - 300 + 0, (backgroundRectangle.Bottom / 2) - 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                            else if (computer1)
                            {
                                spriteBatch.DrawString(levelfont, "Player 3 Drink!", new Vector2((backgroundRectangle.Right / 2) - 300 + 0, (backgroundRectangle.Bottom / 2) - 100), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                            else
                            {
                                spriteBatch.DrawString(levelfont, "Players 1 and 3", new Vector2((backgroundRectangle.Right / 2) - 300 + 0, (backgroundRectangle.Bottom / 2) - 150), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                                spriteBatch.DrawString(levelfont, "Drink!", new Vector2((backgroundRectangle.Right / 2) - 100 + 0, (backgroundRectangle.Bottom / 2) - 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                            }
                        }
                    }
                }
                // 
                // VICTORY SCREEN
                if (results == true)
                {
                    //VICTORY SCREEN

                    if (cameraposition > 2700)
                    {
                        // The results panel sits 250 pixels left of the ball in screen terms
                        // whenever the camera is past 650. The two branches compute the same value
                        // from the live camera position. At the left end it is fixed at (400,50).
                        spriteBatch.Draw(finishedscreen, new Vector2(PingpongballGeom.Position.X - 250 - cameraposition + 650, 50), Color.White);
                    }
                    else if (cameraposition > 650)
                    {
                        spriteBatch.Draw(finishedscreen, new Vector2(PingpongballGeom.Position.X - 250 - cameraposition + 650, 50), Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(finishedscreen, new Vector2(400, 50), Color.White);
                    }
                    if (level == 1)
                    {
                        // A playerwin of 2 prints Team 1 and 1 prints Team 2. Any other value
                        // prints no team name above Wins.
                        if (playerwin == 2)
                        {
                            spriteBatch.DrawString(levelfont, "Team 1", new Vector2((backgroundRectangle.Right / 2) - 150, (backgroundRectangle.Bottom / 2) - 260), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }
                        else if (playerwin == 1)
                        {
                            spriteBatch.DrawString(levelfont, "Team 2", new Vector2((backgroundRectangle.Right / 2) - 150, (backgroundRectangle.Bottom / 2) - 260), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }
                        spriteBatch.DrawString(levelfont, "Wins!", new Vector2((backgroundRectangle.Right / 2) - 120, (backgroundRectangle.Bottom / 2) - 180), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        // Table header and row labels 1 to 4 and C, each row 40 pixels apart. The
                        // computer row sits 11 pixels further down than the even spacing.
                        spriteBatch.DrawString(fonttimersmall, "       Cups                 Drinks", new Vector2((backgroundRectangle.Right / 2) - 200, (backgroundRectangle.Bottom / 2) - 40 - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimersmall, "1: ", new Vector2((backgroundRectangle.Right / 2) - 200, (backgroundRectangle.Bottom / 2) - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimersmall, "2: ", new Vector2((backgroundRectangle.Right / 2) - 200, (backgroundRectangle.Bottom / 2) + 40 - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimersmall, "3: ", new Vector2((backgroundRectangle.Right / 2) - 200, (backgroundRectangle.Bottom / 2) + 80 - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimersmall, "4: ", new Vector2((backgroundRectangle.Right / 2) - 200, (backgroundRectangle.Bottom / 2) + 120 - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimersmall, "C: ", new Vector2((backgroundRectangle.Right / 2) - 200, (backgroundRectangle.Bottom / 2) + 160 - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        // Screen y of each icon row, starting at 300 and stepping 40 per player.
                        // Cup icons start at x 471 and drink icons at 671, each capped at five
                        // icons 35 pixels apart.
                        int mtemp = 300;
                        if (!computer1)
                        {
                            if (player1cups > 0) { spriteBatch.Draw(smallcup, new Vector2(471, mtemp), Color.White); }
                            if (player1cups > 1) { spriteBatch.Draw(smallcup, new Vector2(471 + 35, mtemp), Color.White); }
                            if (player1cups > 2) { spriteBatch.Draw(smallcup, new Vector2(471 + 70, mtemp), Color.White); }
                            if (player1cups > 3) { spriteBatch.Draw(smallcup, new Vector2(471 + 105, mtemp), Color.White); }
                            if (player1cups > 4) { spriteBatch.Draw(smallcup, new Vector2(471 + 140, mtemp), Color.White); }

                            if (player1drink > 0) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 200, mtemp), Color.White); }
                            if (player1drink > 1) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 235, mtemp), Color.White); }
                            if (player1drink > 2) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 270, mtemp), Color.White); }
                            if (player1drink > 3) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 305, mtemp), Color.White); }
                            if (player1drink > 4) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 340, mtemp), Color.White); }
                        }
                        else
                        {
                            // A computer slot shows Not Playing on that player's row instead of
                            // icons. The text y for each row matches the y of its label.
                            spriteBatch.DrawString(fonttimersmall, "Not Playing", new Vector2((backgroundRectangle.Right / 2) - 150, (backgroundRectangle.Bottom / 2) - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }

                        mtemp = mtemp + 40;

                        if (!computer2)
                        {
                            if (player2cups > 0) { spriteBatch.Draw(smallcup, new Vector2(471, mtemp), Color.White); }
                            if (player2cups > 1) { spriteBatch.Draw(smallcup, new Vector2(471 + 35, mtemp), Color.White); }
                            if (player2cups > 2) { spriteBatch.Draw(smallcup, new Vector2(471 + 70, mtemp), Color.White); }
                            if (player2cups > 3) { spriteBatch.Draw(smallcup, new Vector2(471 + 105, mtemp), Color.White); }
                            if (player2cups > 4) { spriteBatch.Draw(smallcup, new Vector2(471 + 140, mtemp), Color.White); }

                            if (player2drink > 0) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 200, mtemp), Color.White); }
                            if (player2drink > 1) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 235, mtemp), Color.White); }
                            if (player2drink > 2) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 270, mtemp), Color.White); }
                            if (player2drink > 3) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 305, mtemp), Color.White); }
                            if (player2drink > 4) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 340, mtemp), Color.White); }
                        }
                        else
                        {
                            spriteBatch.DrawString(fonttimersmall, "Not Playing", new Vector2((backgroundRectangle.Right / 2) - 150, (backgroundRectangle.Bottom / 2) + 40 - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }

                        mtemp = mtemp + 40;

                        if (!computer3)
                        {
                            if (player3cups > 0) { spriteBatch.Draw(smallcup, new Vector2(471, mtemp), Color.White); }
                            if (player3cups > 1) { spriteBatch.Draw(smallcup, new Vector2(471 + 35, mtemp), Color.White); }
                            if (player3cups > 2) { spriteBatch.Draw(smallcup, new Vector2(471 + 70, mtemp), Color.White); }
                            if (player3cups > 3) { spriteBatch.Draw(smallcup, new Vector2(471 + 105, mtemp), Color.White); }
                            if (player3cups > 4) { spriteBatch.Draw(smallcup, new Vector2(471 + 140, mtemp), Color.White); }

                            if (player3drink > 0) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 200, mtemp), Color.White); }
                            if (player3drink > 1) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 235, mtemp), Color.White); }
                            if (player3drink > 2) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 270, mtemp), Color.White); }
                            if (player3drink > 3) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 305, mtemp), Color.White); }
                            if (player3drink > 4) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 340, mtemp), Color.White); }
                        }
                        else
                        {
                            spriteBatch.DrawString(fonttimersmall, "Not Playing", new Vector2((backgroundRectangle.Right / 2) - 150, (backgroundRectangle.Bottom / 2) + 80 - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }
                        mtemp = mtemp + 40;

                        if (!computer4)
                        {
                            if (player4cups > 0) { spriteBatch.Draw(smallcup, new Vector2(471, mtemp), Color.White); }
                            if (player4cups > 1) { spriteBatch.Draw(smallcup, new Vector2(471 + 35, mtemp), Color.White); }
                            if (player4cups > 2) { spriteBatch.Draw(smallcup, new Vector2(471 + 70, mtemp), Color.White); }
                            if (player4cups > 3) { spriteBatch.Draw(smallcup, new Vector2(471 + 105, mtemp), Color.White); }
                            if (player4cups > 4) { spriteBatch.Draw(smallcup, new Vector2(471 + 140, mtemp), Color.White); }

                            if (player4drink > 0) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 200, mtemp), Color.White); }
                            if (player4drink > 1) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 235, mtemp), Color.White); }
                            if (player4drink > 2) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 270, mtemp), Color.White); }
                            if (player4drink > 3) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 305, mtemp), Color.White); }
                            if (player4drink > 4) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 340, mtemp), Color.White); }
                        }
                        else
                        {
                            spriteBatch.DrawString(fonttimersmall, "Not Playing", new Vector2((backgroundRectangle.Right / 2) - 150, (backgroundRectangle.Bottom / 2) + 120 - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }
                        // Steps 51 instead of 40, to match the computer label's extra 11 pixels.
                        mtemp = mtemp + 51;

                        // The computer row is filled when either team is made up entirely of
                        // computer slots. Otherwise it reads Not Playing.
                        if (computer1 && computer3 || computer2 && computer4)
                        {
                            if (computercups > 0) { spriteBatch.Draw(smallcup, new Vector2(471, mtemp), Color.White); }
                            if (computercups > 1) { spriteBatch.Draw(smallcup, new Vector2(471 + 35, mtemp), Color.White); }
                            if (computercups > 2) { spriteBatch.Draw(smallcup, new Vector2(471 + 70, mtemp), Color.White); }
                            if (computercups > 3) { spriteBatch.Draw(smallcup, new Vector2(471 + 105, mtemp), Color.White); }
                            if (computercups > 4) { spriteBatch.Draw(smallcup, new Vector2(471 + 140, mtemp), Color.White); }

                            if (computerdrink > 0) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 200, mtemp), Color.White); }
                            if (computerdrink > 1) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 235, mtemp), Color.White); }
                            if (computerdrink > 2) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 270, mtemp), Color.White); }
                            if (computerdrink > 3) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 305, mtemp), Color.White); }
                            if (computerdrink > 4) { spriteBatch.Draw(smallbeercup, new Vector2(471 + 340, mtemp), Color.White); }
                        }
                        else
                        {
                            spriteBatch.DrawString(fonttimersmall, "Not Playing", new Vector2((backgroundRectangle.Right / 2) - 150, (backgroundRectangle.Bottom / 2) + 171 - 50), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        }
                    }
                    else if (level >= 2)
                    {
                        // Levels from 2 on show a win banner, the number of tries, and the caps
                        // collected on this level.
                        spriteBatch.DrawString(levelfont, "You Win!", new Vector2((backgroundRectangle.Right / 2) - 171, (backgroundRectangle.Bottom / 2) - 271), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimer, "Tries: " + tries, new Vector2((backgroundRectangle.Right / 2) - 60, (backgroundRectangle.Bottom / 2) - 150), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                        // The source rectangle picks the first frame of the cap animation sheet,
                        // drawn at half scale as an icon.
                        spriteBatch.Draw(CapAnimation, new Vector2(571, 349), new Rectangle(0, 0, frameSizeCap.X, frameSizeCap.Y), Color.White, 0, new Vector2(0, 0), 0.5f, SpriteEffects.None, 0f);
                        // The caps array is indexed by level - 2, so level 2 reads entry 0. The
                        // level-select screen shows that same entry when selection is 0.
                        spriteBatch.DrawString(fonttimer, numOfCapsPerLevel[level - 2].ToString(), new Vector2((backgroundRectangle.Right / 2) - 60 - 27 + 132, (backgroundRectangle.Bottom / 2) - 150 + 157 + 3), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                    // Selection 0 highlights Restart and any other value highlights Menu, the same
                    // rule as the pause menu below.
                    if (selection == 0)
                    {
                        spriteBatch.DrawString(fonttimer, " Restart", new Vector2((backgroundRectangle.Right / 2) - 33 - 45, (backgroundRectangle.Bottom / 2) + 20 + 150), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimer, "  Menu", new Vector2((backgroundRectangle.Right / 2) - 35 - 19, (backgroundRectangle.Bottom / 2) + 60 + 150), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                    else
                    {
                        spriteBatch.DrawString(fonttimer, " Restart", new Vector2((backgroundRectangle.Right / 2) - 33 - 45, (backgroundRectangle.Bottom / 2) + 20 + 150), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimer, "  Menu", new Vector2((backgroundRectangle.Right / 2) - 35 - 19, (backgroundRectangle.Bottom / 2) + 60 + 150), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                }
                // Pause is drawn after the results panel, so if both flags are set the pause panel
                // covers the results. It uses the same panel placement rules.
                if (paused == true)
                {
                    //PAUSE SCREEN
                    if (cameraposition > 2700)
                    {
                        spriteBatch.Draw(finishedscreen, new Vector2(PingpongballGeom.Position.X - 250 - cameraposition + 650, 50), Color.White);
                    }
                    else if (cameraposition > 650)
                    {
                        spriteBatch.Draw(finishedscreen, new Vector2(PingpongballGeom.Position.X - 250 - cameraposition + 650, 50), Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(finishedscreen, new Vector2(400, 50), Color.White);
                    }
                    spriteBatch.DrawString(levelfont, "Paused", new Vector2((backgroundRectangle.Right / 2) - 140 + 24, (backgroundRectangle.Bottom / 2) - 260), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    // Selection 0 highlights Continue, and any other value highlights Menu.
                    if (selection == 0)
                    {
                        spriteBatch.DrawString(fonttimer, "Continue", new Vector2((backgroundRectangle.Right / 2) - 35 - 45, (backgroundRectangle.Bottom / 2) - 10 + 150), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimer, "  Menu", new Vector2((backgroundRectangle.Right / 2) - 35 - 19, (backgroundRectangle.Bottom / 2) + 30 + 150), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                    }
                    else
                    {
                        spriteBatch.DrawString(fonttimer, "Continue", new Vector2((backgroundRectangle.Right / 2) - 35 - 45, (backgroundRectangle.Bottom / 2) - 10 + 150), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                        spriteBatch.DrawString(fonttimer, "  Menu", new Vector2((backgroundRectangle.Right / 2) - 35 - 19, (backgroundRectangle.Bottom / 2) + 30 + 150), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    }
                }
            }
            // Level select is a carousel: the selected level's frame at x 380 with its neighbours
            // 690 pixels to either side. At that distance the neighbours mostly fall outside the
            // view.
            if (gamestate == 4)
            {
                if (selection > 0)
                {
                    // The left neighbour is skipped at selection 0, so index -1 is never read.
                    spriteBatch.Draw(textureFrame[selection - 1], new Vector2(380 - 690, 70), Color.White);
                }
                spriteBatch.Draw(textureFrame[selection], new Vector2(380, 70), Color.White);
                // The right neighbour is skipped at selection 14, so the frame array is read up to
                // index 14 and needs at least 15 entries.
                if (selection < 14)
                {
                    spriteBatch.Draw(textureFrame[selection + 1], new Vector2(380 + 690, 70), Color.White);
                }

                // Caps collected on the selected level, out of three.
                spriteBatch.DrawString(fonttimer, numOfCapsPerLevel[selection].ToString() + "/3", new Vector2((backgroundRectangle.Right / 2) + 10 + 132, (backgroundRectangle.Bottom / 2) + 36), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);

                if (selection > 0)
                {
                    // Lock rules, applied to each of the three visible frames: indices 5 to 9 need
                    // at least 5 caps in total and indices 10 and up need at least 10. With 7
                    // caps, index 6 shows no lock but index 11 gets locked2.
                    if (selection - 1 < 10 && selection - 1 > 4 && CalculateTotalCaps() < 5) { spriteBatch.Draw(locked1, new Vector2(380 - 690, 70), Color.White); }
                    else if (selection - 1 > 9 && CalculateTotalCaps() < 10) { spriteBatch.Draw(locked2, new Vector2(380 - 690, 70), Color.White); }
                }
                // The same rule for the centre frame. CalculateTotalCaps is called again for each
                // check and each label, several times per frame.
                if (selection < 10 && selection > 4 && CalculateTotalCaps() < 5) { spriteBatch.Draw(locked1, new Vector2(380, 70), Color.White); }
                else if (selection > 9 && CalculateTotalCaps() < 10) { spriteBatch.Draw(locked2, new Vector2(380, 70), Color.White); }

                if (selection < 14)
                {
                    if (selection + 1 < 10 && selection + 1 > 4 && CalculateTotalCaps() < 5) { spriteBatch.Draw(locked1, new Vector2(380 + 690, 70), Color.White); }
                    else if (selection + 1 > 9 && CalculateTotalCaps() < 10) { spriteBatch.Draw(locked2, new Vector2(380 + 690, 70), Color.White); }
                }
                // The clear-data and trial dialogs can also open from this screen, and they are
                // placed the same way as on the main menu.
                if (clearscreen)
                {
                    spriteBatch.Draw(instruction, new Vector2((backgroundRectangle.Right / 2) - (instruction.Width / 2), (backgroundRectangle.Bottom / 2) - (instruction.Height / 2)), Color.White);
                    spriteBatch.Draw(cleardata1, new Vector2((backgroundRectangle.Right / 2) - (instruction.Width / 2), (backgroundRectangle.Bottom / 2) - (instruction.Height / 2)), Color.White);
                }

                if (showtrial)
                {
                    spriteBatch.Draw(instruction, new Vector2((backgroundRectangle.Right / 2) - (instruction.Width / 2), (backgroundRectangle.Bottom / 2) - (instruction.Height / 2)), Color.White);
                    spriteBatch.Draw(showtrial1, new Vector2((backgroundRectangle.Right / 2) - (instruction.Width / 2), (backgroundRectangle.Bottom / 2) - (instruction.Height / 2)), Color.White);
                }

                // The overlay covers the carousel and the dialogs. The cap icon and the total
                // drawn after it stay on top.
                spriteBatch.Draw(menuoverlay, new Vector2(0, 0), Color.White);

                DrawCap(1134, 594, Vector2.Zero, 0.5f);

                // The total is drawn twice, black and then white 2 pixels lower right, which gives
                // the white text a drop shadow.
                spriteBatch.DrawString(fonttimer, CalculateTotalCaps().ToString(), new Vector2(1063, 566), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                spriteBatch.DrawString(fonttimer, CalculateTotalCaps().ToString(), new Vector2(1065, 568), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
            }
            // Upgrade carousel with the same 690-pixel layout. Indices run 0 to 6, so upgradeFrame
            // needs at least 7 entries.
            if (gamestate == 6)
            {
                if (selection > 0)
                {
                    spriteBatch.Draw(upgradeFrame[selection - 1], new Vector2(380 - 690, 70), Color.White);
                }
                spriteBatch.Draw(upgradeFrame[selection], new Vector2(380, 70), Color.White);
                if (selection < 6)
                {
                    spriteBatch.Draw(upgradeFrame[selection + 1], new Vector2(380 + 690, 70), Color.White);
                }
                // An upgrade that is not unlocked gets a full-screen lock image, its cost from
                // getCostOfUpgrade, and a cap icon beside the cost.
                if (unlocked[selection] == false)
                {
                    spriteBatch.Draw(locked, new Vector2(0, 0), Color.White);
                    spriteBatch.DrawString(fonttimer, getCostOfUpgrade(selection).ToString(), new Vector2((backgroundRectangle.Right / 2) + 10 + 218, (backgroundRectangle.Bottom / 2) + 160), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                    spriteBatch.Draw(CapAnimation, new Vector2(587 + 299, 499), new Rectangle(0, 0, frameSizeCap.X, frameSizeCap.Y), Color.White, 0, new Vector2(0, 0), 0.5f, SpriteEffects.None, 0f);
                }
                spriteBatch.Draw(menuoverlay, new Vector2(0, 0), Color.White);
                // Caps left after purchases, with the same black-then-white drop shadow as the
                // level-select total.
                spriteBatch.DrawString(fonttimer, GetCapsAfterPurchases().ToString(), new Vector2((backgroundRectangle.Right / 2) + 10 + 409 - 2, (backgroundRectangle.Bottom / 2) + 253 - 50 - 2), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                spriteBatch.DrawString(fonttimer, GetCapsAfterPurchases().ToString(), new Vector2((backgroundRectangle.Right / 2) + 10 + 409, (backgroundRectangle.Bottom / 2) + 253 - 50), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
                DrawCap(1134, 594, Vector2.Zero, 0.5f);

                //Draw cups unlocked. Number of caps earned - costs of purchased
            }
            // Settings screen: the menu frame, lock icons, then five setting rows spaced 40 pixels
            // apart. The row whose index equals selection is drawn white.
            if (gamestate == 7)
            {

                spriteBatch.Draw(menuFrame, new Vector2(380, 70), Color.White);
                // Five lock slots, 40 pixels apart like the setting rows. The first slot shows
                // only while neither unlocked[0] nor unlocked[1] is set, and the second while
                // neither [2] nor [3] is set. The last three follow unlocked[4], [5] and [6] one
                // to one.
                if (!unlocked[0] && !unlocked[1]) { spriteBatch.Draw(lockimage, new Vector2(420, 165), Color.White); }
                if (!unlocked[2] && !unlocked[3]) { spriteBatch.Draw(lockimage, new Vector2(420, 165 + 40), Color.White); }
                if (!unlocked[4]) { spriteBatch.Draw(lockimage, new Vector2(420, 245), Color.White); }
                if (!unlocked[5]) { spriteBatch.Draw(lockimage, new Vector2(420, 285), Color.White); }
                if (!unlocked[6]) { spriteBatch.Draw(lockimage, new Vector2(420, 325), Color.White); }

                // Ball type values 0, 1 and 2 have labels. Any other value leaves this row blank,
                // and the same holds for every setting row.
                if (setting[0] == 0)
                {
                    if (selection == 0) { spriteBatch.DrawString(fonttimer, "Ball Type: Normal", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 220 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Ball Type: Normal", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 220 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }
                else if (setting[0] == 1)
                {
                    if (selection == 0) { spriteBatch.DrawString(fonttimer, "Ball Type: Lead", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 220 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Ball Type: Lead", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 220 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }
                else if (setting[0] == 2)
                {
                    if (selection == 0) { spriteBatch.DrawString(fonttimer, "Ball Type: Bouncy", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 220 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Ball Type: Bouncy", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 220 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }

                // Gravity values 0, 1 and 2 select Normal, Low and High.
                if (setting[1] == 0)
                {
                    if (selection == 1) { spriteBatch.DrawString(fonttimer, "Gravity: Normal", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 180 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Gravity: Normal", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 180 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }
                else if (setting[1] == 1)
                {
                    if (selection == 1) { spriteBatch.DrawString(fonttimer, "Gravity: Low", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 180 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Gravity: Low", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 180 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }
                else if (setting[1] == 2)
                {
                    if (selection == 1) { spriteBatch.DrawString(fonttimer, "Gravity: High", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 180 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Gravity: High", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 180 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }

                // Spin is 0 for off and 1 for on. The gameplay branch reads the same value to
                // decide whether to show the spin preview.
                if (setting[2] == 0)
                {
                    if (selection == 2) { spriteBatch.DrawString(fonttimer, "Spin: Off", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 140 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Spin: Off", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 140 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }
                else if (setting[2] == 1)
                {
                    if (selection == 2) { spriteBatch.DrawString(fonttimer, "Spin: On", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 140 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Spin: On", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 140 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }

                // Path guide is 0 for off and 1 for on.
                if (setting[3] == 0)
                {
                    if (selection == 3) { spriteBatch.DrawString(fonttimer, "Path Guide: Off", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 100 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Path Guide: Off", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 100 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }
                else if (setting[3] == 1)
                {
                    if (selection == 3) { spriteBatch.DrawString(fonttimer, "Path Guide: On", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 100 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Path Guide: On", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 100 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }

                // Power control is 0 for off and 1 for on.
                if (setting[4] == 0)
                {
                    if (selection == 4) { spriteBatch.DrawString(fonttimer, "Pwr Control: Off", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 60 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Pwr Control: Off", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 60 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }
                else if (setting[4] == 1)
                {
                    if (selection == 4) { spriteBatch.DrawString(fonttimer, "Pwr Control: On", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 60 + 22), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                    else { spriteBatch.DrawString(fonttimer, "Pwr Control: On", new Vector2((backgroundRectangle.Right / 2) - 218 + 40, (backgroundRectangle.Bottom / 2) - 60 + 22), Color.Black, 0, Vector2.Zero, 1, SpriteEffects.None, 1); }
                }

                // The overlay covers the lock icons and setting text, as on the other menu
                // screens.
                spriteBatch.Draw(menuoverlay, new Vector2(0, 0), Color.White);
                //Settings Screen Here
            }
            //
            // DO NOT draw anything below here! You want the fade in and out to always be in front
            //
            if (showlogo == true)
            {
                // While fading in, a black sheet covers the whole frame first, so the scene
                // underneath does not show through the splash image.
                if (fadingIn == true) { spriteBatch.Draw(black, viewportRect, Color.Black); }
                // The splash alpha comes from opacity on the 0 to 255 scale, truncated to an int.
                // This is the last sprite queued, so it sits over every gamestate.
                spriteBatch.Draw(splashscreen, viewportRect, new Color(255, 255, 255, (int)opacity));
            }


            // Ends the batch, which submits every queued sprite in call order. Nothing may be
            // drawn with this batch after this point.
            spriteBatch.End();

            // Lets the base Game draw any registered drawable components. They render after this
            // batch, so they appear over the frame.
            base.Draw(gameTime);
        }
    }
}

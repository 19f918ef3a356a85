/*
 * Gameplay logic for the game class: passing the turn, saving and loading progress, collision
 * sounds, cup scoring, resetting a match, the fan push and the minimap. The methods share instance
 * state rather than passing values: the level, playerturn, the computerN flags, the ten
 * cupNNontable flags, playok and the physics simulator are read and written across them. Both
 * nextplayer and resetgame empty the simulator and then call LoadContent again to rebuild the
 * turn. setsavedevice must run before saveme or loadme, because both read Global.SaveDevice.
 * saveme and loadme must keep the same line order in the file. DrawMiniMap only issues
 * spriteBatch.Draw calls, so it must run between the sprite batch's Begin and End.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Interfaces;
using FarseerGames.FarseerPhysics.Dynamics.Springs;
using FarseerGames.FarseerPhysics.Collisions;





using EasyStorage;



namespace SimpleGame
{
    /// <summary>
    /// This is the main type for your game.
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Passes the turn and rebuilds the table for the next shot. On level 1 the turn cycles
        /// 1→2→3→4→1, so a turn of 4 becomes 1. On any other level it goes back to 1. Shot state is
        /// then cleared. The cue is turned around for turns 3 and 4, and a computer shot is armed
        /// when both seats of the active team are computers.
        /// </summary>
        public void nextplayer()
        {
            // Shooting is enabled again and startdots is switched off, so a new turn starts ready
            // to fire.
            canShoot = true;
            startdots = false;
            // Only level 1 uses the four-seat rotation. Every other level keeps a single shooter
            // on turn 1.
            if (level == 1)
            {
                if (playerturn == 4)
                {
                    playerturn = 1;
                }
                else
                {
                    playerturn = playerturn + 1;
                }

            }
            else
            {
                playerturn = 1;
            }
            // The simulator is emptied before LoadContent runs again, so the new turn starts from
            // what LoadContent sets up and not from the bodies of the last shot.
            simulator.Clear();
            timer = 0;
            this.LoadContent();
            menuoptions = 1;
            training = true;
            timeit = 0;
            firstbounce = false;
            startcheckingforfall = false;
            // These values are tracked per shot. Zeroing them here stops one shot's bounce and
            // fall tracking from carrying into the next.
            newheight = 0;
            //If 4 players set cue visual position
            if (playerturn == 3 || playerturn == 4)
            {
                // 3.14 radians is about half a turn, so turns 3 and 4 shoot from the opposite
                // side. getcord on this angle gives a cosine near -1.
                cuestickBody.Rotation = 3.14f;
            }

            //If 2 computers on one team, set as both player opponents
            if (computer1 && computer3)
            {
                // Computers in seats 1 and 3 make turns 1 and 2 computer shots at angle 5.7.
                // Nothing in this method sets computergo back to false.
                if (playerturn == 1 || playerturn == 2)
                {
                    computerrotation = 5.7;
                    computergo = true;
                }
            }
            // The same rule applies to seats 2 and 4 on turns 3 and 4, at angle 3.7. The two
            // branches cover different turns, so at most one of them fires per call.
            if (computer2 && computer4)
            {
                if (playerturn == 3 || playerturn == 4)
                {
                    computerrotation = 3.7;
                    computergo = true;
                }
            }
        }
        /// <summary>
        /// Sets up the EasyStorage shared save device and adds it as a game component. It hooks the
        /// cancel, disconnect and selection events, asks the user for a device and stores the
        /// device in Global.SaveDevice for saveme and loadme to use.
        /// </summary>
        public void setsavedevice()
        {
            // Ensure support for all supported languages
            EasyStorageSettings.SetSupportedLanguages(
                Language.English,
                Language.French,
                Language.Spanish);

            // Add the SaveDeviceComponent to enable easy-reading save devices
            SharedSaveDevice sharedSaveDevice = new SharedSaveDevice();
            // Adding the device to Components lets the game's own loop drive it, as with any XNA
            // game component.
            Components.Add(sharedSaveDevice);

            // Cancelling the selector gets the Force response, the same as a disconnect below, so
            // both cases are handled alike.
            sharedSaveDevice.DeviceSelectorCanceled +=
                   (s, e) => e.Response = SaveDeviceEventResponse.Force;

            // Handle the case where the user disconnects their storage device.
            sharedSaveDevice.DeviceDisconnected +=
                (s, e) => e.Response = SaveDeviceEventResponse.Force;

            // Prompt the user to select a device.  This will be a no-op
            // if the user has already chosen a device.
            sharedSaveDevice.PromptForDevice();

            // When we've successfully selected a device, get a
            // IAsyncSaveDevice interface that will work on both
            // Xbox and Windows.
            sharedSaveDevice.DeviceSelected += (s, e) => Global.SaveDevice = (SaveDevice)s;


            // The field is set right away, so Global.SaveDevice is non-null even before a device
            // is picked. saveme guards its writes with IsReady.
            Global.SaveDevice = sharedSaveDevice;
        }
        /// <summary>
        /// Writes the seven unlock flags and then one cap count per level, one value per line, into
        /// the options file. It does nothing in trial mode or while the device is not ready. The
        /// file holds 7 + TOTALLEVELS lines, and loadme reads them back in this same order.
        /// </summary>
        public void saveme() {


            

            if (!Guide.IsTrialMode && Global.SaveDevice.IsReady)
            {
                // The writes run inside the lambda given to SaveAsync. operationPending is cleared
                // as soon as the save has been queued.
                Global.SaveDevice.SaveAsync(Global.containerName, Global.fileName_options, stream =>
                {

                    // Disposing the StreamWriter flushes it and closes the stream it wraps, so the
                    // data is written out before the lambda returns.
                    using (StreamWriter writer = new StreamWriter(stream))
                    {

                        // Write the data
                        for (int x = 0; x < 7; x++)
                        {
                            // A bool is written as "True" or "False", which bool.Parse in loadme
                            // reads back.
                            writer.WriteLine(unlocked[x]);
                        }
                        for (int y = 0; y < TOTALLEVELS; y++)
                        {
                            // Each count is written as a decimal line. A level with 3 caps writes
                            // "3", and Int32.Parse reads it back.
                            writer.WriteLine(numOfCapsPerLevel[y]);
                        }


                    }

                });
                operationPending = false;
            }











        }
        /// <summary>
        /// Reads the options file back into unlocked and numOfCapsPerLevel, in the order saveme
        /// wrote it. If the file does not exist, nothing changes and operationPending is left
        /// alone.
        /// </summary>
        public void loadme() {
            


            
            if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_options))
            {
               // Load is given a lambda that receives the opened stream and does all the parsing.
               Global.SaveDevice.Load(Global.containerName, Global.fileName_options, stream =>
               {
                   using (StreamReader reader = new StreamReader(stream))
                   {


                       for (int z = 0; z < 7; z++)
                       {
                           // ReadLine returns null once the stream runs out. A file shorter than 7
                           // + TOTALLEVELS lines therefore makes the Parse calls throw. A line
                           // that is not "true" or "false" (case ignored) throws a
                           // FormatException.
                           unlocked[z] = bool.Parse(reader.ReadLine());
                       }
                       for (int y = 0; y < TOTALLEVELS; y++)
                       {
                           // Int32.Parse throws on text that is not a valid integer or is out of
                           // the int range.
                           numOfCapsPerLevel[y] = Int32.Parse(reader.ReadLine());
                       }

                   }

               });

               // The flag is cleared only when a file was found and loaded.
               operationPending = false;
            }
           

        }
        /// <summary>
        /// Returns a whole number from min up to but not including max, so (1, 4) gives 1, 2 or 3.
        /// Random.Next returns min when min equals max and throws when min is greater than max.
        /// </summary>
        public int getnewrandom(int min, int max) {
            Random randnum;
            randnum = new Random();
            return randnum.Next(min, max);
        }
        /// <summary>
        /// Plays sounds for ball contacts. The table rectangle plays a bounce on every call while
        /// touching. While playok is set, the level's cups and walls are checked as well. Any such
        /// hit clears playok, so later calls stay silent for those targets until something sets
        /// playok again.
        /// </summary>
        public void checkcollisions()
        {
            
            // This check sits outside the playok guard, so a bounce plays on each call while the
            // ball touches the rectangle.
            if (PingpongballGeom.Collide(rectangleGeom))
            {
                soundBank.PlayCue("Bounce");
               
               
            }
            
            // Level 1 has all ten cups on the table. Every other level has only cup24 plus walls.
            if (this.level == 1)
            {
                if (playok)
                {
                    // The checks are separate ifs, not an else-if chain. Two cups touched in the
                    // same call each play a sound, and only later calls are blocked by playok.
                    if (PingpongballGeom.Collide(cup11Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    if (PingpongballGeom.Collide(cup12Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    if (PingpongballGeom.Collide(cup13Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    if (PingpongballGeom.Collide(cup14Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    if (PingpongballGeom.Collide(cup15Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    if (PingpongballGeom.Collide(cup21Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    if (PingpongballGeom.Collide(cup22Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    if (PingpongballGeom.Collide(cup23Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    if (PingpongballGeom.Collide(cup24Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    if (PingpongballGeom.Collide(cup25Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                }
           
            }
            else
            {
                if (playok)
                {
                    // Outside level 1, cup24 is the only target cup.
                    if (PingpongballGeom.Collide(cup24Geom))
                    {
                        soundBank.PlayCue("Cup");
                        playok = false;
                    }
                    // The wall groups match GetNumberOfWalls. Levels 2, 3, 4, 10, 15 and 16 have
                    // one wall, 6, 8, 11, 12 and 14 have two, 9 has three and 5 has four. Levels 7
                    // and 13 have no walls, so no branch runs for them. A wall hit also clears
                    // playok.
                    if (this.level == 2 || this.level == 3 || this.level == 4 || this.level == 10 || this.level == 15 || this.level == 16)
                    {
                        if (WallGeom[0].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                    }
                    else if (level == 6 || level == 8 || level == 11 || level == 12 || level == 14)
                    {
                        if (WallGeom[0].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                        if (WallGeom[1].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                    }
                    else if (level == 9)
                    {
                        if (WallGeom[0].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                        if (WallGeom[1].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                        if (WallGeom[2].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                    }
                    else if (level == 5)
                    {
                        if (WallGeom[0].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                        if (WallGeom[1].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                        if (WallGeom[2].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                        if (WallGeom[3].Collide(PingpongballGeom))
                        {
                            soundBank.PlayCue("Bounce");
                            playok = false;
                        }
                    }
                }

            }
            
        }
        /// <summary>
        /// Reports whether the gamer signed in on that controller may buy content. It returns false
        /// when nobody is signed in there, and it reads no game state.
        /// </summary>
        public static bool CanPlayerBuyGame(PlayerIndex player)
        {
            SignedInGamer signedInGamer = Gamer.SignedInGamers[player];
            if (signedInGamer == null)
                return false;

            return signedInGamer.Privileges.AllowPurchaseContent;
        }
        /// <summary>
        /// Returns the ball's X position when xory is 1 and its Y position for any other value. For
        /// a ball at (400, 250), xory 1 gives 400 and xory 2 gives 250.
        /// </summary>
        public float getcuestick(int currentball, int xory) {
            float x = 0;
            float y = 0;
           
                x  = PingpongballBody.Position.X ;
                y  = PingpongballBody.Position.Y ;
            
            if (xory == 1)
            {
                return x;
            }
            else
            {
                return y;
            }
        }
        /// <summary>
        /// Moves opacity by 3 per call, fading in first and then out. From 0, fading in takes 85
        /// calls to reach 255 (255 / 3). The next call then clears fadingIn.
        /// </summary>
        public void fade() {
            if (fadingIn)
            {
                if (opacity < 255)
                {
                    opacity += 3;
                }
                else
                {
                    fadingIn = false;
                }
            }
            // Fading out waits until fading in is done. With both flags set, the value rises to
            // 255 and then falls back to 0.
            if (fadingOut && !fadingIn)
            {
                if (opacity > 0)
                {
                    opacity -= 3;
                }
                else
                {
                    fadingOut = false;
                }

            }
        }
        /// <summary>
        /// Scores a ball that landed in a cup. Numbers 1–5 remove cup11–cup15 and 6–10 remove
        /// cup21–cup25. Any other number removes no cup, but the scoring below still runs. The cup
        /// is credited to the shooter and the drinks go to the other team, with computer counters
        /// used for computer seats.
        /// </summary>
        public void incup(int cup) {
            if (cup == 1)
            {
                cup11ontable = false;
            }
            else if (cup == 2)
            {
                cup12ontable = false;
            }
            else if (cup == 3)
            {
                cup13ontable = false;
            }
            else if (cup == 4)
            {
                cup14ontable = false;
            }
            else if (cup == 5)
            {
                cup15ontable = false;
            }
            else if (cup == 6)
            {
                cup21ontable = false;
            }
            else if (cup == 7)
            {
                cup22ontable = false;
            }
            else if (cup == 8)
            {
                cup23ontable = false;
            }
            else if (cup == 9)
            {
                cup24ontable = false;
            }
            else if (cup == 10) 
            {
                cup25ontable = false;
            }
            // Turns 1 and 2 set drink to 1 and turns 3 and 4 set it to 2.
            if (playerturn == 1 || playerturn == 2)
            {
                drink = 1;
            }
            else
            {
                drink = 2;
            }
            // Turns 1 and 2 belong to seats 1 and 3, and turns 3 and 4 to seats 2 and 4, so the
            // order of play is seat 1, 3, 2, 4. A cup goes to the shooter's seat, or to the
            // teammate if the shooter's seat is a computer, or to computercups if both seats are
            // computers. Each human on the other team gets a drink. If both seats there are
            // computers, computerdrink goes up once.
            if (playerturn == 1)
            {
                if (computer1 != true)
                {
                    player1cups++;
                }
                else
                {
                    if (computer3 != true)
                    {
                        player3cups++;
                    }
                    else
                    {
                        computercups++;
                    }

                }
                if (computer2 != true && computer4 != true)
                {
                    player2drink++;
                    player4drink++;
                }
                else
                {
                    if (computer2 != true)
                    {
                        player2drink++;
                    }
                    else if (computer4 != true)
                    {
                        player4drink++;
                    }
                    else
                    {
                        computerdrink++;
                    }
                }



            }
            else if (playerturn == 2)
            {
                if (computer3 != true)
                {
                    player3cups++;
                }
                else
                {
                    if (computer1 != true)
                    {
                        player1cups++;
                    }
                    else
                    {
                        computercups++;
                    }

                }
                if (computer2 != true && computer4 != true)
                {
                    player2drink++;
                    player4drink++;
                }
                else
                {
                    if (computer4 != true)
                    {
                        player4drink++;
                    }
                    else if (computer2 != true)
                    {
                        player2drink++;
                    }
                    else
                    {
                        computerdrink++;
                    }
                }


            }
            else if (playerturn == 3)
            {
                if (computer2 != true)
                {
                    player2cups++;
                }
                else
                {
                    if (computer4 != true)
                    {
                        player4cups++;
                    }
                    else
                    {
                        computercups++;
                    }

                }
                if (computer1 != true && computer3 != true)
                {
                    player1drink++;
                    player3drink++;
                }
                else
                {
                    if (computer1 != true)
                    {
                        player1drink++;
                    }
                    else if (computer3 != true)
                    {
                        player3drink++;
                    }
                    else
                    {
                        computerdrink++;
                    }
                }


            }
            else if (playerturn == 4)
            {
                if (computer4 != true)
                {
                    player4cups++;
                }
                else
                {
                    if (computer2 != true)
                    {
                        player2cups++;
                    }
                    else
                    {
                        computercups++;
                    }
                }
                if (computer1 != true && computer3 != true)
                {
                    player1drink++;
                    player3drink++;
                }
                else
                {
                    if (computer3 != true)
                    {
                        player3drink++;
                    }
                    else if (computer1 != true)
                    {
                        player1drink++;
                    }
                    else
                    {
                        computerdrink++;
                    }
                }

            }

            // Setting isincup hides the ball in DrawMiniMap until resetgame clears the flag.
            soundBank.PlayCue("crowdright");
            isincup = true;
        }
        /// <summary>
        /// Starts a new match. It zeroes every cup and drink tally, puts all ten cups back, returns
        /// to turn 1 and clears the per-seat last values. It then empties the simulator, sets
        /// gamestate to 3, reloads content and enables shooting. level and the computer flags are
        /// left as they are, so a restart keeps the same setup.
        /// </summary>
        public void resetgame() {
            //Reset player team scores
            player1cups = 0;
            player2cups = 0;
            player3cups = 0;
            player4cups = 0;
            player1drink = 0;
            player2drink = 0;
            player3drink = 0;
            player4drink = 0;
            computerdrink = 0;
            computercups = 0;
            playerturn = 1;
            cup11ontable = true;
            cup12ontable = true;
            cup13ontable = true;
            cup14ontable = true;
            cup15ontable = true;
            cup21ontable = true;
            cup22ontable = true;
            cup23ontable = true;
            cup24ontable = true;
            cup25ontable = true;
            this.results = false;
            paused = false;
            training = true;
            // These are kept per seat, one each for the four seats, and are restored here to -50
            // and 0.
            lastYposition1 = -50;
            lastYposition2 = -50;
            lastYposition3 = -50;
            lastYposition4 = -50;
            powerlast1 = 0;
            powerlast2 = 0;
            powerlast3 = 0;
            powerlast4 = 0;
            // As in nextplayer, the simulator is emptied before LoadContent runs, so the rebuilt
            // objects are not removed.
            simulator.Clear();
            gamestate = 3;
            isincup = false;
            timeit = 0;
            DrawMiniMapBool = false;
            firstbounce = false;
            tries = 0;



            this.LoadContent();
            canShoot = true;
            

        }
        /// <summary>
        /// Returns one part of the unit vector for an angle in radians: the cosine when xory is 1,
        /// otherwise the sine. An angle of 0 gives (1, 0), and π/2 gives about (0, 1). Each call
        /// also overwrites the tempX and tempY fields.
        /// </summary>
        public float getcord(int xory, float rotation) {
             tempX  = Math.Cos(rotation);
             tempY = Math.Sin(rotation);
             if (xory == 1)
             {
                 return (float)tempX;
             }
             else
             {
                 return (float)tempY;
             }
        }
        /// <summary>
        /// Opens a storage container by blocking the calling thread on the begin call's wait
        /// handle. It then finishes the open, closes the handle and returns the container.
        /// </summary>
        static StorageContainer OpenContainer(StorageDevice storageDevice,
            string saveGameName)
        {
            IAsyncResult asyncResult = storageDevice.BeginOpenContainer(saveGameName, null,
            null);
            asyncResult.AsyncWaitHandle.WaitOne();
            StorageContainer container = storageDevice.EndOpenContainer(asyncResult);
            asyncResult.AsyncWaitHandle.Close();
            return container;
        }
        /// <summary>
        /// While the ball's X position, cut to an int, lies strictly between beginning and end and
        /// its Y position is above 300, 40 is taken off its Y velocity. This happens on every call,
        /// so the push builds up while the ball stays in range. With beginning 1900 and end 2100, a
        /// ball at X 2000.7 (cut to 2000) is pushed, and one at 2100 is not.
        /// </summary>
        public void faneffect(int beginning, int end, bool goup) {
            if ((int)PingpongballGeom.Position.X > beginning && (int)PingpongballGeom.Position.X < end)
            {
                if ((int)PingpongballGeom.Position.Y > 300)
                {
                    PingpongballBody.LinearVelocity.Y = PingpongballBody.LinearVelocity.Y - 40;
                }
            }
        }
        /// <summary>
        /// Draws the current frame of the fan sprite sheet. The source rectangle is the frame index
        /// times the frame size. When the scale is not exactly .5, coordinates are multiplied by .3
        /// to fit the minimap. For example, a fan at X 2000 drawn on the minimap lands at 2000 × .3
        /// + 133 = 733.
        /// </summary>
        void DrawFan(int X, int Y, Vector2 addedposition, float newscale)
        {
            float changescale;
            if (newscale != .5f)
            {
                changescale = .3f;
            }
            else
            {
                changescale = 1.0f;
            }
            spriteBatch.Draw(fananimation, new Vector2(X * changescale + addedposition.X, Y * changescale + addedposition.Y), new Rectangle(currentFrameFan.X * frameSizeFan.X, currentFrameFan.Y * frameSizeFan.Y, frameSizeFan.X, frameSizeFan.Y), Color.White, 0f, new Vector2(0, 0), newscale, SpriteEffects.None, 0.0f);
        }
        /// <summary>
        /// Draws a view of the whole table at 0.3 scale. Each world point p maps to p × 0.3 + (133,
        /// 100), so a ball at (1000, 500) appears at (433, 250). With sprites drawn in call order,
        /// the cup backs go down before the ball and the cup fronts after it, so the ball shows
        /// between them.
        /// </summary>
        public void DrawMiniMap()
        {
            //Position provides everything in relation to this
            Vector2 Position = new Vector2(133, 100);
            float MapScale = .3f;
            spriteBatch.Draw(currentbackground, new Vector2(0, 0) + Position, null, Color.White, 0f, new Vector2(0, 0), MapScale, SpriteEffects.None, 1.0f);
            // Only caps that are not yet hit are drawn. DrawCap receives .5 × MapScale, which is
            // .15, so its coordinates are scaled by .3.
            for (int x = 0; x < 3; x++)
            {
                if (CapHit[x] == false)
                {
                    DrawCap((int)(CapPosition[x].X), (int)CapPosition[x].Y, Position, .5f * MapScale);
                }
            }
            this.drawDots(0, 0, MapScale, Position);
            // When the ball has gone above the top of the field, an arrow is drawn at world Y 20
            // and 50 units left of the ball, so its horizontal position stays visible.
            if (PingpongballBody.Position.Y < 0)
            {
                spriteBatch.Draw(arrow, new Vector2(PingpongballGeom.Position.X - 50, 20) * MapScale + Position, null, Color.White, 0f, new Vector2(0, 0), MapScale, SpriteEffects.None, 1.0f);
            }
            if (training)
            {
                spriteBatch.Draw(cuestickTexture, new Vector2(cuestickX, cuestickY) * MapScale + Position, null, Color.White, cuestickGeom.Rotation, cuestickOrigin, MapScale, SpriteEffects.None, 1f);

            }
            // Level 1 draws the back of every cup still on the table. Higher levels draw only
            // cup24, whatever its ontable flag says.
            if (level == 1)
            {
                if (cup11ontable)
                {
                    spriteBatch.Draw(cup1backTexture, cup11Geom.Position * MapScale + Position, null, Color.White, cup11Geom.Rotation, cup11Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup12ontable)
                {
                    spriteBatch.Draw(cup1backTexture, cup12Geom.Position * MapScale + Position, null, Color.White, cup12Geom.Rotation, cup12Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup13ontable)
                {
                    spriteBatch.Draw(cup1backTexture, cup13Geom.Position * MapScale + Position, null, Color.White, cup13Geom.Rotation, cup13Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup14ontable)
                {
                    spriteBatch.Draw(cup1backTexture, cup14Geom.Position * MapScale + Position, null, Color.White, cup14Geom.Rotation, cup14Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup15ontable)
                {
                    spriteBatch.Draw(cup1backTexture, cup15Geom.Position * MapScale + Position, null, Color.White, cup15Geom.Rotation, cup15Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup21ontable)
                {
                    spriteBatch.Draw(cup2backTexture, cup21Geom.Position * MapScale + Position, null, Color.White, cup21Geom.Rotation, cup21Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup22ontable)
                {
                    spriteBatch.Draw(cup2backTexture, cup22Geom.Position * MapScale + Position, null, Color.White, cup22Geom.Rotation, cup22Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup23ontable)
                {
                    spriteBatch.Draw(cup2backTexture, cup23Geom.Position * MapScale + Position, null, Color.White, cup23Geom.Rotation, cup23Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup24ontable)
                {
                    spriteBatch.Draw(cup2backTexture, cup24Geom.Position * MapScale + Position, null, Color.White, cup24Geom.Rotation, cup24Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup25ontable)
                {
                    spriteBatch.Draw(cup2backTexture, cup25Geom.Position * MapScale + Position, null, Color.White, cup25Geom.Rotation, cup25Origin, MapScale, SpriteEffects.None, 1.0f);
                }
            }
            else if (level >= 2)
            {
                spriteBatch.Draw(cup2backTexture, cup24Geom.Position * MapScale + Position, null, Color.White, cup24Geom.Rotation, cup24Origin, MapScale, SpriteEffects.None, 1.0f);
            }
            // Fans are drawn per level at fixed world positions. Levels 5 and 6 deliberately draw
            // none, and level 13 draws a row of ten spaced 200 apart.
            if (level == 4)
            {

                DrawFan(2000, 500, Position, MapScale);

            }
            else if (level == 5 || level == 6)
            {

            }
            else if (level == 7)
            {
                DrawFan(500, 500, Position, MapScale);
                DrawFan(1500, 500, Position, MapScale);
                DrawFan(2500, 500, Position, MapScale);
            }
            else if (level == 8)
            {
                DrawFan(2350, 500, Position, MapScale);
            }
            else if (level == 10)
            {
                DrawFan(1790, 500, Position, MapScale);
            }
            else if (level == 11)
            {
                DrawFan(1790, 500, Position, MapScale);
            }
            else if (level == 12)
            {
                DrawFan(1400, 500, Position, MapScale);
            }
            else if (level == 13)
            {
                DrawFan(500, 500, Position, MapScale);
                DrawFan(700, 500, Position, MapScale);
                DrawFan(900, 500, Position, MapScale);
                DrawFan(1100, 500, Position, MapScale);
                DrawFan(1300, 500, Position, MapScale);
                DrawFan(1500, 500, Position, MapScale);
                DrawFan(1700, 500, Position, MapScale);
                DrawFan(1900, 500, Position, MapScale);
                DrawFan(2100, 500, Position, MapScale);
                DrawFan(2300, 500, Position, MapScale);
            }
            else if (level == 14)
            {
                DrawFan(2000, 500, Position, MapScale);
            }
            else if (level == 15)
            {
                DrawFan(600, 500, Position, MapScale);
            }

            //Walls
            for (int x = 0; x < GetNumberOfWalls(level); x++)
            {
                DrawWalls((int)WallBody[x].Position.X, (int)WallBody[x].Position.Y, x, MapScale, Position);
            }
            if (isincup == false)
            {
                spriteBatch.Draw(PingpongballTexture, PingpongballGeom.Position * MapScale + Position, null, Color.White, PingpongballGeom.Rotation, PingpongballOrigin, MapScale, SpriteEffects.None, 1.0f);
            }
            // The table rectangle is drawn after the ball and before the cup fronts.
            spriteBatch.Draw(rectangleTexture, rectangleGeom.Position * MapScale + Position, null, Color.White, rectangleGeom.Rotation, rectangleOrigin, MapScale, SpriteEffects.None, 1.0f);

            if (level == 1)
            {
                if (cup11ontable)
                {
                    spriteBatch.Draw(cup11Texture, cup11Geom.Position * MapScale + Position, null, Color.White, cup11Geom.Rotation, cup11Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup12ontable)
                {
                    spriteBatch.Draw(cup12Texture, cup12Geom.Position * MapScale + Position, null, Color.White, cup12Geom.Rotation, cup12Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup13ontable)
                {
                    spriteBatch.Draw(cup13Texture, cup13Geom.Position * MapScale + Position, null, Color.White, cup13Geom.Rotation, cup13Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup14ontable)
                {
                    spriteBatch.Draw(cup14Texture, cup14Geom.Position * MapScale + Position, null, Color.White, cup14Geom.Rotation, cup14Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup15ontable)
                {
                    spriteBatch.Draw(cup15Texture, cup15Geom.Position * MapScale + Position, null, Color.White, cup15Geom.Rotation, cup15Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup21ontable)
                {
                    spriteBatch.Draw(cup21Texture, cup21Geom.Position * MapScale + Position, null, Color.White, cup21Geom.Rotation, cup21Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup22ontable)
                {
                    spriteBatch.Draw(cup22Texture, cup22Geom.Position * MapScale + Position, null, Color.White, cup22Geom.Rotation, cup22Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup23ontable)
                {
                    spriteBatch.Draw(cup23Texture, cup23Geom.Position * MapScale + Position, null, Color.White, cup23Geom.Rotation, cup23Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup24ontable)
                {
                    spriteBatch.Draw(cup24Texture, cup24Geom.Position * MapScale + Position, null, Color.White, cup24Geom.Rotation, cup24Origin, MapScale, SpriteEffects.None, 1.0f);
                }
                if (cup25ontable)
                {
                    spriteBatch.Draw(cup25Texture, cup25Geom.Position * MapScale + Position, null, Color.White, cup25Geom.Rotation, cup25Origin, MapScale, SpriteEffects.None, 1.0f);
                }
            }
            else if (level >= 2)
            {
                spriteBatch.Draw(cup24Texture, cup24Geom.Position * MapScale + Position, null, Color.White, cup24Geom.Rotation, cup24Origin, MapScale, SpriteEffects.None, 1.0f);
            }
            // The overlay is drawn at Position at full scale, unlike the scaled world items, and
            // it goes on last so it sits over everything else.
            spriteBatch.Draw(minimapOverlay, new Vector2(0, 0) + Position, null, Color.White, 0f, new Vector2(0, 0), 1.0f, SpriteEffects.None, 1.0f);
        }
        /// <summary>
        /// Draws the current frame of the cap sprite sheet. It uses the same .5 scale test as
        /// DrawFan for mapping coordinates. The origin (100, 100) is measured in source pixels, so
        /// the frame is placed around that point instead of its top-left corner.
        /// </summary>
        void DrawCap(int X, int Y, Vector2 addedposition, float newscale)
        {
            float changescale;
            if (newscale != .5f)
            {
                changescale = .3f;
            }
            else
            {
                changescale = 1.0f;
            }
            for (int k = 0; k < 3; k++)
            {
                spriteBatch.Draw(CapAnimation, new Vector2(X * changescale + addedposition.X, Y * changescale + addedposition.Y), new Rectangle(currentFrameCap.X * frameSizeCap.X, currentFrameCap.Y * frameSizeCap.Y, frameSizeCap.X, frameSizeCap.Y), Color.White, 0f, new Vector2(100, 100), newscale, SpriteEffects.None, 0.0f);
            }
        }
        /// <summary>
        /// Gives the wall count for each level, from the level field. Levels 7 and 13 have 0. Level
        /// 1 and any level outside 2–16 fall through to the default of 0.
        /// </summary>
        int GetNumberOfWalls(int ForThisLevel)
        {
            int numberofwalls = 0;
            if (level == 2)
            {
                numberofwalls = 1;
            }
            else if (level == 3)
            {
                numberofwalls = 1;
            }
            else if (level == 4)
            {
                numberofwalls = 1;

            }
            else if (level == 5)
            {
                numberofwalls = 4;
            }
            else if (level == 6)
            {
                numberofwalls = 2;
            }
            else if (level == 7)
            {
                numberofwalls = 0;
            }
            else if (level == 8)
            {
                numberofwalls = 2;
            }
            else if (level == 9)
            {
                numberofwalls = 3;
            }
            else if (level == 10)
            {
                numberofwalls = 1;
            }
            else if (level == 11)
            {
                numberofwalls = 2;
            }
            else if (level == 12)
            {
                numberofwalls = 2;
            }
            else if (level == 13)
            {
                numberofwalls = 0;
            }
            else if (level == 14)
            {
                numberofwalls = 2;
            }
            else if (level == 15)
            {
                numberofwalls = 1;
            }
            else if (level == 16)
            {
                numberofwalls = 1;
            }

            return numberofwalls;
        }
        /// <summary>
        /// Draws wall number with its own texture and origin, unrotated. The position is scaled and
        /// then offset, as for every other minimap item.
        /// </summary>
        void DrawWalls(int X, int Y, int number, float scale, Vector2 Position)
        {
            spriteBatch.Draw(WallTexture[number], new Vector2(X, Y) * scale + Position, null, Color.White, 0f, WallOrigin[number], scale, SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Marks the three caps as not hit and builds one physics circle per cap, with radius 50
        /// and mass 1, at its CapPosition entry. Each geom has 48 edges, restitution .6 and
        /// friction .5. The simulator, PingpongballGeom and CapPosition must already exist before
        /// this runs.
        /// </summary>
        void setupCaps()
        {
            for(int x = 0; x < 3; x++){
            CapHit[x] = false;
            }
            for (int k = 0; k < 3; k++)
            {
                CapBody[k] = BodyFactory.Instance.CreateCircleBody(50f, 1f);
                CapBody[k].Position = new Vector2(CapPosition[k].X, CapPosition[k].Y);
                simulator.Add(CapBody[k]);

                CapGeom[k] = GeomFactory.Instance.CreateCircleGeom(CapBody[k], 50f, 48);
                CapGeom[k].RestitutionCoefficient = .6f;
                CapGeom[k].FrictionCoefficient = .5f;
                simulator.Add(CapGeom[k]);
                // Ignoring collisions with the ball means the ball passes through a cap instead of
                // bouncing off it.
                CapGeom[k].IgnoreCollisionWith(PingpongballGeom);
                // The body is made static after it has been added to the simulator, so the cap
                // stays in place when hit.
                CapBody[k].IsStatic = true;
            }
        }
      



        }
}

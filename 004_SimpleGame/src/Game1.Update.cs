/*
 * Advances the game by one frame as a state machine keyed on the integer gamestate: -1 runs the
 * logo fade, 0 is the title, 1 the main menu, 2 match setup, 3 a match in play, 4 puzzle level
 * selection, 5 the how-to-play pages, 6 unlock purchases and 7 settings. Each call first keeps the
 * previous gamepad states and reads new ones, so every button action fires on a change between two
 * calls, and then lets the menus change state, selection and settings. During a match it runs
 * scoring, turn changes, the aiming meter, the computer shooter and firing, and it steps the
 * Farseer physics world last, only once the ball is in flight. Fields such as selection,
 * menutimer, playerturn and the seat flags carry state from one call to the next, and helpers such
 * as resetgame, nextplayer and saveme act on them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using EasyStorage;
using Microsoft.Xna.Framework.GamerServices;
using FarseerPhysics.Dynamics;
using FarseerPhysics.DebugViews;
using FarseerPhysics;
using FarseerPhysics.Factories;
using FarseerPhysics.Collision.Shapes;

namespace SimpleGame
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// Called by the XNA game loop once per update, which with the default fixed time step is
        /// 60 times a second. Counters below that add one per call therefore measure frames, while
        /// those that add ElapsedGameTime.Milliseconds measure time.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // The keyboard is read once per call and only Space is used below, always as a
            // held-key test rather than an edge, so holding it repeats its action on every call
            // where it is checked.
            KeyboardState currentKeyboardState = Keyboard.GetState();

            // playoktime adds up elapsed milliseconds while playok is false; once it reaches 800
            // the counter goes back to 0 and playok turns true, so the flag stays false for at
            // least 800 ms after it is cleared. Milliseconds past 800 are dropped, not carried
            // over.
            if (!playok)
            {
                playoktime += gameTime.ElapsedGameTime.Milliseconds;
                if (playoktime >= 800)
                {
                    playoktime = 0;
                    playok = true;
                }
            }

            // The logo sequence only owns the frame while showlogo is true, and its early return
            // skips every other step of this method, including base.Update. fade() is called on
            // every such frame.
            if (gamestate == -1)
            {
                if (showlogo == true)
                {
                    // The switch to the title tests logotimer before this call adds to it, and it
                    // needs both fade flags false. It therefore cannot happen on the call that
                    // raises fadingOut below; it waits until fadingOut has been cleared again,
                    // which this method never does itself. On the switch, fadingIn is raised for
                    // the fade into the title.
                    if (fadingIn == false && fadingOut == false && logotimer > 3000)
                    {
                        showlogo = false;
                        fadingIn = true;
                        gamestate = 0;
                    }
                    if (fadingIn == false)
                    {
                        logotimer = logotimer + gameTime.ElapsedGameTime.Milliseconds;
                    }
                    // logotimer stops growing while fadingIn is true. On the first call where it
                    // passes 3000 ms, fadingOut is raised, and that call still returns without
                    // changing state.
                    if (logotimer > 3000 && fadingOut == false)
                    {
                        fadingOut = true;
                    }
                    fade();
                    return;
                }
            }

            if (gamestate != -1)
            {
                // The cap animation walks a grid of positions: X runs 0 to 4, then returns to 0
                // while Y moves to the next row, and after row 1 Y returns to 0, giving a
                // ten-position loop. The counter is zeroed rather than reduced by 100, so with 16
                // ms updates a step comes every 7 calls, about 112 ms.
                animatetime += gameTime.ElapsedGameTime.Milliseconds;
                if (animatetime > 100)
                {
                    animatetime = 0;
                    if (currentFrameCap.X < 4)
                    {
                        currentFrameCap.X = currentFrameCap.X + 1;
                    }
                    else
                    {
                        if (currentFrameCap.Y < 1)
                        {
                            currentFrameCap.Y = currentFrameCap.Y + 1;
                        }
                        else
                        {
                            currentFrameCap.Y = 0;
                        }
                        currentFrameCap.X = 0;
                    }
                   
                }
                // The fan uses the same ten-position loop with a threshold of 10 ms. With 16 ms
                // updates that threshold is passed on every call, so the fan moves one position
                // per update.
                animatetimefan += gameTime.ElapsedGameTime.Milliseconds;
                if (animatetimefan > 10)
                {
                    animatetimefan = 0;
                    if (currentFrameFan.X < 4)
                    {
                        currentFrameFan.X = currentFrameFan.X + 1;
                    }
                    else
                    {
                        if (currentFrameFan.Y < 1)
                        {
                            currentFrameFan.Y = currentFrameFan.Y + 1;
                        }
                        else
                        {
                            currentFrameFan.Y = 0;
                        }
                        currentFrameFan.X = 0;
                    }

                }
                // The previous states are copied before the fields are overwritten, and every
                // button test below compares last against current, so these copies must come
                // before the reads. currentState follows playerplayer, which is assigned further
                // down in this method, so it reads the pad chosen during the previous call.
                GamePadState lastState = currentState;
                GamePadState lastState1 = currentState1;
                GamePadState lastState2 = currentState2;
                GamePadState lastState3 = currentState3;
                GamePadState lastState4 = currentState4;
                currentState = GamePad.GetState(playerplayer);
                currentState1 = GamePad.GetState(PlayerIndex.One);
                currentState2 = GamePad.GetState(PlayerIndex.Two);
                currentState3 = GamePad.GetState(PlayerIndex.Three);
                currentState4 = GamePad.GetState(PlayerIndex.Four);

                #region Start Button on title screen
                // A release of Start on any of the four pads leaves the title. The audio engine,
                // banks and cues are created only here, so every PlayCue call elsewhere in this
                // method relies on this block having run at least once. The same release is not
                // handled twice, because the later Start block acts only in gamestate 3.
                if (lastState1.Buttons.Start == ButtonState.Pressed && currentState1.Buttons.Start == ButtonState.Released
                || lastState2.Buttons.Start == ButtonState.Pressed && currentState2.Buttons.Start == ButtonState.Released
                || lastState3.Buttons.Start == ButtonState.Pressed && currentState3.Buttons.Start == ButtonState.Released
                || lastState4.Buttons.Start == ButtonState.Pressed && currentState4.Buttons.Start == ButtonState.Released)
                {
                    if (gamestate == 0)
                    {
                        // selection goes to 0 so the main menu opens on its first entry.
                        // setsavedevice runs here, before the main menu's loadme and saveme calls
                        // further down.
                        selection = 0;
                        setsavedevice();
                        gamestate = 1;
                        // AUDIO
                        //Create the AudioEngine
                        audioEngine = new AudioEngine("Content\\Audio\\chopsticks.xgs");

                        //This creates a WaveBank object based on the name of the WaveBank file created by the XACT tool.
                        waveBank = new WaveBank(audioEngine, "Content\\Audio\\Wave Bank.xwb");

                        //This creates a SoundBank object based on the name of the SoundBank file created by the XACT tool.
                        soundBank = new SoundBank(audioEngine, "Content\\Audio\\Sound Bank.xsb");

                        //This retrieves the Cue instances by calling GetCue on the SoundBank with the corresponding Cue name.
                        music = soundBank.GetCue("music");
                        crowdright = soundBank.GetCue("crowdright");
                        crowdwrong = soundBank.GetCue("crowdwrong");
                        error = soundBank.GetCue("error");
                        select = soundBank.GetCue("select"); //choose on the main menu
                        Bounce = soundBank.GetCue("Bounce");
                        Glass = soundBank.GetCue("Glass");
                        Cup = soundBank.GetCue("Cup");
                        Canopen = soundBank.GetCue("canopen");
                        // The music cue is started here, and a B release on the main menu pauses
                        // it again when returning to the title.
                        music.Play();
                    }
                }
                #endregion

                #region A Button
                // Allows selection of items in the menu.
                if (lastState1.Buttons.A == ButtonState.Pressed && currentState1.Buttons.A == ButtonState.Released
                || lastState2.Buttons.A == ButtonState.Pressed && currentState2.Buttons.A == ButtonState.Released
                || lastState3.Buttons.A == ButtonState.Pressed && currentState3.Buttons.A == ButtonState.Released
                || lastState4.Buttons.A == ButtonState.Pressed && currentState4.Buttons.A == ButtonState.Released)
                {
                    // An A release on any pad confirms the highlighted entry. On the main menu it
                    // is ignored while the reset prompt, the trial notice or the credits cover the
                    // screen, and simulator.Clear() runs before any choice. Entries map as 0 to
                    // puzzle selection (4), 1 to unlocks (6), 2 to settings (7), 3 to match setup
                    // (2) and 4 to how-to-play (5), each putting selection back to 0.
                    if (gamestate == 1 && clearscreen == false && showtrial == false && showcredits == false)
                    {
                        simulator.Clear();
                        if (selection == 0)
                        {
                            soundBank.PlayCue("error");
                            gamestate = 4;
                            selection = 0;
                        }
                        else if (selection == 1)
                        {
                            soundBank.PlayCue("error");
                            gamestate = 6;
                            selection = 0;
                        }
                        else if (selection == 2)
                        {
                            soundBank.PlayCue("error");
                            gamestate = 7;
                            selection = 0;
                        }
                        else if (selection == 3)
                        {
                            // Match setup is closed in trial mode: the entry then only plays the
                            // select cue and the menu stays where it is. Otherwise every seat
                            // starts as a computer with the Living Room background, and players
                            // join during setup with Start.
                            if (!Guide.IsTrialMode)
                            {
                                backgroundselect = "Living Room";
                                gamestate = 2;
                                // Below are the set ups for player / computers .
                                computer1 = true;
                                computer2 = true;
                                computer3 = true;
                                computer4 = true;
                                selection = 0;
                                soundBank.PlayCue("error");
                            }
                            else
                            {
                                soundBank.PlayCue("select");
                            }
                        }
                        else if (selection == 4)
                        {
                            soundBank.PlayCue("error");
                            gamestate = 5;
                            howtoplay = 0;
                            selection = 0;
                        }

                        // After any confirmed main-menu choice outside trial mode, saved progress
                        // is loaded. If loadme throws for any reason, saveme writes the current
                        // in-memory data instead and the exception goes no further.
                        if (Guide.IsTrialMode == false)
                        {
                            try
                            {
                                loadme();
                            }
                            catch
                            {
                                saveme();
                            }
                        }
                    }

                    else if (gamestate == 2)
                    {
                        // In match setup, entry 1 goes back and entry 2 starts a match. Entry 0 is
                        // the background choice, which is changed with the stick, so A does
                        // nothing on it.
                        if (selection == 1) // return to main menu
                        {
                            soundBank.PlayCue("error");
                            gamestate = 1;
                            selection = 0;
                        }
                        if (selection == 2)
                        {
                            if (Guide.IsTrialMode == true && backgroundselect != "Living Room")
                            {
                                soundBank.PlayCue("error"); //in trial mode, only allow the living room background setting
                            }
                            else
                            {

                                // A match needs at least one human seat. With all four computer
                                // flags true, showerror is raised instead and nothing starts; a
                                // Start press in setup clears it again.
                                if (computer1 == false || computer2 == false || computer3 == false || computer4 == false)
                                {
                                    // this ensures that each game gets a different difficulty.
                                    #region Computer Power
                                    computerpower = getnewrandom(70, 90);
                                    #endregion                      
                                    // level 1 marks the cup match, as opposed to puzzle levels 2
                                    // and up. resetgame runs after level is set, and the fall
                                    // check is disarmed so it cannot end the first shot early.
                                    level = 1;
                                    resetgame();
                                    paused = false;
                                    startcheckingforfall = false;
                                    // Seats 1 and 3 share turns 1 and 2, and seats 2 and 4 share
                                    // turns 3 and 4. When seats 1 and 3 are both computers, that
                                    // side is fully computer-controlled, so the AI is armed here
                                    // with its starting angle of 5.7 for those turns.
                                    if (computer1 == true && computer3 == true)
                                    {
                                        computerrotation = 5.7;
                                        computergo = true;
                                    }

                                    menuoptions = 0;
                                }
                                else { showerror = true; }
                            }
                        }
                    }
                    else if (gamestate == 3)
                    {
                        // In a match, A acts only on the pause menu or the results screen;
                        // shooting uses the A press on the active pad, handled later in this
                        // method. Pause entry 0 resumes. The other entry quits to the main menu
                        // after a cup match (level 1) or to puzzle selection after a puzzle level.
                        if (paused)
                        {
                            if (selection == 0)
                            {
                                soundBank.PlayCue("error");
                                paused = false;
                            }
                            else
                            {
                                soundBank.PlayCue("error");
                                if (level == 1) gamestate = 1;
                                if (level > 1) gamestate = 4;
                                menuoptions = 0;
                                selection = 0;
                            }
                        }
                        else if (results == true)
                        {
                            // On the results screen, entry 0 calls resetgame and leaves level and
                            // the seat flags as they are. The other entry leaves in the same way
                            // as the pause menu and also clears the simulator.
                            if (selection == 0)
                            {
                                soundBank.PlayCue("error");
                                resetgame();
                            }
                            else
                            {
                                soundBank.PlayCue("error");
                                if (level == 1) gamestate = 1;
                                if (level > 1) gamestate = 4;
                                menuoptions = 0;
                                selection = 0;
                                simulator.Clear();
                            }
                        }
                    }
                    else if (gamestate == 4) // puzzle level selection.
                    {

                        // Below are the set ups for player / computers .
                        if (lastState1.Buttons.A == ButtonState.Pressed && currentState1.Buttons.A == ButtonState.Released || currentKeyboardState.IsKeyDown(Keys.Space)
                        ){ //Player 1
                            // Pads are tested in order 1 to 4, and the first one whose A was
                            // released (or pad 1 while Space is held) becomes startedplayer, the
                            // single human seat; the other three seats are set to computer. On
                            // puzzle levels every shot is then read from startedplayer.
                            startedplayer = PlayerIndex.One;
                            computer1 = false;
                            computer2 = true;
                            computer3 = true;
                            computer4 = true;
                        }
                        else if (lastState2.Buttons.A == ButtonState.Pressed && currentState2.Buttons.A == ButtonState.Released)
                        { //Player 2
                            startedplayer = PlayerIndex.Two;
                            computer1 = true;
                            computer2 = false;
                            computer3 = true;
                            computer4 = true;
                        }
                        else if (lastState3.Buttons.A == ButtonState.Pressed && currentState3.Buttons.A == ButtonState.Released)
                        { //Player 3
                            startedplayer = PlayerIndex.Three;
                            computer1 = true;
                            computer2 = true;
                            computer3 = false;
                            computer4 = true;
                        }
                        else if (lastState4.Buttons.A == ButtonState.Pressed && currentState4.Buttons.A == ButtonState.Released)
                        { //Player 4
                            startedplayer = PlayerIndex.Four;
                            computer1 = true;
                            computer2 = true;
                            computer3 = true;
                            computer4 = false;
                        }

                        // A confirm while the reset prompt is open wipes the per-level records L1
                        // to L5 and the tries1 to tries5 counters, then closes the prompt without
                        // starting a level. Nothing is saved at this point.
                        if (clearscreen) //reset button clicked
                        {
                            gameData.L1       = 0;
                            gameData.L2       = 0;
                            gameData.L3       = 0;
                            gameData.L4       = 0;
                            gameData.L5       = 0;
                            tries1   = 0;
                            tries2   = 0;
                            tries3   = 0;
                            tries4   = 0;
                            tries5   = 0;
                            clearscreen = false;
                        }
                        else

                        if (selection < 5 || (selection < 10 && selection >= 5 && CalculateTotalCaps() >= 5) || (selection >= 10 && CalculateTotalCaps() >= 10))
                        {
                            // Levels unlock by the total from CalculateTotalCaps: entries 0 to 4
                            // are always open, 5 to 9 need at least 5 caps, and 10 and up need 10.
                            // The level is selection + 2, so entry 0 is level 2 and the last
                            // entry, 14, is level 16. Example: entry 7 with 4 caps does nothing,
                            // while with 5 caps it starts level 9 on turn 1 with tries at 0.
                            startcheckingforfall = false;
                            tries = 0;
                            level = selection + 2;
                            gamestate = 3;
                            playerturn = 1;
                            resetgame();
                        }
                    }
                    else if (gamestate == 5)
                    {
                        // Each confirm turns one how-to-play page. Pages run 0 to 3, and a confirm
                        // on page 3 returns to the main menu; the cue plays on every press,
                        // including the last.
                        soundBank.PlayCue("error");
                        if (howtoplay < 3)
                        {
                            howtoplay++;
                        }
                        else
                        {
                            gamestate = 1;
                        }
                    }
                    else if (gamestate == 6)
                    {
                        // Entries 0 to 6 each buy the matching unlocked flag when
                        // GetCapsAfterPurchases() is at least getCostOfUpgrade for that entry, and
                        // the purchase is saved at once. With too few caps nothing changes and no
                        // cue plays.
                        if (selection == 0 && GetCapsAfterPurchases() >= getCostOfUpgrade(selection))
                        {
                            unlocked[0] = true;
                            saveme();
                            soundBank.PlayCue("error");
                           
                        }
                        else if (selection == 1 && GetCapsAfterPurchases() >= getCostOfUpgrade(selection))
                        {
                            unlocked[1] = true;
                            saveme();
                            soundBank.PlayCue("error");
                        }
                        else if (selection == 2 && GetCapsAfterPurchases() >= getCostOfUpgrade(selection))
                        {
                            unlocked[2] = true;
                            saveme();
                            soundBank.PlayCue("error");
                           
                        }
                        else if (selection == 3 && GetCapsAfterPurchases() >= getCostOfUpgrade(selection))
                        {
                            unlocked[3] = true;
                            saveme();
                            soundBank.PlayCue("error");
                        }
                        else if (selection == 4 && GetCapsAfterPurchases() >= getCostOfUpgrade(selection))
                        {
                            unlocked[4] = true;
                            saveme();
                            soundBank.PlayCue("error");
                        }
                       
                        else if (selection == 5 && GetCapsAfterPurchases() >= getCostOfUpgrade(selection))
                        {
                            unlocked[5] = true;
                            saveme();
                            soundBank.PlayCue("error");
                        }
                        else if (selection == 6 && GetCapsAfterPurchases() >= getCostOfUpgrade(selection))
                        {
                            unlocked[6] = true;
                            saveme();
                            soundBank.PlayCue("error");
                        }
                        
                    }
                    else if (gamestate == 7)
                    {
                        // menutimer must also exceed 10 here, so A and the stick share one repeat
                        // delay for settings. Entries 0 and 1 step through the values 0, 1 and 2
                        // and wrap. For entry 0, value 1 needs unlocked[0] and value 2 needs
                        // unlocked[1]; for entry 1, the flags are unlocked[2] and unlocked[3].
                        if (menutimer > 10)
                        {
                            menutimer = 0;
                            soundBank.PlayCue("error");

                            if (selection == 0)
                            {
                                if (setting[selection] == 0) { setting[selection] = 1; }
                                else if (setting[selection] == 1) { setting[selection] = 2; }
                                else { setting[selection] = 0; }
                                // The skips run in order, value 1 first, so a skipped 1 can fall
                                // through to 0 when 2 is locked too. Example: from 0 with both
                                // flags false, 0 goes to 1, skips to 2, then to 0, and the setting
                                // stays at 0.
                                if (!unlocked[0])
                                {
                                    if (setting[selection] == 1) { setting[selection] = 2; }
                                }
                                if (!unlocked[1])
                                {
                                    if (setting[selection] == 2) { setting[selection] = 0; }
                                }
                            }
                            if (selection == 1)
                            {
                                if (setting[selection] == 0) { setting[selection] = 1; }
                                else if (setting[selection] == 1) { setting[selection] = 2; }
                                else { setting[selection] = 0; }
                                if (!unlocked[2])
                                {
                                    if (setting[selection] == 1) { setting[selection] = 2; }
                                }
                                if (!unlocked[3])
                                {
                                    if (setting[selection] == 2) { setting[selection] = 0; }
                                }
                            }
                            if (selection == 2 && unlocked[4])
                            {
                                if (setting[selection] == 0) { setting[selection] = 1; }
                                else { setting[selection] = 0; }
                            }
                            if (selection == 3 && unlocked[5])
                            {
                                if (setting[selection] == 0) { setting[selection] = 1; }
                                else { setting[selection] = 0; }
                            }
                            if (selection == 4 && unlocked[6])
                            {
                                if (setting[selection] == 0) { setting[selection] = 1; }
                                else { setting[selection] = 0; }
                            }

                        }
                    }
                }
                #endregion

                #region B Button
                // A B release on any pad steps back. On the main menu it first closes the credits,
                // then the trial notice, and only with neither open does it return to the title,
                // zero timer, call LoadContent again and pause the music.
                if (lastState1.Buttons.B == ButtonState.Pressed && currentState1.Buttons.B == ButtonState.Released
                || lastState2.Buttons.B == ButtonState.Pressed && currentState2.Buttons.B == ButtonState.Released
                || lastState3.Buttons.B == ButtonState.Pressed && currentState3.Buttons.B == ButtonState.Released
                || lastState4.Buttons.B == ButtonState.Pressed && currentState4.Buttons.B == ButtonState.Released)
                {
                    if (gamestate == 1)
                    {
                        if (showcredits) { showcredits = false; }
                        else if (showtrial) { showtrial = false; }
                        else
                        {
                            gamestate = 0;
                            timer = 0;
                            LoadContent();
                            menuoptions = 0;
                            music.Pause();
                        }
                        soundBank.PlayCue("error");


                    }
                    else if (gamestate == 5)
                    {
                        gamestate = 1;
                        selection = 0;
                        soundBank.PlayCue("error");
                    }
                    else if (gamestate == 6)
                    {
                        gamestate = 1;
                        selection = 0;
                        soundBank.PlayCue("error");
                    }
                    else if (gamestate == 7)
                    {
                        gamestate = 1;
                        selection = 0;
                        soundBank.PlayCue("error");
                    }

                    else if (gamestate == 4) // puzzle back button.
                    {
                        // In puzzle selection, B first dismisses the reset prompt, then the trial
                        // notice, and only then goes back to the main menu, zeroing timer and
                        // menuoptions and calling LoadContent.
                        if (clearscreen == true) { clearscreen = false; }
                        else if (showtrial == true) { showtrial = false; }
                        else
                        {
                            gamestate = 1;
                            selection = 0;
                            timer = 0;
                            LoadContent();
                            menuoptions = 0;
                        }
                        soundBank.PlayCue("error");

                    }
                    // This uses if rather than else-if, but no branch above sets gamestate 2, so
                    // it only runs when setup was already open. Each pad's B acts on its own seat:
                    // a human seat drops back to computer, and B on a seat that is already a
                    // computer leaves setup for the main menu.
                    if (gamestate == 2)
                    {
                        if (lastState1.Buttons.B == ButtonState.Pressed && currentState1.Buttons.B == ButtonState.Released) // Player 1
                        {
                            soundBank.PlayCue("error");
                            if (computer1 == true) { gamestate = 1; selection = 0; } //player 1 returns to main menu
                            else { computer1 = true; } //player 1 sets itself as a computer
                        }
                        if (lastState2.Buttons.B == ButtonState.Pressed && currentState2.Buttons.B == ButtonState.Released) // Player 2
                        {
                            soundBank.PlayCue("error");
                            if (computer2 == true) { gamestate = 1; selection = 0; } //player 2 returns to main menu
                            else { computer2 = true; } // player 2 sets itself as a computer
                        }
                        if (lastState3.Buttons.B == ButtonState.Pressed && currentState3.Buttons.B == ButtonState.Released) // Player 3
                        {
                            soundBank.PlayCue("error");
                            if (computer3 == true) { gamestate = 1; selection = 0; } //player 3 returns to main menu
                            else { computer3 = true; } // player 3 sets itself as a computer
                        }
                        if (lastState4.Buttons.B == ButtonState.Pressed && currentState4.Buttons.B == ButtonState.Released)// Player 4
                        {
                            soundBank.PlayCue("error");
                            if (computer4 == true) { gamestate = 1; selection = 0; } //player 4 returns to main menu
                            else { computer4 = true; } //player 4 sets itself as a computer
                        }

                    }
                }
                #endregion

                #region Start Buttons
                // In a match, Start on any pad toggles pause. Pausing puts the highlight on entry
                // 0, resume, while unpausing leaves selection as it is.
                if (lastState1.Buttons.Start == ButtonState.Pressed && currentState1.Buttons.Start == ButtonState.Released
                || lastState2.Buttons.Start == ButtonState.Pressed && currentState2.Buttons.Start == ButtonState.Released
                || lastState3.Buttons.Start == ButtonState.Pressed && currentState3.Buttons.Start == ButtonState.Released
                || lastState4.Buttons.Start == ButtonState.Pressed && currentState4.Buttons.Start == ButtonState.Released)// Start Button for any player
                {
                    if (gamestate == 3) // pause the match.
                    {

                        if (paused == true)
                        {

                            paused = false;

                        }
                        else
                        {

                            paused = true;
                            selection = 0;

                        }
                    }
                }
                // Y on the main menu acts only in trial mode. Each pad that released Y opens the
                // marketplace for that pad when CanPlayerBuyGame allows it, and otherwise the
                // trial notice is shown. Pads are tested one by one, so two pads releasing Y on
                // the same call are each handled.
                if (gamestate == 1)
                {
                    if (lastState1.Buttons.Y == ButtonState.Pressed && currentState1.Buttons.Y == ButtonState.Released
                        || lastState2.Buttons.Y == ButtonState.Pressed && currentState2.Buttons.Y == ButtonState.Released
                        || lastState3.Buttons.Y == ButtonState.Pressed && currentState3.Buttons.Y == ButtonState.Released
                        || lastState4.Buttons.Y == ButtonState.Pressed && currentState4.Buttons.Y == ButtonState.Released)
                    {
                        if (lastState1.Buttons.Y == ButtonState.Pressed && currentState1.Buttons.Y == ButtonState.Released && Guide.IsTrialMode == true)
                        {
                            if (CanPlayerBuyGame(PlayerIndex.One))
                            {
                                Guide.ShowMarketplace(PlayerIndex.One);
                            }
                            else
                            {
                                showtrial = true;
                            }
                        }
                        if (lastState2.Buttons.Y == ButtonState.Pressed && currentState2.Buttons.Y == ButtonState.Released && Guide.IsTrialMode == true)
                        {
                            if (CanPlayerBuyGame(PlayerIndex.Two))
                            {
                                Guide.ShowMarketplace(PlayerIndex.Two);
                            }
                            else
                            {
                                showtrial = true;
                            }
                        }
                        if (lastState3.Buttons.Y == ButtonState.Pressed && currentState3.Buttons.Y == ButtonState.Released && Guide.IsTrialMode == true)
                        {
                            if (CanPlayerBuyGame(PlayerIndex.Three))
                            {
                                Guide.ShowMarketplace(PlayerIndex.Three);
                            }
                            else
                            {
                                showtrial = true;
                            }
                        }
                        if (lastState4.Buttons.Y == ButtonState.Pressed && currentState4.Buttons.Y == ButtonState.Released && Guide.IsTrialMode == true)
                        {
                            if (CanPlayerBuyGame(PlayerIndex.Four))
                            {
                                Guide.ShowMarketplace(PlayerIndex.Four);
                            }
                            else
                            {
                                showtrial = true;
                            }
                        }
                    }
                }
                if (gamestate == 3)
                {
                    if (lastState1.Buttons.Y == ButtonState.Pressed && currentState1.Buttons.Y == ButtonState.Released
                        || lastState2.Buttons.Y == ButtonState.Pressed && currentState2.Buttons.Y == ButtonState.Released
                        || lastState3.Buttons.Y == ButtonState.Pressed && currentState3.Buttons.Y == ButtonState.Released
                    || lastState4.Buttons.Y == ButtonState.Pressed && currentState4.Buttons.Y == ButtonState.Released)
                    {

                        // During a match, each Y release on any pad flips DrawMiniMapBool, whether
                        // paused or not.
                        if (DrawMiniMapBool == true)
                        {

                            DrawMiniMapBool = false;

                        }
                        else if (DrawMiniMapBool == false)
                        {

                            DrawMiniMapBool = true;

                        }

                    }
                }
                #endregion

                if (gamestate >= 1 || gamestate <= 6)
                {


                    // menutimer counts calls and is only zeroed when a stick move or a settings
                    // change is accepted. Requiring it to exceed 10 makes a held stick repeat
                    // every 11 calls, about every 180 ms at 60 updates per second.
                    menutimer++;

                    #region up button
                    // The stick tests call GamePad.GetState again instead of using the stored
                    // states, and any of the four pads tilted past half way counts.
                    if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y > 0.5
                        || GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y > 0.5
                        || GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y > 0.5
                        || GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y > 0.5
                    )  // Up button
                    {
                        // Menu moves are frozen while the trial notice or the credits are open. Up
                        // lowers selection, never below 0, on the main menu, in setup, in settings
                        // and on the pause or results list; the other screens use left and right
                        // instead.
                        if (showtrial == false && showcredits == false)
                        {
                            if (selection > 0 && menutimer > 10)
                            {
                                if (gamestate == 1 || gamestate == 2 || gamestate == 7
                                    || (gamestate == 3 && (paused == true || results == true)))
                                {
                                    menutimer = 0;
                                    soundBank.PlayCue("select");
                                    selection--;
                                }
                            }
                        }
                    }
                    #endregion

                    #region Down button
                    if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.Y < -0.5
                        || GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.Y < -0.5
                        || GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.Y < -0.5 || GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.Y < -0.5)  // Down button
                    {
                        if (showtrial == false && showcredits == false)
                        {
                            // Upper limits per screen: the main menu and settings stop at 4 (five
                            // entries), setup at 2, and the pause or results list at 1. Example:
                            // in setup with selection 2, down is ignored; with 1 it moves to 2
                            // once the repeat delay has passed.
                            if ((selection < 4 && gamestate == 7) || (selection < 4 && gamestate == 1) || (selection < 2 && gamestate == 2) ||
                                ((selection < 1 && gamestate == 3) && (paused == true || results == true)))
                            {
                                if (menutimer > 10)
                                {
                                    menutimer = 0;
                                    soundBank.PlayCue("select");
                                    selection++;
                                }
                            }
                        }
                    }
                    #endregion

                    #region Right stick
                    if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X > 0.5
                        || GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.X > 0.5
                        || GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.X > 0.5
                        || GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.X > 0.5)  // Right button
                    {
                        // On the first setup entry, right cycles the background through Living
                        // Room, Dojo, City and Sunset and back, and left walks the same ring
                        // backwards. The trial check and the backdrop choice below compare these
                        // exact strings, so the names must match everywhere.
                        if (gamestate == 2)
                        {
                            if (menutimer > 10)
                            {
                                if (selection == 0)
                                {
                                    menutimer = 0;
                                    if (backgroundselect == "Living Room")
                                    {
                                        backgroundselect = "Dojo";
                                    }
                                    else if (backgroundselect == "Dojo")
                                    {
                                        backgroundselect = "City";
                                    }
                                    else if (backgroundselect == "City")
                                    {
                                        backgroundselect = "Sunset";
                                    }
                                    else if (backgroundselect == "Sunset")
                                    {
                                        backgroundselect = "Living Room";
                                    }
                                }
                            }
                        }
                        else if (gamestate == 3)
                        {
                            if (training == true)
                            {
                                // With setting 4 on, the stick sets power by hand while aiming.
                                // Power moves one step each time timer passes 15
                                // milliseconds and is kept within 1 to 99.
                                if (setting[4] == 1)
                                {
                                    timer = (timer + gameTime.ElapsedGameTime.Milliseconds);
                                    if (timer > 15)
                                    {
                                        timer = 0;
                                        if (power < 99)
                                        {
                                            power++;
                                        }
                                    }
                                }
                            }
                        }
                        else if (gamestate == 4) // puzzle level selection
                        {
                            // Puzzle selection moves sideways through entries 0 to 14, one step
                            // per repeat delay.
                            if (selection < 14 && menutimer > 10)
                            {
                                menutimer = 0;
                                soundBank.PlayCue("select");
                                selection++;
                            }
                        }
                        else if (gamestate == 5) // howto next page button.
                        {
                            // The how-to-play page moves forward to page 3 at most; unlike A, no
                            // cue plays here.
                            if (howtoplay < 3 && menutimer > 10)
                            {
                                menutimer = 0;
                                howtoplay++;
                            }
                        }
                        else if (gamestate == 6)
                        {
                            // Unlock entries run from 0 to 6, matching unlocked[0] to unlocked[6].
                            if (selection < 6 && menutimer > 10)
                            {
                                menutimer = 0;
                                soundBank.PlayCue("select");
                                selection++;
                            }
                        }
                        else if (gamestate == 7)
                        {
                            // Right applies the same forward cycle and lock skips as A, so a held
                            // stick keeps stepping the setting once per repeat delay.
                            if (menutimer > 10)
                            {
                                menutimer = 0;
                                soundBank.PlayCue("select");

                                if (selection == 0)
                                {
                                    if (setting[selection] == 0) { setting[selection] = 1; }
                                    else if (setting[selection] == 1) { setting[selection] = 2; }
                                    else { setting[selection] = 0; }
                                    if (!unlocked[0])
                                    {
                                        if (setting[selection] == 1) { setting[selection] = 2; }
                                    }
                                    if (!unlocked[1])
                                    {
                                        if (setting[selection] == 2) { setting[selection] = 0; }
                                    }
                                }
                                if (selection == 1)
                                {
                                    if (setting[selection] == 0) { setting[selection] = 1; }
                                    else if (setting[selection] == 1) { setting[selection] = 2; }
                                    else { setting[selection] = 0; }
                                    if (!unlocked[2])
                                    {
                                        if (setting[selection] == 1) { setting[selection] = 2; }
                                    }
                                    if (!unlocked[3])
                                    {
                                        if (setting[selection] == 2) { setting[selection] = 0; }
                                    }
                                }
                                if (selection == 2 && unlocked[4])
                                {
                                    if (setting[selection] == 0) { setting[selection] = 1; }
                                    else { setting[selection] = 0; }
                                }
                                if (selection == 3 && unlocked[5])
                                {
                                    if (setting[selection] == 0) { setting[selection] = 1; }
                                    else { setting[selection] = 0; }
                                }
                                if (selection == 4 && unlocked[6])
                                {
                                    if (setting[selection] == 0) { setting[selection] = 1; }
                                    else { setting[selection] = 0; }
                                }

                            }
                        }
                    }
                    #endregion

                    #region Left stick
                    if (GamePad.GetState(PlayerIndex.One).ThumbSticks.Left.X < -0.5
                        || GamePad.GetState(PlayerIndex.Two).ThumbSticks.Left.X < -0.5
                        || GamePad.GetState(PlayerIndex.Three).ThumbSticks.Left.X < -0.5 || GamePad.GetState(PlayerIndex.Four).ThumbSticks.Left.X < -0.5)  // Left button
                    {
                        if (gamestate == 2)
                        {
                            if (menutimer > 10)
                            {
                                if (selection == 0)
                                {
                                    menutimer = 0;
                                    if (backgroundselect == "Dojo")
                                    {
                                        backgroundselect = "Living Room";
                                    }
                                    else if (backgroundselect == "City")
                                    {
                                        backgroundselect = "Dojo";
                                    }
                                    else if (backgroundselect == "Sunset")
                                    {
                                        backgroundselect = "City";
                                    }
                                    else if (backgroundselect == "Living Room")
                                    {
                                        backgroundselect = "Sunset";
                                    }
                                }
                            }
                        }
                        else if (gamestate == 3)
                        {
                            // This mirrors the right-stick manual power: one step down per 15 ms
                            // interval, never below 1. It uses the same timer as the automatic
                            // sweep, and that sweep is skipped while setting 4 is 1 unless
                            // computergo is set.
                            if (training == true)
                            {
                                if (setting[4] == 1)
                                {
                                    timer = (timer + gameTime.ElapsedGameTime.Milliseconds);
                                    if (timer > 15)
                                    {
                                        timer = 0;
                                        if (power > 1)
                                        {
                                            power--;
                                        }
                                    }
                                }
                            }
                        }
                        else if (gamestate == 4) // puzzle
                        {
                            if (selection > 0 && menutimer > 10)
                            {
                                menutimer = 0;
                                soundBank.PlayCue("select");
                                selection--;
                            }
                        }
                        else if (gamestate == 5) //howto back button.
                        {
                            if (howtoplay > 0 && menutimer > 10)
                            {
                                menutimer = 0;
                                howtoplay--;
                            }
                        }
                        else if (gamestate == 6)
                        {
                            if (selection > 0 && menutimer > 10)
                            {
                                menutimer = 0;
                                soundBank.PlayCue("select");
                                selection--;
                            }
                        }
                        else if (gamestate == 7)
                        {
                            if (menutimer > 10)
                            {
                                menutimer = 0;
                                soundBank.PlayCue("select");

                                // Left cycles backwards, 0 to 2 to 1 to 0, so the lock checks run
                                // in reverse order: value 2 drops to 1 when unlocked[1] is false,
                                // then 1 drops to 0 when unlocked[0] is false. Example: from 0
                                // with only unlocked[0] true, 0 goes to 2, falls to 1, and 1 is
                                // kept.
                                if (selection == 0)
                                {
                                    if (setting[selection] == 0) { setting[selection] = 2; }
                                    else if (setting[selection] == 2) { setting[selection] = 1; }
                                    else { setting[selection] = 0; }
                                    if (!unlocked[1])
                                    {
                                        if (setting[selection] == 2) { setting[selection] = 1; }
                                    }
                                    if (!unlocked[0])
                                    {
                                        if (setting[selection] == 1) { setting[selection] = 0; }
                                    }
                                }
                                // Entry 1 follows the same reverse rule, with unlocked[3] gating
                                // value 2 and unlocked[2] gating value 1.
                                if (selection == 1)
                                {
                                    if (setting[selection] == 0) { setting[selection] = 2; }
                                    else if (setting[selection] == 2) { setting[selection] = 1; }
                                    else { setting[selection] = 0; }
                                    if (!unlocked[3])
                                    {
                                        if (setting[selection] == 2) { setting[selection] = 1; }
                                    }
                                    if (!unlocked[2])
                                    {
                                        if (setting[selection] == 1) { setting[selection] = 0; }
                                    }
                                }
                                if (selection == 2 && unlocked[4])
                                {
                                    if (setting[selection] == 0) { setting[selection] = 1; }
                                    else { setting[selection] = 0; }
                                }
                                if (selection == 3 && unlocked[5])
                                {
                                    if (setting[selection] == 0) { setting[selection] = 1; }
                                    else { setting[selection] = 0; }
                                }
                                if (selection == 4 && unlocked[6])
                                {
                                    if (setting[selection] == 0) { setting[selection] = 1; }
                                    else { setting[selection] = 0; }
                                }
                            }
                        }
                    }
                    #endregion
                }

                #region Ball spin
                // With setting 2 on, shoulder releases on any pad add or remove 5 units of angular
                // velocity on the ball during a match. The bound is tested before the change, so
                // spin can end up to 5 past it: at 48, a right shoulder release gives 53, and
                // further releases are ignored.
                if (setting[2] == 1)
                {
                    if (lastState1.Buttons.RightShoulder == ButtonState.Pressed && currentState1.Buttons.RightShoulder == ButtonState.Released
                                                        || lastState2.Buttons.RightShoulder == ButtonState.Pressed && currentState2.Buttons.RightShoulder == ButtonState.Released
                                                        || lastState3.Buttons.RightShoulder == ButtonState.Pressed && currentState3.Buttons.RightShoulder == ButtonState.Released
                                                        || lastState4.Buttons.RightShoulder == ButtonState.Pressed && currentState4.Buttons.RightShoulder == ButtonState.Released)
                    {
                        if (gamestate == 3)
                        {
                            if (PingpongballBody.AngularVelocity < 50)
                            {
                                PingpongballBody.AngularVelocity = PingpongballBody.AngularVelocity + 5;
                            }
                        }

                    }
                    if (lastState1.Buttons.LeftShoulder == ButtonState.Pressed && currentState1.Buttons.LeftShoulder == ButtonState.Released
                                                        || lastState2.Buttons.LeftShoulder == ButtonState.Pressed && currentState2.Buttons.LeftShoulder == ButtonState.Released
                                                        || lastState3.Buttons.LeftShoulder == ButtonState.Pressed && currentState3.Buttons.LeftShoulder == ButtonState.Released
                                                        || lastState4.Buttons.LeftShoulder == ButtonState.Pressed && currentState4.Buttons.LeftShoulder == ButtonState.Released)
                    {
                        if (gamestate == 3)
                        {
                            if (PingpongballBody.AngularVelocity > -50)
                            {
                                PingpongballBody.AngularVelocity = PingpongballBody.AngularVelocity - 5;
                            }
                        }
                    }

                }
                #endregion

                // Puzzle selection only adds time to timeframe here. In a match, the block below
                // runs collision checks, scoring and aiming.
                if (gamestate == 4)
                {
                    timeframe = (timeframe + gameTime.ElapsedGameTime.Milliseconds);
                }
                #region Player Turns
                else if (gamestate == 3)
                {
                    //collision tests caps and cup
                    CheckCapCollisions();
                    // Dots happen element
                    DotTimer += gameTime.ElapsedGameTime.Milliseconds;
                    // Whenever DotTimer passes 100 ms, setDot runs if startdots is on, and the
                    // counter resets either way. This and CheckCapCollisions run even while paused
                    // or while results are shown.
                    if (DotTimer > 100)
                    {
                        if (startdots == true)
                        {
                            setDot();
                        }
                        DotTimer = 0;
                    }

                    // Everything in this block is skipped while paused or while results are shown,
                    // so ball checks, turn changes and aiming all wait.
                    if (paused == false && results == false)
                    {

                        #region Checks ball isnt out of table
                        // Positions use screen-style axes: Y grows downward, with the table near Y
                        // 580, and X runs along the table. Leaving the area below Y 700, or
                        // outside X -500 to 4000, ends the turn. If either side is fully computer
                        // and the ball has not yet bounced, toofar is set so the AI lowers its
                        // power on its next shot.
                        if ((int)PingpongballGeom.Position.Y > 700 || (int)PingpongballGeom.Position.X > 4000 || (int)PingpongballGeom.Position.X < -500)
                        {
                            //Check if the ball went out of the map
                            if ((computer1 && computer3) || (computer2 && computer4))
                            {
                                // if the ball went out of range when player was turn "computer" then flag it as too far
                                if (firstbounce == false)
                                {
                                    toofar = true;
                                }
                            }

                            soundBank.PlayCue("crowdwrong");

                            nextplayer();

                        }
                        #endregion

                        #region Cup Collision
                        // While isincup holds, congrats counts calls. After 90 of them, about 1.5
                        // seconds, the flag clears and the turn passes.
                        if (isincup == true)
                        {
                            congrats++;
                            if (congrats >= 90)
                            {
                                congrats = 0;
                                isincup = false;
                                nextplayer();
                            }
                        }

                        #endregion




                        #region check pingpong height above table - if lower than table and part way along level string, then next player turn 
                        // Below Y 580 counts as at or under table height. The first such call
                        // between X 150 and 3150 sets firstbounce. timeit then counts calls spent
                        // low and passes the turn when it reaches exactly 100; this method only
                        // zeroes it at that point, so low calls add up across the turn even if the
                        // ball rises in between.
                        if ((int)PingpongballGeom.Position.Y > 580)
                        {
                            if (((int)PingpongballGeom.Position.X > 150 && (int)PingpongballGeom.Position.X < 3150) && firstbounce == false)
                            {
                                firstbounce = true;
                            }
                            //  will give the player a few seconds to aim at the cup before turn goes to next player
                            timeit++;
                            if (timeit == 100)
                            {
                                timeit = 0;
                                nextplayer();
                            }
                        }


                        #endregion



                        #region Level 1 Check
                        if (level == 1)
                        {
                            checkcollisions();
                            // In the cup match, turns 3 and 4 score on cups 11 to 15 near the
                            // start of the table, and turns 1 and 2 score on cups 21 to 25 at the
                            // far end. incup receives 1 to 5 for cups 11 to 15 and 6 to 10 for
                            // cups 21 to 25, and a cup counts only while its ontable flag is true.
                            if (playerturn == 3 || playerturn == 4)
                            {
                                #region Cup in cup %
                                if ((int)PingpongballGeom.Position.Y > 580)
                                {
                                    // Each cup window is 70 units wide and the windows start 125
                                    // apart. After the int cast, cup 11 covers X 216 to 284, cup
                                    // 12 covers 341 to 409, and so on up to cup 15 at 716 to 784.
                                    if ((int)PingpongballGeom.Position.X > 215 && (int)PingpongballGeom.Position.X < 285 && cup11ontable == true)
                                    {
                                        incup(1);
                                    }
                                    if ((int)PingpongballGeom.Position.X > 340 && (int)PingpongballGeom.Position.X < 410 && cup12ontable == true)
                                    {
                                        incup(2);
                                    }
                                    if ((int)PingpongballGeom.Position.X > 465 && (int)PingpongballGeom.Position.X < 535 && cup13ontable == true)
                                    {
                                        incup(3);
                                    }
                                    if ((int)PingpongballGeom.Position.X > 590 && (int)PingpongballGeom.Position.X < 660 && cup14ontable == true)
                                    {
                                        incup(4);
                                    }
                                    if ((int)PingpongballGeom.Position.X > 715 && (int)PingpongballGeom.Position.X < 785 && cup15ontable == true)
                                    {
                                        incup(5);
                                    }
                                }
                                #endregion
                            }
                            else if (playerturn == 1 || playerturn == 2)
                            {
                                #region Check cups 21 - 25
                                if ((int)PingpongballGeom.Position.Y > 580)
                                {
                                    // The far row uses the same 70-unit windows 125 apart, from
                                    // cup 21 at X 2516 to 2584 up to cup 25 at 3016 to 3084.
                                    if ((int)PingpongballGeom.Position.X > 2515 && (int)PingpongballGeom.Position.X < 2585 && cup21ontable == true)
                                    {
                                        incup(6);
                                    }
                                    if ((int)PingpongballGeom.Position.X > 2640 && (int)PingpongballGeom.Position.X < 2710 && cup22ontable == true)
                                    {
                                        incup(7);
                                    }
                                    if ((int)PingpongballGeom.Position.X > 2765 && (int)PingpongballGeom.Position.X < 2835 && cup23ontable == true)
                                    {
                                        incup(8);
                                    }
                                    if ((int)PingpongballGeom.Position.X > 2890 && (int)PingpongballGeom.Position.X < 2960 && cup24ontable == true)
                                    {
                                        incup(9);
                                    }
                                    if ((int)PingpongballGeom.Position.X > 3015 && (int)PingpongballGeom.Position.X < 3085 && cup25ontable == true)
                                    {
                                        incup(10);
                                    }

                                }
                                #endregion
                            }

                            // Both win tests run on each call. Emptying cups 11 to 15 gives
                            // playerwin 1 and emptying cups 21 to 25 gives playerwin 2; if both
                            // rows were empty at once, the second test runs last and playerwin
                            // ends as 2. selection goes to 0 so the results list starts on replay.
                            if (cup11ontable == false && cup12ontable == false && cup13ontable == false && cup14ontable == false && cup15ontable == false)
                            {

                                playerwin = 1;
                                selection = 0;
                                results = true;
                                soundBank.PlayCue("crowdright");
                            }
                            if (cup21ontable == false && cup22ontable == false && cup23ontable == false && cup24ontable == false && cup25ontable == false)
                            {

                                playerwin = 2;
                                selection = 0;
                                results = true;
                                soundBank.PlayCue("crowdright");
                            }
                        }
                        #endregion

                        #region Level 2 Check
                        else if (level >= 2)
                        {
                            // Puzzle levels have one target, the strip X 2891 to 2959 below Y 580.
                            // Reaching it shows results, copies tries into tries1, keeps the
                            // larger of tries1 and gameData.L1 in L1, and keeps the larger
                            // countCaps() value for this level in numOfCapsPerLevel[level - 2],
                            // then saves at once. Example: level 5 writes numOfCapsPerLevel[3].
                            checkcollisions();
                            //in target region and table
                            if ((int)PingpongballGeom.Position.Y > 580 && ((int)PingpongballGeom.Position.X > 2890 && (int)PingpongballGeom.Position.X < 2960))
                            {
                                results = true;
                                selection = 0;
                                tries1 = tries;
                                soundBank.PlayCue("crowdright");
                                if (tries1 > gameData.L1)
                                {
                                    gameData.L1 = tries1;
                                }
                                if (countCaps() > numOfCapsPerLevel[level - 2])
                                {
                                    numOfCapsPerLevel[level - 2] = countCaps();
                                }
                                saveme();
                            }
                        }
                        #endregion

                        #region fan effects
                        // Fan zones are X ranges passed to faneffect on each call for the level in
                        // play: one zone on levels 4, 8, 10, 11, 12 and 14, three zones on level
                        // 7, and wide zones on level 13 (500 to 2500) and level 15 (600 to 2200).
                        // Other levels have no fans.
                        if (level == 4)
                        {
                            faneffect(2050, 2250, true);
                        }
                        else if (level == 7)
                        {
                            faneffect(500, 600, true);
                            faneffect(1500, 1700, true);
                            faneffect(2500, 2700, true);
                        }
                        else if (level == 8)
                        {
                            faneffect(2300, 2500, true);
                        }
                        else if (level == 10)
                        {
                            faneffect(1800, 2000, true);
                        }
                        else if (level == 11)
                        {
                            faneffect(1800, 2000, true);
                        }
                        else if (level == 12)
                        {
                            faneffect(1400, 1600, true);
                        }
                        else if (level == 13)
                        {
                            faneffect(500, 2500, true);
                        }
                        else if (level == 14)
                        {
                            faneffect(2000, 2200, true);
                        }
                        else if (level == 15)
                        {
                            faneffect(600, 2200, true);
                        }
                        #endregion

                        // After the first table bounce, tooshort is set whenever either side is
                        // fully computer, so the AI adds power on its next shot. toofar, in
                        // contrast, is only set when the ball leaves the area before any bounce.
                        if (firstbounce)
                        {
                            if ((computer1 && computer3) || (computer2 && computer4))
                            {
                                // if the ball went to the bottom of the table when player was the "computer" 
                                tooshort = true;
                            }

                            #region height block

                            // The fall check needs the ball to rise above Y 575 after bouncing,
                            // which arms startcheckingforfall; dropping back below Y 580 inside
                            // the table span while not in a cup then passes the turn. A ball
                            // between Y 575 and 580 neither arms nor triggers the check.
                            newheight = (int)PingpongballGeom.Position.Y;
                            if (newheight < 575)
                            {
                                startcheckingforfall = true;
                            }
                            if (startcheckingforfall == true)
                            {
                                if ((int)PingpongballGeom.Position.Y > 580 && ((int)PingpongballGeom.Position.X > 150 && (int)PingpongballGeom.Position.X < 3150) && isincup == false)
                                {
                                    nextplayer();
                                }
                            }
                            #endregion
                        }

                        #region camera
                        // The camera takes the ball's X, cast to int, on every active match call.
                        cameraposition = (int)PingpongballBody.Position.X;  //Keeps the camera focussed on the ball

                        #endregion

                        #region Colour bar
                        // training is true while aiming. Firing sets it false, and only then does
                        // the physics step at the end of this method run.
                        if (training == true) //Checks if the game is still on calibration
                        {

                            #region Working out how to clock power
                            // While aiming, the power meter sweeps by itself unless setting 4
                            // gives manual power, and a computer turn always sweeps. Each step
                            // moves power by one once timer passes 15 ms. Direction is
                            // tested before the step, so power runs from 0 to 100: at 100 it turns
                            // down, at 0 it turns up.
                            if (setting[4] == 0 || computergo)
                            {
                                timer = (timer + gameTime.ElapsedGameTime.Milliseconds);
                                // With 16 ms updates, every call passes the 15 ms threshold, so
                                // the meter moves one unit per call and a full sweep from 0 to 100
                                // takes 100 calls, about 1.6 s.
                                if (timer > 15)
                                {
                                    timer = 0;
                                    if (power < 1)
                                    {
                                        goup = true;
                                    }
                                    else if (power > 99)
                                    {
                                        goup = false;
                                    }
                                    if (goup == true)
                                    {
                                        power++;
                                    }
                                    else
                                    {
                                        power--;
                                    }
                                }
                            }
                            #endregion
                            // Every fifth call while aiming, the aim of whoever owns the turn
                            // drifts by a random amount scaled by that owner's drink level 1 to 4;
                            // level 0 or any other value adds nothing. Each range bound is divided
                            // by 200, so drink level 4 with bound 8 moves at most 8/200 = 0.04
                            // radians per drift.
                            countme ++;
                            if (countme == 5)
                            {
                                // random aim wobble for each drink level
                                float drink1 = getnewrandom(-2, 2);
                                float drink2 = getnewrandom(-4, 4);
                                float drink3 = getnewrandom(-6, 6);
                                float drink4 = getnewrandom(-8, 8);

                                drink1 = drink1 / 200;
                                drink2 = drink2 / 200;
                                drink3 = drink3 / 200;
                                drink4 = drink4 / 200;
                                                                            
                                // The drink owner follows the same seat rules as pad choice. Seat
                                // 1 owns turn 1, and also turn 2 when seat 3 is a computer; seat 3
                                // owns turn 2, and turn 1 when seat 1 is a computer; seats 2 and 4
                                // split turns 3 and 4 the same way. When no human owns the turn,
                                // computerrotation drifts by computerdrink instead, and the AI
                                // copies that angle to the cue.
                                if ((playerturn == 1 && !computer1) || (playerturn == 2 && !computer1 && computer3))
                                {
                                    if (player1drink == 1)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink1;
                                    }
                                    else if (player1drink == 2)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink2;
                                    }
                                    else if (player1drink == 3)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink3;
                                    }
                                    else if (player1drink == 4)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink4;
                                    }
                                    
                                }
                                else if ((playerturn == 2 && !computer3) || (playerturn == 1 && !computer3 && computer1))
                                {
                                    if (player2drink == 1)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink1;
                                    }
                                    else if (player2drink == 2)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink2;
                                    }
                                    else if (player2drink == 3)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink3;
                                    }
                                    else if (player2drink == 4)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink4;
                                    }
                                }
                                else if ((playerturn == 3 && !computer2) || (playerturn == 4 && !computer2 && computer4))
                                {
                                    if (player3drink == 1)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink1;
                                    }
                                    else if (player3drink == 2)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink2;
                                    }
                                    else if (player3drink == 3)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink3;
                                    }
                                    else if (player3drink == 4)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink4;
                                    }
                                }
                                else if ((playerturn == 4 && !computer4) || (playerturn == 3 && !computer4 && computer2))
                                {
                                    if (player4drink == 1)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink1;
                                    }
                                    else if (player4drink == 2)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink2;
                                    }
                                    else if (player4drink == 3)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink3;
                                    }
                                    else if (player4drink == 4)
                                    {
                                        cuestickBody.Rotation = cuestickBody.Rotation + drink4;
                                    }
                                }
                                else
                                {
                                    if (computerdrink == 1)
                                    {
                                        computerrotation = computerrotation + drink1;
                                    }
                                    else if (computerdrink == 2)
                                    {
                                        computerrotation = computerrotation + drink2;
                                    }
                                    else if (computerdrink == 3)
                                    {
                                        computerrotation = computerrotation + drink3;
                                    }
                                    else if (computerdrink == 4)
                                    {
                                        computerrotation = computerrotation + drink4;
                                    }
                                }
                                countme = 0;
                            }
                        }
                        #endregion


                        #region calcs when kaboom when starting level
                        // While aiming, stick up or down on the active pad raises or lowers the
                        // ball by 5 units per call. The limits are tested before the move, so Y
                        // can end just past them: from 52 an upward step gives 47, and from 498 a
                        // downward step gives 503.
                        if (training == true)  //Checks if the game is still on calibration
                        {
                            timeframe2 = (timeframe2 + gameTime.ElapsedGameTime.Milliseconds);

                                if (GamePad.GetState(playerplayer).ThumbSticks.Left.Y > 0 && training == true && PingpongballBody.Position.Y > 50)
                                {
                                    PingpongballBody.Position = new Vector2(PingpongballBody.Position.X, PingpongballBody.Position.Y - 5);

                                }
                                if (GamePad.GetState(playerplayer).ThumbSticks.Left.Y < 0 && training && PingpongballBody.Position.Y < 500)
                                {
                                    PingpongballBody.Position = new Vector2(PingpongballBody.Position.X, PingpongballBody.Position.Y + 5);

                                }
                            
                        }
                        #endregion
                    }
                }
                #endregion






                #region Choose backgrounds for various game states
                // Picks the backdrop for the current screen. The cup match uses the
                // backgroundselect choice, and the how-to-play screen follows its page number.
                // Screens 6 and 7 set nothing here, so they keep the previous backdrop.
                if (gamestate == 0)
                {
                    currentbackground = background1;
                }
                else if (gamestate == 1)
                {
                    currentbackground = background2;
                }
                else if (gamestate == 2)
                {
                    currentbackground = background3;
                }
                else if (gamestate == 3)
                {
                    if (level == 1)
                    {
                        if (backgroundselect == "Living Room")
                        {
                            currentbackground = level1;
                        }
                        else if (backgroundselect == "Dojo")
                        {
                            currentbackground = level2;
                        }
                        else if (backgroundselect == "City")
                        {
                            currentbackground = level3;
                        }
                        else if (backgroundselect == "Sunset")
                        {
                            currentbackground = level4;
                        }
                    }
                    else
                    {
                        // Puzzle levels use level1 for levels 2 to 6, level2 for 7 to 11 and
                        // level4 from 12 on. Example: level 12 passes the first test and shows
                        // level4.
                        currentbackground = level1;
                        if (level > 11) { currentbackground = level4; }
                        else if (level > 6) { currentbackground = level2; }
                        else { currentbackground = level1; }
                    }
                }
                else if (gamestate == 4)
                {
                    currentbackground = background2;

                }
                else if (gamestate == 5)
                {
                    if (howtoplay == 0) { currentbackground = howtoplay1; }
                    else if (howtoplay == 1) { currentbackground = howtoplay2; }
                    else if (howtoplay == 2) { currentbackground = howtoplay3; }
                    else if (howtoplay == 3) { currentbackground = howtoplay4; }
                }

                #endregion

                if (paused == false && results == false && gamestate == 3)
                {
                    #region Chose player / control to a gamepad
                    // Chooses which pad aims and fires for the current turn. In the cup match,
                    // pads 1 and 3 share turns 1 and 2 and pads 2 and 4 share turns 3 and 4: a
                    // human seat takes its own turn, and its partner's turn too when the partner
                    // is a computer. Puzzle levels always use the pad that picked the level, and
                    // currentState reads the chosen pad from the next call on.
                    if (level == 1)
                    {
                        if ((playerturn == 1 && !computer1) || (playerturn == 2 && computer3))
                        {
                            playerplayer = PlayerIndex.One;
                        }
                        else if ((playerturn == 3 && !computer2) || (playerturn == 4 && computer4))
                        {
                            playerplayer = PlayerIndex.Two;
                        }
                        else if ((playerturn == 2 && !computer3) || (playerturn == 1 && computer1))
                        {
                            playerplayer = PlayerIndex.Three;
                        }
                        else if ((playerturn == 4 && !computer4) || (playerturn == 3 && computer2))
                        {
                            playerplayer = PlayerIndex.Four;
                        }
                    }
                    else
                    {
                        playerplayer = startedplayer;
                    }
                    #endregion

                    #region Trigger = cuestick rotation
                    // The triggers on the active pad turn the cue: a full pull of 1.0 turns it
                    // 1/20 = 0.05 radians per call, and the right trigger wins when both are past
                    // 0.01. On computer turns the AI block below sets the rotation again within
                    // the same call.
                    if (currentState.Triggers.Right > 0.01)
                    {
                        cuestickBody.Rotation += (currentState.Triggers.Right / 20);
                    }
                    else if (currentState.Triggers.Left > 0.01)
                    {
                        cuestickBody.Rotation -= (currentState.Triggers.Left / 20);
                    }
                    #endregion


                    // X and Y come from getcord for the current cue rotation and are recomputed on
                    // each call. A shot multiplies them in place, so they hold the shot's force
                    // only until the next call.
                    X = getcord(1, cuestickBody.Rotation); //Co-ordinates convert
                    Y = getcord(2, cuestickBody.Rotation); //Co-ordinates convert

                    #region Players 1 & 2 - computer AI for level 1
                    if (level == 1)
                    {
                        //Players 1 & 2
                        if (playerturn == 1 || playerturn == 2)
                        {
                            //Computer
                            if (computer1 && computer3 && computergo == true)
                            {
                                #region AI
                                // The AI corrects its target power after a miss: toofar lowers it
                                // and tooshort raises it by getnewrandom(5, 10) for this side, and
                                // each flag is cleared once used. It then holds the cue at
                                // computerrotation, waits 200 calls (over 3 s at 60 per second),
                                // and fires on the first call after that where the sweeping meter
                                // equals its target.
                                if (toofar == true)
                                {
                                    computerpower = computerpower - getnewrandom(5, 10);
                                    toofar = false;
                                }
                                if (tooshort == true)
                                {
                                    computerpower = computerpower + getnewrandom(5, 10);
                                    tooshort = false;
                                }
                                // The power stays on the meter's 0 to 100, or it is never met.
                                computerpower = (int)MathHelper.Clamp(computerpower, 0, 100);
                                cuestickBody.Rotation = (float)computerrotation;
                                computerwait++;
                                if (computerwait >= 200)
                                {
                                    if (computerpower == power)
                                    {

                                        computerwait = 0;
                                        training = false;
                                        PingpongballBody.IsStatic = false;
                                        if (!training)
                                        {
                                            // Computer shots scale the direction by 700 times
                                            // power, less than the 1000 used for human shots.
                                            // Example: power 80 gives 56000 times each component.
                                            // The starting height, angle and power are stored per
                                            // turn number 1 to 4 before the force is applied.
                                            X = X * 700 * power;
                                            Y = Y * 700 * power;
                                            if (playerturn == 1)
                                            {
                                                lastYposition1 = PingpongballBody.Position.Y;
                                                lastrotation1 = cuestickBody.Rotation;
                                                powerlast1 = power;
                                            }
                                            else if (playerturn == 2)
                                            {
                                                lastYposition2 = PingpongballBody.Position.Y;
                                                lastrotation2 = cuestickBody.Rotation;
                                                powerlast2 = power;
                                            }
                                            else if (playerturn == 3)
                                            {
                                                lastYposition3 = PingpongballBody.Position.Y;
                                                lastrotation3 = cuestickBody.Rotation;
                                                powerlast3 = power;
                                            }
                                            else if (playerturn == 4)
                                            {
                                                lastYposition4 = PingpongballBody.Position.Y;
                                                lastrotation4 = cuestickBody.Rotation;
                                                powerlast4 = power;
                                            }
                                        }
                                        newX = X;
                                        newY = Y;
                                        PingpongballBody.ApplyForce(new Vector2(X, Y)); //Apply forece
                                        computergo = false;


                                    }
                                }
                                #endregion
                            }
                        }
                        // Players 3 & 4
                        if (playerturn == 3 || playerturn == 4)
                        {
                            //Computer

                            if (computer2 && computer4 && computergo == true)
                            {

                                #region AI
                                // The side on turns 3 and 4 uses the same AI, with correction
                                // bounds of 0 and 10 instead of 5 and 10.
                                if (toofar == true)
                                {
                                    computerpower = computerpower - getnewrandom(0, 10);
                                    toofar = false;
                                }
                                if (tooshort == true)
                                {
                                    computerpower = computerpower + getnewrandom(0, 10);
                                    tooshort = false;
                                }
                                computerpower = (int)MathHelper.Clamp(computerpower, 0, 100);
                                cuestickBody.Rotation = (float)computerrotation;
                                computerwait++;
                                if (computerwait >= 200)
                                {
                                    if (computerpower == power)
                                    {

                                        computerwait = 0;
                                        training = false;
                                        PingpongballBody.IsStatic = false;
                                        if (!training)
                                        {
                                            X = X * 700 * power;
                                            Y = Y * 700 * power;
                                            if (playerturn == 1)
                                            {
                                                lastYposition1 = PingpongballBody.Position.Y;
                                                lastrotation1 = cuestickBody.Rotation;
                                                powerlast1 = power;
                                            }
                                            else if (playerturn == 2)
                                            {
                                                lastYposition2 = PingpongballBody.Position.Y;
                                                lastrotation2 = cuestickBody.Rotation;
                                                powerlast2 = power;
                                            }
                                            else if (playerturn == 3)
                                            {
                                                lastYposition3 = PingpongballBody.Position.Y;
                                                lastrotation3 = cuestickBody.Rotation;
                                                powerlast3 = power;
                                            }
                                            else if (playerturn == 4)
                                            {
                                                lastYposition4 = PingpongballBody.Position.Y;
                                                lastrotation4 = cuestickBody.Rotation;
                                                powerlast4 = power;
                                            }
                                        }
                                        newX = X;
                                        newY = Y;
                                        PingpongballBody.ApplyForce(new Vector2(X, Y)); //Apply forece
                                        computergo = false;


                                    }
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion


                    #region AButton - Fire pingpong ball
                    // A human shot fires on an A press of the active pad (pressed now, released
                    // before), or while Space is held, and canShoot then goes false so the turn
                    // gets one shot. The menu A handling uses the release edge and, in a match,
                    // reacts only on the pause or results screens. Puzzle levels count each shot
                    // in tries. Example: X at 0.5 and power 60 give an x force of 0.5 × 1000 × 60
                    // = 30000.
                    if (canShoot == true)
                    {
                        if (currentState.Buttons.A == ButtonState.Pressed && lastState.Buttons.A == ButtonState.Released || currentKeyboardState.IsKeyDown(Keys.Space))
                        {
                            training = false;
                            if (level > 1)
                            {
                                tries++;
                            }
                            PingpongballBody.IsStatic = false;

                            if (!training)
                            {
                                X = X * 1000 * power;
                                Y = Y * 1000 * power;
                                if (playerturn == 1)
                                {
                                    lastYposition1 = PingpongballBody.Position.Y;
                                    lastrotation1 = cuestickBody.Rotation;
                                    powerlast1 = power;
                                }
                                else if (playerturn == 2)
                                {
                                    lastYposition2 = PingpongballBody.Position.Y;
                                    lastrotation2 = cuestickBody.Rotation;
                                    powerlast2 = power;
                                }
                                else if (playerturn == 3)
                                {
                                    lastYposition3 = PingpongballBody.Position.Y;
                                    lastrotation3 = cuestickBody.Rotation;
                                    powerlast3 = power;
                                }
                                else if (playerturn == 4)
                                {
                                    lastYposition4 = PingpongballBody.Position.Y;
                                    lastrotation4 = cuestickBody.Rotation;
                                    powerlast4 = power;
                                }
                            }
                            newX = X;
                            newY = Y;
                            resetDots();
                            PingpongballBody.ApplyForce(new Vector2(X, Y)); //Apply force
                            canShoot = false;

                        }
                    }
                    #endregion

                    #region cuestick position.
                    // cuestickX and cuestickY are refreshed from getcuestick on every active match
                    // call, after any shot has been handled.
                    cuestickX = getcuestick(1, 1); //Co-ordinates convert
                    cuestickY = getcuestick(1, 2); //Co-ordinates convert
                    #endregion
                }

                // In setup, a Start press on a pad makes that seat human and clears the error;
                // holding Space also joins seat 2. A B release on a human seat, handled above,
                // turns it back into a computer.
                if (gamestate == 2)
                {
                    if (currentState1.Buttons.Start == ButtonState.Pressed && lastState1.Buttons.Start == ButtonState.Released)
                    {
                        showerror = false;
                        if (computer1 == true)
                        {
                            computer1 = false;
                        }
                    }
                    if (currentState2.Buttons.Start == ButtonState.Pressed && lastState2.Buttons.Start == ButtonState.Released
                    || currentKeyboardState.IsKeyDown(Keys.Space))
                    {
                        showerror = false;
                        if (computer2 == true)
                        {
                            computer2 = false;
                        }
                    }
                    if (currentState3.Buttons.Start == ButtonState.Pressed && lastState3.Buttons.Start == ButtonState.Released)
                    {
                        showerror = false;
                        if (computer3 == true)
                        {
                            computer3 = false;
                        }
                    }
                    if (currentState4.Buttons.Start == ButtonState.Pressed && lastState4.Buttons.Start == ButtonState.Released)
                    {
                        showerror = false;
                        if (computer4 == true)
                        {
                            computer4 = false;
                        }
                    }
                }

                #region Physics step
                // The physics world advances by the elapsed milliseconds turned into seconds, so
                // 16 ms becomes 0.016. It steps only after a shot has been fired and while no
                // pause or results screen is up, so the simulator does not move the ball while
                // aiming.
                if (paused == false && results == false && gamestate == 3 && training == false)
                {

                    simulator.Update((gameTime.ElapsedGameTime.Milliseconds * 0.001F));
                }
                #endregion

                // base.Update is only reached when gamestate is not -1.
                base.Update(gameTime);
            }

        }
    }
}

/*
 * Runs the game's front end as one state machine. NextState takes input events and moves the
 * current State between loading, the intro screen, the menus, training, fighting, pause and error
 * screens, and DrawMenu draws whatever screen the current state calls for. The menu cursor, the
 * chosen stage, the training level, the error text and the state to return to live in fields that
 * both methods read and write, so each screen relies on what the transition into it set. DrawTime
 * times the round and records the elapsed seconds and the object count that the after-training
 * screen later grades. Purchase checks go through the signed-in gamer of the last player who
 * pressed A.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace Rebound
{
    /// <summary>
    /// Owns the fonts, the logo, and the sound and input helpers passed to the constructor. Every
    /// screen layout uses fixed positions centred on x = 640.
    /// </summary>
    class StateManager
    {
        /// <summary>
        /// Current screen. Only NextState changes it, by assigning the computed newState at its
        /// very end.
        /// </summary>
        private State  state;
        /// <summary>
        /// In trial mode all four labels are shown at indices 0..3. Otherwise the purchase entry is
        /// skipped and EXIT sits at index 2, so what an index means depends on Guide.IsTrialMode.
        /// </summary>
        public string[] MainMenuStr = {"TRAINING", "FIGHT!", "BUY FULL GAME", "EXIT"};
        public string[] QuestionStr = { "YES", "NO"};
        /// <summary>
        /// Indices match stage numbers: the cursor index is copied into stage when LOAD_STAGE is
        /// entered.
        /// </summary>
        public string[] StageStr = {"STONE BRIDGE", "BROKEN TOWER", "RED BALLONS", "UNSTABLE GIRDER"};
        public string[] PauseMenuStr = {"CONTINUE", "RETURN TO MAIN MENU"};
        /// <summary>
        /// The chosen index becomes training, which selects the row of trainingMessageStr and
        /// N_TRAINING_MESSAGES.
        /// </summary>
        public string[] TrainingMenuStr = {"BASIC", "INTERMEDIATE", "ADVANCED", "FINAL"};
        /// <summary>
        /// Entry 0 is drawn only while training is below 3, since there is no level after FINAL.
        /// </summary>
        public string[] AfterTrainingMenuStr = { "CONTINUE TRAINING", "TRY AGAIN", "RETURN TO MAIN MENU" };
        public string[] AfterFightMenuStr = {"REVENGE!", "RETURN TO MAIN MENU"};
        /// <summary>
        /// Text shown on the ERROR screen. It is set together with storedState just before ERROR is
        /// entered.
        /// </summary>
        public string errorStr;
        /// <summary>
        /// Screen to return to from ERROR or PAUSE_MENU. After an error it is MAIN_MENU or
        /// STAGE_MENU; when paused it is FIGHTING or TRAINING.
        /// </summary>
        private State storedState;
        /// <summary>
        /// Normal item font. menuFontSel is used for the highlighted item, menuFontBig for titles
        /// and menuFontSmall for the intro credits.
        /// </summary>
        private SpriteFont menuFont;
        private SpriteFont menuFontSel;
        private SpriteFont menuFontBig;
        private SpriteFont menuFontSmall;
        /// <summary>
        /// Cursor of whichever menu is showing. Each menu's MENU_UP/MENU_DOWN handling clamps it to
        /// that menu's item count, and most transitions reset it to 0 so the next menu opens on its
        /// first item.
        /// </summary>
        private int selectedItem;
        public int stage;   //-1: no stage, 0: stage 1, 1: stage 2, 2: stage 3, 3: stage 4,
        /// <summary>
        /// Training level 0..3 (BASIC to FINAL), copied from the training menu cursor.
        /// </summary>
        public int training;    //training stage

        //Other
        private Texture2D logo;

        private SoundManager soundManager;
        /// <summary>
        /// Start of the intro timeline; the logo and credits appear according to the seconds
        /// elapsed since it.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// Start of the current round, set when FIGHTING or TRAINING is entered. DrawTime measures
        /// the clock from it.
        /// </summary>
        private DateTime fightTime;
        /// <summary>
        /// Cleared whenever a fight or training round starts; nothing in this class sets it back to
        /// true.
        /// </summary>
        public bool fightEnd;
        /// <summary>
        /// Elapsed round time in seconds, refreshed on each DrawTime call.
        /// </summary>
        public float fightSeconds;
        /// <summary>
        /// Intro progress: 0 means the timer is not started, 1 waiting for the logo, 2 logo shown,
        /// 3 first credit shown, 4 everything shown. Each step plays one slap sound, and stepping
        /// the value keeps that sound from replaying on every frame.
        /// </summary>
        private int logoHit;
        private Input input;

        /// <summary>
        /// Shown as "&lt;winner&gt; WINS!" after a fight. An empty string gives "EVERYBODY LOSES!"
        /// instead.
        /// </summary>
        public string winner = "";

		/// <summary>
		/// Number of message pages per training level. Page i of level t is column i + 1 of
		/// trainingMessageStr, because column 0 holds the title.
		/// </summary>
		private int[]	N_TRAINING_MESSAGES = {3, 2, 2, 1};
		/// <summary>
		/// Rows are training levels; columns are the title followed by up to three pages. Unused
		/// cells are empty strings and are never reached, because N_TRAINING_MESSAGES stops paging
		/// earlier.
		/// </summary>
		public string[,] trainingMessageStr = {

			 { "BASIC TRAINING", "Welcome young warrior!\nMove yourself with the left stick (or D-pad).", 
              "Jump pressing the A-button\nand fight with X, Y and B.", 
              "Your objective is to throw out the platform\nas many balls as possible in 3 minutes.\nAre you ready?" },

			 { "INTERMEDIATE TRAINING", "Use X to punch and Y to kick.\nB is used to lower the leg after a kick.", 
              "Now your objective is to throw out balls, tyres and boxes.\n3 minutes. Are you ready?", "" },
             
			 { "ADVANCED TRAINING", "Other warriors are harder to push than inanimate\nobjects. Balance is the key to success.", 
              "Now your objective is to throw out the AGENT.\n3 minutes. Are you ready?", "" },

			 { "FINAL TRAINING", "Everything: balls, tyres, boxes and the agent.\n3 minutes. Are you ready?" , "", "" }

           }; 

		/// <summary>
		/// Current page within the training messages, reset to 0 when leaving LOAD_TRAINING_STAGE.
		/// </summary>
		private int			    trainingMessage;
        /// <summary>
        /// Last object count passed to DrawTime, used to grade the result on AFTER_TRAINING_MENU.
        /// </summary>
        private int             trainingObjects;

        /// <summary>
        /// Read-only view; callers move the machine only through NextState.
        /// </summary>
        public State State
        {
            get { return state; }
        }

        /// <summary>
        /// Starts in LOADING, for which DrawMenu draws nothing, until a START event moves to the
        /// intro screen.
        /// </summary>
        public StateManager(ContentManager content, SoundManager soundManager, Input input)
        {
            state = Rebound.State.LOADING;

            menuFont = content.Load<SpriteFont>("Fonts/rough1");
            menuFontSel = content.Load<SpriteFont>("Fonts/rough1bold");
            menuFontBig = content.Load<SpriteFont>("Fonts/rough2");
            menuFontSmall = content.Load<SpriteFont>("Fonts/rough3");
            logo = content.Load<Texture2D>("Images//avatarWarriors");

            this.soundManager = soundManager;
            this.input = input;
        }

        /// <summary>
        /// Draws only the screen for the current state. LOADING, FIGHTING, TRAINING and EXIT have
        /// no case here, so nothing is drawn for them.
        /// </summary>
        public void DrawMenu(SpriteBatch spriteBatch)
        {
            switch(state)
            {
                case State.PRESS_START:
                    // The first intro frame restarts the timer, so the timeline counts from when
                    // drawing begins.
                    if (logoHit == 0)
                    {
                        startTime = DateTime.Now;
                        logoHit = 1;
                    }
                    else
                    {
                        // The logo appears after 2 s, the first credit after 8 s and the second
                        // after 14 s. Each nested check runs only once the earlier one has passed.
                        if ((DateTime.Now - startTime).TotalSeconds > 2)
                        {
                            spriteBatch.Draw(logo, new Vector2(640 - logo.Width / 2, 200), Color.White);
                            // The slap plays only on the one frame where logoHit advances, not on
                            // every frame.
                            if (logoHit == 1)
                            {
                                soundManager.Slap(1);
                                logoHit = 2;
                            }
                            if ((DateTime.Now - startTime).TotalSeconds > 8)
                            {
                                // Credit lines are positioned from the width of "PRESS START" in
                                // the small font, not their own width, so they share a left edge
                                // rather than being centred.
                                float startX = 640 - menuFontSmall.MeasureString("PRESS START").X / 2;
                                float startY = 350;
                                spriteBatch.DrawString(menuFontSmall, "CREATED BY JOHN SAMPLE", new Vector2(startX, startY), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                                if (logoHit == 2)
                                {
                                    soundManager.Slap(1);
                                    logoHit = 3;
                                }
                                if ((DateTime.Now - startTime).TotalSeconds > 14)
                                {
                                    startX = 640 - menuFontSmall.MeasureString("PRESS START").X / 2;
                                    startY = 380;
                                    spriteBatch.DrawString(menuFontSmall, "FARSEER PHYSICS ENGINE", new Vector2(startX, startY), Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                                    if (logoHit == 3)
                                    {
                                        soundManager.Slap(1);
                                        logoHit = 4;
                                    }
                                }
                            }
                        }
                    }
                    // Drawn on every intro frame, whatever the timer says.
                    float startX1 = 640 - menuFontBig.MeasureString("PRESS START").X / 2;
                    float startY1 = 510;
                    spriteBatch.DrawString(menuFontBig, "PRESS START",
                        new Vector2(startX1, startY1),
                        Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                    break;

                case State.MAIN_MENU:
                    spriteBatch.Draw(logo, new Vector2(640 - logo.Width / 2, 200), Color.White);
                    DrawItem(spriteBatch, MainMenuStr[0], 0, 0);
                    DrawItem(spriteBatch, MainMenuStr[1], 1, 0);
                    // In trial mode the purchase entry sits at index 2 and EXIT at 3. In the full
                    // game EXIT is drawn at index 2, matching the cursor limits in NextState.
                    if (Guide.IsTrialMode)
                    {
                        DrawItem(spriteBatch, MainMenuStr[2], 2, 0);
                        DrawItem(spriteBatch, MainMenuStr[3], 3, 0);
                    }
                    else
                    {
                        DrawItem(spriteBatch, MainMenuStr[3], 2, 0);
                    }
                    break;

                case State.EXIT_MENU:
                    spriteBatch.Draw(logo, new Vector2(640 - logo.Width / 2, 200), Color.White);
                    // Offset 2 moves the items below the title, which DrawTitle places at y = 420:
                    // YES lands at 540 and NO at 600.
                    DrawItem(spriteBatch, QuestionStr[0], 0, 2);
                    DrawItem(spriteBatch, QuestionStr[1], 1, 2);
                    DrawTitle(spriteBatch, "DO YOU WANT TO EXIT?");
                    break;

                case State.STAGE_MENU:
                    spriteBatch.Draw(logo, new Vector2(640 - logo.Width / 2, 200), Color.White);
                    DrawItem(spriteBatch, StageStr[0], 0, 0);
                    DrawItem(spriteBatch, StageStr[1], 1, 0);
                    DrawItem(spriteBatch, StageStr[2], 2, 0);
                    DrawItem(spriteBatch, StageStr[3], 3, 0);
                    break;

                case State.TRAINING_MENU:
                    spriteBatch.Draw(logo, new Vector2(640 - logo.Width / 2, 200), Color.White);
                    DrawItem(spriteBatch, TrainingMenuStr[0], 0, 0);
                    DrawItem(spriteBatch, TrainingMenuStr[1], 1, 0);
                    DrawItem(spriteBatch, TrainingMenuStr[2], 2, 0);
                    DrawItem(spriteBatch, TrainingMenuStr[3], 3, 0);
                    break;

                // Both loading states look the same; NextState leaves them on the next event of
                // any kind.
                case State.LOAD_STAGE: 
                case State.LOAD_TRAINING_STAGE:
                    spriteBatch.Draw(logo, new Vector2(640 - logo.Width / 2, 200), Color.White);
                    DrawTitle(spriteBatch, "LOADING STAGE...");
                    break;

                case State.PAUSE_MENU:
                    spriteBatch.Draw(logo, new Vector2(640 - logo.Width / 2, 200), Color.White);
                    DrawItem(spriteBatch, PauseMenuStr[0], 0, 2);
                    DrawItem(spriteBatch, PauseMenuStr[1], 1, 2);
                    DrawTitle(spriteBatch, "PAUSE");
                    break;

                case State.ERROR:
                    spriteBatch.Draw(logo, new Vector2(640 - logo.Width / 2, 200), Color.White);
                    DrawTitle(spriteBatch, "ERROR");
                    // The error text sits at 420 + 60 * 2 = 540, below the ERROR title.
                    DrawText(spriteBatch, errorStr, 0, 2);
                    break;

                case State.TRAINING_MESSAGES:
                    // The title comes from column 0 of the level's row. The page text comes from
                    // column trainingMessage + 1 and is drawn at offset -1, so y = 360.
                    DrawTitleUpUp(spriteBatch, trainingMessageStr[training, 0]);
					DrawText(spriteBatch, trainingMessageStr[training, trainingMessage + 1], 0, -1);
					// selectedItem is 0 on every path into this state, so the prompt at index 0
					// draws in the bold selected font at y = 540.
					DrawItem(spriteBatch, "PRESS A", 0, 2);
					break;

                case State.AFTER_TRAINING_MENU:
                    // Grades the last count from DrawTime: below 15 is NOT BAD, 15 to 149 is
                    // GREAT, 150 or more is AMAZING. For example, 40 objects gives "GREAT: 40
                    // objects".
                    if (trainingObjects < 15)
                        DrawTitleUp(spriteBatch, "NOT BAD: " + trainingObjects.ToString() + " objects");
                    else if (trainingObjects < 150)
                        DrawTitleUp(spriteBatch, "GREAT: " + trainingObjects.ToString() + " objects");
                    else
                        DrawTitleUp(spriteBatch, "AMAZING: " + trainingObjects.ToString() + " objects");
                    // CONTINUE TRAINING is hidden after the FINAL level. The other items keep
                    // indices 1 and 2, so NextState's cursor handling can skip index 0.
                    if (training < 3)
                        DrawItem(spriteBatch, AfterTrainingMenuStr[0], 0, 0);
                    DrawItem(spriteBatch, AfterTrainingMenuStr[1], 1, 0);
                    DrawItem(spriteBatch, AfterTrainingMenuStr[2], 2, 0);
					break;

                case State.AFTER_FIGHTING_MENU:
                    if (winner != "")
                        DrawTitle(spriteBatch, winner + " WINS!");
                    else
                        DrawTitle(spriteBatch, "EVERYBODY LOSES!");
                    DrawItem(spriteBatch, AfterFightMenuStr[0], 0, 2);
                    DrawItem(spriteBatch, AfterFightMenuStr[1], 1, 2);
                    break;
            }
        }

        /// <summary>
        /// Besides drawing, records the elapsed seconds and the object count, so the results screen
        /// depends on this having run during the round. The clock is drawn only in TRAINING, but
        /// fightSeconds and trainingObjects are updated in any state.
        /// </summary>
        public void DrawTime(SpriteBatch spriteBatch, int objects)
        {
            TimeSpan time = DateTime.Now - fightTime;
            // Zero-pads minutes and seconds; for example, 65 s elapsed gives "01:05".
            // TimeSpan.Minutes is only the 0..59 component, so a round longer than an hour shows
            // its minutes starting again from 00.
            string timeStr = (time.Minutes < 10 ? "0" : "") + time.Minutes.ToString() +
                (time.Seconds < 10 ? ":0" : ":") + time.Seconds.ToString();
            float offset = menuFont.MeasureString(timeStr).X;
            fightSeconds = (float)time.TotalSeconds;
            trainingObjects = objects;
            if (state == State.TRAINING)
            {
                // The clock is centred 80 px left of x = 640, with a separator at 635 and the
                // count starting at 680.
                spriteBatch.DrawString(menuFont, timeStr, new Vector2(640 - offset / 2 - 80, 610),
                    Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                spriteBatch.DrawString(menuFont, "_", new Vector2(635, 610),
                    Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
                spriteBatch.DrawString(menuFont, objects.ToString() + " objects", new Vector2(680, 610),
                    Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
            }
        }

        /// <summary>
        /// Stacks menu entries 60 px apart from y = 420, shifted down by offset rows; for example,
        /// idx 1 with offset 2 lands at 420 + 60 * 3 = 600. The entry equal to selectedItem uses
        /// the bold font at full white, and the others use the normal font at alpha 150.
        /// </summary>
        public void DrawItem(SpriteBatch spriteBatch, string text, int idx, float offset)
        {
            if (idx == selectedItem)
            {
                float startX = 640 - menuFontSel.MeasureString(text).X / 2;
                float startY = 420 + 60 * (idx + offset);
                spriteBatch.DrawString(menuFontSel, text, new Vector2(startX, startY),
                    Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
            }
            else
            {
                float startX = 640 - menuFont.MeasureString(text).X / 2;
                float startY = 420 + 60 * (idx + offset);
                spriteBatch.DrawString(menuFont, text, new Vector2(startX, startY),
                    new Color(Color.White, 150), 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
            }
        }

        /// <summary>
        /// Same row placement as DrawItem but never highlighted. A negative offset puts text above
        /// the title line; offset -1 gives y = 360.
        /// </summary>
        public void DrawText(SpriteBatch spriteBatch, string text, int idx, float offset)
        {
            float startX = 640 - menuFont.MeasureString(text).X / 2;
            float startY = 420 + 60 * (idx + offset);
            spriteBatch.DrawString(menuFont, text, new Vector2(startX, startY),
                Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
        }

        /// <summary>
        /// Big centred text at y = 420, the same row as item 0 with no offset. That is why screens
        /// with a title draw their items with offset 2.
        /// </summary>
        public void DrawTitle(SpriteBatch spriteBatch, string text)
        {
            float startX = 640 - menuFontBig.MeasureString(text).X / 2;
            float startY = 420;
            spriteBatch.DrawString(menuFontBig, text, new Vector2(startX, startY),
                Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
        }

        /// <summary>
        /// Same as DrawTitle but at y = 300, above the items that start at 420.
        /// </summary>
        public void DrawTitleUp(SpriteBatch spriteBatch, string text)
        {
            float startX = 640 - menuFontBig.MeasureString(text).X / 2;
            float startY = 300;
            spriteBatch.DrawString(menuFontBig, text, new Vector2(startX, startY),
                Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
        }

 		/// <summary>
 		/// Highest title row, at y = 240, leaving room for multi-line training text at y = 360.
 		/// </summary>
 		public void DrawTitleUpUp(SpriteBatch spriteBatch, string text)
        {
            float startX = 640 - menuFontBig.MeasureString(text).X / 2;
            float startY = 240;
            spriteBatch.DrawString(menuFontBig, text, new Vector2(startX, startY),
                Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.5f);
        }

        /// <summary>
        /// Works out newState from the current state and the event, then assigns it once at the
        /// end. Any event a state does not handle leaves the state unchanged. The cursor, stage,
        /// training level and timers are set here as side effects, and the screen entered next
        /// relies on them.
        /// </summary>
        public void NextState(Event ev)
        {
            State newState = state;

            switch (state)
            {
                case State.LOADING:
                    if (ev == Event.START)
                    {
                        newState = State.PRESS_START;
                        // The intro timer and sound progress restart, so DrawMenu plays the intro
                        // from the beginning.
                        startTime = DateTime.Now;
                        logoHit = 0;
                    }
                    break;

                case State.PRESS_START:
                    if (ev == Event.PRESS_START)
                    {
                        newState = State.MAIN_MENU;
                        selectedItem = 0;
                        // Marks the intro as finished, so a later return here with MENU_B does not
                        // restart the timer. Because startTime is old by then, the logo and
                        // credits appear at once with no sounds.
                        logoHit = 4;
                    }
                    break;
                // Advances on whatever event comes next and starts the round clock.
                case State.LOAD_STAGE:
                    newState = State.FIGHTING;
                    fightTime = DateTime.Now;
                    fightEnd = false;
                    break;

				// Starts at the first message page of the chosen level.
				case State.LOAD_TRAINING_STAGE:
                    newState = State.TRAINING_MESSAGES;
                    trainingMessage = 0;
                    break;

                case State.MAIN_MENU:
                    if (ev == Event.MENU_A)
                    {
                        // Training: stage -1 marks no fighting stage. selectedItem is already 0
                        // here, so the training menu opens on BASIC.
                        if (selectedItem == 0)
                        {
                            newState = State.TRAINING_MENU;
                            stage = -1;
                        }
                        else if (selectedItem == 1)
                        {
                            newState = State.STAGE_MENU;
                            selectedItem = 0;
                        }
                        else if (Guide.IsTrialMode)
                        {
                            if (selectedItem == 2)
                            {
                                // Purchase is offered to the player who last pressed A. If that
                                // profile cannot buy content, ERROR is shown, and MENU_A or MENU_B
                                // returns to the main menu.
                                PlayerIndex player = input.LastPlayerToPressA;
                                if (CanPurchaseContent(player))
                                {
                                    // State stays MAIN_MENU while the marketplace is shown.
                                    Guide.ShowMarketplace(player);
                                }
                                else
                                {
                                    soundManager.Wrong();
                                    newState = State.ERROR;
                                    storedState = State.MAIN_MENU;
                                    selectedItem = 0;
                                    errorStr = "INVALID PROFILE!";
                                }
                            }
                            else if (selectedItem == 3)
                            {
                                newState = State.EXIT_MENU;
                                selectedItem = 0;
                            }
                        }
                        else
                        {
                            if (selectedItem == 2)
                            {
                                newState = State.EXIT_MENU;
                                selectedItem = 0;
                            }
                        }
                    }
                    else if (ev == Event.MENU_B)
                    {
                        // selectedItem is left as is here; PRESS_START resets it to 0 when the
                        // main menu is entered again.
                        newState = State.PRESS_START;
                    }
                    else if (ev == Event.MENU_UP)
                    {
                        if (selectedItem > 0)
                            selectedItem--;
                    }
                    else if (ev == Event.MENU_DOWN)
                    {
                        // The cursor limit matches the drawn item count: four items (0..3) in
                        // trial mode, three (0..2) otherwise.
                        if (Guide.IsTrialMode)
                        {
                            if (selectedItem < 3)
                                selectedItem++;
                        }
                        else
                        {
                            if (selectedItem < 2)
                                selectedItem++;
                        }
                    }
                    break;

                case State.EXIT_MENU:
                    if (ev == Event.MENU_A)
                    {
                        // YES moves to EXIT, a state with no transitions or drawing in this class.
                        if (selectedItem == 0)
                            newState = State.EXIT;
                        else if (selectedItem == 1)
                        {
                            newState = State.MAIN_MENU;
                            selectedItem = 0;
                        }
                    }
                    else if (ev == Event.MENU_B)
                    {
                        newState = State.MAIN_MENU;
                        selectedItem = 0;
                    }
                    else if (ev == Event.MENU_UP)
                    {
                        if (selectedItem > 0)
                            selectedItem--;
                    }
                    else if (ev == Event.MENU_DOWN)
                    {
                        if (selectedItem < 1)
                            selectedItem++;
                    }
                    break;

                case State.STAGE_MENU:
                    if (ev == Event.MENU_A)
                    {
                        // Trial mode allows only the first stage. Picking any other shows an error
                        // that returns to this menu.
                        if (selectedItem > 0 && Guide.IsTrialMode)
                        {
                            errorStr = "NOT AVAILABLE IN TRIAL MODE";
                            soundManager.Wrong();
                            newState = State.ERROR;
                            storedState = State.STAGE_MENU;
                            selectedItem = 0;
                        }
                        else
                        {
                            newState = State.LOAD_STAGE;
                            // The cursor index becomes the stage number 0..3. It stays set, so
                            // REVENGE replays the same stage.
                            stage = selectedItem;
                        }
                    }
                    else if (ev == Event.MENU_B)
                    {
                        newState = State.MAIN_MENU;
                        selectedItem = 0;
                    }
                    else if (ev == Event.MENU_UP)
                    {
                        if (selectedItem > 0)
                            selectedItem--;
                    }
                    else if (ev == Event.MENU_DOWN)
                    {
                        if (selectedItem < 3)
                            selectedItem++;
                    }
                    break;

                case State.FIGHTING:
                    if (ev == Event.PRESS_START)
                    {
                        newState = State.PAUSE_MENU;
                        // Remembers FIGHTING so CONTINUE resumes it. fightTime is not touched, so
                        // time spent paused counts on the clock.
                        storedState = state;
                        selectedItem = 0;
                    }
                    else if (ev == Event.END)
                    {
                        // The results screen opens with REVENGE selected.
                        newState = State.AFTER_FIGHTING_MENU;
                        selectedItem = 0;
                    }
                    break;

                case State.TRAINING_MENU:
                    if (ev == Event.MENU_A)
                    {
                        newState = State.LOAD_TRAINING_STAGE;
                        stage = -1;
                        // Cursor 0..3 picks BASIC..FINAL. It is then reset so the PRESS A prompt
                        // at index 0 draws highlighted.
                        training = selectedItem;
                        selectedItem = 0;
                    }
                    else if (ev == Event.MENU_B)
                    {
                        newState = State.MAIN_MENU;
                        selectedItem = 0;
                    }
                    else if (ev == Event.MENU_UP)
                    {
                        if (selectedItem > 0)
                            selectedItem--;
                    }
                    else if (ev == Event.MENU_DOWN)
                    {
                        if (selectedItem < 3)
                            selectedItem++;
                    }
                    break;

                case State.TRAINING:
                    if (ev == Event.PRESS_START)
                    {
                        newState = State.PAUSE_MENU;
                        storedState = state;
                        selectedItem = 0;
                    }
                    else if (ev == Event.END)
                    {
                        newState = State.AFTER_TRAINING_MENU;
                        // After FINAL, CONTINUE TRAINING is hidden, so the cursor starts on TRY
                        // AGAIN.
                        if (training < 3)
                            selectedItem = 0;
                        else
                            selectedItem = 1;
                    }
                    break;

				case State.TRAINING_MESSAGES:
				        if (ev == Event.MENU_A)
                        {
							// Pages advance on each A, and once this level's page count is reached
							// the round begins. For example, INTERMEDIATE has 2 pages: A on page 0
							// shows page 1, and A again reaches 2 and starts TRAINING with a fresh
							// clock.
							trainingMessage ++;
							if (trainingMessage >= N_TRAINING_MESSAGES[training])
                            {
								newState = State.TRAINING;
                                fightTime = DateTime.Now;
                                fightEnd = false;
							}
						}
					break;

                case State.ERROR:
                    if (ev == Event.MENU_A || ev == Event.MENU_B)
                    {
                        // Returns to the menu stored when the error was raised, with the cursor on
                        // its first item.
                        newState = storedState;
                        selectedItem = 0;
                    }
                    break;

                case State.AFTER_TRAINING_MENU:
                    if (ev == Event.MENU_A)
                    {
                        if (selectedItem == 0)
                        {
                            newState = State.LOAD_TRAINING_STAGE;
                            // This keeps training within 0..3, the row range of trainingMessageStr
                            // and N_TRAINING_MESSAGES.
                            if (training < 3)
                                training++;
                            selectedItem = 0;
                        }
                        else if (selectedItem == 1)
                        {
                            // TRY AGAIN reloads the same training level.
                            newState = State.LOAD_TRAINING_STAGE;
                            selectedItem = 0;
                        }
                        else if (selectedItem == 2)
                        {
                            newState = State.MAIN_MENU;
                            selectedItem = 0;
                        }
                    }
                    else if (ev == Event.MENU_B)
                    {
                        newState = State.MAIN_MENU;
                        selectedItem = 0;
                    }
                    else if (ev == Event.MENU_UP)
                    {
                        if (selectedItem > 0)
                            selectedItem--;
                        // After FINAL, index 0 is hidden, so moving up from 1 stays on 1.
                        if (training == 3 && selectedItem == 0)
                            selectedItem++;
                    }
                    else if (ev == Event.MENU_DOWN)
                    {
                        if (selectedItem < 2)
                            selectedItem++;
                    }
                    break;

                case State.AFTER_FIGHTING_MENU:
                    if (ev == Event.MENU_A)
                    {
                        if (selectedItem == 0)
                        {
                            // Reloads the same stage, since stage is not changed.
                            newState = State.LOAD_STAGE;
                            selectedItem = 0;
                        }
                        else if (selectedItem == 1)
                        {
                            newState = State.MAIN_MENU;
                            selectedItem = 0;
                        }
                    }
                    else if (ev == Event.MENU_B)
                    {
                        newState = State.MAIN_MENU;
                        selectedItem = 0;
                    }
                    else if (ev == Event.MENU_UP)
                    {
                        if (selectedItem > 0)
                            selectedItem--;
                    }
                    else if (ev == Event.MENU_DOWN)
                    {
                        if (selectedItem < 1)
                            selectedItem++;
                    }
                    break;

                case State.PAUSE_MENU:
                    if (ev == Event.MENU_A)
                    {
                        if (selectedItem == 0)
                        {
                            // CONTINUE goes back to the stored FIGHTING or TRAINING state; the
                            // round clock keeps its original start.
                            newState = storedState;
                            selectedItem = 0;
                        }
                        else if (selectedItem == 1)
                        {
                            // Leaving for the main menu abandons the round; fightTime is set
                            // afresh the next time a round starts.
                            newState = State.MAIN_MENU;
                            selectedItem = 0;
                        }
                    }
                    else if (ev == Event.MENU_B)
                    {
                        // MENU_B acts like CONTINUE.
                        newState = storedState;
                        selectedItem = 0;
                    }
                    else if (ev == Event.MENU_UP)
                    {
                        if (selectedItem > 0)
                            selectedItem--;
                    }
                    else if (ev == Event.MENU_DOWN)
                    {
                        if (selectedItem < 1)
                            selectedItem++;
                    }
                    break;
            }

            state = newState;
        }

        /// <summary>
        /// True only when a gamer is signed in at that index and the profile allows content
        /// purchases. If no gamer is signed in there, the result is false.
        /// </summary>
        public bool CanPurchaseContent(PlayerIndex player)
        {
            SignedInGamer gamer = Gamer.SignedInGamers[player];
            if (gamer != null)
                return gamer.Privileges.AllowPurchaseContent;
            else
                return false;
        }
    }
}

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace The7Strains
{
    /// <summary>
    /// The players menu screen allows you to select which players
    /// you wish to play the game with. Each player can select a
    /// color, and hit the Accept button to add themselves to the
    /// game.
    /// </summary>
    class PlayersMenuScreen : Screen
    {
        #region Graphics

        ContentManager content;
        SpriteBatch spriteBatch;
        Viewport viewport;
        Texture2D the7strainsLogo;
        List<Texture2D> playerColorTextures = new List<Texture2D>();
        List<Texture2D> playerIndexTextures = new List<Texture2D>();
        Texture2D buttonA;
        Texture2D playerColorEmpty;
        Texture2D playerIndexEmpty;

        /// <summary>
        /// The only text that displays fonts with the BoldFont SpriteFont.
        /// </summary>
        List<Color> playerFontColors = new List<Color>();

        /// <summary>
        /// A manually managed list of colors that are available for a player to use.
        /// </summary>
        List<bool> isPlayerColorAvailable = new List<bool>();
        bool shouldSignInNewPlayers;
        int signInNewPlayersTimer;
        Texture2D instructions;
        #endregion

        /// <summary>
        /// The game options shared with the following menu screens.
        /// </summary>
        public GameOptions GameOptions { get; set; }

        /// <summary>
        /// The names offered by guest players, should signing in not be possible.
        /// </summary>
        string[] guestPlayers = new string[10];
        /// <summary>
        /// Does the guest name with the same index in the 'guestPlayer's list
        /// have a name associated with it?
        /// </summary>
        bool[] isGuestNameAvailable = new bool[10];

        Random randomNumber = new Random();

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayersMenuScreen()
            : base()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// The menu and entries for which players you wish to play with.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = ScreenManager.Game.Content;

            viewport = ScreenManager.Game.GraphicsDevice.Viewport;
            spriteBatch = ScreenManager.SpriteBatch;
            
            the7strainsLogo = content.Load<Texture2D>("Images/Logos/7strainsTheInfectious");
            // The colour textures, index textures and font colours below are parallel lists. A
            // player's ColorIndex picks the same entry in all three, so they must be added in the
            // same order and kept the same length.
            playerColorTextures.Add(content.Load<Texture2D>("Images/Players/PlayerBlue"));
            playerColorTextures.Add(content.Load<Texture2D>("Images/Players/PlayerGreen"));
            playerColorTextures.Add(content.Load<Texture2D>("Images/Players/PlayerOrange"));
            playerColorTextures.Add(content.Load<Texture2D>("Images/Players/PlayerPurple"));
            playerColorTextures.Add(content.Load<Texture2D>("Images/Players/PlayerRed"));
            playerIndexTextures.Add(content.Load<Texture2D>("Images/Players/PlayerIndexBlue"));
            playerIndexTextures.Add(content.Load<Texture2D>("Images/Players/PlayerIndexGreen"));
            playerIndexTextures.Add(content.Load<Texture2D>("Images/Players/PlayerIndexOrange"));
            playerIndexTextures.Add(content.Load<Texture2D>("Images/Players/PlayerIndexPurple"));
            playerIndexTextures.Add(content.Load<Texture2D>("Images/Players/PlayerIndexRed"));
            // these colors are manual duplications of the textures only for use in displaying white font with bold font outlined in color text.
            playerFontColors.Add(new Color(84, 106, 146));
            playerFontColors.Add(new Color(122, 148, 68));
            playerFontColors.Add(new Color(221, 158, 68));
            playerFontColors.Add(new Color(91, 42, 140));
            playerFontColors.Add(new Color(159, 54, 52));
            // One flag per colour texture, index-aligned with the texture and font colour lists.
            // All start free. Players already kept in the shared options then take their colours
            // back, so returning to this screen keeps existing choices.
            for (int colorIndex = 0; colorIndex < playerColorTextures.Count; colorIndex++)
                isPlayerColorAvailable.Add(true);
            foreach (PlayerOptions player in GameOptions.Players)
                isPlayerColorAvailable[player.ColorIndex] = false;
            playerColorEmpty = content.Load<Texture2D>("Images/Players/PlayerEmpty");
            playerIndexEmpty = content.Load<Texture2D>("Images/Players/PlayerIndexEmpty");

            buttonA = content.Load<Texture2D>("Images/Buttons/ButtonA");

            // Subscribed on every load and removed in UnloadContent. Removing a newly constructed
            // delegate works because delegates to the same method on the same instance compare
            // equal.
            SignedInGamer.SignedIn += new EventHandler<SignedInEventArgs>(SignedInEventHandler);
            SignedInGamer.SignedOut += new EventHandler<SignedOutEventArgs>(SignedOutEventHandler);

            instructions = content.Load<Texture2D>("Images/Instructions/PlayersMenuScreen");

            int i = 0;
            guestPlayers[i++] = "Banana Bear";
            guestPlayers[i++] = "Squi";
            guestPlayers[i++] = "Strainephobic";
            guestPlayers[i++] = "Splatter-er";
            guestPlayers[i++] = "Strain Hunter D";
            guestPlayers[i++] = "Little Crasher";
            guestPlayers[i++] = "Radian";
            guestPlayers[i++] = "Star Watcher";
            guestPlayers[i++] = "Green Peon";
            guestPlayers[i++] = "D2";

            // Guest names held by players already in the options are reserved here, so a returning
            // guest's name cannot be given to a new guest.
            for (i = 0; i < guestPlayers.Length; i++)
                isGuestNameAvailable[i] = true;
            foreach (PlayerOptions player in GameOptions.Players)
                if(player.IsGuest)
                    isGuestNameAvailable[player.GuestNameIndex] = false;

            base.LoadContent();
        }

        /// <summary>
        /// Unload menu content
        /// </summary>
        public override void UnloadContent()
        {
            // This will always unload this screen's signed in evens, so no need to factor that in.
            SignedInGamer.SignedIn -= new EventHandler<SignedInEventArgs>(SignedInEventHandler);
            SignedInGamer.SignedOut -= new EventHandler<SignedOutEventArgs>(SignedOutEventHandler);

            base.UnloadContent();
        }

        /// <summary>
        /// Update the PlayerMenuScreen
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The sign-in event handler ignores events until this flag is set. It is set about 100
            // ms after the screen starts, or at once when a player presses A. Sign-in events that
            // arrive as the screen opens therefore add no one.
            if (!shouldSignInNewPlayers)
            {
                signInNewPlayersTimer += gameTime.ElapsedGameTime.Milliseconds;
                if (signInNewPlayersTimer >= 100)
                {
                    shouldSignInNewPlayers = true;
                }
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        /// <summary>
        /// Responds to user input
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            PlayerIndex newPlayerIndex;
            bool isPlayerIndexAvailable = false;

            // Check if a player wishes to sign in with an xbox live account
            if (input.IsNewButtonPress(Buttons.A, null, out newPlayerIndex))
            {
                // In trial mode the lobby stops at two players, which matches the "Locked" slots
                // drawn from the third row down.
                if (Guide.IsTrialMode && GameOptions.Players.Count >= 2)
                {
                    // check if there are more than two players signed in; i.e. more than one locked players;
                    isPlayerIndexAvailable = false;
                }
                else
                {
                    // With no players the pad is free. Otherwise the loop ends false if any player
                    // already uses this pad. The else branch sets it true again only until a match
                    // breaks the loop.
                    if (GameOptions.Players.Count == 0)
                        isPlayerIndexAvailable = true;
                    else
                    {
                        foreach (PlayerOptions player in GameOptions.Players)
                        {
                            if (player.PlayerIndex == newPlayerIndex)
                            {
                                isPlayerIndexAvailable = false;
                                break;
                            }
                            else
                                isPlayerIndexAvailable = true;
                        }

                    }
                }
               
                
                // if there is an available player slot, proceed with signin.
                if (isPlayerIndexAvailable)
                {
                    shouldSignInNewPlayers = true;
                    // if there is no players active currently, run this to sign in to one.
                    SignedInGamer newGamer = null;
                    // A pad that is already signed in is added at once. Otherwise the player is
                    // asked to choose the Guide sign-in (Accept) or a random guest name (Cancel,
                    // B).
                    foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
                    {
                        if (gamer.PlayerIndex == newPlayerIndex)
                        {
                            newGamer = gamer;
                        }
                    }
                    if (newGamer == null)
                    {
                        MessageBoxScreen messageDialog = new MessageBoxScreen("Launching Xbox Guide", "We are about to launch the Xbox Guide to have you sign in. If you" +
                                                                                                     "\ndo not want to sign in, press B and we'll give you a random guest" +
                                                                                                     "\nname.");
                        ScreenManager.AddScreen(messageDialog, newPlayerIndex);
                        messageDialog.Accepted += LaunchXboxGuideEventHandler;
                        messageDialog.Cancelled += SignPlayerInAsGuestEventHandler;
                    }
                    else
                    {
                        AddPlayer(newPlayerIndex);
                    }
                }
            }

            // Scroll through the available colors.
            PlayerOptions playerToUpdate;

            // Change backwards through the color spectrum.
            if (input.IsNewButtonPress(Buttons.LeftShoulder, null, out newPlayerIndex))
            {
                // Only the player whose pad pressed the shoulder can change colour. Colours held
                // by others are skipped. The search wraps and tries at most max steps. If no other
                // colour is free, the player keeps their own. Example with five colours: from
                // index 0, stepping back tries 4, 3, 2, 1.
                foreach (PlayerOptions player in GameOptions.Players)
                {
                    if (player.PlayerIndex == newPlayerIndex)
                    {
                        playerToUpdate = player;
                        int colorIndex = playerToUpdate.ColorIndex;
                        int max = isPlayerColorAvailable.Count;
                        // Find the next available index.
                        for (int i = 0; i < max; i++)
                        {
                            colorIndex--;
                            if (colorIndex < 0)
                                colorIndex = max - 1;
                            // Is it available? take ownership; return old index to pool of available indices.
                            if (isPlayerColorAvailable[colorIndex])
                            {
                                // The old colour is freed before the new one is taken, so the flag
                                // list always has exactly one false entry per player.
                                isPlayerColorAvailable[playerToUpdate.ColorIndex] = true;
                                playerToUpdate.ColorIndex = colorIndex;
                                playerToUpdate.PlayerColorTexture = playerColorTextures[colorIndex];
                                playerToUpdate.PlayerIndexTexture = playerIndexTextures[colorIndex];
                                playerToUpdate.FontColor = playerFontColors[colorIndex];
                                isPlayerColorAvailable[colorIndex] = false;
                                break;
                            }
                        }
                        // Each pad belongs to at most one player, so the outer search stops at the
                        // first match.
                        break;
                    }
                }
            }

            //Change forwards through the color spectrum.
            if (input.IsNewButtonPress(Buttons.RightShoulder, null, out newPlayerIndex))
            {
                foreach (PlayerOptions player in GameOptions.Players)
                {
                    if (player.PlayerIndex == newPlayerIndex)
                    {
                        playerToUpdate = player;
                        int colorIndex = playerToUpdate.ColorIndex;
                        int max = isPlayerColorAvailable.Count;
                        // Find the next available index.
                        for (int i = 0; i < max; i++)
                        {
                            // Mirror of the LeftShoulder search, stepping forward. Example with
                            // five colours: from index 4 it tries 0, 1, 2, 3.
                            colorIndex++;
                            if (colorIndex >= max)
                                colorIndex = 0;

                            // Is it available? take ownership; return old index to pool of available indices.
                            if (isPlayerColorAvailable[colorIndex])
                            {
                                isPlayerColorAvailable[playerToUpdate.ColorIndex] = true;
                                playerToUpdate.ColorIndex = colorIndex;
                                playerToUpdate.PlayerColorTexture = playerColorTextures[colorIndex];
                                playerToUpdate.PlayerIndexTexture = playerIndexTextures[colorIndex];
                                playerToUpdate.FontColor = playerFontColors[colorIndex];
                                isPlayerColorAvailable[colorIndex] = false;
                                break;
                            }
                        }
                        break;
                    }
                }
            }


            PlayerIndex playerIndex2;
            if ((input.IsNewButtonPress(Buttons.B, null, out playerIndex2))
                || (input.IsNewButtonPress(Buttons.Back, null, out playerIndex2)))
            {
                // Check whether the player who issued the exit command is the
                // controlling player, and whether that player has already left
                // the lobby. If so the screen can be left.
                if (playerIndex2 == ControllingPlayer && ControllingPlayer != null)
                {
                    bool isPlayerIndexAvailable2 = false;
                    foreach (PlayerOptions player in GameOptions.Players)
                    {
                        if (player.PlayerIndex == ControllingPlayer)
                        {
                            isPlayerIndexAvailable2 = true;
                            break;
                        }
                        else
                            isPlayerIndexAvailable2 = false;
                    }
                    if (!isPlayerIndexAvailable2)
                    {

                        // Once settings have been changed, leaving needs confirmation, because it
                        // drops the custom map and difficulty settings.
                        if (GameOptions.hasSettingsBeenChanged)
                        {
                            // Ask if they want to leave (lose hosting privileges and revert to default game
                            // settings.)
                            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Leaving the lobby", "You are about to leave the game lobby, which will reset any" +
                                                                                                                "\nof your custom game settings; i.e. map settings, and difficulty." +
                                                                                                                "\nAre you sure you wish to leave?");
                            confirmExitMessageBox.Accepted += ConfirmQuitMessageBoxAccepted;
                            ScreenManager.AddScreen(confirmExitMessageBox, ControllingPlayer);
                        }
                        else
                        {
                            ScreenManager.AudioManager.PlaySound("MenuBack");
                            ExitScreen();
                        }
                    }
                }
                // check and remove any players that exit the screen.
                // make their color and guest name available again.
                foreach (PlayerOptions removePlayer in GameOptions.Players)
                {
                    if (removePlayer.PlayerIndex == playerIndex2)
                    {
                        isPlayerColorAvailable[removePlayer.ColorIndex] = true;
                        if (removePlayer.IsGuest)
                            isGuestNameAvailable[removePlayer.GuestNameIndex] = true;
                        GameOptions.Players.Remove(removePlayer);
                        break;
                    }
                }
            }

            // special check for entering a playing field; i.e. multiplayer, or solo.
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out newPlayerIndex))
            {
                // Only the controlling player may forward through to the next screen.
                if (GameOptions.Players.Count != 0)
                    foreach (PlayerOptions player in GameOptions.Players)
                    {
                        if (player.PlayerIndex == ControllingPlayer)
                        {
                            ScreenManager.AudioManager.PlaySound("MenuSelect");
                            // Marking settings as changed here means a later back-out from this
                            // lobby asks for confirmation.
                            GameOptions.hasSettingsBeenChanged = true;
                            if (GameOptions.MenuMode == MenuMode.Advance)
                                ScreenManager.AddScreen(new AdvancePlayMenuScreen(GameOptions), newPlayerIndex);
                            else
                            {
                                ScreenManager.AddScreen(new SimplePlayMenuScreen(GameOptions), newPlayerIndex);
                            }
                            ExitScreen();
                            break;
                        }
                    }
            }
            base.HandleInput(input);
        }

        private void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Exit back into the main menu.
            ExitScreen();
        }

         #region Sign in/out Methods

        /// <summary>
        /// Event handler of the signin guide and initiator determines whether a new player = host.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LaunchXboxGuideEventHandler(object sender, PlayerIndexEventArgs e)
        {
            AddPlayer(e.PlayerIndex);
        }

        /// <summary>
        /// Event handler of the cancel for the signin in guide.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SignPlayerInAsGuestEventHandler(object sender, PlayerIndexEventArgs e)
        {
            // The guest name is chosen by up to ten random tries, not a full scan. If every try
            // lands on a taken name, the guest keeps the default Gamertag and GuestNameIndex.
            PlayerOptions newPlayer = new PlayerOptions();
            newPlayer.IsGuest = true;
            // assign the guest a random available name.
            int index = 0;
            for (int n = 0; n < guestPlayers.Length; n++)
            {
                index = randomNumber.Next(guestPlayers.Length);
                if (isGuestNameAvailable[index])
                {
                    isGuestNameAvailable[index] = false;
                    newPlayer.Gamertag = guestPlayers[index];
                    newPlayer.GuestNameIndex = index;
                    break;
                }
            }
             
            newPlayer.PlayerIndex = e.PlayerIndex;
            int max = playerColorTextures.Count;
            // A new player takes the lowest free colour index. If none is free, the colour fields
            // stay at their defaults.
            for (int i = 0; i < max; i++)
            {
                if (isPlayerColorAvailable[i])
                {
                    newPlayer.PlayerColorTexture = playerColorTextures[i];
                    newPlayer.PlayerIndexTexture = playerIndexTextures[i];
                    newPlayer.FontColor = playerFontColors[i];
                    newPlayer.ColorIndex = i;
                    isPlayerColorAvailable[i] = false;
                    break;
                }
            }
            GameOptions.Players.Add(newPlayer);
        }

        #endregion

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Vector2 center = new Vector2(viewport.Width / 2f, viewport.Height / 2f - 75f);
            int listingSpacing = 43;

            int playerPosY = 0;

            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            SpriteFont font = ScreenManager.BoldFont;


            spriteBatch.Draw(the7strainsLogo, new Vector2(center.X - 55, center.Y - 81), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(the7strainsLogo.Width / 2f, the7strainsLogo.Height / 2f), 1f, SpriteEffects.None, 0);
           
            // Rows are packed from the top in pad order One to Four, so a gap in pads leaves no
            // gap in rows. playerPosY counts the rows filled.
            for (int i = 0; i < 4; i++)
            {
                foreach (PlayerOptions player in GameOptions.Players)
                {
                    if ((int)player.PlayerIndex == i)
                    {
                        //rotate based on player(1+i)'s index.

                        float rotation = 0;
                        // Each pad has a fixed rotation for the shared player-index icon: One 0°,
                        // Two 90°, Three 270°, Four 180°.
                        switch (player.PlayerIndex)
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
                            case PlayerIndex.One:
                                break;
                        }
                        rotation = MathHelper.ToRadians(rotation);
                        spriteBatch.Draw(player.PlayerIndexTexture, new Vector2(center.X - 110, center.Y + (listingSpacing * playerPosY) + 2), null, new Color(Color.White, TransitionAlpha), rotation, new Vector2(player.PlayerIndexTexture.Width / 2, player.PlayerIndexTexture.Height / 2), 1f, SpriteEffects.None, 0);
                        spriteBatch.Draw(player.PlayerColorTexture, new Vector2(center.X - 80, center.Y + (listingSpacing * playerPosY)), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(player.PlayerColorTexture.Width / 2, player.PlayerColorTexture.Height / 2), 1f, SpriteEffects.None, 0);
                        // The origin is half the text size, and X is shifted by the same half, so
                        // the text is left-aligned at center.X - 60.
                        Vector2 align = font.MeasureString(player.Gamertag) / 2;
                        spriteBatch.DrawString(font, player.Gamertag, new Vector2(center.X - 60 + align.X, center.Y + (listingSpacing * playerPosY) + 3), new Color(playerFontColors[player.ColorIndex], TransitionAlpha), 0f, align, 1f, SpriteEffects.None, 0);
                        playerPosY++;
                        break;
                    }
                }
            }
            // Display whether there are indeed other 'empty' player spots available. or a host's SignIn; or a signIn.
            for (int i = playerPosY; i < 4; i++)
            {
                spriteBatch.Draw(playerIndexEmpty, new Vector2(center.X - 110, center.Y + (listingSpacing * i) + 2), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(playerIndexEmpty.Width / 2, playerIndexEmpty.Height / 2), 1f, SpriteEffects.None, 0);
                spriteBatch.Draw(playerColorEmpty, new Vector2(center.X - 80, center.Y + (listingSpacing * i)), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(playerColorEmpty.Width / 2, playerColorEmpty.Height / 2), 1f, SpriteEffects.None, 0);
                if (i >= 2 && Guide.IsTrialMode)
                {
                    Vector2 align = font.MeasureString("Locked") / 2;
                    spriteBatch.DrawString(font, "Locked", new Vector2(center.X - 60 + align.X, center.Y + (listingSpacing * i) + 3), new Color(66, 66, 68, (int)(TransitionAlpha * 0.5f)), 0f, align, 1f, SpriteEffects.None, 0);
                }
                else
                {
                    Vector2 align = font.MeasureString("Empty") / 2;
                    spriteBatch.DrawString(font, "Empty", new Vector2(center.X - 60 + align.X, center.Y + (listingSpacing * i) + 3), new Color(66, 66, 68, (int)(TransitionAlpha * 0.5f)), 0f, align, 1f, SpriteEffects.None, 0);
                }
            }

            // The instruction image is centred so that its bottom edge sits on the title-safe
            // bottom.
            spriteBatch.Draw(instructions, new Vector2(center.X, (ScreenManager.TitleSafe.Bottom - instructions.Height / 2)), null, new Color(Color.White, TransitionAlpha), 0f, new Vector2(instructions.Width / 2, instructions.Height / 2), 1f, SpriteEffects.None, 0);

            spriteBatch.End();

            base.Draw(gameTime);
        }

        #region Sign in/out Methods
        /// <summary>
        /// Just another check to see if the input was handled
        /// properly. Do it twice here because there are sign out/in issues
        /// don't handle correctly otherwise.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SignedInEventHandler(object sender, SignedInEventArgs e)
        {
            // A real sign-in on a pad held by a guest replaces that guest. Only the guest's colour
            // is freed here. AddPlayer then gives the gamer the lowest free colour.
            if (shouldSignInNewPlayers)
            {
                PlayerOptions oldPlayer = null;
                foreach (PlayerOptions player in GameOptions.Players)
                {
                    if (player.PlayerIndex == e.Gamer.PlayerIndex && player.IsGuest)
                    {
                        oldPlayer = player;
                        break;
                    }
                }
                // handle guests; i.e. resign in using real gamer card.
                if (oldPlayer != null)
                {
                    isPlayerColorAvailable[oldPlayer.ColorIndex] = true;
                    GameOptions.Players.Remove(oldPlayer);
                }
                AddPlayer(e.Gamer.PlayerIndex);
            }
        }

        /// <summary>
        /// Allows the guide to navigate away if signed out.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void SignedOutEventHandler(object sender, SignedOutEventArgs e)
        {
            // A player who signs out is removed and their colour freed. The break is needed
            // because Remove changes the list being enumerated.
            foreach (PlayerOptions player in GameOptions.Players)
            {
                if (player.PlayerIndex == e.Gamer.PlayerIndex)
                {
                    isPlayerColorAvailable[player.ColorIndex] = true;
                    GameOptions.Players.Remove(player);
                    break;
                }
            }
        }

        /// <summary>
        /// Adding a player event.
        /// </summary>
        /// <param name="playerIndex"></param>
        private void AddPlayer(PlayerIndex playerIndex)
        {
            SignedInGamer newGamer = null;
            foreach (SignedInGamer gamer in SignedInGamer.SignedInGamers)
            {
                if (gamer.PlayerIndex == playerIndex)
                {
                    newGamer = gamer;
                }
            }
            // An unsigned pad opens the Guide sign-in for up to four panes. That player is added
            // later by the SignedIn handler. A signed-in pad is added at once with the lowest free
            // colour.
            if (newGamer == null)
            {
                Guide.ShowSignIn(4, false);
            }
            else
            {
                PlayerOptions newPlayer = new PlayerOptions();
                newPlayer.Gamertag = newGamer.Gamertag;
                newPlayer.PlayerIndex = newGamer.PlayerIndex;
                int max = playerColorTextures.Count;
                for (int i = 0; i < max; i++)
                {
                    if (isPlayerColorAvailable[i])
                    {
                        newPlayer.PlayerColorTexture = playerColorTextures[i];
                        newPlayer.PlayerIndexTexture = playerIndexTextures[i];
                        newPlayer.FontColor = playerFontColors[i];
                        newPlayer.ColorIndex = i;
                        isPlayerColorAvailable[i] = false;
                        break;
                    }
                }
                GameOptions.Players.Add(newPlayer);
            }
        }
        #endregion
    }
}

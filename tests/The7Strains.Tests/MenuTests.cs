/*
 * Drives the game from launch through its menus and checks which screen is on top and what each
 * step left in the options, audio state and trial flags. Pad one acts through the runner's button
 * presses. Other pads act through hand-built input frames passed straight to a screen's
 * HandleInput. Each test starts its own game and reaches its menu through the Helpers path
 * methods, so a change to the menu order or a default selection moves every later press. Private
 * state is read by field name through reflection, so renaming those fields breaks the tests at run
 * time rather than the build.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace The7Strains.Tests
{
    /// <summary>The jobs before play: splashes, title, main menu and its pages, lobby, setup, unlock.</summary>
    public class MenuTests
    {
        [Fact]
        public void SplashesRunOverTheHomeBoardToTheTitle()
        {
            using var r = Helpers.Start();
            // Right after start the intro is on top and the home board is already at the bottom of
            // the stack. The home board stays there through every splash, and each splash wait
            // allows 400 frames.
            Assert.IsType<IntroScreen>(r.Top());
            Assert.IsType<HomeScreen>(r.Screens().GetScreens()[0]);
            r.WaitFor<FarseerPhysicsScreen>(400);
            r.WaitFor<PressStartScreen>(400);
            Assert.IsType<HomeScreen>(r.Screens().GetScreens()[0]);
        }

        [Fact]
        public void StartOnTheTitleClaimsThePadAndStartsMusicAndWind()
        {
            using var r = Helpers.Start();
            r.WaitFor<PressStartScreen>(900);
            AudioManager audio = r.Screens().AudioManager;
            // Music and ambient wind are already running on the title, before any button is
            // pressed.
            Assert.True(Helpers.Field<bool>(audio, "autoPlaying"));
            Assert.True(Helpers.Field<bool>(audio, "ambientSoundsPlaying"));
            // A rather than Start also leaves the title, and the main menu that follows is
            // controlled by pad one.
            r.Press(Buttons.A);
            Assert.Equal(PlayerIndex.One, r.WaitFor<MainMenuScreen>().ControllingPlayer);
        }

        [Fact]
        public void TheTitlesPressStartIsBlendedByItsAlpha()
        {
            using var r = Helpers.Start();
            PressStartScreen title = r.WaitFor<PressStartScreen>(900);
            // Waits up to 60 frames for the fade to reach an alpha of at least 100, so the
            // expected blue sits well above the black background.
            Assert.True(r.StepUntil(g => Helpers.Field<Color>(title, "fadeColor").A >= 100, 60));

            // The title drawn alone over black, read back from below the logo: the text's
            // blue (139) scaled by its alpha, as XNA 3.1 blended it.
            int alpha = 0, blue = 0;
            r.Do(g =>
            {
                alpha = Helpers.Field<Color>(title, "fadeColor").A;
                g.GraphicsDevice.Clear(Color.Black);
                title.Draw(new GameTime());
                Viewport viewport = g.GraphicsDevice.Viewport;
                Rectangle below = new Rectangle(0, viewport.Height * 3 / 4, viewport.Width, viewport.Height / 4);
                Color[] pixels = new Color[below.Width * below.Height];
                g.GraphicsDevice.GetBackBufferData(below, pixels, 0, pixels.Length);
                // Takes the brightest blue in the strip, so the text's softer edge pixels do not
                // pull the reading down.
                blue = pixels.Max(p => p.B);
            });
            // With alpha 100 the expected blue is 139 * 100 / 255 = 54 in integer division, so any
            // maximum from 46 to 62 passes.
            Assert.InRange(blue, 139 * alpha / 255 - 8, 139 * alpha / 255 + 8);
        }

        [Fact]
        public void ExitAskedAndConfirmedClosesTheGame()
        {
            using var r = Helpers.Start();
            r.ToMainMenu();
            r.Press(Buttons.DPadUp);                 // wraps from Play to Exit
            r.Press(Buttons.A);
            r.WaitFor<MessageBoxScreen>();
            r.Press(Buttons.B);                      // cancelled: still running
            r.WaitFor<MainMenuScreen>();
            Assert.False(r.Exited);
            // After the cancel the menu still has Exit selected, so A opens the same question
            // again, and A on it ends the game.
            r.Press(Buttons.A);
            r.WaitFor<MessageBoxScreen>();
            r.Press(Buttons.A);
            Assert.True(r.Exited);
        }

        [Fact]
        public void HowToPlayStrainsAndControlsPagesAndBack()
        {
            using var r = Helpers.Start();
            r.ToMainMenu();
            // One Down from Play reaches How to Play. A on that page moves on to the strains page,
            // B on the strains page comes back, and Back on How to Play returns to the main menu.
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<HowToPlayScreen>();
            r.Press(Buttons.A);
            r.WaitFor<AboutTheStrainsScreen>();
            r.Press(Buttons.B);
            r.WaitFor<HowToPlayScreen>();
            r.Press(Buttons.Back);
            r.WaitFor<MainMenuScreen>();
            // The main menu keeps its selection on return, so one more Down reaches the controller
            // page.
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<ControllerScreen>();
            r.Press(Buttons.B);
            r.WaitFor<MainMenuScreen>();
        }

        [Fact]
        public void LobbyJoinColourGuestTrialCapAndLeave()
        {
            using var r = Helpers.Start();
            GameOptions options = r.ToLobbyWithPlayer();
            PlayersMenuScreen lobby = (PlayersMenuScreen)r.Top();
            // Pad one joins as Player1 on colour 0, and the right shoulder then steps it to colour
            // 1 in the shared options.
            PlayerOptions one = Assert.Single(options.Players);
            Assert.Equal("Player1", one.Gamertag);
            Assert.Equal(0, one.ColorIndex);
            r.Press(Buttons.RightShoulder);
            Assert.Equal(1, one.ColorIndex);

            // Nobody is signed in on pad 2: B on the sign-in box gives it a guest name.
            r.Do(g => lobby.HandleInput(Helpers.PadPress(PlayerIndex.Two, Buttons.A)));
            // Pad two's A went straight to the lobby as a hand-built frame and must leave the
            // sign-in box on top, where pad two's own B is then sent.
            MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(r.Top());
            r.Do(g => box.HandleInput(Helpers.PadPress(PlayerIndex.Two, Buttons.B)));
            PlayerOptions guest = options.Players.Single(p => p.PlayerIndex == PlayerIndex.Two);
            Assert.True(guest.IsGuest);
            // With pad one moved to colour 1, the guest is expected on colour 0, and its name must
            // be one of the lobby's own guest names.
            Assert.Equal(0, guest.ColorIndex);
            Assert.Contains(guest.Gamertag, Helpers.Field<string[]>(lobby, "guestPlayers"));
            r.WaitFor<PlayersMenuScreen>();

            // The trial stops at two players.
            r.Do(g => lobby.HandleInput(Helpers.PadPress(PlayerIndex.Three, Buttons.A)));
            // Pad three's A opens no box: the lobby stays on top and the player count stays at
            // two.
            Assert.Same(lobby, r.Top());
            Assert.Equal(2, options.Players.Count);

            // B from pad one takes its player back out of the options.
            r.Press(Buttons.B);
            Assert.DoesNotContain(one, options.Players);
        }

        [Fact]
        public void QuickAndAdvancedSetupKeepTheTrialLocksAndResetToDefaults()
        {
            using var r = Helpers.Start();
            GameOptions o = r.ToLobbyWithPlayer();
            // Start leaves the lobby for quick setup. There, A steps the first entry and Down then
            // A steps the second, leaving rounds and difficulty both at 2.
            r.Press(Buttons.Start);
            r.WaitFor<SimplePlayMenuScreen>();
            r.Press(Buttons.A);
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            Assert.Equal(2, o.RoundsOption);
            Assert.Equal(2, o.DifficultyOption);

            // Y switches to the advanced menu and records Advance as the menu mode in the same
            // options object.
            r.Press(Buttons.Y);
            r.WaitFor<AdvancePlayMenuScreen>();
            Assert.Equal(MenuMode.Advance, o.MenuMode);
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<GameOptionsMenuScreen>();
            // Down then A on the game options page turns friendly fire off.
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            Assert.Equal(OnOff.Off, o.FriendlyFireOption);
            r.Press(Buttons.B);

            // The advanced menu keeps its selection on return, so each later page is reached with
            // one more Down.
            r.WaitFor<AdvancePlayMenuScreen>();
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<StrainSettingsFirstScreen>();
            r.Press(Buttons.Y);                      // all strains: Tons wraps to None
            r.Press(Buttons.Y);                      // then Few, but not the locked ones
            Assert.Equal(GameQuantity.Few, o.StrainLevelOne);
            Assert.Equal(GameQuantity.None, o.StrainLevelTwo);
            Assert.Equal(GameQuantity.None, o.StrainLevelThree);
            Assert.Equal(GameQuantity.None, o.StrainLevelFive);
            // A on strain one steps it from Few to Average. On strain two, which the trial locks,
            // A leaves it at None.
            r.Press(Buttons.A);
            Assert.Equal(GameQuantity.Average, o.StrainLevelOne);
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);                      // strain 2 is locked
            Assert.Equal(GameQuantity.None, o.StrainLevelTwo);
            r.Press(Buttons.DPadUp);
            r.Press(Buttons.DPadUp);                 // wraps to More...
            r.Press(Buttons.A);
            r.WaitFor<StrainSettingsSecondScreen>();
            // Y on the second page sets the unlocked level four to Average and leaves the locked
            // level five at None.
            r.Press(Buttons.Y);
            Assert.Equal(GameQuantity.Average, o.StrainLevelFour);
            Assert.Equal(GameQuantity.None, o.StrainLevelFive);
            r.Press(Buttons.B);
            r.WaitFor<StrainSettingsFirstScreen>();
            r.Press(Buttons.B);

            r.WaitFor<AdvancePlayMenuScreen>();
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<MapSettingsMenuScreen>();
            // A on the map page steps the board size to 2; the reset below shows its default is 1.
            r.Press(Buttons.A);
            Assert.Equal(2, o.GameBoardSizeOption);
            r.Press(Buttons.B);

            r.WaitFor<AdvancePlayMenuScreen>();
            // X asks to reset, and A confirms. Every value changed above goes back to its default,
            // while the trial lock still keeps level two at None.
            r.Press(Buttons.X);
            r.WaitFor<MessageBoxScreen>();
            r.Press(Buttons.A);
            r.WaitFor<AdvancePlayMenuScreen>();
            Assert.Equal(1, o.RoundsOption);
            Assert.Equal(1, o.GameBoardSizeOption);
            Assert.Equal(OnOff.On, o.FriendlyFireOption);
            Assert.Equal(GameQuantity.Tons, o.StrainLevelOne);
            Assert.Equal(GameQuantity.None, o.StrainLevelTwo);
        }

        [Fact]
        public void UnlockFullVersionNeverBuys()
        {
            using var r = Helpers.Start();
            r.ToMainMenu();
            // In the trial, Y on the main menu only shows the account-privileges box. A on that
            // box returns to the menu with trial mode unchanged.
            r.Press(Buttons.Y);
            MessageBoxScreen box = r.WaitFor<MessageBoxScreen>();
            Assert.Equal("Account privileges", Helpers.Field<string>(box, "title"));
            r.Press(Buttons.A);
            r.WaitFor<MainMenuScreen>();
            Assert.True(Guide.IsTrialMode);
        }
    }
}

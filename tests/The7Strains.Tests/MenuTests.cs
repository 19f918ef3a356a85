using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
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
            Assert.True(Helpers.Field<bool>(audio, "autoPlaying"));
            Assert.True(Helpers.Field<bool>(audio, "ambientSoundsPlaying"));
            r.Press(Buttons.A);
            Assert.Equal(PlayerIndex.One, r.WaitFor<MainMenuScreen>().ControllingPlayer);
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
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<HowToPlayScreen>();
            r.Press(Buttons.A);
            r.WaitFor<AboutTheStrainsScreen>();
            r.Press(Buttons.B);
            r.WaitFor<HowToPlayScreen>();
            r.Press(Buttons.Back);
            r.WaitFor<MainMenuScreen>();
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            r.WaitFor<ControllerScreen>();
            r.Press(Buttons.B);
            r.WaitFor<MainMenuScreen>();
        }

        [Fact]
        public void UnlockFullVersionNeverBuys()
        {
            using var r = Helpers.Start();
            r.ToMainMenu();
            r.Press(Buttons.Y);
            MessageBoxScreen box = r.WaitFor<MessageBoxScreen>();
            Assert.Equal("Account privileges", Helpers.Field<string>(box, "title"));
            r.Press(Buttons.A);
            r.WaitFor<MainMenuScreen>();
            Assert.True(Guide.IsTrialMode);
        }
    }
}

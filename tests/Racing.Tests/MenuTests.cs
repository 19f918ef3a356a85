using System.IO;
using System.Xml.Serialization;
using Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace RacingTests
{
    public class MenuTests
    {
        [Fact]
        public void StartOnThePadLoadsTheProfilesSettings()
        {
            // Options saved by an earlier start: kilometres per hour, sound at 4.
            Directory.CreateDirectory(CRacingRunner.SaveFolder);
            CPlayerProfile.TPreferences saved = new CPlayerProfile.TPreferences();
            saved.SetDefaults();
            saved.mSpeedFormat = 1;
            saved.mSoundVolume = 4;

            using var t = new CRacingRunner(keepSaves: true);
            using (FileStream f = File.Create(Path.Combine(CRacingRunner.SaveFolder, "Preferences.sav")))
                new XmlSerializer(typeof(CPlayerProfile.TPreferences)).Serialize(f, saved);

            t.R.Step(30);
            Assert.True(CRacingRunner.IsOpen("StartWindow"));
            Assert.False(CRacingRunner.IsOpen("MainMenu"));

            t.ToMainMenu();
            CPlayerProfile profile = CProfileManager.Global().GetProfile();
            Assert.Equal(PlayerIndex.One, profile.GetIndex());
            Assert.True(profile.StorageDeviceConnected());
            Assert.Equal(4, profile.GetPreferences().mSoundVolume);
            Assert.False(COptionsMenu.GetSpeedIsMPH());
            Assert.Equal("KPH", COptionsMenu.GetSpeedFormat());
        }

        [Fact]
        public void MainMenuOpensEachOfItsScreens()
        {
            using var t = new CRacingRunner();
            t.ToMainMenu();

            // Play, and back.
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("GameModeMenu"));
            t.Press(Buttons.B);
            Assert.True(t.WaitFor("MainMenu"));
            Assert.False(CRacingRunner.IsOpen("GameModeMenu"));

            // Hi-scores, trophies, options, then credits: each opens over the menu and B closes it.
            foreach (string screen in new[] { "HiScoresWindow", "TrophiesWindow", "OptionsMenu" })
            {
                t.Press(Buttons.DPadDown);
                t.Press(Buttons.A);
                Assert.True(t.WaitFor(screen), screen);
                t.Press(Buttons.B);
                t.R.Step(2);
                Assert.False(CRacingRunner.IsOpen(screen), screen);
            }

            // Unlock (a trial): this profile cannot buy, so it is offered a sign-in.
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("ProfileCannotPurchaseDialog"));
            t.Press(Buttons.B);
            Assert.False(CRacingRunner.IsOpen("ProfileCannotPurchaseDialog"));

            t.Press(Buttons.DPadDown);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("CreditsWindow"));
            t.Press(Buttons.B);

            // Exit, in the trial: the menu closes and the offer to buy the game opens.
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("BuyWindow"));
            Assert.False(CRacingRunner.IsOpen("MainMenu"));
            // X would buy; this profile cannot, so it is offered a sign-in instead.
            t.Press(Buttons.X);
            Assert.True(t.WaitFor("ProfileCannotPurchaseDialog"));
            t.Press(Buttons.B);
            t.Press(Buttons.B);
            Assert.True(t.WaitFor("StartWindow"));
        }

        [Fact]
        public void ExitAsksFirstInTheFullGame()
        {
            using var t = new CRacingRunner(trial: false);
            t.ToMainMenu();
            Assert.True(t.R.Get(g => CRacingRunner.IsOpen("MainMenu")));
            // Exit is the last entry; Unlock is hidden in the full game. Up wraps round to it.
            t.Press(Buttons.DPadUp);
            t.Press(Buttons.A);
            Assert.True(t.WaitFor("QuitGameDialog"));
            // "No" keeps the game.
            t.Press(Buttons.DPadDown);
            t.Press(Buttons.A);
            Assert.True(CRacingRunner.IsOpen("MainMenu"));
            t.Press(Buttons.A);
            t.Press(Buttons.A);
            t.R.Step(3);
            Assert.True(t.R.Exited);
        }
    }
}

// One test per job of 011_Zenvozo, each from the program's start, driven through the virtual pad.
using System.Linq;
using IceCream;
using IceCream.Farseer;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zenvozo;
using Zenvozo.Gameplay;
using Zenvozo.Gameplay.Actors;

public class JobTests
{
    [Fact]
    public void FilmLeaderCountsDownToTheTitleAndPressStartClaimsThePad()
    {
        using var r = Play.Start();
        // A fresh game begins in IntroCountdown and reaches PressStart by itself within the 900
        // frames Reach allows by default.
        Assert.Equal(GameState.IntroCountdown, r.State());
        Assert.True(r.Reach(GameState.PressStart));
        // No pad is claimed until Start is pressed; after the press the index becomes 0.
        Assert.Equal(-1, r.Get(g => g.ActiveController));

        r.Press(Buttons.Start);

        Assert.Equal(0, r.Get(g => g.ActiveController));
        Assert.True(r.Reach(GameState.MainMenu));
    }

    [Fact]
    public void MainMenuStartsANewGameThroughLoadingIntoTheFirstCutscene()
    {
        using var r = Play.Start();
        r.ToMainMenu();

        r.Press(Buttons.A);

        // A new game passes through LoadingNewGame before the cutscene, starting at level 1 with
        // three lives. The level's scene becomes the active one.
        Assert.True(r.Reach(GameState.LoadingNewGame));
        Assert.True(r.Reach(GameState.Cutscene));
        Assert.Equal(1, r.Get(g => g.CurrentLevel));
        Assert.Equal(3, r.Get(g => g.Lives));
        Assert.True(r.Get(g => Level.Current.IntroCutScene.IsRunning));
        Assert.Same(r.Get(g => Level.Current.Scene), r.Get(g => SceneManager.ActiveScene));
    }

    [Fact]
    public void MainMenuExitEndsTheProgram()
    {
        using var r = Play.Start();
        r.ToMainMenu();

        // With no Unlock entry, the menu reads Start new game, Credits, Exit. Two presses down
        // from the first entry select Exit.
        r.Press(Buttons.DPadDown);
        r.Press(Buttons.DPadDown);
        r.Press(Buttons.A);
        // The predicate is never true, so this simply runs 120 frames, and its false result is
        // ignored.
        r.StepUntil(g => false, 120);

        Assert.True(r.Exited);
    }

    [Fact]
    public void CreditsScrollAndBReturnsToTheMainMenu()
    {
        using var r = Play.Start();
        r.ToMainMenu();
        r.Press(Buttons.DPadDown);
        r.Press(Buttons.A);
        Assert.True(r.Reach(GameState.ShowCredits));
        r.Step(30);
        // The credits camera's Y rising above 0 within 30 frames shows that the credits scroll.
        Assert.True(r.Get(g => SceneManager.ActiveScene.ActiveCameras[0].Position.Y) > 0);

        r.Press(Buttons.B);

        Assert.True(r.Reach(GameState.MainMenu));
    }

    [Fact]
    public void CutsceneShowsItsDialogLinesAAdvancesAndStartSkips()
    {
        using var r = Play.Start();
        r.ToMainMenu();
        r.Press(Buttons.A);
        Assert.True(r.Reach(GameState.Cutscene));
        string[] Shown() => r.Get(g => Level.Current.Scene.SceneItems.OfType<TextItem>()
            .Where(t => t.Name == "DialogText" && t.Visible && t.Text != null).Select(t => t.Text).ToArray());

        Assert.True(r.StepUntil(g => Shown().Length > 0, 300));
        // The first dialog page fills all four lines, each at most 24 characters.
        Assert.Equal(new[] { "Meet Harold, a gentleman", "spending a vacation on", "the Matterhorn mountain", "with his lovely wife" }, Shown());
        r.Step(10);
        r.Press(Buttons.A);
        // Waits, for at most 600 frames, until the page's first line changes, which shows that A
        // advanced the dialog.
        Assert.True(r.StepUntil(g => Shown().Length > 0 && Shown()[0] != "Meet Harold, a gentleman", 600));
        // The next line begins with a quotation mark, escaped here.
        Assert.Equal("\"Darned! I am out of", Shown()[0]);

        r.Press(Buttons.Start);

        // Start skips the rest of the cutscene: it stops running and the game moves on to the
        // level name banner.
        Assert.True(r.Reach(GameState.LevelNameIntro));
        Assert.False(r.Get(g => Level.Current.IntroCutScene.IsRunning));
    }

    [Fact]
    public void LevelNameBannerLeadsToTheTutorialWhichADismisses()
    {
        using var r = Play.Start();
        r.ToMainMenu();
        r.Press(Buttons.A);
        Assert.True(r.Reach(GameState.Cutscene));
        r.Step(10);
        r.Press(Buttons.Start);
        Assert.True(r.Reach(GameState.LevelNameIntro));
        Assert.True(r.Reach(GameState.Tutorial));
        // The tutorial is a sprite named "Tutorial" in the active scene.
        Assert.True(r.Item<Sprite>("Tutorial").IsRegistered);

        r.Press(Buttons.A);

        Assert.True(r.Reach(GameState.InLevel));
        // Two frames let the dismissed tutorial leave the scene. Thirty more frames check that
        // play stays InLevel.
        r.Step(2);
        Assert.DoesNotContain(r.Get(g => Level.Current.Scene.SceneItems), i => i.Name == "Tutorial");
        r.Step(30);
        Assert.Equal(GameState.InLevel, r.State());
    }

    [Fact]
    public void HeroWalksCrouchesJumpsWhipsHairAttacksAndDashesWithTheHud()
    {
        using var r = Play.Start();
        ZenvozoActorComponent hero = r.ToLevel(floor: true);
        Sprite hairBar = r.Item<Sprite>("HUD_HairBar");
        // Both HUD bars start full, at a source height of 156.
        Assert.Equal(156, hairBar.SourceRectangle.Value.Height);
        Assert.Equal(156, r.Item<Sprite>("HUD_HealthBar").SourceRectangle.Value.Height);

        float x = hero.Owner.Position.X;
        // Holds the stick right for 20 frames; Hold then releases it and runs two more frames. The
        // hero must move more than 20 units and face right.
        r.Hold(new Vector2(1, 0), 20);
        Assert.True(hero.Owner.Position.X > x + 20);
        Assert.False(hero.IsReverse);

        // The stick is set directly, not through Hold, so it stays down until the crouch appears.
        // Hold with zero then releases it.
        r.Do(g => Microsoft.Xna.Framework.Input.VirtualPad.SetThumbSticks(new Vector2(0, -1), Vector2.Zero));
        Assert.True(r.StepUntil(g => hero.CurrentState == ActorStates.Crouch, 30));
        r.Hold(Vector2.Zero, 1);
        Assert.Equal(ActorStates.CrouchUp, hero.CurrentState);
        Assert.True(r.StepUntil(g => hero.IsOnGround, 60));

        float y = hero.Owner.Position.Y;
        r.Press(Buttons.A);
        Assert.Equal(ActorStates.JumpStart, hero.CurrentState);
        // Y falls as the hero rises, so a drop of more than 20 units shows the jump. The next
        // wait, up to 300 frames, lets him land and finish any attack or jump state.
        Assert.True(r.StepUntil(g => hero.Owner.Position.Y < y - 20, 30));
        Assert.True(r.StepUntil(g => hero.IsOnGround && !hero.IsAttacking && hero.CurrentState != ActorStates.JumpStart
            && hero.CurrentState != ActorStates.JumpFall, 300));

        int energy = hero.HairNergy;
        r.Press(Buttons.X);
        Assert.Equal(ActorStates.Attack1, hero.CurrentState);
        // X is expected to cost 7 to 10 energy, Y 17 to 20, and B 47 to 50. Each cost is checked
        // against the energy read just before its press.
        Assert.InRange(hero.HairNergy, energy - 10, energy - 7);
        Assert.True(r.StepUntil(g => hero.IsInputEnabled, 60));

        energy = hero.HairNergy;
        r.Press(Buttons.Y);
        Assert.Equal(ActorStates.Attack2, hero.CurrentState);
        Assert.InRange(hero.HairNergy, energy - 20, energy - 17);
        Assert.True(r.StepUntil(g => hero.IsInputEnabled && hero.IsOnGround, 60));

        energy = hero.HairNergy;
        r.Press(Buttons.B);
        Assert.Equal(ActorStates.Attack3, hero.CurrentState);
        Assert.InRange(hero.HairNergy, energy - 50, energy - 47);
        x = hero.Owner.Position.X;
        // The B attack must carry the hero left, with X falling by more than 20 within 30 frames,
        // though the walk left him facing right.
        Assert.True(r.StepUntil(g => hero.Owner.Position.X < x - 20, 30));
        // About 71 to 80 energy has been spent, and the hair bar has fallen from 156 to under 100.
        Assert.True(hairBar.SourceRectangle.Value.Height < 100);
    }

    [Fact]
    public void PauseMenuResumesAndQuitsToTheMainMenu()
    {
        using var r = Play.Start();
        r.ToLevel();

        // Start in the level pauses both the state machine and the physics. A on the first entry
        // resumes both and keeps the level's scene active.
        r.Press(Buttons.Start);
        Assert.Equal(GameState.PausedGame, r.State());
        Assert.True(r.Get(g => FarseerManager.Instance.IsPaused));
        r.Press(Buttons.A);
        Assert.Equal(GameState.InLevel, r.State());
        Assert.False(r.Get(g => FarseerManager.Instance.IsPaused));
        Assert.Same(r.Get(g => Level.Current.Scene), r.Get(g => SceneManager.ActiveScene));

        r.Press(Buttons.Start);
        // The second pause entry is Quit to menu. Quitting also clears Level.Current.
        r.Press(Buttons.DPadDown);
        r.Press(Buttons.A);

        Assert.True(r.Reach(GameState.MainMenu));
        Assert.Null(Level.Current);
    }

    [Fact]
    public void LastLifeLostOffersTheContinueMenuWhoseYesRestartsTheLevel()
    {
        using var r = Play.Start();
        ZenvozoActorComponent hero = r.ToLevel();
        // Dying with no lives left opens the continue menu and drops Lives to -1.
        r.Do(g => g.Lives = 0);

        r.Do(g => hero.Hurt(hero.MaxHealth, 0));

        Assert.True(r.Reach(GameState.ContinueChoice));
        Assert.Equal(-1, r.Get(g => g.Lives));
        // Animation 0 marks the highlighted entry, so Yes is selected first.
        Assert.Equal(0, r.Item<CompositeEntity>("MenuTextYes").CurrentAnimationID);
        r.Press(Buttons.A);
        Assert.True(r.Reach(GameState.InLevel));
        // Yes restores three lives and a living hero whose initial position is level 1's spawn
        // point.
        Assert.Equal(3, r.Get(g => g.Lives));
        Assert.True(hero.IsAlive);
        Assert.Equal(Level.GetSpawnPos(1), hero.InitialPosition);
    }
}

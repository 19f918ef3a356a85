// The game's state machine: the menus' trial layouts, the continue choice and the trial's end.
using System.Linq;
using IceCream;
using IceCream.Farseer;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zenvozo;
using Zenvozo.Gameplay;
using Zenvozo.Gameplay.Actors;

public class StateMachineTests
{
    [Fact]
    public void InTrialAGamerWhoMayBuyGetsUnlockInTheMainAndPauseMenus()
    {
        // A static flag shared by all tests; the finally block resets it so later tests see a menu
        // without Unlock.
        GamerPrivileges.TestAllowPurchaseContent = true;
        try
        {
            using var r = Play.Start();
            r.ToMainMenu();
            CompositeEntity Text(string name) => r.Item<CompositeEntity>(name);
            Assert.True(Text("MenuTextUnlock").Visible);
            // With Unlock shown, the main menu has four entries, 60 apart and centred on 0.
            Assert.Equal(new[] { -90f, -30f, 30f, 90f }, new[] { "MenuTextStartNewGame", "MenuTextUnlock", "MenuTextCredits", "MenuTextExitGame" }
                .Select(n => Text(n).PositionY));
            // Up from the first entry wraps to Exit. Two presses down then wrap to Start and move
            // on to Unlock.
            r.Press(Buttons.DPadUp);
            Assert.Equal(0, Text("MenuTextExitGame").CurrentAnimationID);
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.DPadDown);
            Assert.Equal(0, Text("MenuTextUnlock").CurrentAnimationID);
            // Choosing Unlock leaves the game in MainMenu, still there after 30 frames.
            r.Press(Buttons.A);
            r.Step(30);
            Assert.Equal(GameState.MainMenu, r.State());

            r.Press(Buttons.DPadUp);
            r.Press(Buttons.A);
            Assert.True(r.Reach(GameState.Cutscene));
            r.Step(10);
            r.Press(Buttons.Start);
            Assert.True(r.Reach(GameState.Tutorial));
            // Start pressed during the tutorial pauses the game.
            r.Press(Buttons.Start);
            Assert.Equal(GameState.PausedGame, r.State());
            // The pause menu with Unlock has three entries, 60 apart and centred on 0. Two presses
            // down reach Quit to menu.
            Assert.Equal(new[] { -60f, 0f, 60f }, new[] { "MenuTextResumeGame", "MenuTextUnlock", "MenuTextQuitToMenu" }
                .Select(n => Text(n).PositionY));
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.DPadDown);
            r.Press(Buttons.A);
            Assert.True(r.Reach(GameState.MainMenu));
        }
        finally
        {
            GamerPrivileges.TestAllowPurchaseContent = false;
        }
    }

    [Fact]
    public void ContinueMenuNoReturnsToTheMainMenu()
    {
        using var r = Play.Start();
        ZenvozoActorComponent hero = r.ToLevel();
        r.Do(g => g.Lives = 0);
        r.Do(g => hero.Hurt(hero.MaxHealth, 0));
        Assert.True(r.Reach(GameState.ContinueChoice));

        // One press down selects No, whose animation 0 marks it as highlighted.
        r.Press(Buttons.DPadDown);
        Assert.Equal(0, r.Item<CompositeEntity>("MenuTextNo").CurrentAnimationID);
        r.Press(Buttons.A);

        Assert.True(r.Reach(GameState.MainMenu));
        Assert.Null(Level.Current);
    }

    /// <summary>
    /// Level 2 (its name banner playing once, as its scene has it), its intro skipped, and the hero
    /// through the boss door (what touching it calls) to a boss (scene data).
    /// </summary>
    static void ToSecondBoss(Games.Tests.GameRunner<GM_Game> r)
    {
        r.ToLevel();
        // Registers a LevelNameIntro template with no key frames, which Play.Template plays once,
        // so level 2's banner ends.
        r.Do(g => Play.Template("LevelNameIntro"));
        r.Do(g => g.StatesManager.ChangeStateTo(GameState.SwitchToNextLevel));
        Assert.True(r.Reach(GameState.Cutscene));
        Assert.Equal(2, r.Get(g => g.CurrentLevel));
        r.Step(10);
        r.Press(Buttons.Start);
        // At level 2 no tutorial stands between the banner and InLevel.
        Assert.True(r.Reach(GameState.InLevel));
        r.Do(g =>
        {
            // The boss goes in as a template at level 2's boss spawn. TeleportToBoss is then
            // called directly, in the place of the door.
            CompositeEntity boss = new CompositeEntity { Name = "Boss", Position = Level.GetBossSpawnPos(2) };
            boss.Components.Add(new BossComponent());
            SceneManager.GlobalDataHolder.TemplateItems.Add(boss);
            Level.Current.TeleportToBoss();
        });
        // TeleportToBoss switches to BossTransition at once, within the same Do.
        Assert.Equal(GameState.BossTransition, r.State());
    }

    [Fact]
    public void TheTrialEndsAtTheSecondLevelsBossAndBLeavesForTheMainMenu()
    {
        using var r = Play.Start();
        ToSecondBoss(r);

        Assert.True(r.Reach(GameState.TrialEnd));
        // At the trial's end the physics is paused. After two frames the "Error" item shows, and B
        // leaves for the main menu.
        Assert.True(r.Get(g => FarseerManager.Instance.IsPaused));
        r.Step(2);
        Assert.True(r.Item<SceneItem>("Error").Visible);
        r.Press(Buttons.B);

        Assert.True(r.Reach(GameState.MainMenu));
    }

    [Fact]
    public void UnlockingTheGameOnTheTrialEndScreenResumesTheBossFight()
    {
        using var r = Play.Start();
        ToSecondBoss(r);
        Assert.True(r.Reach(GameState.TrialEnd));

        // Leaving trial mode moves the game from TrialEnd into the boss fight. The finally block
        // turns trial mode back on for the other tests.
        r.Do(g => Guide.SetTrialMode(false));
        try
        {
            Assert.True(r.Reach(GameState.BossFight));
            Assert.False(r.Get(g => FarseerManager.Instance.IsPaused));
            Assert.Same(r.Get(g => Level.Current.Scene), r.Get(g => SceneManager.ActiveScene));
            // Thirty frames later the game is still in BossFight.
            r.Step(30);
            Assert.Equal(GameState.BossFight, r.State());
        }
        finally
        {
            r.Do(g => Guide.SetTrialMode(true));
        }
    }
}

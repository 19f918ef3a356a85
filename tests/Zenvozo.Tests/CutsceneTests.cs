// The cutscenes' action lists: how dialog text is laid out, every level's script, and the script's run.
using System;
using System.Linq;
using IceCream.SceneItems;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zenvozo;
using Zenvozo.Gameplay;
using Zenvozo.Gameplay.Cutscenes;

public class CutsceneTests
{
    [Fact]
    public void DialogTextWrapsAt24CharactersBreaksAtABarAndHoldsFourLines()
    {
        // The bar forces a break after "Oh!", and the spaces around it are dropped. "What a shame,
        // there's a" is 23 characters, and adding " hair" would make 28, past the 24 limit.
        Assert.Equal(new[] { "Oh!", "What a shame, there's a", "hair in my tea cup." },
            new DialogAction("Oh! | What a shame, there's a hair in my tea cup.").Text);
        Assert.Equal(new[] { "FIN" }, new DialogAction("FIN").Text);
        // Each "twelve chars" is 12 characters, and two of them joined are 25, so each line holds
        // one. Nine of them need nine lines, more than the four allowed. Assert.Throws requires
        // the exact type Exception.
        Assert.Throws<Exception>(() => new DialogAction(string.Join(" ", Enumerable.Repeat("twelve chars", 9))));
    }

    [Fact]
    public void EveryLevelBuildsItsCutsceneAndTheEndingsLeadsToTheCredits()
    {
        using var r = Play.Start();
        r.ToLevel();
        // Forces SwitchToNextLevel four times and checks that levels 2 through 5 each reach a
        // cutscene with at least one action.
        for (int level = 2; level <= 5; level++)
        {
            r.Do(g => g.StatesManager.ChangeStateTo(GameState.SwitchToNextLevel));
            Assert.True(r.Reach(GameState.Cutscene));
            Assert.Equal(level, r.Get(g => g.CurrentLevel));
            Assert.NotEmpty(r.Get(g => Level.Current.IntroCutScene.Actions));
        }
        // After the loop the current level is 5, whose intro is expected to be a CutsceneEnding.
        Assert.IsType<CutsceneEnding>(r.Get(g => Level.Current.IntroCutScene));

        // As in Play.ToLevel, ten frames pass before Start is pressed.
        r.Step(10);
        r.Press(Buttons.Start);

        Assert.True(r.Reach(GameState.ShowCredits));
    }

    [Fact]
    public void TheBloomSwapsHaroldForZenvozoWithinOneUpdate()
    {
        using var r = Play.Start();
        r.ToMainMenu();
        r.Press(Buttons.A);
        Assert.True(r.Reach(GameState.Cutscene));
        // Only items without components are matched, so an item of the same name that carries
        // components is passed over.
        SceneItem Named(string name) => r.Get(g => Level.Current.Scene.SceneItems.First(i => i.Name == name && i.Components.Count == 0));
        SceneItem harold = Named("Harold"), zenvozo = Named("Zenvozo"), bloom = Named("TransformationBloomStart");
        // True while any visible TextItem has text, meaning a dialog is waiting for A.
        bool Dialog() => r.Get(g => Level.Current.Scene.SceneItems.OfType<TextItem>().Any(t => t.Visible && t.Text != null));
        Assert.False(zenvozo.Visible);

        // Advances the dialog with A until Harold hides. Each stop checks that exactly one of
        // Harold and Zenvozo is visible, so both never show, or hide, on the same frame.
        while (harold.Visible)
        {
            Assert.True(r.StepUntil(g => !harold.Visible || Dialog(), 600));
            Assert.Equal(harold.Visible, !zenvozo.Visible);
            if (harold.Visible)
            {
                r.Step(6);
                r.Press(Buttons.A);
            }
        }

        Assert.True(zenvozo.Visible);
        // Once the swap is done the bloom item is hidden too.
        Assert.False(bloom.Visible);
    }
}

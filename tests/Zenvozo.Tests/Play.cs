// Drives GM_Game from its start through the virtual pad, and gives the blank scenes of
// stubs/IceCream the little scene data some jobs rest on (the key frames the code waits for, a
// floor, a boss).
using System.Linq;
using Games.Tests;
using IceCream;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Zenvozo;
using Zenvozo.Gameplay;
using Zenvozo.Gameplay.Actors;
using Zenvozo.Gameplay.Platforms;

static class Play
{
    /// <summary>A new game; the death fade passes its "black" key frame, as the scenes have it.</summary>
    public static GameRunner<GM_Game> Start()
    {
        return new GameRunner<GM_Game>(() =>
        {
            GM_Game game = new GM_Game();
            Template("FadeDeath", "black");
            return game;
        });
    }

    /// <summary>Scene data: a template that plays its animation once, passing the named key frames.</summary>
    public static CompositeEntity Template(string name, params string[] keyFrames)
    {
        CompositeEntity template = new CompositeEntity { Name = name };
        CompositeAnimation animation = template.Animations[0];
        animation.LoopMax = 1;
        for (int i = 0; i < keyFrames.Length; i++)
            animation.KeyFrames.Add(new CompositeKeyFrame(keyFrames[i], 0.05f * (i + 1), 5) { Parent = animation });
        SceneManager.GlobalDataHolder.TemplateItems.Add(template);
        return template;
    }

    public static GameState State(this GameRunner<GM_Game> r)
    {
        return r.Get(g => g.StatesManager.GameState);
    }

    public static bool Reach(this GameRunner<GM_Game> r, GameState state, int maxFrames = 900)
    {
        return r.StepUntil(g => g.StatesManager.GameState == state, maxFrames);
    }

    /// <summary>An item of the active scene by its name.</summary>
    public static T Item<T>(this GameRunner<GM_Game> r, string name) where T : SceneItem
    {
        return r.Get(g => SceneManager.ActiveScene.SceneItems.OfType<T>().First(i => i.Name == name));
    }

    public static void ToMainMenu(this GameRunner<GM_Game> r)
    {
        Assert.True(r.Reach(GameState.PressStart));
        r.Press(Buttons.Start);
        Assert.True(r.Reach(GameState.MainMenu));
    }

    /// <summary>
    /// Main menu, Start new game, the intro cutscene skipped: level 1 in play, tutorial dismissed.
    /// With floor, a platform (scene data) lies under the hero's spawn point, made by the game's own
    /// PlatformComponent, and the hero stands on it.
    /// </summary>
    public static ZenvozoActorComponent ToLevel(this GameRunner<GM_Game> r, bool floor = false)
    {
        r.ToMainMenu();
        r.Press(Buttons.A);
        Assert.True(r.Reach(GameState.Cutscene));
        if (floor)
            r.Do(g =>
            {
                Sprite platformItem = new Sprite { Name = "Floor", Position = Level.Current.LevelSpawnPos + new Vector2(-2000, 300), Scale = new Vector2(8000, 40) };
                PlatformComponent platform = new PlatformComponent();
                platformItem.Components.Add(platform);
                Level.Current.Scene.RegisterSceneItem(platformItem);
                platform.CreatePolygon();
            });
        r.Step(10);
        r.Press(Buttons.Start);
        Assert.True(r.Reach(GameState.Tutorial));
        r.Press(Buttons.A);
        Assert.True(r.Reach(GameState.InLevel));
        ZenvozoActorComponent hero = r.Get(g => Level.Current.Zenvozo);
        if (floor)
            Assert.True(r.StepUntil(g => hero.IsOnGround, 300));
        return hero;
    }

    public static void Hold(this GameRunner<GM_Game> r, Vector2 leftStick, int frames)
    {
        r.Do(g => Microsoft.Xna.Framework.Input.VirtualPad.SetThumbSticks(leftStick, Vector2.Zero));
        r.Step(frames);
        r.Do(g => Microsoft.Xna.Framework.Input.VirtualPad.SetThumbSticks(Vector2.Zero, Vector2.Zero));
        r.Step(2);
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Games.Tests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace The7Strains.Tests
{
    /// <summary>The running game's screen stack and private state, and input for pads the
    /// virtual pad does not drive.</summary>
    static class Helpers
    {
        public static GameRunner<The7StrainsGame> Start()
        {
            return new GameRunner<The7StrainsGame>(() => new The7StrainsGame());
        }

        public static ScreenManager Screens(this GameRunner<The7StrainsGame> r)
        {
            return r.Game.Components.OfType<ScreenManager>().First();
        }

        public static Screen Top(this GameRunner<The7StrainsGame> r)
        {
            return r.Screens().GetScreens().LastOrDefault();
        }

        /// <summary>Steps until a screen of type T is on top and takes input.</summary>
        public static T WaitFor<T>(this GameRunner<The7StrainsGame> r, int maxFrames = 600) where T : Screen
        {
            Assert.True(r.StepUntil(g => r.Top() is T && r.Top().IsActive, maxFrames), typeof(T).Name + " not reached; top is " + r.Top());
            return (T)r.Top();
        }

        /// <summary>From the start to the main menu: the splashes, then Start on the title.</summary>
        public static MainMenuScreen ToMainMenu(this GameRunner<The7StrainsGame> r)
        {
            r.WaitFor<PressStartScreen>(900);
            r.Press(Buttons.Start);
            return r.WaitFor<MainMenuScreen>();
        }

        /// <summary>Main menu, Play, pad 1 joins the lobby; the lobby's options.</summary>
        public static GameOptions ToLobbyWithPlayer(this GameRunner<The7StrainsGame> r)
        {
            r.ToMainMenu();
            r.Press(Buttons.A);
            PlayersMenuScreen lobby = r.WaitFor<PlayersMenuScreen>();
            r.Press(Buttons.A);
            return lobby.GameOptions;
        }

        /// <summary>Lobby, quick setup, Start: the game screen at its round start.</summary>
        public static GameScreen ToGame(this GameRunner<The7StrainsGame> r)
        {
            r.ToLobbyWithPlayer();
            r.Press(Buttons.Start);
            r.WaitFor<SimplePlayMenuScreen>();
            r.Press(Buttons.Start);
            r.WaitFor<LoadingScreen>();
            return r.WaitFor<GameScreen>(900);
        }

        /// <summary>Straight from the start to a game with these options and a player on each pad.</summary>
        public static GameScreen Play(this GameRunner<The7StrainsGame> r, GameOptions options, params PlayerIndex[] pads)
        {
            string[] colors = { "Blue", "Green", "Orange", "Purple", "Red" };
            r.Do(g =>
            {
                foreach (PlayerIndex pad in pads)
                {
                    PlayerOptions player = new PlayerOptions();
                    player.PlayerIndex = pad;
                    player.Gamertag = "Player" + ((int)pad + 1);
                    player.ColorIndex = (int)pad;
                    player.FontColor = Color.White;
                    player.PlayerColorTexture = g.Content.Load<Texture2D>("Images/Players/Player" + colors[(int)pad]);
                    player.PlayerIndexTexture = g.Content.Load<Texture2D>("Images/Players/PlayerIndex" + colors[(int)pad]);
                    options.Players.Add(player);
                }
                LoadingScreen.Load(r.Screens(), true, null, new GameScreen(options));
            });
            return r.WaitFor<GameScreen>();
        }

        public static List<StrainGameAsset> Strains(GameScreen game)
        {
            return Field<List<StrainGameAsset>>(Field<StrainManager>(game, "strainManager"), "strains");
        }

        /// <summary>Once the player is vulnerable and a strain is alive, puts the strain beside the
        /// player and steps until it has caught them.</summary>
        public static void InfectByStrain(this GameRunner<The7StrainsGame> r, GameScreen game, PlayerGameAsset player)
        {
            Assert.True(r.StepUntil(g => player.IsVulnerable && Strains(game).Any(s => s.StrainState == StrainState.Alive), 600));
            StrainGameAsset strain = Strains(game).First(s => s.StrainState == StrainState.Alive);
            r.Do(g => strain.Position = player.Position + new Vector2(30, 0));
            Assert.True(r.StepUntil(g => player.PlayerState == PlayerState.Infected, 300));
        }

        /// <summary>The value of a field, public or not, of the object or its base classes.</summary>
        public static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f != null)
                    return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        /// <summary>An input frame in which pad <paramref name="pad"/> newly presses <paramref name="buttons"/>.</summary>
        public static InputState PadPress(PlayerIndex pad, Buttons buttons)
        {
            InputState input = new InputState();
            input.CurrentGamePadStates[(int)pad] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(),
                new GamePadButtons(buttons), new GamePadDPad());
            return input;
        }
    }
}

using System;
using System.IO;
using System.Reflection;
using Framework.Gui;
using Games.Tests;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace RacingTests
{
    /// <summary>
    /// The game started as the player starts it, with its saves in a folder of the test's own,
    /// and the ways through its menus with the pad.
    /// </summary>
    public sealed class CRacingRunner : IDisposable
    {
        public readonly GameRunner<Game1> R;

        /// <summary>The profile's storage container: the game's title under the data folder.</summary>
        public static readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "racing-tests", "Games",
            Assembly.GetEntryAssembly().GetName().Name, "Racing");

        /// <summary>Starts the game; the saves of an earlier start are kept only if asked.</summary>
        public CRacingRunner(bool keepSaves = false, bool trial = true)
        {
            string data = Path.Combine(Path.GetTempPath(), "racing-tests");
            if (!keepSaves && Directory.Exists(data))
                Directory.Delete(data, true);
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            Guide.SetTrialMode(trial);
            R = new GameRunner<Game1>(() => new Game1());
        }

        public static bool IsOpen(string window)
        {
            CWindow w = CWindowManager.GetWindow(window);
            return w != null && w.GetState() == CWindow.EState.OPEN;
        }

        public bool WaitFor(string window, int frames = 600)
        {
            return R.StepUntil(g => IsOpen(window), frames);
        }

        /// <summary>Presses a button and lets the game take it in.</summary>
        public void Press(Buttons button, int times = 1)
        {
            for (int i = 0; i < times; i++)
                R.Press(button);
        }

        /// <summary>Start on the pad, then to the main menu.</summary>
        public void ToMainMenu()
        {
            R.Step(5);
            Press(Buttons.Start);
            if (!WaitFor("MainMenu"))
                throw new Exception("no main menu");
        }

        public void Screenshot(string name)
        {
            R.Do(g =>
            {
                var pp = g.GraphicsDevice.PresentationParameters;
                var pixels = new Microsoft.Xna.Framework.Color[pp.BackBufferWidth * pp.BackBufferHeight];
                g.GraphicsDevice.GetBackBufferData(pixels);
                using var tex = new Microsoft.Xna.Framework.Graphics.Texture2D(g.GraphicsDevice, pp.BackBufferWidth, pp.BackBufferHeight);
                tex.SetData(pixels);
                using var f = File.Create(Path.Combine(Path.GetTempPath(), name + ".png"));
                tex.SaveAsPng(f, pp.BackBufferWidth, pp.BackBufferHeight);
            });
        }

        public void Dispose()
        {
            R.Dispose();
            Guide.SetTrialMode(true);
        }
    }
}

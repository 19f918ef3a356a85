using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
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

        /// <summary>The data folder: in the test's output, so that runs of other checkouts at the
        /// same time (each deletes its saves at the start of a test) do not share it.</summary>
        static readonly string s_data = Path.Combine(AppContext.BaseDirectory, "racing-tests");

        /// <summary>The profile's storage container: the game's title under the data folder.</summary>
        public static readonly string SaveFolder = Path.Combine(s_data, "Games",
            Assembly.GetEntryAssembly().GetName().Name, "Racing");

        /// <summary>Starts the game; the saves of an earlier start are kept only if asked.</summary>
        public CRacingRunner(bool keepSaves = false, bool trial = true)
        {
            if (!keepSaves && Directory.Exists(s_data))
                Directory.Delete(s_data, true);
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", s_data);
            Guide.SetTrialMode(trial);
            R = new GameRunner<Game1>(() => new Game1());
        }

        static readonly FieldInfo s_previousTicks = typeof(Microsoft.Xna.Framework.Game).GetField("_previousTicks", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo s_gameTimer = typeof(Microsoft.Xna.Framework.Game).GetField("_gameTimer", BindingFlags.NonPublic | BindingFlags.Instance);

        /// <summary>Game time a frame stands for (0: the real time, as the game runs).</summary>
        public int FrameMilliseconds;

        /// <summary>Steps the game; with FrameMilliseconds set each frame is that long in game time,
        /// so a race takes less of the test's time than of the player's.</summary>
        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !R.Exited; i++)
            {
                if (FrameMilliseconds > 0)
                    R.Do(g =>
                    {
                        var timer = (System.Diagnostics.Stopwatch)s_gameTimer.GetValue(g);
                        if (timer != null)
                            s_previousTicks.SetValue(g, timer.Elapsed.Ticks - TimeSpan.FromMilliseconds(FrameMilliseconds).Ticks);
                    });
                R.Step();
            }
        }

        public bool StepUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                Step();
            return condition();
        }

        public static bool IsOpen(string window)
        {
            CWindow w = CWindowManager.GetWindow(window);
            return w != null && w.GetState() == CWindow.EState.OPEN;
        }

        public bool WaitFor(string window, int frames = 600)
        {
            return StepUntil(() => IsOpen(window), frames);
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

        /// <summary>Main menu, then Play.</summary>
        public void ToGameModeMenu()
        {
            ToMainMenu();
            Press(Buttons.A);
            if (!WaitFor("GameModeMenu"))
                throw new Exception("no game mode menu");
        }

        /// <summary>From the race setup: down to an entry, and the spinner beside it to the left.</summary>
        public void SetSpinner(int entry, int stepsLeft)
        {
            Press(Buttons.DPadDown, entry);
            Press(Buttons.DPadLeft, stepsLeft);
            Press(Buttons.DPadUp, entry);
        }

        /// <summary>Up from the first entry of the race setup (Car) wraps round to Start race.</summary>
        public void StartRace()
        {
            Press(Buttons.DPadUp);
            Press(Buttons.A);
            if (!WaitFor("LoadingWindow") || !WaitFor("RaceWindow") || !StepUntil(() => !IsOpen("LoadingWindow"), 1200))
                throw new Exception("no race");
        }

        /// <summary>The race of the race window that is open (or of the one named).</summary>
        public static CRace Race(string window = "RaceWindow")
        {
            return (CRace)Field(CWindowManager.GetWindow(window), "mRace");
        }

        public static string Label(string window, string name)
        {
            return ((CLabel)CWindowManager.GetChildWindow(window, name)).GetText();
        }

        /// <summary>A save file of the profile.</summary>
        public static T Load<T>(string file)
        {
            using (FileStream f = File.OpenRead(Path.Combine(SaveFolder, file)))
                return (T)new XmlSerializer(typeof(T)).Deserialize(f);
        }

        public static void Save<T>(string file, T data)
        {
            Directory.CreateDirectory(SaveFolder);
            using (FileStream f = File.Create(Path.Combine(SaveFolder, file)))
                new XmlSerializer(typeof(T)).Serialize(f, data);
        }

        public static object Field(object o, string name)
        {
            return o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static CDriver Human(CRace race)
        {
            for (int i = 0; i < race.GetResults().Size(); i++)
                if (race.GetResults().Get(i).IsHuman())
                    return race.GetResults().Get(i);
            return null;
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
            // MonoGame's media player outlives the game: the next test starts it afresh.
            R.Do(g => Microsoft.Xna.Framework.Media.MediaPlayer.Stop());
            R.Dispose();
            Guide.SetTrialMode(true);
        }
    }
}

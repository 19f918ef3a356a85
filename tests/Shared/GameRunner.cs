// Steps a real MonoGame Game under Xvfb for the parts' tests. Every call that touches
// the game (creating it, stepping frames, calling into it) runs on one thread of its own,
// the thread that owns the game's window and GL context; between calls the game is idle,
// so a test may read its state directly.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Games.Tests
{
    public sealed class GameRunner<T> : IDisposable where T : Game
    {
        static readonly BlockingCollection<Action> s_work = new BlockingCollection<Action>();
        static readonly Thread s_thread = StartThread();

        static Thread StartThread()
        {
            var thread = new Thread(() => { foreach (var work in s_work.GetConsumingEnumerable()) work(); });
            thread.IsBackground = true;
            thread.Name = "Game";
            thread.Start();
            return thread;
        }

        /// <summary>Runs <paramref name="work"/> on the game thread and waits for it.</summary>
        public static R OnGameThread<R>(Func<R> work)
        {
            if (Thread.CurrentThread == s_thread)
                return work();
            R result = default(R);
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                s_work.Add(() =>
                {
                    try { result = work(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
            return result;
        }

        public T Game { get; private set; }

        /// <summary>True once the game asked to exit (Game.Exit).</summary>
        public bool Exited { get; private set; }

        /// <summary>Frames stepped since the start.</summary>
        public int Frames { get; private set; }

        static readonly FieldInfo s_timer = typeof(Game).GetField("_gameTimer", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo s_previousTicks = typeof(Game).GetField("_previousTicks", BindingFlags.NonPublic | BindingFlags.Instance);
        static readonly FieldInfo s_accumulated = typeof(Game).GetField("_accumulatedElapsedTime", BindingFlags.NonPublic | BindingFlags.Instance);

        readonly object m_platform;
        readonly MethodInfo m_pumpEvents;

        /// <summary>Creates the game (with the working folder at the test's output, where
        /// Content/ is, and the virtual pad on PlayerIndex.One) and runs its first frame:
        /// Initialize, LoadContent, one Update and Draw.</summary>
        public GameRunner(Func<T> create)
        {
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            Game = OnGameThread(() => { VirtualPad.Start(); return create(); });
            Game.Exiting += (s, e) => Exited = true;
            m_platform = typeof(Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(Game);
            m_pumpEvents = m_platform?.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
            Step();
            // Run shows the window (made in the first frame) and RunOneFrame does not; a hidden
            // window gets neither keys nor mouse moves.
            var show = (Delegate)typeof(Game).Assembly.GetType("Sdl+Window")?.GetField("Show")?.GetValue(null);
            Do(g => show?.DynamicInvoke(g.Window.Handle));
        }

        /// <summary>Runs <paramref name="frames"/> frames (each a fixed 1/60 s step unless the
        /// game says otherwise), handling the window's events (keys, mouse) before each.</summary>
        public void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !Exited; i++)
                OnGameThread(() =>
                {
                    m_pumpEvents?.Invoke(m_platform, null);
                    // One fixed step a frame, however long the last frame took: the game forgets
                    // the time since, else a slow frame under Xvfb is made up with extra Updates.
                    // The clock stands still through the tick, so a pause before Tick reads it (a
                    // busy machine, the sleep of an inactive window) adds no Update either.
                    System.Diagnostics.Stopwatch timer = Game.IsFixedTimeStep ? s_timer?.GetValue(Game) as System.Diagnostics.Stopwatch : null;
                    if (timer != null)
                    {
                        timer.Stop();
                        s_previousTicks.SetValue(Game, timer.Elapsed.Ticks);
                        s_accumulated.SetValue(Game, Game.TargetElapsedTime);
                    }
                    // RunOneFrame calls BeginRun on every call; Run calls it once, so the frames
                    // after the first are ticks.
                    if (Frames == 0)
                        Game.RunOneFrame();
                    else
                        Game.Tick();
                    timer?.Start();
                    Frames++;
                    return 0;
                });
        }

        /// <summary>Steps until <paramref name="condition"/> holds; false if it did not within
        /// <paramref name="maxFrames"/>.</summary>
        public bool StepUntil(Func<T, bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition(Game))
                    return true;
                if (Exited)
                    return false;
                Step();
            }
            return condition(Game);
        }

        /// <summary>Steps for a span of game time.</summary>
        public void StepSeconds(double seconds) => Step((int)Math.Ceiling(seconds * 60));

        /// <summary>Holds <paramref name="buttons"/> on the virtual pad for one frame, then lets go
        /// for one. VirtualPad.SetButtons/SetThumbSticks/SetTriggers (through Do) hold longer.</summary>
        public void Press(Buttons buttons)
        {
            Do(g => VirtualPad.SetButtons(buttons, true));
            Step();
            Do(g => VirtualPad.SetButtons(buttons, false));
            Step();
        }

        /// <summary>Runs <paramref name="action"/> on the game thread (for calls that draw or load).</summary>
        public void Do(Action<T> action) => OnGameThread(() => { action(Game); return 0; });

        /// <summary>Reads a value on the game thread.</summary>
        public R Get<R>(Func<T, R> read) => OnGameThread(() => read(Game));

        public void Dispose()
        {
            if (Game != null)
                OnGameThread(() => { Game.Dispose(); return 0; });
            Game = null;
            // Disposing the game shut OpenAL down, but MonoGame sets its sound system up only
            // once a process: marked as not set up, it is set up again for the next game.
            FieldInfo soundState = typeof(Microsoft.Xna.Framework.Audio.SoundEffect).GetField("_systemState", BindingFlags.NonPublic | BindingFlags.Static);
            soundState?.SetValue(null, Enum.ToObject(soundState.FieldType, 0));
        }
    }
}

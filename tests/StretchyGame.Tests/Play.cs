using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Games.Tests;
using Microsoft.Xna.Framework;
using OverlayDrawing;

namespace StretchyGame.Tests
{
    /// <summary>
    /// The game from its start, driven by xdotool's mouse and keys on the test's
    /// display (where the window sits at the top left); its state is read from Game1's fields.
    /// </summary>
    static class Play
    {
        public static GameRunner<Game1> Start()
        {
            var r = new GameRunner<Game1>(() => new Game1());
            r.StepUntil(g => Hero(g).rightArm.Retracted && Hero(g).leftArm.Retracted, 120);
            return r;
        }

        public static T F<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static void Set(object o, string name, object value)
        {
            o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
        }

        public static Hero Hero(Game1 g) { return F<Hero>(g, "hero"); }
        public static ContinuousWorld World(Game1 g) { return F<ContinuousWorld>(g, "continuousWorld"); }
        public static BadGuy BadGuy(Game1 g) { return F<BadGuy>(g, "badGuy"); }
        public static int Explosions(Game1 g) { return F<IList>(F<ExplodingTiles>(g, "explodingBlocks"), "inProgress").Count; }

        /// <summary>The texts of the game-over and distance overlay as last drawn.</summary>
        public static string[] Texts(Game1 g)
        {
            var buffer = F<IEnumerable>(F<Overlay>(g, "uiTextOverlay"), "textBuffer");
            return buffer.Cast<object>().Select(t => F<string>(t, "text")).ToArray();
        }

        public static void X(string args)
        {
            using (var p = Process.Start("xdotool", args))
                p.WaitForExit();
        }

        /// <summary>Puts the cursor on a world point.</summary>
        public static void MoveTo(GameRunner<Game1> r, Vector2 world)
        {
            var p = r.Get(g => g.Camera.WorldToClient(world) + new Vector2(g.Window.ClientBounds.X, g.Window.ClientBounds.Y));
            X($"mousemove {(int)p.X} {(int)p.Y}");
            r.Step(2);
        }

        public static void Click(GameRunner<Game1> r, Vector2 world, int button = 1)
        {
            MoveTo(r, world);
            X($"mousedown {button}");
            r.Step(3);
            X($"mouseup {button}");
            r.Step(3);
        }

        public static void Key(GameRunner<Game1> r, string key)
        {
            X($"keydown {key}");
            r.Step(3);
            X($"keyup {key}");
            r.Step(3);
        }

        /// <summary>Moves the hero and his arms as the game's rebase does.</summary>
        public static void Shift(GameRunner<Game1> r, Vector2 delta)
        {
            r.Do(g => Hero(g).Rebase(delta, 0));
        }
    }
}

// Stand-in for the Xbox 360 controller (README.md, "The virtual pad"): with VIRTUAL_PAD=1, pad 1
// is a virtual SDL game controller, made through the SDL2 library that MonoGame loaded and driven
// from the keyboard, so that pad-only screens can be used under Xvfb with xdotool. Every program
// calls StartIfAsked before Main (stubs/Xna/Link); tests drive the pad through the internal members.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Input
{
    public static unsafe class VirtualPad
    {
        // SDL_GameControllerButton order: a game controller made by SDL_JoystickAttachVirtual maps
        // its buttons onto these one to one, its axes onto left x/y, right x/y, left/right trigger.
        static readonly Buttons[] s_order =
        {
            Buttons.A, Buttons.B, Buttons.X, Buttons.Y, Buttons.Back, Buttons.BigButton, Buttons.Start,
            Buttons.LeftStick, Buttons.RightStick, Buttons.LeftShoulder, Buttons.RightShoulder,
            Buttons.DPadUp, Buttons.DPadDown, Buttons.DPadLeft, Buttons.DPadRight
        };

        static bool s_started;
        static IntPtr s_sdl, s_joystick;
        static Buttons s_buttons;
        static Vector2 s_left, s_right, s_triggers;

        /// <summary>Run before Main by every program: with VIRTUAL_PAD=1, starts the pad.</summary>
        public static void StartIfAsked()
        {
            if (Environment.GetEnvironmentVariable("VIRTUAL_PAD") == "1")
                Start();
        }

        /// <summary>Attaches the pad now if MonoGame's SDL runs, and again at each SDL_Init
        /// (each Game) from then on.</summary>
        internal static void Start()
        {
            if (!s_started)
            {
                s_started = true;
                Type sdl = typeof(Game).Assembly.GetType("Sdl", true);
                RuntimeHelpers.RunClassConstructor(sdl.TypeHandle);
                s_sdl = (IntPtr)sdl.GetField("NativeLibrary", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(null);
                Replace(sdl, "SDL_Init", nameof(Init));
                Replace(sdl, "Quit", nameof(Quit));
            }
            if (s_joystick == IntPtr.Zero && ((delegate* unmanaged<uint, uint>)Export("SDL_WasInit"))(0x2000) != 0)
                Attach();
        }

        /// <summary>For tests, on the game thread: holds or lets go of <paramref name="buttons"/>
        /// (a trigger or a thumbstick direction is pulled or pushed fully) until said otherwise.</summary>
        internal static void SetButtons(Buttons buttons, bool down)
        {
            s_buttons = down ? s_buttons | buttons : s_buttons & ~buttons;
            Update();
        }

        /// <summary>For tests, on the game thread: holds the thumbsticks (XNA axes, up positive).</summary>
        internal static void SetThumbSticks(Vector2 left, Vector2 right)
        {
            s_left = left;
            s_right = right;
            Update();
        }

        /// <summary>For tests, on the game thread: holds the triggers (0 to 1).</summary>
        internal static void SetTriggers(float left, float right)
        {
            s_triggers = new Vector2(left, right);
            Update();
        }

        // Points one of MonoGame's SDL delegates at the method of that name here.
        static void Replace(Type type, string field, string method)
        {
            FieldInfo f = type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            f.SetValue(null, Delegate.CreateDelegate(f.FieldType, typeof(VirtualPad).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic)));
        }

        static IntPtr Export(string name) => NativeLibrary.GetExport(s_sdl, name);

        static int Init(int flags)
        {
            int result = ((delegate* unmanaged<int, int>)Export("SDL_Init"))(flags);
            if (result == 0 && s_joystick == IntPtr.Zero)
                Attach();
            return result;
        }

        static void Quit()
        {
            s_joystick = IntPtr.Zero;
            ((delegate* unmanaged<void>)Export("SDL_Quit"))();
        }

        // A game controller (SDL_JOYSTICK_TYPE_GAMECONTROLLER) of 6 axes, the buttons of s_order and
        // no hat. SDL sends SDL_JOYDEVICEADDED for it, on which MonoGame opens it as the next free pad.
        static void Attach()
        {
            int index = ((delegate* unmanaged<int, int, int, int, int>)Export("SDL_JoystickAttachVirtual"))(1, 6, s_order.Length, 0);
            if (index < 0)
                throw new InvalidOperationException("SDL_JoystickAttachVirtual: " + Marshal.PtrToStringUTF8(((delegate* unmanaged<IntPtr>)Export("SDL_GetError"))()));
            s_joystick = ((delegate* unmanaged<int, IntPtr>)Export("SDL_JoystickOpen"))(index);
            ((delegate* unmanaged<delegate* unmanaged<IntPtr, IntPtr, int>, IntPtr, void>)Export("SDL_AddEventWatch"))(&OnEvent, IntPtr.Zero);
            Update();
        }

        // Called by SDL for every event as it is queued; SDL_PumpEvents then updates the joysticks.
        [UnmanagedCallersOnly]
        static int OnEvent(IntPtr userdata, IntPtr e)
        {
            uint type = *(uint*)e;
            if (type == 0x300 || type == 0x301) // SDL_KEYDOWN, SDL_KEYUP
            {
                Buttons buttons = KeyButtons(*(int*)((byte*)e + 20)); // keysym.sym
                if (buttons != 0)
                {
                    s_buttons = type == 0x300 ? s_buttons | buttons : s_buttons & ~buttons;
                    Apply();
                }
            }
            return 1;
        }

        static Buttons KeyButtons(int key)
        {
            switch (key)
            {
                case 0x40000052: return Buttons.DPadUp | Buttons.LeftThumbstickUp;
                case 0x40000051: return Buttons.DPadDown | Buttons.LeftThumbstickDown;
                case 0x40000050: return Buttons.DPadLeft | Buttons.LeftThumbstickLeft;
                case 0x4000004F: return Buttons.DPadRight | Buttons.LeftThumbstickRight;
                case 0x40000060: return Buttons.DPadUp;         // keypad 8, 2, 4, 6: the D-pad alone,
                case 0x4000005A: return Buttons.DPadDown;       // for menus that take both it and
                case 0x4000005C: return Buttons.DPadLeft;       // the stick
                case 0x4000005E: return Buttons.DPadRight;
                case 'n': return Buttons.Start;                 // keys that no part's keyboard code
                case '\b': return Buttons.Back;                 // reads (010's PC keys are never bound)
                case 'z': return Buttons.A;
                case 'x': return Buttons.B;
                case 'c': return Buttons.X;
                case 'v': return Buttons.Y;
                case 'q': return Buttons.LeftShoulder;
                case 'e': return Buttons.RightShoulder;
                case '1': return Buttons.LeftTrigger;
                case '3': return Buttons.RightTrigger;
                case 'i': return Buttons.RightThumbstickUp;
                case 'j': return Buttons.RightThumbstickLeft;
                case 'k': return Buttons.RightThumbstickDown;
                case 'l': return Buttons.RightThumbstickRight;
                default: return 0;
            }
        }

        static void Update()
        {
            Apply();
            ((delegate* unmanaged<void>)Export("SDL_JoystickUpdate"))();
        }

        // Sets the virtual joystick's buttons and axes from the held state.
        static void Apply()
        {
            if (s_joystick == IntPtr.Zero)
                return;
            var button = (delegate* unmanaged<IntPtr, int, byte, int>)Export("SDL_JoystickSetVirtualButton");
            for (int i = 0; i < s_order.Length; i++)
                button(s_joystick, i, (byte)((s_buttons & s_order[i]) != 0 ? 1 : 0));
            Vector2 left = s_left + new Vector2(Held(Buttons.LeftThumbstickRight) - Held(Buttons.LeftThumbstickLeft), Held(Buttons.LeftThumbstickUp) - Held(Buttons.LeftThumbstickDown));
            Vector2 right = s_right + new Vector2(Held(Buttons.RightThumbstickRight) - Held(Buttons.RightThumbstickLeft), Held(Buttons.RightThumbstickUp) - Held(Buttons.RightThumbstickDown));
            var axis = (delegate* unmanaged<IntPtr, int, short, int>)Export("SDL_JoystickSetVirtualAxis");
            axis(s_joystick, 0, Stick(left.X));
            axis(s_joystick, 1, Stick(-left.Y));
            axis(s_joystick, 2, Stick(right.X));
            axis(s_joystick, 3, Stick(-right.Y));
            axis(s_joystick, 4, Trigger(Math.Max(s_triggers.X, Held(Buttons.LeftTrigger))));
            axis(s_joystick, 5, Trigger(Math.Max(s_triggers.Y, Held(Buttons.RightTrigger))));
        }

        static float Held(Buttons button) => (s_buttons & button) != 0 ? 1 : 0;

        static short Stick(float value)
        {
            value = MathHelper.Clamp(value, -1, 1);
            return (short)(value < 0 ? value * 32768 : value * 32767);
        }

        // A trigger's joystick axis runs from -32768 (let go) to 32767 (pulled fully).
        static short Trigger(float value) => (short)(MathHelper.Clamp(value, 0, 1) * 65535 - 32768);
    }
}

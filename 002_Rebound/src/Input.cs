using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Rebound
{
    /// <summary>
    /// Reads the four pads once a frame. Presses on any pad become menu events for StateManager;
    /// the fighters read their own pad through Pressed and Down.
    /// </summary>
    class Input
    {
        private GamePadState[] current = new GamePadState[4];
        private GamePadState[] previous = new GamePadState[4];
        private List<Event> events = new List<Event>();
        private PlayerIndex lastPlayerToPressA = PlayerIndex.One;

        /// <summary>
        /// The pad whose A chose the last menu item.
        /// </summary>
        public PlayerIndex LastPlayerToPressA
        {
            get { return lastPlayerToPressA; }
        }

        /// <summary>
        /// The menu events of this frame, in pad order.
        /// </summary>
        public List<Event> Events
        {
            get { return events; }
        }

        public void Update()
        {
            events.Clear();
            for (int i = 0; i < 4; i++)
            {
                PlayerIndex player = (PlayerIndex)i;
                previous[i] = current[i];
                current[i] = GamePad.GetState(player);

                if (Pressed(player, Buttons.Start))
                    events.Add(Event.PRESS_START);
                if (Pressed(player, Buttons.A))
                {
                    events.Add(Event.MENU_A);
                    lastPlayerToPressA = player;
                }
                if (Pressed(player, Buttons.B))
                    events.Add(Event.MENU_B);
                // The D-pad and the stick count as one direction, so a press of both is one
                // event.
                if (Down(current[i], Buttons.DPadUp, Buttons.LeftThumbstickUp) && !Down(previous[i], Buttons.DPadUp, Buttons.LeftThumbstickUp))
                    events.Add(Event.MENU_UP);
                if (Down(current[i], Buttons.DPadDown, Buttons.LeftThumbstickDown) && !Down(previous[i], Buttons.DPadDown, Buttons.LeftThumbstickDown))
                    events.Add(Event.MENU_DOWN);
            }
        }

        /// <summary>
        /// True on the frame the button goes down.
        /// </summary>
        public bool Pressed(PlayerIndex player, Buttons button)
        {
            return current[(int)player].IsButtonDown(button) && previous[(int)player].IsButtonUp(button);
        }

        /// <summary>
        /// True while either button is held.
        /// </summary>
        public bool Down(PlayerIndex player, Buttons button, Buttons alternative)
        {
            return Down(current[(int)player], button, alternative);
        }

        private static bool Down(GamePadState state, Buttons button, Buttons alternative)
        {
            return state.IsButtonDown(button) || state.IsButtonDown(alternative);
        }
    }
}

/*
 * Tracks which gamepads and the keyboard have joined as players and answers input queries about
 * them. Update must run once per frame: it signs in newly connected pads, or the keyboard when
 * nobody has joined yet. It then shifts each device's cached state from new to old and reads a
 * fresh new one. The edge queries (pressed, released, axis crossings, mouse changes) compare those
 * two snapshots, so they only report changes between consecutive Update calls. Players are
 * addressed by a 1-based game index assigned in sign-in order, which the query methods map back to
 * a list entry and its PlayerIndex.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework; 
using Microsoft.Xna.Framework.Input; 

namespace MiveFen
{
    public class MiveFen_ControllerManager
    {
        private bool m_allowNewControllerSignIn = true;
        /// <summary>
        /// If false no new GamePads can sign in.
        /// </summary>
        public bool AllowNewControllerSignIn
        {
            get { return m_allowNewControllerSignIn; }
            set { m_allowNewControllerSignIn = value; }
        }


        /// <summary>
        /// Signed-in players in sign-in order. Nothing in this class removes entries, and each
        /// sign-in assigns Count + 1, so position i holds game index i + 1.
        /// </summary>
        private List<ActivatedController> m_activatedControllers = new List<ActivatedController>();
        /// <summary>
        /// Pad snapshots keyed by PlayerIndex, filled only for pad players; the keyboard player
        /// never gets an entry. Update copies new into old before refilling new, so the two hold
        /// readings from consecutive Update calls.
        /// </summary>
        private Dictionary<PlayerIndex, GamePadState> m_oldGamePadStates = new Dictionary<PlayerIndex, GamePadState>();
        private Dictionary<PlayerIndex, GamePadState> m_newGamePadStates = new Dictionary<PlayerIndex, GamePadState>();

        /// <summary>
        /// Keyboard and mouse snapshots advance only while a keyboard player is signed in. Until
        /// then old keeps its default value and new keeps the reading taken when the manager was
        /// constructed.
        /// </summary>
        private KeyboardState m_oldKeyboardState;
        private KeyboardState m_newKeyboardState = Keyboard.GetState();

        private MouseState m_oldMouseState; 
        private MouseState m_newMouseState = Mouse.GetState();

        public MiveFen_ControllerManager()
        {
        }

        /// <summary>
        /// Call once per frame before any query. Sign-in runs first, so a pad that joins this frame
        /// has its state copied into the old dictionary below and gets a fresh new entry. The edge
        /// queries can therefore use it right away without a missing key.
        /// </summary>
        public void Update()
        {
            // With sign-in disabled, players who have already signed in are still polled below.
            if (m_allowNewControllerSignIn)
            {
                for (PlayerIndex playerIndex = PlayerIndex.One; playerIndex <= PlayerIndex.Four; playerIndex++)
                {
                    GamePadState temp = GamePad.GetState(playerIndex);
                    if (temp.IsConnected)
                    {
                        // A connected pad signs in unless a pad entry already holds its
                        // PlayerIndex. Keyboard entries are skipped here because the keyboard
                        // player also carries PlayerIndex.One, and a pad on that index must still
                        // be able to join.
                        bool signIn = true;
                        foreach (ActivatedController ac in m_activatedControllers)
                        {
                            if (!ac.IsKeyboard && ac.PlayerIndex == playerIndex)
                                signIn = false;
                        }
                        if (signIn)
                            NewGamePadSignedIn(playerIndex);
                    }
                }
                // With no player signed in and no pad to sign in, the keyboard (and mouse) signs
                // in as a player on its first key press.
                if (m_activatedControllers.Count == 0 && Keyboard.GetState().GetPressedKeys().Length > 0)
                    NewKeyboardControllerSignedIn();
            }
            
            // Last frame's new pad snapshots become this frame's old ones. A copy is needed
            // because new is cleared and refilled just after.
            m_oldGamePadStates.Clear();
            foreach (KeyValuePair<PlayerIndex, GamePadState> kvp in m_newGamePadStates)
            {
                m_oldGamePadStates.Add(kvp.Key, kvp.Value);
            }
            m_newGamePadStates.Clear();
            
            // Update signs the keyboard in only while the list is empty, so through Update it
            // joins at most once and its states shift once per call.
            foreach (ActivatedController ac in m_activatedControllers)
            {
                if (ac.IsKeyboard)
                {
                    // Old takes the previous reading before new is re-read, so WasKeyPressed and
                    // the mouse edges compare consecutive Updates.
                    m_oldKeyboardState = m_newKeyboardState;
                    m_newKeyboardState = Keyboard.GetState();
                    m_oldMouseState = m_newMouseState;
                    m_newMouseState = Mouse.GetState();
                }
                else
                {
                    // A disconnected pad is reported to the game manager on every Update while it
                    // stays disconnected. It keeps its list entry and still gets a snapshot, so
                    // lookups for it keep finding a key.
                    if (!GamePad.GetState(ac.PlayerIndex).IsConnected)
                        ManagerManager.GameManager.HandleGamePadDisconnect(ac.PlayerIndex);
                    m_newGamePadStates.Add(ac.PlayerIndex, GamePad.GetState(ac.PlayerIndex));
                }
            }
            
        }

        /// <summary>
        /// The game index is Count + 1, so indices run 1, 2, 3 in join order regardless of
        /// PlayerIndex; for example, a pad on PlayerIndex.Three that joins first becomes player 1.
        /// Calling this twice for one PlayerIndex makes the dictionary Add below throw, which the
        /// check in Update prevents.
        /// </summary>
        public virtual void NewGamePadSignedIn(PlayerIndex index)
        {
            ActivatedController ac = new ActivatedController();
            ac.PlayerIndex = index;
            ac.PlayerGameIndex = m_activatedControllers.Count + 1;
            m_activatedControllers.Add(ac);
            ManagerManager.GameManager.AddNewPlayer(ac);
            // When sign-in comes from Update, this entry is moved into the old dictionary later in
            // that same call.
            m_newGamePadStates.Add(ac.PlayerIndex, GamePad.GetState(ac.PlayerIndex));
            ManagerManager.LogManager.Log("GamePad player signed in with index: " + index.ToString());
        }

        /// <summary>
        /// Assigns PlayerIndex.One but adds no pad snapshot. Pad-only queries for this player
        /// therefore look up PlayerIndex.One in the pad dictionaries, which hold that key only if a
        /// pad on PlayerIndex.One has also signed in.
        /// </summary>
        public virtual void NewKeyboardControllerSignedIn()
        {
            ActivatedController ac = new ActivatedController();
            ac.PlayerIndex = PlayerIndex.One;
            ac.PlayerGameIndex = m_activatedControllers.Count + 1;
            ac.IsKeyboard = true;
            m_activatedControllers.Add(ac);
            ManagerManager.GameManager.AddNewPlayer(ac);
            ManagerManager.LogManager.Log("Keyboard player signed in");
        }

        /// <summary>
        /// Checking if action has been made.
        /// Is checking on keyboard and/or GamePad!
        /// </summary>
        /// <param name="action">The action to be checked.</param>
        /// <returns>True if the action has been taken otherwise False.</returns>
        public bool CheckAction(int playerGameIndex, string action)
        {
            // The game index must belong to a signed-in player; otherwise the lookup returns -1
            // and the list access throws.
            if (m_activatedControllers[this.GetListIndexFromPlayerGameIndex(playerGameIndex)].IsKeyboard)
            {
                return CheckKeyboardAction(action);
            }
            else if(m_oldGamePadStates.Count > 0 && 
                    !m_activatedControllers[this.GetListIndexFromPlayerGameIndex(playerGameIndex)].IsKeyboard)
            {
                // Reached only once the old pad dictionary is non-empty, which holds after the
                // first Update that runs with a pad signed in; earlier calls fall through to
                // false. Only the action name is passed on, so an override cannot tell which pad
                // asked.
                return CheckGamePadAction(action);
            }

            return false;
           
        }

        /// <summary>
        /// The base version returns false for every non-empty action. A subclass can override it to
        /// map action names onto the key queries below.
        /// </summary>
        public virtual bool CheckKeyboardAction(string action)
        {
            if (action == "")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checking if action has been made.
        /// </summary>
        /// <param name="action">The action to be checked.</param>
        /// <returns>True if the action has been taken otherwise False.</returns>
        public virtual bool CheckGamePadAction(string action)
        {
            if (action == "")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rising edge: true only when the button was up in the old snapshot and down in the new
        /// one, so a held button reports true for a single Update. Both snapshots must hold the
        /// player's PlayerIndex, or the dictionary lookup throws. An unknown game index makes the
        /// list access throw first.
        /// </summary>
        public bool WasButtonPressed(int playerGameIndex, Buttons button)
        {
            int listIndex = GetListIndexFromPlayerGameIndex(playerGameIndex);
            GamePadState oldGPS = m_oldGamePadStates[m_activatedControllers[listIndex].PlayerIndex];

            if (!oldGPS.IsButtonDown(button))
            {
                if (m_newGamePadStates[m_activatedControllers[listIndex].PlayerIndex].IsButtonDown(button))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Falling edge, the mirror of WasButtonPressed: down in old and up in new.
        /// </summary>
        public bool WasButtonReleased(int playerGameIndex, Buttons button)
        {
            int listIndex = GetListIndexFromPlayerGameIndex(playerGameIndex);
            GamePadState oldGPS = m_oldGamePadStates[m_activatedControllers[listIndex].PlayerIndex];

            if (oldGPS.IsButtonDown(button))
            {
                if (!m_newGamePadStates[m_activatedControllers[listIndex].PlayerIndex].IsButtonDown(button))
                    return true;               
            }
            return false;
        }

        /// <summary>
        /// Reads the pad live rather than from the cached snapshot. Within one frame it can
        /// therefore disagree with WasButtonPressed if the button changed after Update.
        /// </summary>
        public bool IsButtonDown(int playerGameIndex, Buttons button)
        {
            int listIndex = GetListIndexFromPlayerGameIndex(playerGameIndex);
            return GamePad.GetState(m_activatedControllers[listIndex].PlayerIndex).IsButtonDown(button);
        }

        /// <summary>
        /// Not tied to a player; it compares the shared keyboard snapshots, which only advance
        /// while a keyboard player is signed in. Before that, every key that was down when the
        /// manager was created keeps reading as pressed.
        /// </summary>
        public bool WasKeyPressed(Keys key)
        {
            if (!m_oldKeyboardState.IsKeyDown(key))
            {
                if (m_newKeyboardState.IsKeyDown(key))
                    return true;                
            }
            return false;
        }

        public bool WasKeyReleased(Keys key)
        {
            // Mirror of WasKeyPressed: down in old and up in new, shared by all players in the
            // same way.
            if (m_oldKeyboardState.IsKeyDown(key))
            {
                if (!m_newKeyboardState.IsKeyDown(key))
                    return true;                
            }
            return false;
        }

        /// <summary>
        /// The button cases are edges between the two mouse snapshots. SCROLLWHEEL, MOUSE_X and
        /// MOUSE_Y report any change in either direction, and unlisted actions give false.
        /// </summary>
        public bool CheckMouseAction(MouseAction action)
        {
            switch (action)
            {
                case MouseAction.LEFT_PRESSED:
                    if (m_newMouseState.LeftButton == ButtonState.Pressed && m_oldMouseState.LeftButton == ButtonState.Released)
                        return true;
                    break;
                case MouseAction.LEFT_RELEASED:
                    if (m_newMouseState.LeftButton == ButtonState.Released && m_oldMouseState.LeftButton == ButtonState.Pressed)
                        return true;
                    break;
                case MouseAction.RIGHT_PRESSED:
                    if (m_newMouseState.RightButton == ButtonState.Pressed && m_oldMouseState.RightButton == ButtonState.Released)
                        return true;
                    break;
                case MouseAction.RIGHT_RELEASED:
                    if (m_newMouseState.RightButton == ButtonState.Released && m_oldMouseState.RightButton == ButtonState.Pressed)
                        return true;
                    break;
                case MouseAction.MIDDLE_PRESSED:
                    if (m_newMouseState.MiddleButton == ButtonState.Pressed && m_oldMouseState.MiddleButton == ButtonState.Released)
                        return true;
                    break;
                case MouseAction.MIDDLE_RELEASED:
                    if (m_newMouseState.MiddleButton == ButtonState.Released && m_oldMouseState.MiddleButton == ButtonState.Pressed)
                        return true;
                    break;
                case MouseAction.XBUTTON_1_PRESSED:
                    if (m_newMouseState.XButton1 == ButtonState.Pressed && m_oldMouseState.XButton1 == ButtonState.Released)
                        return true;
                    break;
                case MouseAction.XBUTTON_1_RELEASED:
                    if (m_newMouseState.XButton1 == ButtonState.Released && m_oldMouseState.XButton1 == ButtonState.Pressed)
                        return true;
                    break;
                case MouseAction.XBUTTON_2_PRESSED:
                    if (m_newMouseState.XButton2 == ButtonState.Pressed && m_oldMouseState.XButton2 == ButtonState.Released)
                        return true;
                    break;
                case MouseAction.XBUTTON_2_RELEASED:
                    if (m_newMouseState.XButton2 == ButtonState.Released && m_oldMouseState.XButton2 == ButtonState.Pressed)
                        return true;
                    break;
                case MouseAction.SCROLLWHEEL:
                    // ScrollWheelValue is cumulative, so comparing the two readings detects a
                    // scroll in either direction.
                    if (m_newMouseState.ScrollWheelValue != m_oldMouseState.ScrollWheelValue)
                        return true;
                    break;
                case MouseAction.MOUSE_X:
                    if (m_newMouseState.X != m_oldMouseState.X)
                        return true;
                    break;
                case MouseAction.MOUSE_Y:
                    if (m_newMouseState.Y != m_oldMouseState.Y)
                        return true;
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Signed change since the previous Update. For example, X going from 100 to 130 gives 30,
        /// and going back to 100 gives -30. Actions other than X, Y and scroll wheel give 0.
        /// </summary>
        public virtual int GetMouseValueDifference(MouseAction value)
        {
            switch (value)
            {
                case MouseAction.MOUSE_X:
                    return m_newMouseState.X - m_oldMouseState.X;
                case MouseAction.MOUSE_Y:
                    return m_newMouseState.Y - m_oldMouseState.Y;
                case MouseAction.SCROLLWHEEL:
                    return m_newMouseState.ScrollWheelValue - m_oldMouseState.ScrollWheelValue;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Linear search by game index that returns -1 when no player has the index. Callers pass
        /// this value straight into the list indexer.
        /// </summary>
        private int GetListIndexFromPlayerGameIndex(int playerGameIndex)
        {
            int listIndex = 0;
            foreach (ActivatedController ac in m_activatedControllers)
            {
                if (ac.PlayerGameIndex == playerGameIndex)
                {
                    return listIndex;
                }
                listIndex++;
            }
            return -1;
        }

        /// <summary>
        /// Analog value from the new snapshot for a pad player: triggers range 0 to 1 and
        /// thumbstick axes range -1 to 1. Returns 0 when no player has the game index or the state
        /// is not listed. For a keyboard player the lookup uses PlayerIndex.One and throws unless a
        /// pad on that index has also signed in.
        /// </summary>
        public float GetStateOfControll(int playerGameIndex, FloatStates specifiedState)
        {
            foreach (ActivatedController ac in m_activatedControllers)
            {
                if (ac.PlayerGameIndex == playerGameIndex)
                {
                    // Returns from inside the loop for the first matching player, and game indices
                    // are unique because each sign-in takes Count + 1.
                    switch (specifiedState)
                    {
                        case FloatStates.LEFT_TRIGGER:
                            return m_newGamePadStates[ac.PlayerIndex].Triggers.Left;
                        case FloatStates.RIGHT_TRIGGER:
                            return m_newGamePadStates[ac.PlayerIndex].Triggers.Right;
                        case FloatStates.LEFT_THUMBSTICK_X:
                            return m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.X;
                        case FloatStates.LEFT_THUMBSTICK_Y:
                            return m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.Y;
                        case FloatStates.RIGHT_THUMBSTICK_X:
                            return m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.X;
                        case FloatStates.RIGHT_THUMBSTICK_Y:
                            return m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.Y;
                    }
                }
            }
            return 0f;
        }

        /// <summary>
        /// Reports the single Update in which an axis crosses limit moving away from rest. For
        /// triggers the rule is old &lt;= limit and new &gt; limit. With limit 0.5, old 0.3 and new
        /// 0.7 gives true, while staying at 0.7 on the next Update gives false.
        /// </summary>
        public bool WasFloatStatePressed(int playerGameIndex, FloatStates specifiedState, float limit)
        {
            foreach (ActivatedController ac in m_activatedControllers)
            {
                if (ac.PlayerGameIndex == playerGameIndex)
                {
                    switch (specifiedState)
                    {
                        // Triggers rest at 0, so only an upward crossing is tested and the sign of
                        // limit is not examined.
                        case FloatStates.RIGHT_TRIGGER:
                            if (m_oldGamePadStates[ac.PlayerIndex].Triggers.Right <= limit)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].Triggers.Right > limit)
                                {
                                    return true;
                                }
                            }
                            break;
                        case FloatStates.LEFT_TRIGGER:
                            if (m_oldGamePadStates[ac.PlayerIndex].Triggers.Left <= limit)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].Triggers.Left > limit)
                                {
                                    return true;
                                }
                            }
                            break;
                        // For a stick axis the sign of limit picks the direction: a negative limit
                        // fires when the axis drops below it, and a positive limit fires when the
                        // axis rises above it. A limit of exactly 0 matches neither branch, so the
                        // result is false.
                        case FloatStates.LEFT_THUMBSTICK_X:
                            if (limit < 0)
                            {
                                // With limit -0.5, old -0.2 and new -0.8 gives true. Old -0.6 and
                                // new -0.8 gives false because the axis was already past the
                                // limit.
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.X < limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Left.X >= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (limit > 0)
                            {
                                // With limit 0.5, old 0.2 and new 0.9 gives true, because the axis
                                // was at or under the limit before.
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.X > limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Left.X <= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                        // Same rule as the left X axis, applied to the left stick's Y axis.
                        case FloatStates.LEFT_THUMBSTICK_Y:
                            if (limit < 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.Y < limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Left.Y >= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (limit > 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.Y > limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Left.Y <= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                        // Same rule as the left X axis, applied to the right stick's X axis.
                        case FloatStates.RIGHT_THUMBSTICK_X:
                            if (limit < 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.X < limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Right.X >= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (limit > 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.X > limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Right.X <= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                        // Same rule as the left X axis, applied to the right stick's Y axis.
                        case FloatStates.RIGHT_THUMBSTICK_Y:
                            if (limit < 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.Y < limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Right.Y >= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (limit > 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.Y > limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Right.Y <= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reverse crossing of WasFloatStatePressed. For triggers the rule is old &gt;= limit and
        /// new &lt; limit. The boundary is placed differently there, so a value resting exactly on
        /// limit counts as held here but not as pressed. With limit 0.5, moving from 0.5 to 0.4 is
        /// a release, even though moving from 0.4 to 0.5 was never a press.
        /// </summary>
        public bool WasFloatStateReleased(int playerGameIndex, FloatStates specifiedState, float limit)
        {
            foreach (ActivatedController ac in m_activatedControllers)
            {
                if (ac.PlayerGameIndex == playerGameIndex)
                {
                    switch (specifiedState)
                    {
                        case FloatStates.RIGHT_TRIGGER:
                            if (m_oldGamePadStates[ac.PlayerIndex].Triggers.Right >= limit)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].Triggers.Right < limit)
                                {
                                    return true;
                                }
                            }
                            break;
                        case FloatStates.LEFT_TRIGGER:
                            if (m_oldGamePadStates[ac.PlayerIndex].Triggers.Left >= limit)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].Triggers.Left < limit)
                                {
                                    return true;
                                }
                            }
                            break;
                        // With a negative limit, this fires when the axis comes back above the
                        // limit from at or below it; for example, limit -0.5 with old -0.7 and new
                        // -0.1 gives true. A positive limit mirrors this downward, and a limit of
                        // 0 again gives false.
                        case FloatStates.LEFT_THUMBSTICK_X:
                            if (limit < 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.X > limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Left.X <= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (limit > 0)
                            {
                                // With limit 0.5, old 0.8 and new 0.1 gives true, and old 0.4 and
                                // new 0.1 gives false.
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.X < limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Left.X >= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                        // Same release rule as the left X axis, applied to the left stick's Y
                        // axis.
                        case FloatStates.LEFT_THUMBSTICK_Y:
                            if (limit < 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.Y > limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Left.Y <= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (limit > 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Left.Y < limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Left.Y >= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                        // Same release rule as the left X axis, applied to the right stick's X
                        // axis.
                        case FloatStates.RIGHT_THUMBSTICK_X:
                            if (limit < 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.X > limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Right.X <= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (limit > 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.X < limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Right.X >= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                        // Same release rule as the left X axis, applied to the right stick's Y
                        // axis.
                        case FloatStates.RIGHT_THUMBSTICK_Y:
                            if (limit < 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.Y > limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Right.Y <= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else if (limit > 0)
                            {
                                if (m_newGamePadStates[ac.PlayerIndex].ThumbSticks.Right.Y < limit)
                                {
                                    if (m_oldGamePadStates[ac.PlayerIndex].ThumbSticks.Right.Y >= limit)
                                    {
                                        return true;
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            return false;
        }
    }
}

/*
 * A player that swaps its input parser by state. ChangeState stores the new state and installs the
 * lobby, game, world or modal parser. It picks the key-parser variant for keyboard-controlled
 * players and the button-parser variant otherwise.
 */
using MiveFen.PlayerUtils;
using MiveFen;

namespace ChangeOfColor
{
    public class Player : MiveFen_Player
    {
        /// <summary>
        /// Holds the enum's default value until ChangeState is first called, and only ChangeState
        /// writes it.
        /// </summary>
        private PlayerStates m_state;

        #region Properties
        public PlayerStates State
        {
            get { return m_state; }
        }
        #endregion

        public Player(ActivatedController newPlayer)
            : base(newPlayer)
        {
        }

        /// <summary>
        /// Every call builds a new parser bound to this player, even when the state has not
        /// changed.
        /// </summary>
        public void ChangeState(PlayerStates state)
        {
            m_state = state;
           
            // A state not listed here still updates State but leaves the previous InputParser in
            // place.
            switch (state)
            {
                case PlayerStates.LOBBY:
                    if(!IsKeyboardControlled)
                        this.InputParser = new ButtonParser_Lobby(this);
                    else
                        this.InputParser = new KeyParser_Lobby(this);
                    break;

                case PlayerStates.GAME:
                    if (!IsKeyboardControlled)
                        this.InputParser = new ButtonParser_Game(this);
                    else
                        this.InputParser = new KeyParser_Game(this);
                    break;

                case PlayerStates.WORLD:
                    if (!IsKeyboardControlled)
                        this.InputParser = new ButtonParser_World(this);
                    else
                        this.InputParser = new KeyParser_World(this);
                    break;

                 case PlayerStates.MODAL:
                    if (!IsKeyboardControlled)
                        this.InputParser = new ButtonParser_Modal(this);
                    else
                        this.InputParser = new KeyParser_Modal(this);
                    break;

            }

          
           
        }
    }
}

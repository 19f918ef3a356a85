/*
 * Represents one local player. It copies the session index, the controller index and the keyboard
 * flag from an ActivatedController, then picks a keyboard or gamepad input parser.
 * CheckForPlayerInput forwards to the parser only while input is allowed. ChangeParser moves
 * between parsers by calling Exit on the old one and then Enter on the new one.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiveFen;

namespace MiveFen.PlayerUtils
{
    public class MiveFen_Player
    {
        //Spelarindex i sessionen
        private int m_playerGameIndex = -1;
        public int PlayerGameIndex
        {
            get { return m_playerGameIndex; }
            set { m_playerGameIndex = value; }
        }
       
        //Spelar index i MS:s kontrollsystem
        private PlayerIndex m_playerIndex;
        public PlayerIndex PlayerIndex
        {
            get { return m_playerIndex; }
        }

        //Tillåt input.
        private bool m_allowInput = true;
        public bool AllowInput
        {
            get { return m_allowInput; }
            set { m_allowInput = value; }
        }

        //Vilken parser ska användas
        private MiveFen_InputParser m_inputParser;
        public MiveFen_InputParser InputParser
        {
            get { return m_inputParser; }
            set { m_inputParser = value; }
        }

        private bool m_isKeyboardControlled;
        public bool IsKeyboardControlled
        {
            get { return m_isKeyboardControlled; }
        }

        //Konstruktor
        public MiveFen_Player(ActivatedController newPlayer)
        {
            m_playerGameIndex = newPlayer.PlayerGameIndex;
            m_isKeyboardControlled = newPlayer.IsKeyboard;
            m_playerIndex = newPlayer.PlayerIndex;
            // init is virtual and runs from the constructor, so an override executes before a
            // derived class's constructor body.
            init();
        }

        //Initiera parser.
        public virtual void init()
        {
            if (m_isKeyboardControlled)
            {
                m_inputParser = new MiveFen_KeyParser(this);
            }
            else
            {
                m_inputParser = new MiveFen_ButtonParser(this);
            }
        }

        public virtual void CheckForPlayerInput()
        {
            // Skipped when no parser is set or input is turned off, so a parser can stay assigned
            // while the player is frozen.
            if (m_inputParser != null && m_allowInput)
                m_inputParser.CheckCommands();
        }

        public virtual void ChangeParser(MiveFen_InputParser newParser)
        {
            // The current parser must be non-null. Exit runs before the swap and Enter after it,
            // so a null newParser throws at Enter after the old parser has already exited.
            InputParser.Exit();
            InputParser = newParser;
            InputParser.Enter();
        }
    }
}

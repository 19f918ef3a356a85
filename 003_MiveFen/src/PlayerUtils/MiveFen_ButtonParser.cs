/*
 * Maps command names to gamepad buttons and acts on them each time CheckCommands is called. Init
 * registers EXIT on the Back button, and CheckCommand switches on the name. EXIT closes the game
 * when the owning player's controller reports that button as pressed. Names without a case are
 * ignored.
 */
using MiveFen.Tools;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;

namespace MiveFen.PlayerUtils
{
    public class MiveFen_ButtonParser : MiveFen_InputParser
    {
        private Dictionary<string, Microsoft.Xna.Framework.Input.Buttons> m_commands = new Dictionary<string,Microsoft.Xna.Framework.Input.Buttons>();
        public Dictionary<string, Microsoft.Xna.Framework.Input.Buttons> Commands
        {
            get { return m_commands; }
        }
        public MiveFen_ButtonParser(MiveFen_Player owner) : base(owner)
        { }

        public override void Init()
        {
            // Dictionary.Add throws on a duplicate key, so calling Init twice fails here.
            m_commands.Add("EXIT", Microsoft.Xna.Framework.Input.Buttons.Back);
        }

        public override void CheckCommands()
        {
            foreach (KeyValuePair<string, Microsoft.Xna.Framework.Input.Buttons> pair in m_commands)
            {
                CheckCommand(pair.Key, pair.Value);
            }
        }

        public virtual void CheckCommand(string command, Microsoft.Xna.Framework.Input.Buttons assignedButton)
        {
            switch(command)
            {
                case "EXIT":
                    if(ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        ManagerManager.GameManager.Exit();
                    break;
            }
        }
    }
}

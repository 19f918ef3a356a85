using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework.Input;


namespace MiveFen.PlayerUtils
{
    public abstract class MiveFen_InputParser
    {
        private MiveFen_Player m_owner;

        public MiveFen_Player Owner
        {
            get { return m_owner; }
            set { m_owner = value; }
        }

        /// <summary>
        /// Init runs at the end of the constructor, after the owner is set but before any derived
        /// constructor body runs.
        /// </summary>
        public MiveFen_InputParser(MiveFen_Player owner)
        {
            m_owner = owner;
            Init();
        }

        public virtual void Init()
        { }
        
        public virtual void Init(string assetName)
        { }
        
        public virtual void CheckCommands()
        { }

        public virtual void Enter()
        { }

        public virtual void Exit()
        { }
    }

    public class MiveFen_KeyParser : MiveFen_InputParser
    {
        /// <summary>
        /// Command names map to keys, and CheckCommands walks every entry each call. Only names
        /// handled in CheckCommand, such as "EXIT", do anything. Other names are ignored unless a
        /// subclass handles them.
        /// </summary>
        private Dictionary<string, Keys> m_commands = new Dictionary<string, Keys>();
        private Dictionary<string, MouseAction> m_mouseCommands = new Dictionary<string, MouseAction>();

        public Dictionary<string, Keys> Commands
        {
            get { return m_commands; }
        }

        public Dictionary<string, MouseAction> MouseCommands
        {
            get { return m_mouseCommands; }
        }

        public MiveFen_KeyParser(MiveFen_Player owner) : base(owner)
        {
        }

        public override void Init()
        {
            
        }

        /// <summary>
        /// Will check all commands from the parser
        /// </summary>
        public override void CheckCommands()
        {
            foreach (KeyValuePair<string, Keys> pair in m_commands)
            {
                CheckCommand(pair.Key, pair.Value);
            }

            // No mouse commands are handled in this class. Subclasses override the MouseAction
            // overload to add them.
            foreach (KeyValuePair<string, MouseAction> pair in m_mouseCommands)
            {
                CheckCommand(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Checks a Key command making it possible to call a custom command
        /// </summary>
        /// <param name="command">The name of the command</param>
        /// <param name="assignedKey">The key it is tied to</param>
        public virtual void CheckCommand(string command, Keys assignedKey)
        {

            switch (command)
            {
                case "EXIT":
                    {
                        // WasKeyPressed presumably fires once per press rather than while the key
                        // is held.
                        if (ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                            ManagerManager.GameManager.Exit();
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Checks a Mouse command making it possible to call a custom command
        /// </summary>
        /// <param name="command">The name of the command</param>
        /// <param name="assignedAction">The mouse action it is tied to</param>
        public virtual void CheckCommand(string command, MouseAction assignedAction)
        {

            switch (command)
            {
                default:
                    break;
            }
        }
    }


    
}

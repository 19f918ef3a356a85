/*
 * Binds seven numbered commands to Enter, Space, Escape and W, A, S, D. When a bound key was
 * pressed this frame, it passes that key to the current scene's ModalAction, treating the scene as
 * a BaseScene.
 */
using Microsoft.Xna.Framework.Input;
using MiveFen;
using MiveFen.PlayerUtils;

namespace ChangeOfColor
{
    public class KeyParser_Modal : MiveFen_KeyParser
    {
        public KeyParser_Modal(MiveFen_Player owner)
            : base(owner)
        {
        }

        public override void Init()
        {
            Commands.Add("1", Keys.Enter);
            Commands.Add("2", Keys.Space);
            Commands.Add("3", Keys.Escape);
            Commands.Add("4", Keys.W);
            Commands.Add("5", Keys.A);
            Commands.Add("6", Keys.S);
            Commands.Add("7", Keys.D);
        }

        public override void CheckCommand(string command, Keys assignedKey)
        {
            // WasKeyPressed is checked on the assigned key alone, so the command name plays no
            // part in what the scene receives.
            if (ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
            {
                (ManagerManager.GameManager.SceneHandler.CurrentScene as BaseScene).ModalAction(assignedKey);
            }
        }
    }
}

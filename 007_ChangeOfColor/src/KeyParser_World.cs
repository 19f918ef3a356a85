/*
 * Maps keyboard keys to named commands for the world map and forwards each press to the active
 * WorldScene. Init fills the Commands table (WASD for directions, Enter, Q for back, Escape for
 * menu); CheckCommand gets a command name with its key and acts only on a press, and only while
 * the current scene is a WorldScene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using MiveFen;
using MiveFen.PlayerUtils;
using MiveFen.GameObjects;


namespace ChangeOfColor
{
    public class KeyParser_World : MiveFen_KeyParser
    {
        public KeyParser_World(MiveFen_Player owner) : base(owner)
        {
        }

        public override void Init()
        {
            // Keys are stored under command names, so the strings in CheckCommand's switch must
            // match these exactly.
            Commands.Add("ENTER", Keys.Enter);
            Commands.Add("LEFT", Keys.A);
            Commands.Add("RIGHT", Keys.D);
            Commands.Add("UP", Keys.W);
            Commands.Add("DOWN", Keys.S);
            Commands.Add("BACK", Keys.Q);
            Commands.Add("MENU", Keys.Escape);
        }

        public override void CheckCommand(string command, Keys assignedButton)
        {
            // In any other scene every command is ignored.
            if ((ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene) != null)
            {
                switch (command)
                {
                    case "ENTER":
                        if (ManagerManager.ControllerManager.WasKeyPressed(assignedButton)) (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).EnterPressed();
                        break;

                    case "RIGHT":
                        if (ManagerManager.ControllerManager.WasKeyPressed(assignedButton)) (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).RightPressed();
                        break;

                    case "LEFT":
                        if (ManagerManager.ControllerManager.WasKeyPressed(assignedButton)) (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).LeftPressed();
                        break;

                    case "UP":
                        if (ManagerManager.ControllerManager.WasKeyPressed(assignedButton)) (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).UpPressed();
                        break;

                    case "DOWN":
                        if (ManagerManager.ControllerManager.WasKeyPressed(assignedButton)) (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).DownPressed();
                        break;

                    case "BACK":
                        if (ManagerManager.ControllerManager.WasKeyPressed(assignedButton)) (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).BackPressed();
                        break;

                    case "MENU":
                        // Escape opens settings instead of calling the scene, and each press adds
                        // a new SettingsModal.
                        if (ManagerManager.ControllerManager.WasKeyPressed(assignedButton))
                            (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(new SettingsModal());
                        break;
                }
            }
        }
    }
}

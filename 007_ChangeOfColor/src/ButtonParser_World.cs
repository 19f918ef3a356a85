/*
 * Maps gamepad controls for the world scene to named commands and, for each command, checks the
 * owning player's controller and calls the matching handler on the current WorldScene. The four
 * directions also fire when the left thumbstick passes 0.8 in that direction, and Start opens a
 * settings modal through the game's SceneHandler.
 */
using MiveFen;
using MiveFen.PlayerUtils;
using Microsoft.Xna.Framework.Input;
using MiveFen.Managers;

namespace ChangeOfColor
{
    public class ButtonParser_World : MiveFen_ButtonParser
    {
        public ButtonParser_World(MiveFen_Player owner)
            : base(owner)
        {

        }
        public override void Init()
        {
            // These names are the strings CheckCommand switches on; a name added here without a
            // case there has no effect.
            Commands.Add("ENTER", Buttons.A);
            Commands.Add("LEFT", Buttons.DPadLeft);
            Commands.Add("RIGHT", Buttons.DPadRight);
            Commands.Add("UP", Buttons.DPadUp);
            Commands.Add("DOWN", Buttons.DPadDown);
            Commands.Add("BACK", Buttons.B);
            Commands.Add("MENU", Buttons.Start);
        }
        public override void CheckCommand(string command, Buttons assignedButton)
        {
            switch (command)
            {
                case "ENTER":
                    // The current scene is cast with 'as', so this handler needs a WorldScene to
                    // be current; with any other scene the cast yields null and the call throws.
                    if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).EnterPressed();
                    break;
                case "LEFT":
                    // Left fires on D-pad left or on the stick's X axis at -0.8, right on +0.8.
                    if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton) || ManagerManager.ControllerManager.WasFloatStatePressed(Owner.PlayerGameIndex, MiveFen.FloatStates.LEFTSTICK_X, -0.8f))
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).LeftPressed();
                    break;
                case "RIGHT":
                    if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton) || ManagerManager.ControllerManager.WasFloatStatePressed(Owner.PlayerGameIndex, MiveFen.FloatStates.LEFTSTICK_X, 0.8f))
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).RightPressed();
                    break;
                case "UP":
                    // Up uses positive stick Y and down negative, matching XNA's thumbstick
                    // convention where pushing up gives positive Y.
                    if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton) || ManagerManager.ControllerManager.WasFloatStatePressed(Owner.PlayerGameIndex, MiveFen.FloatStates.LEFTSTICK_Y, 0.8f))
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).UpPressed();
                    break;
                case "DOWN":
                    if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton) || ManagerManager.ControllerManager.WasFloatStatePressed(Owner.PlayerGameIndex, MiveFen.FloatStates.LEFTSTICK_Y, -0.8f))
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).DownPressed();
                    break;

                case "BACK":
                    if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as WorldScene).BackPressed();
                    break;
                case "MENU":
                    if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(new SettingsModal());
                    break;
            }
        }
    }
}

/*
 * Turns one player's controller input into actions for the modal shown by the current scene. Init
 * binds ten numbered keys to single buttons, plus a "Direction" key. CheckCommand is given one key
 * and the button bound to it. For a numbered key, a fresh press of that button is passed to the
 * current scene's ModalAction. For "Direction", left-thumbstick input past 0.8 is sent as the
 * matching D-pad button, so modals only ever receive button values. Both paths treat the current
 * scene as a BaseScene.
 */
using System;
using MiveFen;
using MiveFen.GameObjects;
using MiveFen.Graphics;
using MiveFen.PlayerUtils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace ChangeOfColor
{
    //<summary>
    // Class for mapping buttons to specific commands for modals.
    //</summary>
    public class ButtonParser_Modal : MiveFen_ButtonParser
    {
        //*****************************************************************************************************
        //*****************************************************************************************************
        #region Initialization
        /// <summary>
        /// Constructor
        /// </summary>
        public ButtonParser_Modal(MiveFen_Player owner)
            : base(owner)
        {
        }

        /// <summary>
        /// The numbered keys are only distinct dictionary keys. CheckCommand's default branch
        /// ignores the key and forwards the bound button itself, so rebinding a key changes which
        /// button the modal receives.
        /// </summary>
        public override void Init()
        {
            //Add commands here, will be rebinable.
            Commands.Add("1", Buttons.Start);
            Commands.Add("2", Buttons.A);
            Commands.Add("3", Buttons.B);
            Commands.Add("4", Buttons.DPadDown);
            Commands.Add("5", Buttons.DPadLeft);
            Commands.Add("6", Buttons.DPadRight);
            Commands.Add("7", Buttons.DPadUp);
            Commands.Add("8", Buttons.Back);
            Commands.Add("9", Buttons.Y);
            Commands.Add("10", Buttons.X);

            // BigButton is just the value stored for this entry. The Direction branch never reads
            // assignedButton and polls the left thumbstick instead.
            Commands.Add("Direction", Buttons.BigButton);
        }
        #endregion Initialization

        //*****************************************************************************************************
        //*****************************************************************************************************
        #region CheckCommands
        /// <summary>
        /// Action for each command.
        /// </summary>
        /// <param name="command">Command which key should be connected to single player action</param>
        /// <param name="assignedButton">The Button that is mapped to the command.</param>
        public override void CheckCommand(string command, Buttons assignedButton)
        {
            // Every key except "Direction" falls to default, so a new numbered entry in Init needs
            // no new case here.
            switch (command)
            {
                default:
                    if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                    {
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as BaseScene).ModalAction(assignedButton);
                    }
                    break;
                case "Direction":
                    // The four axis checks are independent ifs, not else-ifs. If both axes report
                    // a press, one call issues both a horizontal and a vertical action.
                    if (ManagerManager.ControllerManager.WasFloatStatePressed(Owner.PlayerGameIndex, FloatStates.LeftThumbstickX, 0.8f))
                    {
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as BaseScene).ModalAction(Buttons.DPadRight);
                    }
                    if (ManagerManager.ControllerManager.WasFloatStatePressed(Owner.PlayerGameIndex, FloatStates.LeftThumbstickX, -0.8f))
                    {
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as BaseScene).ModalAction(Buttons.DPadLeft);
                    }

                    if (ManagerManager.ControllerManager.WasFloatStatePressed(Owner.PlayerGameIndex, FloatStates.LeftThumbstickY, 0.8f))
                    {
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as BaseScene).ModalAction(Buttons.DPadUp);
                    }
                    if (ManagerManager.ControllerManager.WasFloatStatePressed(Owner.PlayerGameIndex, FloatStates.LeftThumbstickY, -0.8f))
                    {
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as BaseScene).ModalAction(Buttons.DPadDown);
                    }
                    break;
            }
        }
        #endregion CheckCommands
    }
}

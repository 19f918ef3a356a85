/*
 * Maps the Start button to a START command. When the owning player presses it, the current Lobby
 * scene is told, and that player's index is recorded as the game's active one.
 */
using System;
using MiveFen.PlayerUtils;
using Microsoft.Xna.Framework.Input;
using MiveFen;

namespace ChangeOfColor
{
    public class ButtonParser_Lobby : MiveFen_ButtonParser
    {
        public ButtonParser_Lobby(MiveFen_Player owner): base(owner){
        }

        public override void Init()
        {
            // Registers the command name that CheckCommand switches on, so both places must use
            // the same string.
            Commands.Add("START", Buttons.Start);
        }

        public override void CheckCommand(string command, Buttons assignedButton)
        {
            switch (command)
            {
                case "START":
                    // If the current scene is not a Lobby, the as cast yields null and the call
                    // throws. The catch below then only logs the message, and the active index is
                    // not set.
                    if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                    {
                        //Show join window.
                        try
                        {
                            (ManagerManager.GameManager.SceneHandler.CurrentScene as Lobby).StartPressed();
                            (ManagerManager.GameManager as ChangeOfColor_Game).ActivePlayerGameIndex = Owner.PlayerGameIndex;
                        }
                        catch (Exception)
                        {
                            ManagerManager.LogManager.Log("Attempted to sign in additional controller");
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}

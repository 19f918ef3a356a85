/*
 * Binds Enter to START; when START is pressed while a Lobby is current, it starts the lobby and
 * records the owning player's index as the game's active player.
 */
using Microsoft.Xna.Framework.Input;
using MiveFen;
using MiveFen.PlayerUtils;
using MiveFen.Managers;

namespace ChangeOfColor
{
    public class KeyParser_Lobby : MiveFen_KeyParser
    {
        #region CONSTRUCTOR
        public KeyParser_Lobby(MiveFen_Player owner)
            : base(owner)
        {
        }
        #endregion

        #region PUBLIC
        public override void Init()
        {
            Commands.Add("START", Keys.Enter);
        }
        public override void CheckCommand(string command, Keys assignedButton)
        {
            switch (command)
            {
                case "START":
                    if (ManagerManager.ControllerManager.WasKeyPressed(assignedButton))
                    {
                        // The type test makes START do nothing outside the lobby, and the active
                        // player is set only after StartPressed has returned.
                        if (ManagerManager.GameManager.SceneHandler.CurrentScene is Lobby)
                        {
                            (ManagerManager.GameManager.SceneHandler.CurrentScene as Lobby).StartPressed();
                            ((ChangeOfColor_Game)ManagerManager.GameManager).ActivePlayerGameIndex = Owner.PlayerGameIndex;
                        }
                    }
                    break;
            }
        }
        #endregion
    }
}

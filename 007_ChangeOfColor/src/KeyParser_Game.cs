/*
 * Keyboard and mouse controls for play: Init binds keys and the left mouse button to named
 * commands, and each check routes them to the player character Alex or to the scene handler.
 * CheckCommands creates Alex from the current LevelScene the first time one is current, then calls
 * the base CheckCommands. Left and right act while the key is held, the other keys go through
 * ControllerManager.WasKeyPressed, and the mouse command aims Alex at the cursor and throws.
 */
using Microsoft.Xna.Framework.Input;
using MiveFen;
using MiveFen.Graphics;
using MiveFen.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MiveFen.PlayerUtils;

namespace ChangeOfColor
{
    public class KeyParser_Game : MiveFen_KeyParser
    {
        #region VARIABLES
        /// <summary>
        /// Stays null until a LevelScene is current; every Alex action below is skipped while it is
        /// null, and only CheckCommands and the Alex setter assign it.
        /// </summary>
        private Alex m_alex;

        #endregion

        #region PROPERTIES
        public Alex Alex { get { return m_alex; } set { m_alex = value; } }
        #endregion

        #region CONSTRUCTOR
        public KeyParser_Game(MiveFen_Player owner) : base(owner)
        {
        }
        #endregion

        #region PUBLIC
        public override void Init()
        {
            Commands.Add("LEFT", Keys.A);
            Commands.Add("RIGHT", Keys.D);
            Commands.Add("JUMP", Keys.W);
            Commands.Add("START", Keys.Enter);
            // START and START2 have no case in CheckCommand and end in the default branch, so here
            // they do nothing.
            Commands.Add("START2", Keys.Space);
            Commands.Add("RED", Keys.D1);
            Commands.Add("BLUE", Keys.D2);
            Commands.Add("YELLOW", Keys.D3);
            Commands.Add("GREEN", Keys.D4);
            Commands.Add("BLACK", Keys.D5);
            Commands.Add("RESTART", Keys.R);
            Commands.Add("RELEASE_BINDERS", Keys.F);
            Commands.Add("MENU", Keys.Escape);
            Commands.Add("RELEASE_LASTBINDER", Keys.E);
            // Only the left button is bound, but the THROW handler also reads the right button
            // itself for a weaker throw.
            MouseCommands.Add("THROW", MouseAction.LMB);
        }
        public override void CheckCommands()
        {
            // Alex is created once: after the first creation the null test fails, so a later
            // LevelScene keeps the Alex already held unless the setter replaces it.
            if (m_alex == null && ManagerManager.GameManager.SceneHandler.CurrentScene is LevelScene)
                m_alex = (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).CreateAlex();
            
            base.CheckCommands();
        }
        public override void CheckCommand(string command, Keys assignedKey)
        {
            switch (command)
            {
                case "LEFT":
                    // Left and right read Keyboard.GetState directly, so Alex moves on every check
                    // while the key is held, with -1.0 for left and 1.0 for right.
                    KeyboardState state = Keyboard.GetState();
                    if(state.IsKeyDown(assignedKey))
                        if (m_alex != null)
                            m_alex.MoveLeft(-1.0f);
                    break;
                case "RIGHT":
                    if(Keyboard.GetState().IsKeyDown(assignedKey))
                        if (m_alex != null)
                            m_alex.MoveRight(1.0f);
                    
                    break;
                case "JUMP":
                    if(ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        if (m_alex != null)
                            m_alex.Jump();
                    break;
                case "RED":
                    if (ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        if (m_alex != null)
                            m_alex.ChangeBallColor(Color.Red);
                    break;
                case "BLUE":
                    if (ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        if (m_alex != null)
                            m_alex.ChangeBallColor(Color.Blue);
                    break;
                case "YELLOW":
                    if (ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        if (m_alex != null)
                            m_alex.ChangeBallColor(Color.Yellow);
                    break;
                case "GREEN":
                    if (ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        if (m_alex != null)
                            m_alex.ChangeBallColor(Color.Green);
                    break;
                case "BLACK":
                    if (ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        if (m_alex != null)
                            m_alex.ChangeBallColor(Color.Black);
                    break;
                case "RESTART":
                    if(ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).Reload();
                    break;
                case "RELEASE_BINDERS":
                    // The type test runs first, so the LevelScene cast below is never null when
                    // reached.
                    if (ManagerManager.GameManager.SceneHandler.CurrentScene is LevelScene && ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).RemoveMentalBinders();
                    break;
                case "RELEASE_LASTBINDER":
                    if (ManagerManager.GameManager.SceneHandler.CurrentScene is LevelScene && ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).RemoveLastBinder();
                    break;
                case "MENU":
                    if (ManagerManager.ControllerManager.WasKeyPressed(assignedKey))
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(new SettingsModal());
                    break;
                default:
                    break;
            }
        }
        public override void CheckCommand(string command, MouseAction assignedAction)
        {
            switch (command)
            {
                case "THROW":
                    if (m_alex != null)
                    {
                        MouseState mouseState = Mouse.GetState();
                        Vector2 mousePosition = new Vector2(mouseState.X, Mouse.GetState().Y);
                        // The player's position is taken from the translation of its global
                        // matrix, and the vector from it to the cursor gives the aim.
                        Vector2 playerPosition = new Vector2(m_alex.GlobalMatrix.Translation.X, m_alex.GlobalMatrix.Translation.Y);
                        Vector2 direction = mousePosition - playerPosition;
                        // Normalizing a zero vector gives NaN components, so a cursor exactly on
                        // the player, e.g. both at (400, 300), aims along +X instead.
                        if (direction == Vector2.Zero)
                            direction = Vector2.UnitX;
                        direction.Normalize();
                        // Aiming happens on every check even without a click; a true bound-button
                        // check throws at strength 1.0, otherwise the right button throws at 0.5,
                        // so the left button wins when both are true.
                        m_alex.Aim(direction, 1.0f);
                        if (ManagerManager.ControllerManager.CheckMouseAction(assignedAction))
                            m_alex.Throw(1.0f);
                        else if (ManagerManager.ControllerManager.CheckMouseAction(MouseAction.RMB))
                            m_alex.Throw(0.5f);
                    }
                    break;
            }
        }
        #endregion
    }
}

/*
 * Turns one player's gamepad state into actions on the hero, the scene handler and the current
 * level. Init registers command names against buttons. CheckCommands first makes sure a hero
 * exists whenever a LevelScene is current, then defers to the base CheckCommands. CheckCommand
 * handles one command name with its assigned button. Most actions react to presses reported by
 * WasButtonPressed, while movement and aiming read analog axes on every call. Between calls the
 * class keeps only the cached hero and the trigger values used to detect a throw.
 */
using System;
using MiveFen;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiveFen.PlayerUtils;

namespace ChangeOfColor
{
    /// <summary>
    /// Maps gamepad buttons and sticks to hero actions for one player. The hero is looked up
    /// lazily, so every action except RESTART and START does nothing until
    /// a level scene exists.
    /// </summary>
    public class ButtonParser_Game : MiveFen_ButtonParser
    {
        /// <summary>
        /// Cached hero. It stays null until CheckCommands finds a LevelScene, and every hero action
        /// checks it before use.
        /// </summary>
        private Alex m_alex = null;
        /// <summary>
        /// Right trigger value from the previous AIM pass, compared with the current value to
        /// detect the trigger being let go.
        /// </summary>
        private float m_lastStoredPower = 0f;
        /// <summary>
        /// Set after a throw so that a trigger that keeps falling does not throw again on every
        /// pass. It is cleared once the trigger rises above the stored value.
        /// </summary>
        private bool m_released = false;

        /// <summary>
        /// The public setter lets outside code replace or clear the hero. After it is cleared, the
        /// next CheckCommands creates a new hero if a LevelScene is current.
        /// </summary>
        public Alex Alex
        {
            get { return m_alex; }
            set { m_alex = value; }
        }

        public ButtonParser_Game(MiveFen_Player owner)
            : base(owner)
        {

        }

        public override void Init()
        {
            // The button assigned to LEFT and RIGHT is never read; movement comes from the LEFT_THUMBSTICK_X
            // axis. DPadLeft is also shared with RELEASE_LASTBINDER, and Start with MENU.
            Commands.Add("LEFT", Buttons.DPadLeft);
            Commands.Add("RIGHT", Buttons.DPadRight);
            Commands.Add("JUMP", Buttons.LeftShoulder);
            Commands.Add("START", Buttons.Start);
            Commands.Add("RED", Buttons.B);
            Commands.Add("BLUE", Buttons.X);
            Commands.Add("YELLOW", Buttons.Y);
            Commands.Add("GREEN", Buttons.A);
            Commands.Add("BLACK", Buttons.DPadUp);
            Commands.Add("RESTART", Buttons.Back);
            // START and MENU share the Start button but split by hero state. START acts only while
            // there is no hero and MENU only once there is one, so a press opens at most one
            // SettingsModal.
            Commands.Add("MENU", Buttons.Start);
            Commands.Add("RELEASE_BINDERS", Buttons.DPadDown);
            Commands.Add("RELEASE_LASTBINDER", Buttons.DPadLeft);
            Commands.Add("AIM", Buttons.RightStick);
            Commands.Add("POWER_THROW", Buttons.RightShoulder);
        }

        public override void CheckCommands()
        {
            // The lookup repeats on each call until it succeeds. After that, CreateAlex is not
            // called again while the reference is kept.
            if (m_alex == null)
            {
                if (ManagerManager.GameManager.SceneHandler.CurrentScene is LevelScene)
                {
                    m_alex = (ManagerManager.GameManager.SceneHandler.CurrentScene as LevelScene).CreateAlex();
                }
            }
            // Runs after the lookup so that commands handled in this same call already see a
            // freshly created hero.
            base.CheckCommands();
        }

        public override void CheckCommand(string command, Buttons assignedButton)
        {
            switch (command)
            {
                case "LEFT":
                    {
                        // LEFT_THUMBSTICK_X between -0.2 and 0.2 is treated as a dead zone. The raw negative
                        // value is passed on, so the axis strength sets the speed.
                        if (ManagerManager.ControllerManager.GetStateOfControll(Owner.PlayerGameIndex, FloatStates.LEFT_THUMBSTICK_X) < -0.2f)
                        {
                            if (m_alex != null)
                                m_alex.MoveLeft(ManagerManager.ControllerManager.GetStateOfControll(Owner.PlayerGameIndex, FloatStates.LEFT_THUMBSTICK_X));
                        }
                        break;
                    }

                case "RIGHT":
                    {
                        // Mirror of LEFT: values above 0.2 move right with the raw axis value, so
                        // 0.75 is passed on as 0.75.
                        if (ManagerManager.ControllerManager.GetStateOfControll(Owner.PlayerGameIndex, FloatStates.LEFT_THUMBSTICK_X) > 0.2f)
                        {
                            if (m_alex != null)
                                m_alex.MoveRight(ManagerManager.ControllerManager.GetStateOfControll(Owner.PlayerGameIndex, FloatStates.LEFT_THUMBSTICK_X));
                        }
                        
                        break;
                    }

                case "START":
                    {
                        if (m_alex == null)
                            if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                            {
                                ((SceneHandler)ManagerManager.GameManager.SceneHandler).AddModalNode(new SettingsModal());
                            }
                        
                        break;
                    }

                case "JUMP":
                    {
                        // Jump fires on LeftShoulder or on a click of the left stick. The left
                        // stick button is read directly rather than from Commands.
                        if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton) || ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, Buttons.LeftStick))
                        {
                            if (m_alex != null)
                            {
                                m_alex.Jump();
                            }
                        }

                        break;
                    }

                case "AIM":
                    {
                        if (m_alex != null)
                        {
                            // X comes from RIGHT_THUMBSTICK_X and Y from the negated RIGHT_THUMBSTICK_Y, so both axes
                            // are read from the right stick. Only the vertical axis is inverted.
                            Vector2 vecAiming = new Vector2(ManagerManager.ControllerManager.GetStateOfControll(Owner.PlayerGameIndex, FloatStates.RIGHT_THUMBSTICK_X), -ManagerManager.ControllerManager.GetStateOfControll(Owner.PlayerGameIndex, FloatStates.RIGHT_THUMBSTICK_Y));
                            // Right trigger depth, read on every pass whether or not a throw
                            // follows.
                            float power = ManagerManager.ControllerManager.GetStateOfControll(Owner.PlayerGameIndex, FloatStates.RIGHT_TRIGGER);

                            // A throw happens when the trigger drops by more than 0.01 since the
                            // last pass and no throw has happened since it last rose. For example,
                            // holding at 0.6 and letting go to 0.3 gives 0.6 - 0.3 = 0.3, which
                            // triggers the throw.
                            if (!m_released && m_lastStoredPower - power > 0.01f)
                            {
                                //Release
                                m_alex.Aim(vecAiming, power);

                                // Throw strength is twice the value stored before the drop, capped
                                // at 1. A stored 0.3 throws at 0.6, and a stored 0.6 throws at 1.
                                // Aim, just above, receives the lower current value instead.
                                m_alex.Throw(MathHelper.Clamp(m_lastStoredPower * 2, 0f, 1f));

                                // A second throw waits until the trigger is pressed further again.
                                m_lastStoredPower = power;
                                m_released = true;
                            }
                            else
                            {
                                // A slow release that drops 0.01 or less per pass lands here. It
                                // only lowers the stored value and never throws.
                                if (power > m_lastStoredPower)
                                    m_released = false;
                                m_lastStoredPower = power;
                                m_alex.Aim(vecAiming, power);
                            }
                        }
                        
                        break;
                    }

                case "POWER_THROW":
                    {
                        if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        {
                            Vector2 vecAiming = new Vector2(ManagerManager.ControllerManager.GetStateOfControll(Owner.PlayerGameIndex, FloatStates.RIGHT_THUMBSTICK_X), -ManagerManager.ControllerManager.GetStateOfControll(Owner.PlayerGameIndex, FloatStates.RIGHT_THUMBSTICK_Y));

                            if (m_alex != null)
                            {
                                // A zero vector is left as is, because normalising it would divide
                                // by its zero length. Aim then receives a zero direction.
                                if (vecAiming != Vector2.Zero)
                                {
                                    vecAiming.Normalize();
                                }
                                
                                // Unlike AIM, the direction here is unit length and power is fixed
                                // at 1, whatever the trigger reads.
                                m_alex.Aim(vecAiming, 1f);
                                m_alex.Throw(1f);
                            }
                        }
                        break;
                    }

                case "RED":
                    {
                        // Each color case changes the ball color only on a reported press and only
                        // when a hero exists. The five color cases differ only in the Color
                        // passed.
                        if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        {
                            if (m_alex != null)
                                m_alex.ChangeBallColor(Color.Red);
                        }
                        break;
                    }

                case "BLUE":
                    {
                        if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        {
                            if (m_alex != null)
                                m_alex.ChangeBallColor(Color.Blue);
                        }
                        break;
                    }

                case "YELLOW":
                    {
                        if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        {
                            if (m_alex != null)
                                m_alex.ChangeBallColor(Color.Yellow);
                        }
                        break;
                    }

                case "GREEN":
                    {
                        if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        {
                            if (m_alex != null)
                                m_alex.ChangeBallColor(Color.Green);
                        }
                        break;
                    }

                case "BLACK":
                    {
                        if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        {
                            if (m_alex != null)
                                m_alex.ChangeBallColor(Color.Black);
                        }
                        break;
                    }

                case "RESTART":
                    {
                        // Reload does not depend on the hero, so restart also works outside level
                        // scenes.
                        if (ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                            ((SceneHandler)ManagerManager.GameManager.SceneHandler).Reload();

                        break;
                    }

                case "RELEASE_BINDERS":
                    {
                        // The type test guards the direct cast that follows, which would throw if
                        // the current scene were not a LevelScene.
                        if (ManagerManager.GameManager.SceneHandler.CurrentScene is LevelScene && ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                            ((LevelScene)ManagerManager.GameManager.SceneHandler.CurrentScene).RemoveMentalBinders();

                        break;
                    }

                case "RELEASE_LASTBINDER":
                    {
                        // Same guard as RELEASE_BINDERS, but it calls RemoveLastBinder. It shares
                        // DPadLeft with LEFT.
                        if (ManagerManager.GameManager.SceneHandler.CurrentScene is LevelScene && ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                            ((LevelScene)ManagerManager.GameManager.SceneHandler.CurrentScene).RemoveLastBinder();

                        break;
                    }

                case "MENU":
                    {
                        // Requires a hero, which is the counterpart of the check in START.
                        if (m_alex != null && ManagerManager.ControllerManager.WasButtonPressed(Owner.PlayerGameIndex, assignedButton))
                        {
                            ((SceneHandler)ManagerManager.GameManager.SceneHandler).AddModalNode(new SettingsModal());
                        }

                        break;
                    }
            }
        }
    }
}

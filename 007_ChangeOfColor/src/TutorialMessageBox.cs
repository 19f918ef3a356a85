/*
 * Shows a modal tutorial box that slides down from above, steps through messages paired with
 * mentor expressions, then slides back up. m_stateIndex drives it: 0 slides in, 1 waits for input,
 * 2 slides out, and 3 flags the modal for removal. Gamepad Start/A/B and keyboard
 * Enter/Escape/Space advance the messages only after the box has arrived. AfterRemove can call the
 * scene's ReEnterFromModal, then raises Closed and clears its subscribers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using MiveFen.Graphics;
using MiveFen.GameObjects.Gui;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using MiveFen.GameObjects;
using MiveFen;

namespace ChangeOfColor
{
    public class TutorialMessageBox : ModalMessageBox
    {
        #region private variables
        private Mentor m_mentor;
        private MiveFen_TextNode m_text;
        /// <summary>
        /// The speed is in pixels per second; a 1/60-second frame moves about 11.7 pixels.
        /// </summary>
        private float m_speed = 700;
        /// <summary>
        /// Case 1 has no branch in Update, so the box holds still while waiting for input.
        /// </summary>
        private int m_stateIndex = 0;
        /// <summary>
        /// Input is ignored until the slide-in finishes, so messages can't be skipped mid-motion.
        /// </summary>
        private bool m_allowPush = false;
        /// <summary>
        /// Messages and expressions are paired by index. Expressions needs at least as many entries
        /// as messages, and both must be non-empty because the constructor reads index 0.
        /// </summary>
        private List<string> m_messages;
        private int m_messageIndex = 0;
        private List<string> m_expressions;
        #endregion
        #region Constructor
        public TutorialMessageBox(List<string> messages, List<String> expressions)
        {
            SetupSprites();
            m_messages = messages;
            m_expressions = expressions;
            // The box starts 300 pixels above the screen, which is the same threshold state 2 uses
            // to finish sliding out.
            Position = new Vector3(400, -300, 0);
            m_mentor.Sprite.ChangeAnimation(m_expressions[m_messageIndex]);
            m_text = new MiveFen_TextNode(m_messages[m_messageIndex], "Content", "Fonts/MenuFont_Small", 450);
            m_text.Alignment = OriginStates.Centre;
            // Text wider than 450 pixels wraps onto new lines.
            m_text.ToWideAction = IfToWideAction.NEWLINE;
            m_text.Color = Color.Black;
            // The text is shifted left to leave room for the mentor, placed at x 250.
            m_text.Position = new Vector3(-50, 0, 0);
            AddNodeObjectToChildren(m_text);
        }
        #endregion
        #region private function
        private void SetupSprites()
        {
            Sprite = new MiveFen_Sprite(0, 0, 700, 500);
            Animation a = new Animation();
            a.SetupAnimation("Content", "Textures/MenuItems/blank_canvas");
            Sprite.AddAnimation("BASE", a);
            Sprite.ChangeAnimation("BASE");
            Depth2D = 0.01f;

            // *** Add expressionless Mentor ***
            m_mentor = new Mentor();
            m_mentor.Depth2D = 0;
            m_mentor.Position = new Vector3(250, 100, 0);
            AddNodeObjectToChildren(m_mentor);
        }
        #endregion
        #region Overridden functions
        public override void Init()
        {
            // A fresh GameTime has zero elapsed time, so this Update lays out the box without
            // moving it.
            Update(new GameTime());
        }
        public override void Update(GameTime gameTime)
        {
            switch (m_stateIndex)
            {
                case 0:
                    Position += Vector3.UnitY * m_speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // The box stops at half the viewport height, e.g. y 360 at 720, and is clamped
                    // so it does not overshoot.
                    if (Position.Y > ManagerManager.GameManager.GraphicsDevice.Viewport.Height * 0.5f)
                    {
                        Vector3 p = Position;
                        p.Y = ManagerManager.GameManager.GraphicsDevice.Viewport.Height * 0.5f;
                        Position = p;
                        m_stateIndex += 1;
                        m_allowPush = true;
                        // A blinking A-button prompt appears 200 pixels below center on the
                        // 500-high sprite. It is keyed "A" so the exit step can remove it.
                        BlinkingGraphics b = new BlinkingGraphics("Content", "Textures/MenuItems/aButton");
                        b.Depth2D = 0.001f;
                        b.Position = new Vector3(0, Sprite.Height * 0.4f, 0);
                        AddNodeObjectToChildren(b, "A");
                    }
                    break;
                case 2:
                    Position -= Vector3.UnitY * m_speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // Once above -300 the state becomes 3, which no case handles, so the box stops
                    // moving and is flagged for removal.
                    if (Position.Y < -300)
                    {
                        m_stateIndex += 1;
                        RemoveModal = true;
                    }
                    break;
            }
            base.Update(gameTime);
        }
        public override void ButtonPressed(Buttons button)
        {
            switch (button)
            {
                case Buttons.Start:
                case Buttons.A:
                case Buttons.B:
                    if (m_allowPush)
                    {
                        // Before the last message, a press shows the next one; on the last, a
                        // press starts the slide-out.
                        if (m_messageIndex != m_messages.Count - 1)
                        {
                            m_messageIndex += 1;
                            m_text.Text = m_messages[m_messageIndex];
                            m_mentor.Sprite.ChangeAnimation(m_expressions[m_messageIndex]);
                            // Unlike the keyboard path, the gamepad path also composes the text's
                            // local matrix with the box's own.
                            m_text.LocalMatrix = m_text.LocalMatrix * LocalMatrix;
                            ManagerManager.SoundManager.GetCue("MenuConfirm").Play();
                        }
                        else
                        {
                            m_stateIndex = 2;
                            RemoveNodeObjectFromChildren("A");
                            ManagerManager.SoundManager.GetCue("MenuConfirm").Play();
                        }
                    }
                    break;
            }
        }
        public override void KeyPressed(Microsoft.Xna.Framework.Input.Keys key)
        {
            switch (key)
            {
                case Keys.Enter:
                case Keys.Escape:
                case Keys.Space:
                    if (m_allowPush)
                    {
                        // The keyboard path mirrors the gamepad path, without the text matrix
                        // update.
                        if (m_messageIndex != m_messages.Count - 1)
                        {
                            m_messageIndex += 1;
                            m_text.Text = m_messages[m_messageIndex];
                            m_mentor.Sprite.ChangeAnimation(m_expressions[m_messageIndex]);
                            ManagerManager.SoundManager.GetCue("MenuConfirm").Play();
                        }
                        else
                        {
                            m_stateIndex = 2;
                            RemoveNodeObjectFromChildren("A");
                            ManagerManager.SoundManager.GetCue("MenuConfirm").Play();
                        }
                    }
                    break;
            }
        }
        #endregion
        #region Public Functions
        /// <summary>
        /// Set by the caller; when true, removal calls back into the current scene.
        /// </summary>
        private bool m_callSceneReEnterFunction = false;
        public bool CallSceneReEnterFunction
        {
            get { return m_callSceneReEnterFunction; }
            set { m_callSceneReEnterFunction = value; }
        }
        public override void AfterRemove()
        {
            // The current scene is cast to BaseScene to reach ReEnterFromModal.
            if (m_callSceneReEnterFunction)
            {
                ((BaseScene)ManagerManager.GameManager.SceneHandler.CurrentScene).ReEnterFromModal();
            }

            if (Closed != null)
            {
                Closed(this, null);
            }
            // Clearing Closed after raising it drops the subscriber references and prevents a
            // second notification.
            Closed = null;

            base.AfterRemove();
        }
        public event EventHandler Closed = null;
        #endregion
    }
}

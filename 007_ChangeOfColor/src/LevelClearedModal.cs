/*
 * Shows an end-of-level panel that slides down into view, waits for a confirm input, then slides
 * back up and asks to be removed. The constructor builds the panel sprite, a happy Mentor, and
 * text labels whose positions are fractions of the viewport size. SetupToScene then appends the
 * scene's clear time and throw counts to those labels. Update drives a state value from sliding in
 * (0), through waiting (1) and sliding out (2), to finished (3). ButtonPressed and KeyPressed move
 * it to sliding out once pushing is allowed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using MiveFen.GameObjects.Gui;
using MiveFen;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework.Input;

namespace ChangeOfColor
{
    class LevelClearedModal : ModalMessageBox
    {
        public LevelClearedModal()
        {
            // Starts at Y -300, the same value Update uses as the cutoff when sliding back out.
            Position = new Vector3(400, -300, 0);

            // A 700x500 panel; its Height also places the A-button prompt in Update.
            this.Sprite = new MiveFen.Graphics.MiveFen_Sprite(0,0,700,500);
            MiveFen.Graphics.Animation aAnimation = new MiveFen.Graphics.Animation();
            aAnimation.SetupAnimation("Content", "Textures/MenuItems/blank_canvas");
            this.Sprite.AddAnimation("BASE", aAnimation);
            this.Sprite.ChangeAnimation("BASE");

            Depth2D = .01f;

            Mentor mentor = new Mentor();
            mentor.Sprite.ChangeAnimation("HAPPY");
            mentor.Depth2D = 0f;
            mentor.Position = new Vector3(250, 100, 0);
            AddNodeObjectToChildren(mentor);

            MiveFen.GameObjects.Gui.MiveFen_TextNode text = new MiveFen.GameObjects.Gui.MiveFen_TextNode("PART DONE", "Content", "Fonts/MenuFont");
            // Child offsets scale with the viewport rather than with the 700x500 panel. On a
            // 600-high viewport this title's Y is -150 and the Total line's Y is 150.
            text.Position = new Vector3(0, (MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * -.25f), 0);
            text.Color = Color.Black;
            AddNodeObjectToChildren(text);

            MiveFen.GameObjects.Gui.MiveFen_TextNode stats = new MiveFen.GameObjects.Gui.MiveFen_TextNode("Flicks", "Content", "Fonts/MenuFont");
            stats.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * -.15f, MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * -.0f, 0);
            stats.Color = Color.Black;
            AddNodeObjectToChildren(stats);

            // These labels are kept in fields so SetupToScene can append values after their
            // prefixes.
            m_clearTime = new MiveFen.GameObjects.Gui.MiveFen_TextNode("Clear time: ", "Content", "Fonts/MenuFont");
            m_clearTime.Color = Color.Black;
            m_clearTime.Alignment = MiveFen.Graphics.OriginStates.Left;
            m_clearTime.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * -.2f, MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * -.15f, 0);
            AddNodeObjectToChildren(m_clearTime);
            m_thrownBalls = new MiveFen.GameObjects.Gui.MiveFen_TextNode("Total: ", "Content", "Fonts/MenuFont");
            m_thrownBalls.Color = Color.Black;
            m_thrownBalls.Alignment = MiveFen.Graphics.OriginStates.Left;
            m_thrownBalls.Position = new Vector3(0, MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .25f, 0);
            AddNodeObjectToChildren(m_thrownBalls);
            m_thrownRed = new MiveFen.GameObjects.Gui.MiveFen_TextNode("Red: ", "Content", "Fonts/MenuFont");
            m_thrownRed.Color = Color.Red;
            m_thrownRed.Alignment = MiveFen.Graphics.OriginStates.Left;
            m_thrownRed.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width* -.3f, MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .05f, 0);
            AddNodeObjectToChildren(m_thrownRed);
            m_thrownBlue = new MiveFen.GameObjects.Gui.MiveFen_TextNode("Blue: ", "Content", "Fonts/MenuFont");
            m_thrownBlue.Color = Color.Blue;
            m_thrownBlue.Alignment = MiveFen.Graphics.OriginStates.Left;
            m_thrownBlue.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * 0, MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .05f, 0);
            AddNodeObjectToChildren(m_thrownBlue);
            m_thrownGreen = new MiveFen.GameObjects.Gui.MiveFen_TextNode("Green: ", "Content", "Fonts/MenuFont");
            m_thrownGreen.Color = Color.Green;
            m_thrownGreen.Alignment = MiveFen.Graphics.OriginStates.Left;
            m_thrownGreen.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * -.0f, MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .1f, 0);
            AddNodeObjectToChildren(m_thrownGreen);
            m_thrownYellow = new MiveFen.GameObjects.Gui.MiveFen_TextNode("Yellow: ", "Content", "Fonts/MenuFont");
            m_thrownYellow.Color = Color.Yellow;
            m_thrownYellow.Alignment = MiveFen.Graphics.OriginStates.Left;
            m_thrownYellow.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * -.3f, MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .1f, 0);
            AddNodeObjectToChildren(m_thrownYellow);
            m_thrownBlack = new MiveFen.GameObjects.Gui.MiveFen_TextNode("Black: ", "Content", "Fonts/MenuFont");
            m_thrownBlack.Color = Color.Black;
            m_thrownBlack.Alignment = MiveFen.Graphics.OriginStates.Left;
            m_thrownBlack.Position = new Vector3(MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Width * -.15f, MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .15f, 0);
            AddNodeObjectToChildren(m_thrownBlack);
        }

        /// <summary>
        /// Appends rather than replaces, so a second call would add the values again. The time
        /// shows hours, minutes and seconds without padding: a GameTimer of 3725 seconds gives
        /// "Clear time: 1:2:5".
        /// </summary>
        public void SetupToScene(LevelScene scene)
        {
            TimeSpan timespan = TimeSpan.FromSeconds(scene.GameTimer);
            m_clearTime.Text += String.Format("{0}:{1}:{2}", timespan.Hours, timespan.Minutes, timespan.Seconds);
            m_thrownBalls.Text += scene.NrOfThrownBalls.ToString();
            m_thrownRed.Text += scene.NrOfRedThrown.ToString();
            m_thrownBlue.Text += scene.NrOfBlueThrown.ToString();
            m_thrownGreen.Text += scene.NrOfGreenThrown.ToString();
            m_thrownYellow.Text += scene.NrOfYellowThrown.ToString();
            m_thrownBlack.Text += scene.NrOfBlackThrown.ToString();
        }

        /// <summary>
        /// State 0 moves the panel down at m_speed per second until Y passes half the viewport
        /// height, then clamps it there and enables input. With a 600-high viewport it travels from
        /// -300 to 300, which is 600 units in about 0.86 seconds. State 1 has no case, so the panel
        /// stays put. State 2 moves the panel up until Y drops below -300.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            switch (m_stateIndex)
            {
                case 0:
                    this.Position += (Vector3.UnitY * m_speed) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (this.Position.Y > MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .5f)
                    {
                        Vector3 pos = this.Position;
                        pos.Y = MiveFen.ManagerManager.GameManager.GraphicsDevice.Viewport.Height * .5f;
                        this.Position = pos;
                        m_stateIndex++;
                        m_allowPush = true;

                        // The blinking prompt is added under the name A, which the input handlers
                        // remove. It is created only here, in the same step that sets m_allowPush,
                        // so it exists by the first accepted press.
                        BlinkingGraphics graph = new BlinkingGraphics("Content", "Textures/MenuItems/aButton");
                        graph.Depth2D = .001f;
                        graph.Position = new Vector3(0, Sprite.Height * .4f, 0);
                        AddNodeObjectToChildren(graph, "A");
                    }
                    break;
                case 2:
                    this.Position -= (Vector3.UnitY * m_speed) * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    // Below -300 the panel is back above its starting height, and RemoveModal is
                    // set as the state moves to 3.
                    if (this.Position.Y < -300f)
                    {
                        m_stateIndex++;
                        RemoveModal = true;
                    }
                    break;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// A, B and Start all act the same: once the panel has landed, they start the slide out and
        /// drop the prompt. Before landing, m_allowPush is false and presses are ignored.
        /// </summary>
        public override void ButtonPressed(Buttons button)
        {
            switch (button)
            {
                case Buttons.A:
                    if (m_allowPush)
                    {
                        m_stateIndex = 2;
                        this.RemoveNodeObjectFromChildren("A");
                    }
                    break;
                case Buttons.B:
                    if (m_allowPush)
                    {
                        m_stateIndex = 2;
                        this.RemoveNodeObjectFromChildren("A");
                    }
                    break;
                case Buttons.Start:
                    if (m_allowPush)
                    {
                        m_stateIndex = 2;
                        this.RemoveNodeObjectFromChildren("A");
                    }
                    break;
            }
        }

        /// <summary>
        /// Keyboard counterpart of ButtonPressed: Enter, Escape and Space trigger the same slide
        /// out.
        /// </summary>
        public override void KeyPressed(Keys key)
        {
            switch (key)
            {
                case Keys.Enter:
                    if (m_allowPush)
                    {
                        m_stateIndex = 2;
                        this.RemoveNodeObjectFromChildren("A");
                    }
                    break;
                case Keys.Escape:
                    if (m_allowPush)
                    {
                        m_stateIndex = 2;
                        this.RemoveNodeObjectFromChildren("A");
                    }
                    break;
                case Keys.Space:
                    if (m_allowPush)
                    {
                        m_stateIndex = 2;
                        this.RemoveNodeObjectFromChildren("A");
                    }
                    break;
            }
        }

        /// <summary>
        /// Slide speed in position units per second, used for both the slide in and the slide out.
        /// </summary>
        private float m_speed = 700f;
        /// <summary>
        /// 0 sliding in, 1 waiting, 2 sliding out, 3 finished.
        /// </summary>
        private int m_stateIndex = 0; 
        /// <summary>
        /// Set when the panel lands and never cleared.
        /// </summary>
        private bool m_allowPush = false;

        private MiveFen.GameObjects.Gui.MiveFen_TextNode m_clearTime, m_thrownBalls, m_thrownRed, m_thrownBlue, m_thrownYellow, m_thrownGreen, m_thrownBlack;
    }

}

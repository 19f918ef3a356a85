/*
 * Runs the title screen as a state machine on m_stateIndex, with a login modal and a
 * color-by-value post-process shader. State 0 shows PRESS START, and StartPressed moves 0 to 1 and
 * 1 to 2. In state 1 the shader is taken off the post-process list and, if no profile is logged
 * in, a login modal is built, loaded over several frames and shown; state 2 waits for login and
 * puts the shader back; state 3 presses the lobby menu once. FadeIn and FadeOut ramp the shader's
 * Timer between 0 and 1 in seconds.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

using MiveFen;
using MiveFen.Graphics;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;

namespace ChangeOfColor
{
    public class Lobby : BaseScene
    {
        /// <summary>
        /// 0 press start, 1 login setup, 2 waiting for login, 3 menu; can also be set from outside.
        /// </summary>
        private int m_stateIndex;
        private BlinkingText m_pressStart;

        private LobbyMenu m_lobbyMenu = new LobbyMenu();

        private MiveFen_2D_Object m_title;

        private ColorByValuePostProcess m_shader = new ColorByValuePostProcess();

        private bool m_doneFading;

        private bool m_shaderAdded;

        private ProfileLoginModal m_login;

        private bool m_exiting;

        public int StateIndex
        {
            get { return m_stateIndex; }
            set { m_stateIndex = value; }
        }

        public override void Init()
        {
            PlayerState = PlayerStates.LOBBY;

            m_title = new MiveFen_2D_Object("Content", "Textures/MenuItems/Title", 800, 600);
            m_title.Position = new Vector3(400, 300, 0);
            m_title.Depth2D = 0.5f;
            m_title.Sprite.SetShader(new ColorMultiplier());
            Root2D.AddNodeObjectToChildren(m_title);

            m_pressStart = new BlinkingText("PRESS START", ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<SpriteFont>("Fonts/BlinkingFont"));
            m_pressStart.Position = new Vector3((ManagerManager.GameManager as Game).GraphicsDevice.Viewport.Width * 0.5f, (ManagerManager.GameManager as Game).GraphicsDevice.Viewport.Height * 0.8f, 0);
            m_pressStart.Color = Color.Black;
            m_pressStart.Depth2D = 0.2f;
            m_pressStart.ShouldDraw = false;
            Root2D.AddNodeObjectToChildren(m_pressStart);

            m_lobbyMenu.ExitChildren();
            m_lobbyMenu.Depth2D = 0.3f;
            Root2D.AddNodeObjectToChildren(m_lobbyMenu);

            (ManagerManager.GameManager as ChangeOfColor_Game).ChangeMusicState(MusicState.MENU);
        }

        public override void Update(GameTime gameTime)
        {
            switch (m_stateIndex)
            {
                case 0:
                    m_pressStart.ShouldDraw = true;
                    break;

                case 1:
                    // Removed on every frame spent in this state; state 2 inserts it again.
                    ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_shader);

                    if (!Profile.LoggedIn)
                    {
                        // The modal is created on one frame and loaded on later ones, and only
                        // when SequentialLoad returns true is it shown and the state moved to 2.
                        if (m_login == null)
                        {
                            m_login = new ProfileLoginModal();
                        }
                        else
                        {
                            if (m_login.SequentialLoad())
                            {
                                (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(m_login);
                                m_stateIndex++;
                            }
                        }
                    }

                    m_doneFading = false;
                    break;

                case 2:
                    if (Profile.LoggedIn)
                    {
                        m_stateIndex++;
                        // Placed first in the post-process list again.
                        ManagerManager.GraphicsManager.PostProcessShaders.Insert(0, m_shader);
                    }
                    break;

                case 3:
                    // State 3 persists, so m_exiting limits the menu press to one.
                    if (!m_exiting)
                    {
                        m_lobbyMenu.Pressed();
                        m_exiting = true;
                    }

                    break;
            }

            base.Update(gameTime);
        }

        public virtual void StartPressed()
        {
            if (HasEntered)
            {
                switch (m_stateIndex)
                {
                    case 0:
                    case 1:
                        m_stateIndex++;
                        m_doneFading = false;
                        break;

                    default:
                        if (m_doneFading)
                        {
                            (ManagerManager.GameManager.SceneHandler as SceneHandler).MoveToNextScene();
                        }
                        break;
                }
            }
        }

        public override bool FadeIn(GameTime gameTime)
        {
            // e.g. at 60 fps Timer grows about 0.0167 per frame and reaches 1 after one second;
            // any overshoot is clamped to exactly 1.
            m_shader.Timer += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (m_shader.Timer > 1f)
            {
                m_shader.Timer = 1f;
                return true;
            }

            return false;
        }

        public override bool FadeOut(GameTime gameTime)
        {
            // Mirrors FadeIn, counting down and clamping at 0.
            m_shader.Timer -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (m_shader.Timer < 0f)
            {
                m_shader.Timer = 0f;
                return true;
            }

            return false;
        }

        public override bool EnterSequence(GameTime gameTime)
        {
            // The flag keeps repeated calls from inserting the shader again.
            if (!m_shaderAdded)
            {
                ManagerManager.GraphicsManager.PostProcessShaders.Insert(0, m_shader);
                m_shaderAdded = true;
            }

            // The player state changes only on the call where the base entry sequence reports
            // done.
            if (base.EnterSequence(gameTime))
            {
                (ManagerManager.GameManager as ChangeOfColor_Game).ChangePlayerState(PlayerState);
                return true;
            }

            return false;
        }

        public override void AfterRemove()
        {
            // Takes the shader off the global list so it does not outlive the scene.
            ManagerManager.GraphicsManager.PostProcessShaders.Remove(m_shader);
            base.AfterRemove();
        }
    }
}

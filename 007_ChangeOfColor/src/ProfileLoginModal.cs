/*
 * Shows a modal panel that slides down into view, reads the saved profile names, and lets the
 * player browse them with pad or keyboard. From there the player can load a profile, create one
 * through the on-screen keyboard (or under a fixed name when gamer services are off), or switch
 * storage device. Init builds the canvas and title, and SequentialLoad adds the remaining children
 * one per call. Update then runs a state machine on m_stateIndex: 0 slide in, 1 read names, 2
 * browse and wait for login, 3 start creation, 4 slide out, 5 wait for storage. The input handlers
 * and the keyboard callback move between these states.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using MiveFen;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;
using MiveFen.Graphics;

namespace ChangeOfColor
{
    public class ProfileLoginModal : ModalNode
    {
        /// <summary>
        /// Update state. It starts at 0, and state 5 is reached only after state 4 has set
        /// RemoveModal.
        /// </summary>
        int m_stateIndex;

        private List<string> m_profileNames = new List<string>();
        /// <summary>
        /// Index into m_profileNames. The input handlers wrap it at both ends, and state 1 resets
        /// it to 0 when the list has shrunk below it.
        /// </summary>
        private int m_selectedProfileIndex;
        /// <summary>
        /// Created here but added as a child only once state 1 has read the names successfully.
        /// </summary>
        MiveFen_TextNode m_selectedProfile = new MiveFen_TextNode("No artists found", "Content", "Fonts/MenuFont", 0, 0);
        BlinkingText m_loading;
        BlinkingGraphics m_arrowRight;
        BlinkingGraphics m_arrowLeft;
        bool m_isCreatingNewProfile;
        /// <summary>
        /// Accumulates seconds spent in state 2 while Profile.LoggedIn holds; it is never reset.
        /// </summary>
        double m_counter;

        /// <summary>
        /// Step of SequentialLoad; each call builds one group of children and advances this by one.
        /// </summary>
        int m_sequentialLoadIndex;

        /// <summary>
        /// True while a keyboard request is open. B or Escape clears it, so KeyboardClosed then
        /// discards whatever name was typed.
        /// </summary>
        bool m_showingKeyboard;
        string m_newProfileName = string.Empty;

        /// <summary>
        /// Slide speed in pixels per second. At 60 frames a second that is about 13.3 pixels a
        /// frame.
        /// </summary>
        float m_speed = 800.0f;

        public ProfileLoginModal()
        {
        }

        public override void Init()
        {
            // The canvas is 80% by 70% of the viewport, e.g. 1280x720 gives 1024x504.
            Rectangle bounds = new Rectangle(0, 0, (int)(GameManager.GraphicsDevice.Viewport.Width * 0.8f), (int)(GameManager.GraphicsDevice.Viewport.Height * 0.7f));
            Sprite = new MiveFen_Sprite(bounds);
            Animation bgCanvas = new Animation();
            bgCanvas.SetupAnimation("Content", "Textures/MenuItems/blank_canvas");
            Sprite.AddAnimation("BASE", bgCanvas);
            Sprite.ChangeAnimation("BASE");
            Depth2D = 0.01f;
            // Starts half a viewport height above the top edge, so state 0 has to slide it down to
            // the centre.
            Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * 0.5f, -GameManager.GraphicsDevice.Viewport.Height * 0.5f, 0.0f);

            MiveFen_TextNode welcome = new MiveFen_TextNode("Select artist", "Content", "Fonts/MenuFont", 0, 0);
            // The title sits 30% of the canvas height above the node's origin.
            welcome.Position = new Vector3(0.0f, bounds.Height * -0.3f, 0.0f);
            welcome.Color = Color.Black;
            AddNodeObjectToChildren(welcome);
        }

        /// <summary>
        /// Builds the remaining children in steps, one per call. Returns false until step 6. From
        /// then on every call runs Update once and returns true, because the index stays at 6.
        /// </summary>
        public virtual bool SequentialLoad()
        {
            switch (m_sequentialLoadIndex)
            {
                case 0:
                    // Hidden until the slide-in in state 0 finishes and shows it.
                    m_loading = new BlinkingText("Loading artists", ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<SpriteFont>("Fonts/MenuFont"));
                    m_loading.Color = Color.Black;
                    m_loading.Intervall = 0.3f;
                    m_loading.ShouldDraw = false;
                    AddNodeObjectToChildren(m_loading, "LOADING");
                    m_sequentialLoadIndex++;
                    break;
                case 1:
                    // Each legend row sits 25% of the viewport height below the origin. Every icon
                    // is followed by its label 7% of the viewport width to the right (12% for the
                    // wider storage label).
                    MiveFen_2D_Object tButton = new MiveFen_2D_Object("Content", "Textures/MenuItems/Thumbstick", 25, 25);
                    tButton.Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * -0.3f, GameManager.GraphicsDevice.Viewport.Height * 0.25f, 0.0f);
                    AddNodeObjectToChildren(tButton);
                    MiveFen_TextNode tThumb = new MiveFen_TextNode("= move", "Content", "Fonts/MenuFont_Small", (int)(GameManager.GraphicsDevice.Viewport.Width * 0.1f), 0);             
                    tThumb.Color = Color.Black;
                    tThumb.Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * -0.23f, GameManager.GraphicsDevice.Viewport.Height * 0.25f, 0.0f);
                    AddNodeObjectToChildren(tThumb);
                    m_sequentialLoadIndex++;
                    break;
                case 2:
                    MiveFen_2D_Object aButton = new MiveFen_2D_Object("Content", "Textures/MenuItems/aButton", 25, 25);
                    aButton.Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * -0.15f, GameManager.GraphicsDevice.Viewport.Height * 0.25f, 0.0f);
                    AddNodeObjectToChildren(aButton);
                    MiveFen_TextNode tA = new MiveFen_TextNode("= select", "Content", "Fonts/MenuFont_Small", (int)(GameManager.GraphicsDevice.Viewport.Width * 0.1f), 0);
                    tA.Color = Color.Black;
                    tA.Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * -0.08f, GameManager.GraphicsDevice.Viewport.Height * 0.25f, 0.0f);
                    AddNodeObjectToChildren(tA);
                    m_sequentialLoadIndex++;
                    break;
                case 3:
                    MiveFen_2D_Object yButton = new MiveFen_2D_Object("Content", "Textures/MenuItems/yButton", 25, 25);
                    yButton.Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * 0.0f, GameManager.GraphicsDevice.Viewport.Height * 0.25f, 0.0f);
                    AddNodeObjectToChildren(yButton);
                    MiveFen_TextNode tY = new MiveFen_TextNode("= new artist", "Content", "Fonts/MenuFont_Small", (int)(GameManager.GraphicsDevice.Viewport.Width * 0.1f), 0);
                    tY.Color = Color.Black;
                    tY.Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * 0.07f, GameManager.GraphicsDevice.Viewport.Height * 0.25f, 0.0f);
                    AddNodeObjectToChildren(tY);
                    m_sequentialLoadIndex++;
                    break;
                case 4:
                    MiveFen_2D_Object xButton = new MiveFen_2D_Object("Content", "Textures/MenuItems/xButton", 25, 25);
                    xButton.Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * 0.15f, GameManager.GraphicsDevice.Viewport.Height * 0.25f, 0.0f);
                    AddNodeObjectToChildren(xButton);
                    // This label gets twice the width of the others because its text is longer.
                    MiveFen_TextNode tX = new MiveFen_TextNode("= change storage-device", "Content", "Fonts/MenuFont_Small", (int)(GameManager.GraphicsDevice.Viewport.Width * 0.2f), 0);
                    tX.Color = Color.Black;
                    tX.Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * 0.27f, GameManager.GraphicsDevice.Viewport.Height * 0.25f, 0.0f);
                    AddNodeObjectToChildren(tX);
                    m_sequentialLoadIndex++;
                    break;
                case 5:
                    m_arrowLeft = new BlinkingGraphics("Content", "Textures/MenuItems/arrow", 40, 40);
                    m_arrowLeft.Rotation = new Vector3(0.0f, 0.0f, 0.0f);
                    m_arrowLeft.Intervall = 0.5;
                    // The arrows sit 25% of the viewport width to either side of the selected-name
                    // text's position at the time this step runs.
                    m_arrowLeft.Position = m_selectedProfile.Position - (Vector3.UnitX * GameManager.GraphicsDevice.Viewport.Width * 0.25f);
                    AddNodeObjectToChildren(m_arrowLeft, "ArrowLeft");
                    m_arrowLeft.ShouldDraw = false;

                    m_arrowRight = new BlinkingGraphics("Content", "Textures/MenuItems/arrow", 40, 40);
                    // The same texture is rotated by 180 on Z so it faces the other way.
                    m_arrowRight.Rotation = new Vector3(0.0f, 0.0f, 180.0f);
                    m_arrowRight.Intervall = 0.5;
                    m_arrowRight.Position = m_selectedProfile.Position + (Vector3.UnitX * GameManager.GraphicsDevice.Viewport.Width * 0.25f);
                    AddNodeObjectToChildren(m_arrowRight, "ArrowRight");
                    // Both arrows stay hidden until state 1 finds more than one profile.
                    m_arrowRight.ShouldDraw = false;

                    m_sequentialLoadIndex++;
                    break;
                case 6:
                    // A default GameTime has zero elapsed time, so state 0 moves nothing here.
                    // This runs one pass of the state machine and of the base update.
                    Update(new GameTime());
                    return true;
            }
            return false;
        }

        public override void Update(GameTime gameTime)
        {
  
            switch (m_stateIndex)
            {
                case 0:
                    // Moves down by speed times elapsed seconds. Once past the viewport's vertical
                    // centre it snaps exactly to it, advances to state 1 and shows the loading
                    // text.
                    Position += Vector3.UnitY * ((float)m_speed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (Position.Y > GameManager.GraphicsDevice.Viewport.Height * 0.5f)
                    {
                        Vector3 tPosition = Position;
                        Viewport viewport = ManagerManager.GameManager.GraphicsDevice.Viewport;
                        tPosition.Y = viewport.Height * 0.5f;
                        Position = tPosition;
                        m_stateIndex++;
                        m_loading.ShouldDraw = true;
                    }
                    break;
                case 1:
                    try
                    {
                        // Fills m_profileNames in place. A false result, or an exception (which is
                        // logged), leaves the state at 1, so the read is retried on the next
                        // frame.
                        if (Profile.GetSavedProfileNames(ref m_profileNames))
                        {
                            m_loading.ShouldDraw = false;
                            AddNodeObjectToChildren(m_selectedProfile);
                            m_selectedProfile.Color = Color.Black;
                            m_selectedProfile.Alignment = OriginStates.Center;
                            m_selectedProfile.Position = new Vector3(GameManager.GraphicsDevice.Viewport.Width * 0.0f, GameManager.GraphicsDevice.Viewport.Height * 0.07f, 0.0f);
                            if (m_profileNames.Count > 0)
                            {
                                // Keeps the selection valid if the list has shrunk, e.g. index 3
                                // with two names becomes 0.
                                if (m_selectedProfileIndex >= m_profileNames.Count)
                                {
                                    m_selectedProfileIndex = 0;
                                }
                                m_selectedProfile.Text = m_profileNames[m_selectedProfileIndex];
                            }
                            else
                            {
                                m_selectedProfile.Text = "No artists found";
                            }

                            // The arrows show only when there is more than one name to cycle
                            // through.
                            if (m_profileNames.Count > 1)
                            {
                                m_arrowLeft.ShouldDraw = true;
                                m_arrowRight.ShouldDraw = true;
                            }
                            else
                            {
                                m_arrowLeft.ShouldDraw = false;
                                m_arrowRight.ShouldDraw = false;
                            }

                            m_stateIndex++;
                        }
                    }
                    catch (System.Exception e)
                    {
                        ManagerManager.LogManager.Log(e.Message);
                    }
                    break;
                case 2:
                    // Browsing state. Once a profile is logged in, it waits until more than 2.0
                    // seconds of logged-in time have built up, then moves to state 4 to slide out.
                    if (Profile.LoggedIn)
                    {
                        m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                        if (m_counter > 2.0)
                        {
                            m_stateIndex = 4;
                        }
                    }
                    break;
                case 3:
                    // With gamer services on, the Guide keyboard opens only if no creation is
                    // under way and the Guide isn't already visible, and KeyboardClosed receives
                    // the result. With them off, a profile is created under a fixed name at once.
                    // Either way the state falls back to 2 on this same frame to wait for the
                    // login.
                    if (MiveFen.ManagerManager.UsesGamerServices)
                    {
                        if (!m_isCreatingNewProfile && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
                        {
                            // The keyboard is opened for the controller of the player at
                            // ActivePlayerGameIndex.
                            int index = (GameManager as ChangeOfColor_Game).ActivePlayerGameIndex;
                            m_isCreatingNewProfile = true;
                            Microsoft.Xna.Framework.GamerServices.Guide.BeginShowKeyboardInput(GameManager.Players[index].PlayerIndex, "Create New Artist", "Choose a name for your Artist, only english characters please", "New profile",
                                new System.AsyncCallback(KeyboardClosed), null);
                            m_showingKeyboard = true;
                        }
                    }
                    else
                    {
                        CreateNewProfile("SlipperyToad");
                        m_loading.ShouldDraw = true;
                        m_loading.Text = "Creating SlipperyToad";
                        Profile.ShowWelcome = true;
                    }
                    m_stateIndex = 2;
                    break;
                case 4:
                    // Slides up at the same speed. Once above Y 0 it flags the modal for removal
                    // and moves to state 5.
                    Position -= Vector3.UnitY * ((float)m_speed * (float)gameTime.ElapsedGameTime.TotalSeconds);
                    if (Position.Y < 0.0f)
                    {
                        m_stateIndex++;
                        RemoveModal = true;
                        
                    }
                    break;
                case 5:
                    // When storage has been collected again, it returns to state 1 to re-read the
                    // names.
                    if (Profile.StorageCollected)
                    {
                        m_stateIndex = 1;
                    }
                    break;
            }
            base.Update(gameTime);
        }

        void CreateNewProfile(string name)
        {
            Profile.CreateNewProfile(name);
        }

        /// <summary>
        /// Completes the Guide keyboard request. EndShowKeyboardInput gives null when the player
        /// cancels.
        /// </summary>
        private void KeyboardClosed(System.IAsyncResult result)
        {
            string newName = Microsoft.Xna.Framework.GamerServices.Guide.EndShowKeyboardInput(result);
            // If B or Escape cleared the flag while the keyboard was open, the name is ignored and
            // only the creation flag is reset.
            if (m_showingKeyboard)
            {

                if (newName != null)
                {
                    try
                    {
                        //throw error if name isn't allowed
                        SpriteFont sf = ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<SpriteFont>("Fonts/MenuFont");
                        // MeasureString throws for characters the menu font cannot draw. This
                        // check means a profile is created only under a name the font can display;
                        // otherwise the catch below runs.
                        sf.MeasureString(newName);
                        CreateNewProfile(newName);
                        m_loading.ShouldDraw = true;
                        m_loading.Text = "Creating " + newName;

                        m_showingKeyboard = false;
                        Profile.ShowWelcome = true;
                    }
                    catch (System.Exception)
                    {
                        List<string> message = new List<string>();
                        List<string> expressions = new List<string>();
                        message.Add("Name contains illegal character!\r\n\r\n Please use only A-Z and 0-9");
                        expressions.Add("DISSAPOINTED");
                        TutorialMessageBox tmb = new TutorialMessageBox(message, expressions);
                        // The message box is flagged to call the scene's re-enter function. The
                        // flags are reset and the state returns to 2, so Y can start a new
                        // attempt.
                        tmb.CallSceneReEnterFunction = true;
                        (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(tmb);
                        m_isCreatingNewProfile = false;
                        m_stateIndex = 2;
                        m_showingKeyboard = false;
                    }
                }
                else
                {
                    // Cancelled: return to browsing and allow another creation.
                    m_stateIndex = 2;
                    m_showingKeyboard = false;
                    m_isCreatingNewProfile = false;
                }
            }
            else
            {
                m_isCreatingNewProfile = false;
            }
        }

        /// <summary>
        /// On returning from a modal, such as the error box above, device collection is enabled
        /// again before the base handling runs.
        /// </summary>
        public override void ReEnterFromModal()
        {
            Profile.DisableCollectingOfDevice = false;
            base.ReEnterFromModal();
        }

        public override void ButtonPressed(Buttons button)
        {
            // Input is ignored while the panel is still sliding in.
            if (m_stateIndex > 0)
            {
                switch (button)
                {
                    case Buttons.X:
                        // Drops the storage device and returns to state 0. The panel is already at
                        // the centre, so state 0 clamps on the next frame and moves to 1, which
                        // keeps retrying until names can be read.
                        Profile.NullStorageDevice();
                        m_profileNames.Clear();
                        m_selectedProfile.Text = "None";
                        m_stateIndex = 0;
                        break;
                    case Buttons.B:
                        if (m_showingKeyboard)
                        {
                            m_showingKeyboard = false;
                        }
                        break;
                    case Buttons.A:
                    case Buttons.Start:
                        // Loading is allowed only while browsing with at least one name.
                        if (m_profileNames.Count > 0 && m_stateIndex == 2)
                        {
                            if (Profile.LoadProfile(m_profileNames[m_selectedProfileIndex]))
                            {
                                m_loading.ShouldDraw = true;
                                m_loading.Text = "Loading " + m_profileNames[m_selectedProfileIndex];
                                ManagerManager.SoundManager.GetCue("MenuConfirm").Play();
                            }
                            else
                            {
                                // A failed load clears the list and goes back to state 1 to read
                                // the names again.
                                m_stateIndex = 1;
                                m_profileNames.Clear();
                            }
                        }
                        break;
                    case Buttons.DPadLeft:
                        if (m_profileNames.Count > 0)
                        {
                            // Wraps to the last entry, e.g. index 0 with three names becomes 2.
                            m_selectedProfileIndex--;
                            if (m_selectedProfileIndex < 0)
                            {
                                m_selectedProfileIndex = m_profileNames.Count - 1;
                            }
                            m_selectedProfile.Text = m_profileNames[m_selectedProfileIndex];
                        }
                        break;
                    case Buttons.DPadRight:
                        if (m_profileNames.Count > 0)
                        {
                            // Wraps to the first entry, e.g. index 2 with three names becomes 0.
                            m_selectedProfileIndex++;
                            if (m_selectedProfileIndex == m_profileNames.Count)
                            {
                                m_selectedProfileIndex = 0;
                            }
                            m_selectedProfile.Text = m_profileNames[m_selectedProfileIndex];
                        }
                        break;
                    case Buttons.Y:
                        // Starts profile creation from any state past 0.
                        m_stateIndex = 3;
                        break;
                }
            }
        }

        /// <summary>
        /// Keyboard counterpart of ButtonPressed: W or Up starts creation, A/D or the arrows cycle
        /// with the same wrapping, and Enter or Space loads.
        /// </summary>
        public override void KeyPressed(Keys key)
        {
            if (m_stateIndex > 0)
            {
                switch (key)
                {
                    case Keys.Escape:
                        if (m_showingKeyboard)
                        {
                            m_showingKeyboard = false;
                        }
                        break;
                    case Keys.Up:
                    case Keys.W:
                        m_stateIndex = 3;
                        break;
                    case Keys.Left:
                    case Keys.A:
                        if (m_profileNames.Count > 0)
                        {
                            m_selectedProfileIndex--;
                            if (m_selectedProfileIndex < 0)
                            {
                                m_selectedProfileIndex = m_profileNames.Count - 1;
                            }
                            m_selectedProfile.Text = m_profileNames[m_selectedProfileIndex];
                        }
                        break;
                    case Keys.Right:
                    case Keys.D:
                        if (m_profileNames.Count > 0)
                        {
                            m_selectedProfileIndex++;
                            if (m_selectedProfileIndex == m_profileNames.Count)
                            {
                                m_selectedProfileIndex = 0;
                            }
                            m_selectedProfile.Text = m_profileNames[m_selectedProfileIndex];
                        }
                        break;
                    case Keys.Enter:
                    case Keys.Space:
                        if (m_profileNames.Count > 0 && m_stateIndex == 2)
                        {
                            // Unlike the pad's A button, the result of LoadProfile is not checked
                            // here, so the loading text and sound follow either way.
                            Profile.LoadProfile(m_profileNames[m_selectedProfileIndex]);
                            m_loading.ShouldDraw = true;
                            m_loading.Text = "Loading " + m_profileNames[m_selectedProfileIndex];
                            ManagerManager.SoundManager.GetCue("MenuConfirm").Play();
                        }
                        break;
                }
            }
        }
    }
}

/*
 * Runs the game as a whole. Initialize sets timing, managers and the camera, then InitGameSettings
 * preloads textures and effects, loads the sound banks, starts the scene handler on a Splash scene
 * and registers a post-process shader. Each Update eases a music-layer variable toward
 * DesiredMusicStage and runs the frame inside a try, so any exception becomes a crash message box
 * instead. Draw clears to BackbufferColor, enables alpha blending, draws the scene and the 2D
 * layer, then post-processes. The class also keeps a one-time-settable active player index and
 * switches between level and menu music cues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class ChangeOfColor_Game : MiveFen_Game
    {
        //*****************************************************************************************************
        //*****************************************************************************************************
        #region Members & Properties
        /// <summary>
        /// Handling of ActivePlayerGameIndex.
        /// </summary>
        public int ActivePlayerGameIndex
        {
            // The setter writes only while m_activeGameIndexSet is false, then locks itself. For
            // example, setting 2 and then 3 leaves the index at 2 until ActiveGameIndexSet is set
            // back to false.
            get { return m_activePlayerGameIndex; }
            set { if (!m_activeGameIndexSet) { m_activePlayerGameIndex = value; m_activeGameIndexSet = true; } }
        }
        /// <summary>
        /// -1 means no player has been chosen. GetActivePlayer uses this value directly as the key
        /// into Players.
        /// </summary>
        private int m_activePlayerGameIndex = -1;

        /// <summary>
        /// A boolean to indicate if the ActiveGameIndex have been set.
        /// </summary>
        public bool ActiveGameIndexSet
        {
            get { return m_activeGameIndexSet; }
            // Setting false reopens ActivePlayerGameIndex for exactly one more write. It does not
            // reset the stored index.
            set { m_activeGameIndexSet = value; }
        }
        private bool m_activeGameIndexSet;

        /// <summary>
        /// Screen Post Process Shader Instance.
        /// </summary>
        public ScreenPostProcess ScreenPostProcess
        {
            get { return m_screenPostProcess; }
        }
        private ScreenPostProcess m_screenPostProcess;

        /// <summary>
        /// The music category used to adjust music volume.
        /// </summary>
        public AudioCategory MusicVolume
        {
            get { return m_musicVolume; }
        }
        /// <summary>
        /// Filled in only by InitGameSettings from the "Music" category of the sound project.
        /// Reading it before then gives an unset category.
        /// </summary>
        AudioCategory m_musicVolume;

        /// <summary>
        /// The sound category used to adjust sound volume.
        /// </summary>
        public AudioCategory SoundVolume
        {
            get { return m_soundVolume; }
        }
        /// <summary>
        /// Filled in by InitGameSettings from the "Default" category.
        /// </summary>
        AudioCategory m_soundVolume;

        /// <summary>
        /// Current state of music.
        /// </summary>
        MusicState m_currentMusicState = MusicState.NONE;

        /// <summary>
        /// The music being played.
        /// </summary>
        Cue m_music;

        /// <summary>
        /// Current stage of the music.
        /// </summary>
        float m_musicStage = 0.0f;

        /// <summary>
        /// The desired state of the music.
        /// </summary>
        public float DesiredMusicStage
        {
            get { return m_desiredMusicStage; }
            set { m_desiredMusicStage = value; }
        }
        /// <summary>
        /// Target for the "MusicLayer" variable of the level music cue. Update raises m_musicStage
        /// toward it at 0.5 per second, but lowers it at once.
        /// </summary>
        float m_desiredMusicStage = 0.0f;

        /// <summary>
        /// The color that should be painted on background.
        /// </summary>
        public Color BackbufferColor
        {
            get { return m_backbufferColor; }
            set { m_backbufferColor = value; }
        }
        /// <summary>
        /// Cleared to at the start of every Draw, so changing it recolours the background from the
        /// next frame.
        /// </summary>
        Color m_backbufferColor = Color.White;
        #endregion Members & Properties

        //*****************************************************************************************************
        //*****************************************************************************************************
        #region Loading & Unloading
        /// <summary>
        /// Called when the Game is initiated.
        /// </summary>
        protected override void Initialize()
        {
            //-------------------------------------------------------------------------------
            // Settings:
            //-------------------------------------------------------------------------------
            GraphicsDeviceManager.IsFullScreen = true;
            // The window still ends up windowed, because IsFullScreen is set back to false and
            // applied again further down.
            GraphicsDeviceManager.ApplyChanges();

            // Setting game to run at 100 fps.
            TargetElapsedTime = new TimeSpan(0, 0, 0, 0, 10);

            // With fixed time steps, Update is called on the 10 ms TargetElapsedTime set just
            // above, which is 100 updates per second.
            IsFixedTimeStep = true;
            
            // Disable full screen while in dev
            GraphicsDeviceManager.IsFullScreen = false;
            GraphicsDeviceManager.ApplyChanges();

            // The managers must exist before the camera is handed to CameraManager and before
            // InitGameSettings uses the content, sound and graphics managers.
            InitManagers();

            //-------------------------------------------------------------------------------
            // Camera:
            //-------------------------------------------------------------------------------
            // We're using a simple camera: MiveFen_Camera...
            Camera camera = new Camera();
            camera.Room = camera.ViewSpace; // This sets the rooms of the camera. The camera will move wherever it is allowed by its Room.
            ManagerManager.CameraManager.Current2DCamera = camera; // and set this camera as the current 2d camera...

            // Runs before base.Initialize, so all content, sound and the first scene are ready by
            // the time the base class finishes initializing.
            InitGameSettings();
            base.Initialize();
        }

        /// <summary>
        /// Initializing Game Setting can be done inside this one, and not the main initialize function.
        /// </summary>
        public virtual void InitGameSettings()
        {
            //-----------------------------------------------------------------
            // Content:
            //-----------------------------------------------------------------
            ManagerManager.ContentManager.CreateAndAddContentManager("AlexContent", @"Content/Textures/Alex");
            // Each return value is discarded; these calls only preload the textures into the
            // "AlexContent" manager created just above.
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("arm_idle");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("body_idle");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("arm_walk");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("body_walk");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("arm_jump");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("body_jump");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("throw_forward");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("throw_down");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("throw_backward");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("char_head");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("char_body");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("char_L_foot");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("char_R_foot");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("char_L_hand");
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>("char_R_hand");

            // "Content" and "MiveFen_Content" are used here without being created in this method, so
            // they must already be registered by the managers.
            ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Effect>(@"Effects/MentalBinderEffect");
            ManagerManager.ContentManager.GetContentManagerWithKey("Content").Load<Texture2D>(@"Textures/Objects/BinderBlankTex");
            ManagerManager.ContentManager.GetContentManagerWithKey("MiveFen_Content").Load<Texture2D>(@"ParticleTextures/blot");

            // Loaded from "AlexContent" like the character textures, though it comes after the
            // shared-content loads.
            ManagerManager.ContentManager.GetContentManagerWithKey("AlexContent").Load<Texture2D>(@"white_ball");
            //-----------------------------------------------------------------
            // Sound:
            //-----------------------------------------------------------------
            ManagerManager.SoundManager.Initialize(@"Content/Sound/ChangeOfColor.xgs");
            // The wave and sound banks are loaded only after the engine has been initialized with
            // the .xgs settings file.
            ManagerManager.SoundManager.LoadWaveBank(@"Content/Sound/WaveBank1.xwb");
            ManagerManager.SoundManager.LoadSoundBank(@"Content/Sound/SoundBank1.xsb");

            // A second wave bank holding the music data. The "Music" and "MenuTheme" cues that
            // ChangeMusicState requests come through the sound bank loaded above.
            ManagerManager.SoundManager.LoadWaveBank(@"Content/Sound/WaveBankMusic.xwb");

            // The category names must match those defined in the sound project. "Default" is used
            // for everything that is not music.
            m_musicVolume = ManagerManager.SoundManager.GetCategory("Music");
            m_soundVolume = ManagerManager.SoundManager.GetCategory("Default");

            //-----------------------------------------------------------------
            // Creation of SceneHandler.
            //-----------------------------------------------------------------
            SceneHandler = new SceneHandler();
            (SceneHandler as SceneHandler).ChangeScene(new Splash(), false);
            
            Profile.Init();

            //-----------------------------------------------------------------
            // Post Process
            //-----------------------------------------------------------------
            m_screenPostProcess = new ScreenPostProcess();
            // Registering the shader here is what lets GraphicsManager.PostProcess, called at the
            // end of Draw, use this instance.
            ManagerManager.GraphicsManager.PostProcessShaders.Add(m_screenPostProcess);
        }

        /// <summary>
        /// Init managers.
        /// </summary>
        public virtual void InitManagers()
        {
            ManagerManager.CreateManagers(this, true);
        }
        #endregion Loading & Unloading

        //*****************************************************************************************************
        //*****************************************************************************************************
        #region Loop
        /// <summary>
        /// Default Update in Game loop.
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Update(GameTime gameTime)
        {
            // Wraps both the music update and base.Update. An exception anywhere in scene logic is
            // logged and shown as a modal, and the next frame runs normally.
            try
            {
                //-----------------------------------------------------------------
                // Updating music layer towards the desired stage:
                //-----------------------------------------------------------------

                if (m_currentMusicState == MusicState.LEVEL)
                {
                    // The layer only moves while level music plays. Example: at 10 ms per update
                    // the stage rises by 0.005 per frame, so going from 0 to 1 takes about 200
                    // frames, or 2 seconds.
                    if (m_musicStage < m_desiredMusicStage)
                    {
                        // The stage may overshoot the target by up to one step; the else branch on
                        // the next frame snaps it back down to the target.
                        m_musicStage += (float)(gameTime.ElapsedGameTime.TotalSeconds * 0.5);
                        m_music.SetVariable("MusicLayer", m_musicStage);
                    }
                    else if (m_musicStage > m_desiredMusicStage)
                    {
                        // Lowering is immediate rather than gradual: the stage jumps straight to
                        // the target.
                        m_musicStage = m_desiredMusicStage;
                        m_music.SetVariable("MusicLayer", m_musicStage);
                    }
                }

                base.Update(gameTime);
            }
            catch (Exception e)
            {
                ManagerManager.LogManager.Log("CRITICAL ERROR!!!");
                ManagerManager.LogManager.EmergencyMessage(e.Message);

                // The crash box gets one message, holding the exception text, and a single option.
                List<string> messages = new List<string>();
                List<string> options = new List<string>();
                messages.Add("Critical Error!\r\n\r\n" + e.Message);
                options.Add("DISSAPOINTED");
                TutorialMessageBox crashBox = new TutorialMessageBox(messages, options);
                (ManagerManager.GameManager.SceneHandler as SceneHandler).AddModalNode(crashBox);
            }


        }

        /// <summary>
        /// Default Draw in Game loop.
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Draw(GameTime gameTime)
        {
            // Counts this draw for the FPS counter, whose text then becomes the window title every
            // frame.
            ManagerManager.FPS.DrawCall();
            Window.Title = ManagerManager.FPS.FPS;

            GraphicsDevice.Clear(m_backbufferColor);

            // Standard alpha blending: each pixel becomes source × source alpha + destination × (1
            // − source alpha).
            GraphicsDeviceManager.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            GraphicsDeviceManager.GraphicsDevice.RenderState.SourceBlend = Blend.SourceAlpha;
            GraphicsDeviceManager.GraphicsDevice.RenderState.DestinationBlend = Blend.InverseSourceAlpha;

            // SceneHandler is only created in InitGameSettings, so this guards any draw that
            // happens before it exists.
            if (SceneHandler != null)
            {
                SceneHandler.Draw();
            }


            Draw2D();

            // Called last, after both the scene and the 2D layer have been drawn.
            ManagerManager.GraphicsManager.PostProcess();


        }
        #endregion Loop

        //*****************************************************************************************************
        //*****************************************************************************************************
        #region Players
        /// <summary>
        /// Add player.
        /// </summary>
        /// <param name="newPlayer"></param>
        public override void AddNewPlayer(ActivatedController newPlayer)
        {
            // Every new player starts in the LOBBY state and is keyed by its controller's
            // PlayerGameIndex.
            Player player = new Player(newPlayer);
            player.ChangeState(PlayerStates.LOBBY);
            Players.Add(newPlayer.PlayerGameIndex, player);
        }

        /// <summary>
        /// Change the player state of the player which match the ActivePlayerGameIndex.
        /// </summary>
        /// <param name="state"></param>
        public virtual void ChangePlayerState(PlayerStates state)
        {
            // Walks the players by position and matches on each player's own PlayerGameIndex
            // rather than on the key. Every match is changed, and none are while no player has the
            // active index.
            for (int i = 0; i < Players.Count; ++i)
            {
                KeyValuePair<int, MiveFen_Player> kvp = Players.ElementAt(i);
                if (kvp.Value.PlayerGameIndex == ActivePlayerGameIndex)
                {
                    (Players.ElementAt(i).Value as Player).ChangeState(state);
                }
            }
        }

        /// <summary>
        /// Returns the Player which has the active controller.
        /// </summary>
        /// <returns></returns>
        public Player GetActivePlayer()
        {
            // Uses the field directly, with no check of ActiveGameIndexSet, so while it is still
            // -1 the lookup uses key -1.
            return Players[m_activePlayerGameIndex] as Player;
        }
        #endregion Players

        //*****************************************************************************************************
        //*****************************************************************************************************
        #region Music
        /// <summary>
        /// Change the music state.
        /// </summary>
        /// <param name="state"></param>
        public virtual void ChangeMusicState(MusicState state)
        {
            // A failure while stopping, fetching or playing a cue is logged and swallowed.
            // m_currentMusicState only changes once a new cue has started playing.
            try
            {
                switch (state)
                {
                    // The switch has no other cases, so requesting NONE or any other state does
                    // nothing.
                    case MusicState.LEVEL:
                        // Asking for LEVEL while already in LEVEL leaves the current cue playing
                        // instead of restarting it.
                        if (m_currentMusicState == MusicState.LEVEL)
                        {
                            return;
                        }

                        if (m_music != null)
                        {
                            if (m_music.IsPlaying)
                            {
                                // AsAuthored stops the cue using whatever release the sound
                                // project defines for it, rather than cutting it off immediately.
                                m_music.Stop(AudioStopOptions.AsAuthored);
                            }
                        }

                        // A new cue is fetched on every switch; m_musicStage is kept and not reset
                        // here.
                        m_music = ManagerManager.SoundManager.GetCue("Music");
                        m_music.Play();
                        m_currentMusicState = MusicState.LEVEL;
                        break;
                    case MusicState.MENU:
                        // The state starts as NONE and only this method changes it, so MENU has no
                        // effect until LEVEL has been entered once. Unlike LEVEL, there is no
                        // check for already being in MENU, so each such call restarts "MenuTheme".
                        if (m_currentMusicState == MusicState.NONE)
                        {
                            return;
                        }

                        if (m_music != null)
                        {
                            if (m_music.IsPlaying)
                            {
                                m_music.Stop(AudioStopOptions.AsAuthored);
                            }
                        }

                        m_music = ManagerManager.SoundManager.GetCue("MenuTheme");
                        m_music.Play();
                        m_currentMusicState = MusicState.MENU;
                        break;
                }
            }
            catch (Exception ex)
            {
                ManagerManager.LogManager.Log("Error switching music");
                ManagerManager.LogManager.Log(ex.Message);
            }
        }
        #endregion Music
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using Renderer;
using Screens;
using MathTools;


namespace ChristmasCombo
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;

        TimeTracker m_tUpdateTracker;
        TimeTracker m_tDrawTracker;

        static List<Screen> m_stkScreens;

        //camera movement stuff YAY

        static BasicEffect basicEffect;
        VertexDeclaration positionColorVertexDeclaration;
        Matrix worldMatrix;
        Matrix viewMatrix;
        static Rectangle projectionRect;
        static Matrix projectionMatrix;
        Vector2 cameraOffset;

        //text to show the fps
        RenderSprite m_fps;
        List<int> Last60FramesDrawTimer;
        double avgDrawRate;

        #region XBOX - Storage Stuff
        /// <summary>
        /// object for the result of showing the device selector
        /// </summary>
        static IAsyncResult getDeviceResult;

        /// <summary>
        /// object for the device selector which allows saving
        /// </summary>
        private static StorageDevice m_StorageDevice;

        private static bool m_bSaveOptionsRequested;
        private static bool m_bLoadOptionsRequested;
        private static bool m_bIsShowingDeviceSelector;
        #endregion

        //flag to stop the game
        private static bool m_bExit;

        RenderSprite screenSprite;

        #region Saving and Loading Options
        private static bool m_bCanSave;

        //struct for options to save
        public struct optionSet
        {
            public int SaveVersion;

            public int MusicVol;
            public int SFXVol;
        }
        #endregion

        #region Music Management Stuff
        private static MusicState m_MusicState;
        private static float m_fMusicFadeVolume;
        private static bool m_bIsSetToPlay;
        private static int m_iLastSongIndex;

        public enum MusicState
        { 
            MUSIC_OFF,
            MUSIC_GAME
        };

        static Song[] songs;

        #endregion

        public Game1()
        {
            m_bCanSave = false;
            m_bExit = false;

            getDeviceResult = null;
            m_StorageDevice = null;
            m_bSaveOptionsRequested = false;
            m_bLoadOptionsRequested = false;
            m_bIsShowingDeviceSelector = false;

            graphics = new GraphicsDeviceManager(this);

            // GamerServicesComponent is what makes Guide, SignedInGamers and the storage device
            // selector usable. The save, load, trial and purchase code all depend on it.
            Components.Add(new GamerServicesComponent(this));

            //this is our back buffer
            if (GraphicsAdapter.DefaultAdapter.IsWideScreen)
            {
                // Widescreen displays get a 1280x720 back buffer and others a 4:3 1024x768 one.
                // Initialize then scales the projection so both show 1280 units across.
                graphics.PreferredBackBufferHeight = 720;
                graphics.PreferredBackBufferWidth = 1280;
            }
            else
            {
                graphics.PreferredBackBufferHeight = 768;
                graphics.PreferredBackBufferWidth = 1024;
            }

            Content.RootDirectory = "Content";
        }



        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            m_tUpdateTracker = new TimeTracker();
            m_tDrawTracker = new TimeTracker();
            ControlManager.Initialize(); //NOTE: this must come before GraphicsDevice is initiated

            //initalize vectortexts for rotation
            VectorTools.Initialize();
            //initalize our screens stack
            m_stkScreens = new List<Screen>();

            //init vertex declarations and BasicEffect to be passed into the SceneRenderer for rendering
            positionColorVertexDeclaration = new VertexDeclaration(VertexPositionColor.VertexDeclaration.GetVertexElements());
            basicEffect = new BasicEffect(GraphicsDevice);
            basicEffect.VertexColorEnabled = true;

            //initalize camera-related transform matrices
            viewMatrix = Matrix.CreateLookAt(new Vector3(0.0f, 0.0f, 1.0f), Vector3.Zero, Vector3.Up);
            //calculate screen size
            float projHeight = 1280f / GraphicsDevice.Viewport.Width * GraphicsDevice.Viewport.Height;
            // projHeight keeps the viewport's aspect ratio at a fixed width of 1280 units. At
            // 1024x768 it is 1280 / 1024 * 768 = 960, so the rect starts at y = (768 - 960) / 2 =
            // -96 and stays vertically centred. At 1280x720 it is 720 and starts at 0.
            projectionRect = new Rectangle(0, (int)((GraphicsDevice.Viewport.Height - projHeight) / 2f), 1280, (int)projHeight);
            // Bottom and top are passed in swapped order so y grows downward, matching sprite
            // coordinates.
            projectionMatrix = Matrix.CreateOrthographicOffCenter(projectionRect.Left, projectionRect.Right, projectionRect.Bottom, projectionRect.Top, 1.0f, 1000.0f);

            
            
            //det space to it can project things onto the menu
            SceneRenderer.SetProjectionRectSpace(projectionRect);

            cameraOffset = new Vector2(0, 0);

            worldMatrix = Matrix.CreateTranslation(0f, 0f, -1f);

            basicEffect.World = worldMatrix;
            basicEffect.View = viewMatrix;
            basicEffect.Projection = projectionMatrix;

            //Init our screens stack
            m_stkScreens = new List<Screen>();

            //initialize our fps tester
            Last60FramesDrawTimer = new List<int>();
            avgDrawRate = 0.0;

            
            //init volume
            SoundEffect.MasterVolume = 0.5f;

            

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            MediaPlayer.IsRepeating = false;
            
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            //init scenerenderer
            SceneRenderer.SetGraphicsDevice(GraphicsDevice, basicEffect, spriteBatch, Content);

            //init spritemanager
            SpriteManager.Initialize(GraphicsDevice, Content);

            SoundManager.Initialize(Content);
            
            //init or new ornaments-draw them before any of the other menus
            new StartScreenOrnaments();


            //init fps
            m_fps = SpriteManager.GetSprite(@"images/menus/circleinner", new Vector2(100, 100), 1.0f);

            //init overlay screen
            screenSprite = SpriteManager.GetSprite(@"images/blankSquare", new Vector2(), 10000f);
            screenSprite.Alpha = 0.5f;


            //init particlemanager
            ParticleManager.Initialize();
            
            #region Music Stuff Init
            songs = new Song[10];
            songs[0] = Content.Load<Song>(@"musicIncompetech/Angels We Have Heard");
            songs[1] = Content.Load<Song>(@"musicIncompetech/Bethlehem");
            songs[2] = Content.Load<Song>(@"musicIncompetech/Dance Of The Sugar Plum Fairies");
            songs[3] = Content.Load<Song>(@"musicIncompetech/Deck the Halls B");
            songs[4] = Content.Load<Song>(@"musicIncompetech/Jesu");
            songs[5] = Content.Load<Song>(@"musicIncompetech/Jingle Bells 3");
            songs[6] = Content.Load<Song>(@"musicIncompetech/Jingle Bells");
            songs[7] = Content.Load<Song>(@"musicIncompetech/Oh Holy Night");
            songs[8] = Content.Load<Song>(@"musicIncompetech/Oh Xmas");
            songs[9] = Content.Load<Song>(@"musicIncompetech/We Wish You");
            
            // Flooring a value just under songs.Length keeps the index inside the array. The .0001
            // stops an upper-bound result from becoming songs.Length.
            m_iLastSongIndex = (int)(Math.Floor(SceneRenderer.GetRand(1, songs.Length - .0001f)));
            MediaPlayer.Play(songs[m_iLastSongIndex]);
            m_MusicState = MusicState.MUSIC_GAME;
            // The current player volume becomes the fade target that UpdateMusicState and
            // GetMusicVolume work from.
            m_fMusicFadeVolume = MediaPlayer.Volume;
            // Makes UpdateMusicState wait for the player to report Playing before it treats a stop
            // as the song ending.
            m_bIsSetToPlay = true;

            
            #endregion
            


        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }



        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            //EXIT THE GAME
            if (m_bExit)
            {
                // Exit is called here rather than in ExitGame because ExitGame is static and has
                // no game instance to call it on.
                Exit();
            }

            //Do all the XBox Saving and Loading stuff
            HandleSaveLoadOptions();

            //Update the update tracker
            m_tUpdateTracker.Update(gameTime);

            //update userinputtracker to get control commands
            ControlManager.UpdateInput(gameTime);

            //handle audio (fades and such)
            UpdateMusicState(gameTime);

            //skip this entire block if we're showing the xbox guide
            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                // Everything in this block is skipped while the guide is open, so screens, sounds
                // and particles pause. Music and save handling above still run.
                SoundManager.Update(m_tUpdateTracker);

                //update the top screen in the stack since it's active
                Screen s = m_stkScreens.Last();
                // Last() throws on an empty list, so at least one screen must be on the stack
                // before the first Update.
                s.HandleInput(m_tUpdateTracker);

                int index = m_stkScreens.Count - 1;
                // Input passes downward while each screen asks for its parent to get it. The
                // bottom screen must not set HandleInputParent, or index drops below zero.
                while (m_stkScreens[index].HandleInputParent)
                {
                    index--;
                    m_stkScreens[index].HandleInput(m_tUpdateTracker);
                }


                m_stkScreens.Last().Update(m_tUpdateTracker);
                //do update if the parent flag is true, start count at 1 below the active one

                index = m_stkScreens.Count - 1;
                // The same rule holds for UpdateParent: the bottom screen must not set it.
                while (m_stkScreens[index].UpdateParent)
                {
                    index--;
                    m_stkScreens[index].Update(m_tUpdateTracker);
                }

                //update the particle manager
                Renderer.ParticleManager.Update(m_tUpdateTracker);
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            m_tDrawTracker.Update(gameTime);

            GraphicsDevice.Clear(new Color(33,28,43));
            // Wrap addressing lets textures tile when texture coordinates go past 0..1.
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;

            SceneRenderer.SetActiveTexture(null);

            //Draw the screen
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
                      SpriteSortMode.Deferred,
                      SaveStateMode.None);
            SceneRenderer.IniFrame(false);

            SceneRenderer.GetEffect();

            //note: there is a parent feature for drawing that allows you to draw another screen below the active one
            //draw the screen below the top one first if we're supposed to draw it
            
            int index = m_stkScreens.Count - 1;
            // Parents are drawn in a first batch, walking down from the screen below the top while
            // DrawParent is set. The bottom screen must not set DrawParent.
            while (m_stkScreens[index].DrawParent)
            { 
                index --;
                m_stkScreens[index].Draw(m_tDrawTracker);
            }


            

            SpriteManager.Draw(gameTime);

            
            spriteBatch.End();


            SceneRenderer.SetActiveTexture(null);
            // The top screen and the particles get their own batch after the parents' batch ends,
            // so they land over everything the parents drew.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend,
                      SpriteSortMode.Deferred,
                      SaveStateMode.None);
            SceneRenderer.IniFrame(false);


            
            m_stkScreens.Last().Draw(m_tDrawTracker);
            Renderer.ParticleManager.Draw(m_tDrawTracker);

            SpriteManager.Draw(gameTime);
            spriteBatch.End();

            base.Draw(gameTime);
        }

        
        /// <summary>
        /// Exit the game (used for the revert to menu)
        /// </summary>
        public static void ExitGame()
        {
            m_bExit = true;
        }

        #region Screen Stack Management
        /// <summary>
        /// push a new screen onto the stack
        /// </summary>
        /// <param name="s"></param>
        public static void PushScreen(Screen s)
        {
            m_stkScreens.Add(s);
        }

        /// <summary>
        /// pop a screen but don't save it-this is for going AWAY from the newly active one
        /// </summary>
        /// <param name="s"> whether or not to save the screen being popped or not</param>
        public static void PopScreen(string s)
        {
            // Last() throws on an empty stack, so PopScreen must not be called with no screens.
            m_stkScreens.Remove(m_stkScreens.Last());

            if (m_stkScreens.Count > 0)
            {
                // The newly exposed screen is told it is active again, with s passed through
                // unchanged. Nothing is notified when the stack becomes empty.
                m_stkScreens.Last().OnRegainFocus(s);
            }
        }
        
        /// <summary>
        /// look at the top of the stack and check to see what the ID of that screen is
        /// </summary>
        /// <returns></returns>
        public static Screen PeekScreen()
        {
            return m_stkScreens.Last();
        }

        #endregion

        //Below are methods for loading and saving to both the XBox and Windows
        //settings have to override the xml seriailizer because it writes by class type and we just need a struct to write to ios

        #region Xbox Save/Load Options

        /// <summary>
        /// this method will reset the state and options if there's an error retrieving them
        /// </summary>
        public static void ResetSaveState()
        {
            
            getDeviceResult = null;
            m_StorageDevice = null;
            m_bSaveOptionsRequested = false;
            m_bLoadOptionsRequested = false;
            m_bIsShowingDeviceSelector = false;

        }

        /// <summary>
        /// function to get the saved game device or pops up a device selector
        /// </summary>
        /// <returns>a Storage Device that is either already selected or cut needing to be selected</returns>
        public static StorageDevice GetStorageDevice(out bool isRetrieving)
        {
            bool DEVICE_DEBUG = false;

            // A cached device is reused only while the active menu player is still signed in.
            // Otherwise it is dropped and a new one is requested.
            if (m_StorageDevice != null && !DEVICE_DEBUG)
            {
                PlayerIndex idx = ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex);
                SignedInGamer user = Gamer.SignedInGamers[idx];

                if (user != null)
                {
                    isRetrieving = false;
                    return m_StorageDevice;
                }
                else
                {
                    m_StorageDevice = null;
                } 
            }
            else if (m_StorageDevice != null)
            {
                // DEVICE_DEBUG skips the sign-in check and returns any cached device.
                isRetrieving = false;
                return m_StorageDevice;
            }

            PlayerIndex idx2 = ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex);
            SignedInGamer user2 = null;
            // Finds the signed-in gamer for the active menu controller. With no one signed in
            // there is nothing to store under, so null is returned without retrieving.
            foreach (SignedInGamer loop_user in Gamer.SignedInGamers)
            {
                if (loop_user.PlayerIndex == idx2)
                {
                    user2 = loop_user;
                }
            }

            if (!DEVICE_DEBUG && user2 == null)
            {
                isRetrieving = false;
                return null;
            }

            //if our result is empty then get a new device
            if (getDeviceResult == null && !Guide.IsVisible)
            {
                // The selector is begun at most once per result. getDeviceResult stays set after
                // it completes, so the selector only appears again after ResetSaveState clears it.
                getDeviceResult = Guide.BeginShowStorageDeviceSelector(ControlManager.GetPlayerIndex(ControlManager.ActiveMenuIndex),null, null);
                m_bIsShowingDeviceSelector = true;
            }

            if (getDeviceResult.IsCompleted)
            {
                // EndShowStorageDeviceSelector is called once per result. Later calls just return
                // the stored device, which is null if the player cancelled.
                if (m_bIsShowingDeviceSelector)
                {
                    m_StorageDevice = Guide.EndShowStorageDeviceSelector(getDeviceResult);
                    m_bIsShowingDeviceSelector = false;
                }
                isRetrieving = false;
                return m_StorageDevice;
            }
            else
            {
                //error this time around, device is busy
                isRetrieving = true;
                // isRetrieving true tells callers to keep their request flag and try again next
                // frame.
                return null;
            }
        }

        public static bool IsTrial()
        {
            return Guide.IsTrialMode;
        }
        /// <summary>
        /// set a flag to save
        /// </summary>
        public static void SaveGlobalOptions()
        {
            //do nothing if we're showing the XBOX guide because it would glitch out
            if (Guide.IsVisible)
            {
                return;
            }

            // Repeated requests are ignored while one is pending. The call also starts the device
            // selector right away if one is needed.
            if (!m_bSaveOptionsRequested)
            {
                m_bSaveOptionsRequested = true;

                bool isRet;
                Game1.GetStorageDevice(out isRet);
            }

        }

        /// <summary>
        /// Request to load the save file
        /// </summary>
        public static void LoadGlobalOptions()
        {
            //do nothing if we're showing the XBOX guide because it would glitch out
            if (Guide.IsVisible)
            {
                return;
            }

            if (!m_bLoadOptionsRequested)
            {
                m_bLoadOptionsRequested = true;

                bool isRet;
                Game1.GetStorageDevice(out isRet);
            }
        }

        /// <summary>
        /// Performs the actual saving of the data
        /// This is where the XBox seriailizer does its thing and we need to serialize
        /// different objects
        /// (see Xbox NETCF serialization limitations
        /// </summary>
        public void HandleSaveLoadOptions()
        {
            // Requests are only flags, and the work happens here each Update because the device
            // selector is asynchronous. A pending save is handled before a pending load, so a load
            // waits until the save finishes.
            if (m_bSaveOptionsRequested)
            {
                try
                {

                    bool isRetrieving;
                    StorageDevice device = Game1.GetStorageDevice(out isRetrieving);
                    if ((!isRetrieving) && (device != null) && (device.IsConnected))
                    {
                        optionSet os;
                        os = new optionSet();
                        os.SaveVersion = 0;

                        //current volume settings
                        os.MusicVol = GetMusicVolume();
                        os.SFXVol = GetSFXVolume();

                        //this is the steps we have to take to serialize
                        // 1. open a container
                        // 2. get the path and open a file with that path an update it's properties
                        // 3. serialize into that file
                        // 4. close the file and the container to save it
                        StorageContainer sc = device.OpenContainer("ChristmasTreeStorage");

                        // The container name and file name must match the ones used for loading
                        // below.
                        string OptionsPath = Path.Combine(sc.Path, "GameOptions.sav");

                        //the filemode is create because if we try doing just open, the time stamp won't update
                        FileStream osFile = File.Open(OptionsPath, FileMode.Create);
                        XmlSerializer ser = new XmlSerializer(typeof(optionSet));
                        ser.Serialize(osFile, os);


                        osFile.Close();

                        sc.Dispose();
                    }
                    // Cleared even when no device is available or it is disconnected, so a save
                    // that cannot happen is dropped rather than retried.
                    if (!isRetrieving)
                    {
                        m_bSaveOptionsRequested = false;
                    }
                    
                }
                catch (Exception)
                {
                }
            
            }
            else if (m_bLoadOptionsRequested)
            {
                bool isRetrieving;
                StorageDevice device = Game1.GetStorageDevice(out isRetrieving);
                
                if ((!isRetrieving) && (device != null) && (device.IsConnected))
                {
                    try
                    {
                        StorageContainer sc = device.OpenContainer("ChristmasTreeStorage");
                        string OptionsPath = Path.Combine(sc.Path, "GameOptions.sav");

                        // Saving is marked possible as soon as the container opens, even if the
                        // file then fails to load.
                        m_bCanSave = true;

                        // Trial mode always starts from defaults, even when a saved file exists.
                        if (File.Exists(OptionsPath) && !IsTrial())
                        {
                            FileStream osFile = File.Open(OptionsPath, FileMode.Open);
                            XmlSerializer ser = new XmlSerializer(typeof(optionSet));
                            optionSet os = (optionSet)ser.Deserialize(osFile);
                            SetMasterMusicVolume(os.MusicVol);
                            SetMasterSFXVolume(os.SFXVol);

                            osFile.Close();
                        }
                        else
                        {
                            SetOptionsDefault();
                        }

                        sc.Dispose();

                    }
                    catch (Exception)
                    {
                        //this happens when try to load with the device being disconnected or load a corrupted file
                        SetOptionsDefault();
                    }
                }
                else if (!isRetrieving)
                {
                    //we cant save or load under these circumstances
                    //this happens if there's no memory cad or something is wrong

                    SetOptionsDefault();
                    m_bCanSave = false;
                }
                
                //reset the loading flag
                if (!isRetrieving)
                {
                    m_bLoadOptionsRequested = false;
                }
            }
            
        }

        /// <summary>
        /// method to return the save flag
        /// </summary>
        /// <returns>bool whether saving is possible</returns>
        public static bool CanSave()
        {
            return m_bCanSave;
        }

        /// <summary>
        /// use this method to reset the options to their default
        /// </summary>
        public static void SetOptionsDefault()
        {
        }

        /// <summary>
        /// show the game marketplace<br></br>
        /// show the purchase screen
        /// </summary>
        public static void ShowPurchaseScreen(int controlIndex)
        {
            PlayerIndex idx = ControlManager.GetPlayerIndex(controlIndex);
            SignedInGamer user = null;
            foreach (SignedInGamer loop_user in Gamer.SignedInGamers)
            {
                if (loop_user.PlayerIndex == idx)
                {
                    user = loop_user;
                }
            }

            // Purchase needs a signed-in Live account with purchase privilege on that controller.
            // Any other case shows the error screen instead of the marketplace.
            if (user == null || !user.IsSignedInToLive || !user.Privileges.AllowPurchaseContent)
            {
                new GenericErrScreen(controlIndex, "        The controller you are trying to use is not using\n     an account that can purchase XBox Indie Games.\n             Please use an XBox Live account\n              capable of purchasing content.");
                return;
            }
            Guide.ShowMarketplace(idx);
        }
        #endregion

        #region Music Methods
        public static void SetMasterSFXVolume(int i)
        {
            // Volumes use a 0..10 scale, so 7 becomes 0.7.
            SoundEffect.MasterVolume = i * 0.1f;
        }

        public static void SetMasterMusicVolume(int i)
        {
            MediaPlayer.Volume = i * 0.1f;
            // The fade target follows the new setting, so a later fade-in stops at this level.
            m_fMusicFadeVolume = MediaPlayer.Volume;

        }

        public static int GetMusicVolume()
        {
            // Reports the fade target rather than the live volume, so the value stays steady
            // during fades. A target of 0.7 gives 7.
            return (int)Math.Round(m_fMusicFadeVolume / 0.1f);
        }

        public static int GetSFXVolume()
        {
            return (int)Math.Round(SoundEffect.MasterVolume / 0.1f);
        }



        public static Game1.MusicState GetMusicState()
        {
            return m_MusicState;
        }

        public static void SetMusicState(MusicState state)
        {
            // While music is off the live volume is fading toward zero, so it is not taken as the
            // new target. Otherwise the fade back in would stop short.
            if (m_MusicState != MusicState.MUSIC_OFF)
            {
                m_fMusicFadeVolume = MediaPlayer.Volume;
            }

            m_MusicState = state;

            if (m_MusicState == MusicState.MUSIC_OFF)
            {
            }
            else
            {
                MediaPlayer.IsRepeating = false;
                // Uses the same pick as LoadContent. A repeat of the last song steps to the next
                // index and wraps with the modulo, so the same song never plays twice in a row.
                int i = (int)(Math.Floor(SceneRenderer.GetRand(1, songs.Length - .0001f)));
                if (i == m_iLastSongIndex)
                {
                    i++;
                    i %= songs.Length;
                }
                // Playback restarts from the current volume, and UpdateMusicState raises it back
                // to the fade target.
                MediaPlayer.Play(songs[i]);
                m_iLastSongIndex = i;

                m_bIsSetToPlay = true;

            }
        }

        public void UpdateMusicState(GameTime time)
        {
            //state for music off is quite simple
            if (m_MusicState != MusicState.MUSIC_OFF)
            {
                

                // After Play, the player may not yet report Playing, so m_bIsSetToPlay holds off
                // the restart check until it does. Once the flag is cleared, any stop, such as a
                // song ending with IsRepeating off, picks the next song.
                if (MediaPlayer.State == MediaState.Playing && m_bIsSetToPlay)
                {
                    //do nothing because the mediaplayer is just getting through its start-up or restarting sequence
                    m_bIsSetToPlay = false;
                }
                else if (!m_bIsSetToPlay && MediaPlayer.State != MediaState.Playing)
                { 
                    //reset the music state because it's stopped when it shouldnt be
                    SetMusicState(m_MusicState);
                }

                if (MediaPlayer.Volume < m_fMusicFadeVolume)
                {
                    // The fade rate is the target per second, so a fade from zero takes about one
                    // second. With a target of 0.5, each 16 ms step adds 0.008.
                    MediaPlayer.Volume += time.ElapsedGameTime.Milliseconds / 1000f * m_fMusicFadeVolume;
                    if (MediaPlayer.Volume > m_fMusicFadeVolume)
                    {
                        MediaPlayer.Volume = m_fMusicFadeVolume;
                    }
                }
            }
            else
            {
                if (MediaPlayer.Volume > 0)
                {
                    // Fades out at the same rate. Stop is only called once the volume has reached
                    // zero.
                    MediaPlayer.Volume -= time.ElapsedGameTime.Milliseconds / 1000f * m_fMusicFadeVolume;

                    if (MediaPlayer.Volume < 0)
                    {
                        MediaPlayer.Volume = 0;


                    }
                }
                else
                {
                    MediaPlayer.Stop();
                }
            }
        }
        #endregion


    }
}

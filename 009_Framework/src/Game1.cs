/*
 * Hosts the game on top of the XNA Game loop. The constructor adds gamer services, high score,
 * profile and music components and chooses frame pacing per platform, while DeviceHandler adjusts
 * the presentation settings as the device is created. Initialize then brings up the framework
 * engines in a fixed order, builds the render-scene chain for bloom, and loads and opens the GUI
 * windows. Each Update polls both input readers and steps the window manager, whose false result
 * ends the game; mWasActive carries focus state between frames so sound pauses and resumes only
 * when focus changes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Framework;
using Framework.Audio;
using Framework.Gfx;
using Framework.Input;
using Framework.Phys;
using Framework.Gui;
using Framework.Logic;

public class Game1 : Microsoft.Xna.Framework.Game
{
    /// <summary>
    /// Non-Xbox update rate: 1.0 / 30 gives a target step of about 33.3 ms.
    /// </summary>
    const int mFrameRate = 30;

    public Game1()
    {
        mGraphics = new GraphicsDeviceManager(this);
        Content.RootDirectory = "Content";

        // Added before Initialize runs, so the base.Initialize call there sets these components up
        // before CProfileManager.Global() is used.
        Components.Add(new GamerServicesComponent(this));

        // high score component are set later, once profile is available
        Components.Add(new Highscores.HighscoreComponent(this, null, "Concept Cars High Scores"));
        Components.Add(new CProfileManager(this));
        Components.Add(new CMusicPlayer(this, Content));

        // Signed xbla build must be capped at 60fps
        if (CPlatform.IsXbox())
        {
            // With a variable step each Update gets the real elapsed time; the Xbox pace comes
            // from PresentInterval.Two in DeviceHandler and the split update in Update.
            IsFixedTimeStep = false;
        }
        else
        {
            TargetElapsedTime = TimeSpan.FromSeconds(1.0 / mFrameRate);
            IsFixedTimeStep = true;
            // A windowed back buffer of 852 by 480, close to 16:9 at 480 lines.
            mGraphics.PreferredBackBufferWidth = 852;
            mGraphics.PreferredBackBufferHeight = 480;

            // The screen recorder is added only here, off Xbox; Initialize and Update reach it
            // through CScreenRecorder.Global() behind IsPC checks.
            Components.Add(new CScreenRecorder(this));
        }

        // Subscribed in the constructor because XNA raises this event while creating the device,
        // which happens before Initialize.
        mGraphics.PreparingDeviceSettings += DeviceHandler;
    }

    /// <summary>
    /// Adjusts presentation settings per platform while the graphics device is being created.
    /// </summary>
    private void DeviceHandler(object sender, PreparingDeviceSettingsEventArgs e)
    {
        // Settings written to p are the ones the device is created with.
        PresentationParameters p = e.GraphicsDeviceInformation.PresentationParameters;
        GraphicsAdapter a = e.GraphicsDeviceInformation.Adapter;

        // draw the rendered scene to backbuffer at native size of display
        if (CPlatform.IsXbox())
        {
            // Xbox always gets a 1280 by 720 buffer with 4x multisampling, presenting every second
            // retrace; the early return keeps the PC settings below from overwriting these.
            p.BackBufferWidth = 1280;
            p.BackBufferHeight = 720;
            p.MultiSampleType = MultiSampleType.FourSamples;
            p.MultiSampleQuality = 0;
            p.SwapEffect = SwapEffect.Discard;
            p.PresentationInterval = PresentInterval.Two;
            p.EnableAutoDepthStencil = true;
            p.AutoDepthStencilFormat = DepthFormat.Depth24Stencil8;
            return;
        }

        if (p.IsFullScreen)
        {
            // Only meaningful in full screen, so windowed mode leaves it untouched.
            p.FullScreenRefreshRateInHz = 60;
        }

        p.MultiSampleQuality = 0;
        p.MultiSampleType = MultiSampleType.None;
        // PC presents on every vertical retrace, with no multisampling.
        p.PresentationInterval = PresentInterval.One;
        p.SwapEffect = SwapEffect.Discard;
        p.EnableAutoDepthStencil = true;
        p.AutoDepthStencilFormat = DepthFormat.Depth24Stencil8;
    }

    protected override void Initialize()
    {
        // Runs first so the components added in the constructor are initialized and GraphicsDevice
        // exists; the graphics engine then creates ESceneId.MAX scenes, which must happen before
        // InitScenes and any window constructor such as CRaceResultsWindow fetch scenes by id.
        base.Initialize();

        // set up game name for profile manager GUI
        CProfileManager.Global().SetTitleName(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name);

        // init rendering engine
        Framework.Gfx.CEngine.Init(GraphicsDevice, Content, (int)ESceneId.MAX);

        // init input engine
        CReader.Init();
        // Only the first reader gets the GUI and chase camera groups enabled here.
        CReader.First().EnableGroup(TAction.EGroup.GUI, true);
        CReader.First().EnableGroup(TAction.EGroup.CHASE_CAMERA_CONTROL, true);

        // init gui engine
        CWindowManager.Init(1280, 720, "menu_select", "menu_enter"); 

        // init physics engine
        Framework.Phys.CEngine.Init(new TTime(16), 1);

        // init logic engine
        CWorld.Init();

        // init audio engine, create audio dictionaries
        Framework.Audio.CEngine.Init(Content, 2);
        // Needs the audio engine initialized on the line above.
        Framework.Audio.CEngine.LoadSampleDictionary("Content\\sounds\\sounds.xml");

        // init scene chain
        InitScenes();

        // all database must be loaded before menu system is up
        CDatabaseManager.Init(Content);

        // init windows chain
        InitWindows();

        // in case of window based PC game
        if (CPlatform.IsPC() && !Framework.Gfx.CEngine.GetFullScreen())
        {
            // Windowed PC runs start with high scores and screen recording off; F12 in Update can
            // still switch the recorder back on.
            Highscores.HighscoreComponent.Global.Enabled = false;
            CScreenRecorder.Global().Enabled = false;
        }
    }

    protected override void EndRun()
    {
        // Physics is shut down before the base class finishes the run.
        Framework.Phys.CEngine.End();
        base.EndRun();
    }

    /// <summary>
    /// Builds the render chain: CAR_PREVIEW draws into its own 640 by 480 target, MAIN renders the
    /// 3D world at screen size, BLOOM extracts bright areas of MAIN at half size, and SCREEN
    /// combines MAIN with BLOOM. rtp1 and rtp2 stay as locals because their sizes feed the texel
    /// steps of the two shaders.
    /// </summary>
    private void InitScenes()
    {
        // skymap scene
        CScene.TRenderTargetParams rtp0;
        rtp0.mWidth = 640;
        rtp0.mHeight = 480;
        // Cleared with zero alpha, unlike the other targets, which clear to opaque black.
        rtp0.mClearColor = new TColor(0.0f, 0.0f, 0.0f, 0.0f);
        rtp0.mType = CScene.ERenderTargetType.HDR;
        rtp0.mUseDepthBuffer = true;
        rtp0.mAntiAlias = true;
        CScene scene0 = Framework.Gfx.CEngine.GetScene((int)ESceneId.CAR_PREVIEW);
        scene0.SetRenderTarget(rtp0);

        // 3d-scene render scene
        CScene.TRenderTargetParams rtp1;
        rtp1.mWidth = Framework.Gfx.CEngine.GetScreenWidth();
        rtp1.mHeight = Framework.Gfx.CEngine.GetScreenHeight();
        rtp1.mClearColor = new TColor(0.0f, 0.0f, 0.0f, 1.0f);
        rtp1.mType = CScene.ERenderTargetType.HDR;
        rtp1.mUseDepthBuffer = true;
        rtp1.mAntiAlias = true;
        CScene scene1 = Framework.Gfx.CEngine.GetScene((int)ESceneId.MAIN);
        scene1.SetRenderTarget(rtp1);

        scene1.Enable(true);

        // brightpass
        CScene.TRenderTargetParams rtp2;
        // Half resolution: a 1280 by 720 screen gives a 640 by 360 bright-pass target, with no
        // depth buffer or antialiasing.
        rtp2.mWidth = Framework.Gfx.CEngine.GetScreenWidth() / 2;
        rtp2.mHeight = Framework.Gfx.CEngine.GetScreenHeight() / 2;
        rtp2.mClearColor = new TColor(0.0f, 0.0f, 0.0f, 1.0f);
        rtp2.mType = CScene.ERenderTargetType.HDR;
        rtp2.mUseDepthBuffer = false;
        rtp2.mAntiAlias = false;
        CScene scene2 = Framework.Gfx.CEngine.GetScene((int)ESceneId.BLOOM);
        scene2.SetRenderTarget(rtp2);

        // BloomExtract reads MAIN as its source.
        CShader shader = scene2.SetPostProcessor("shaders\\BloomExtract", scene1, null);
        shader.SetBloomThreshold(0.50f);
        shader.SetBloomSaturation(0.20f);
        shader.SetBloomIntensity(1.00f);
        // One texel of the MAIN target, e.g. 1 / 1280, about 0.00078, horizontally at 1280 wide.
        shader.SetTexCoordStep(1.0f / rtp1.mWidth, 1.0f / rtp1.mHeight);

        scene2.Enable(true);

        // bloom combine
        CScene scene3 = Framework.Gfx.CEngine.GetScene((int)ESceneId.SCREEN);
        // SCREEN gets no render target here and blends MAIN with the bloom target; its texel step
        // uses the bloom size, e.g. 1 / 640 when the screen is 1280 wide.
        shader = scene3.SetPostProcessor("shaders\\BloomCombine", scene1, scene2);
        shader.SetTexCoordStep(1.0f / rtp2.mWidth, 1.0f / rtp2.mHeight);
        scene3.Enable(true);
    }

    private void InitWindows()
    {
        string locale = System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        locale = "en";
        // Resolves to Content\gui\en\ for every window file below.
        string folder = "Content\\gui" + "\\" + locale + "\\";

        // register window callbacks
        CWindowManager.RegisterWindowCreatorCallback("BuyWindow", new CWindowCreator.CreationCallback(CBuyWindow.Create));
        // Each name maps to a factory, and all are registered before any window XML is loaded;
        // RallyResultsWindow at the end reuses the championship results factory.
        CWindowManager.RegisterWindowCreatorCallback("CarPreviewWindow", new CWindowCreator.CreationCallback(CCarPreviewWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("ChampionshipOverWindow", new CWindowCreator.CreationCallback(CChampionshipOverWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("ChampionshipResultsWindow", new CWindowCreator.CreationCallback(CChampionshipResultsWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("GameModeMenu", new CWindowCreator.CreationCallback(CGameModeMenu.Create));
        CWindowManager.RegisterWindowCreatorCallback("HiScoresWindow", new CWindowCreator.CreationCallback(CHiScoresWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("LoadingWindow", new CWindowCreator.CreationCallback(CLoadingWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("MainMenu", new CWindowCreator.CreationCallback(CMainMenu.Create));
        CWindowManager.RegisterWindowCreatorCallback("OptionsMenu", new CWindowCreator.CreationCallback(COptionsMenu.Create));
        CWindowManager.RegisterWindowCreatorCallback("Player2SetupMenu", new CWindowCreator.CreationCallback(CPlayer2SetupMenu.Create));
        CWindowManager.RegisterWindowCreatorCallback("Player2StartWindow", new CWindowCreator.CreationCallback(CPlayer2StartWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("RacePreviewMenu", new CWindowCreator.CreationCallback(CRacePreviewMenu.Create));
        CWindowManager.RegisterWindowCreatorCallback("RaceResultsWindow", new CWindowCreator.CreationCallback(CRaceResultsWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("RaceWindow", new CWindowCreator.CreationCallback(CRaceWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("RallyResultsWindow", new CWindowCreator.CreationCallback(CChampionshipResultsWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("StartWindow", new CWindowCreator.CreationCallback(CStartWindow.Create));
        CWindowManager.RegisterWindowCreatorCallback("TrophiesWindow", new CWindowCreator.CreationCallback(CTrophiesWindow.Create));

        // load window database
        int renderOrder = 3;
        // Every window loaded from XML shares render order 3, while ChampionshipWindow is added in
        // code with order 100.
        CWindowManager.LoadWindow(folder + "BuyWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "ContinueSavedGameDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "ControlsWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "CreditsWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "ChampionshipOverWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "ChampionshipResultsWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "DeviceDisconnectedDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "DiscardChangesDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "FeatureNotAvailableDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "GameExpiredDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "GameModeMenu.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "HiScoresWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "LoadingWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "MainMenu.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "OptionsMenu.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "PauseDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "Player2SetupMenu.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "Player2StartWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "ProceedWithoutSavingDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "ProfileNotSignedInDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "ProfileCannotPurchaseDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "QuitChampionshipDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "QuitGameDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "QuitRaceDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "QuitRallyDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "RacePreviewMenu.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "RaceResultsWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "RaceWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "RallyResultsWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "SavePreferencesDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "SaveProgressDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "SaveTrophiesDialog.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "SplitScreenRaceWindow.xml", renderOrder);
        CWindowManager.LoadWindow(folder + "StartWindow.xml", renderOrder);
        // After the last XML window, ChampionshipWindow is added in code, so CMenuCallbacks.Init
        // only runs once every window exists, and StartWindow is opened after that.
        CWindowManager.LoadWindow(folder + "TrophiesWindow.xml", renderOrder);

        // window cannot be loaded from xml
        CWindowManager.AddWindow(new CChampionshipWindow("ChampionshipWindow", 100));

        // register all button callbacks
        CMenuCallbacks.Init();

        // launches start window
        CWindowManager.OpenWindow("StartWindow");

        // load 2d music
        CMusicPlayer.Global().LoadSong(0, "music\\menu");
        CMusicPlayer.Global().LoadSong(1, "music\\race");

    }

    protected override void LoadContent()
    {
    }

    protected override void UnloadContent()
    {
    }

    protected override void Update(GameTime gameTime)
    {
        // Runs the game components first, before input and windows are stepped.
        base.Update(gameTime);

        if (CPlatform.IsPC())
        {
            KeyboardState kb = Keyboard.GetState();

            // F12 turns recording on and F11 off; testing Enabled stops a held key from setting it
            // again each frame, and the else-if lets only one change happen per frame.
            if (kb.IsKeyDown(Keys.F12) && CScreenRecorder.Global().Enabled == false)
                CScreenRecorder.Global().Enabled = true;
            else if (Keyboard.GetState().IsKeyDown(Keys.F11) && CScreenRecorder.Global().Enabled)
                CScreenRecorder.Global().Enabled = false;
        }

        if (this.IsActive)
        {
            // Focus just returned, so sound and music are resumed once, on this transition only.
            if (!mWasActive)
            {
                Framework.Audio.CEngine.ResumeAllSounds();
                CMusicPlayer.Global().Resume();
            }

            TTime t = new TTime(gameTime.ElapsedGameTime.Milliseconds);

            // XBLA build is always locked to 60fps, adjust accordily, divide elapsed
            // time by two and run game update twice.
            int updateCount = CPlatform.IsXbox() ? 2 : 1;
            // On Xbox the step is split in two: 34 ms elapsed becomes two passes of 17 ms each,
            // and each pass does its own input poll.
            t /= updateCount;

            for (int i = 0; i < updateCount; ++i)
            {
                // Both readers are polled and dispatched on every pass, first before second,
                // before the windows see the step.
                CReader.First().Poll();
                CReader.First().Dispatch();
                CReader.Second().Poll();
                CReader.Second().Dispatch();

                // A false result from the window manager ends the game.
                if (!CWindowManager.Update(t))
                    Exit();
            }
        }
        else
        {
            if (mWasActive)
            {
                // Focus just lost, so sounds and music pause and vibration stops on the first
                // reader, once per transition.
                Framework.Audio.CEngine.PauseAllSounds();
                CMusicPlayer.Global().Pause();
                CReader.First().StopVibration();
            }
        }

        // Stored last so the next frame can detect a change of focus; the field starts false, so
        // if the game is active on its first Update, sounds and music get a resume call.
        mWasActive = this.IsActive;
    }

    protected override void Draw(GameTime gameTime)
    {
        // suppress drawing when device/window is lost
        if (this.IsActive || CPlatform.IsXbox())
        {
            // The engine frame is rendered before base.Draw, so drawable components are drawn
            // after it; on Xbox this happens even while the game is not active.
            Framework.Gfx.CEngine.Render(new TTime(gameTime.ElapsedGameTime.Milliseconds));
            base.Draw(gameTime);
        }
    }

    // The graphics device manager
    private GraphicsDeviceManager mGraphics;

    // remembers if game was active or not
    private bool mWasActive;
}

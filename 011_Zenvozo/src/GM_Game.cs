/*
 * Runs the game as one shared instance that owns the global content, the sound table, player state
 * and the game state machine. The constructor sizes the static sound array from the
 * GlobalSoundEffects enum and creates the StatesManager. LoadContent then fills the 8mm noise
 * frames and the sound slots from the global content manager, and ends by calling InitializeGame,
 * which sets up Farseer and the drawing layers and switches to the intro countdown state. Each
 * frame, Update advances the StatesManager before the base game update. Draw renders only while a
 * scene is active and can overlay Farseer debug shapes. Other code reaches this state through
 * Instance and the static sound helpers.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

using IceCream;
using IceCream.Drawing;
using IceCream.SceneItems;
using IceCream.SceneItems.Controllers;
using IceCream.Farseer;
using IceCream.Sounds;

namespace Zenvozo
{
  public class GM_Game : IceCream.Game
  {
    /// <summary>
    /// Starting life count, assigned to Lives in the constructor.
    /// </summary>
    public const int MAX_LIVES = 3;
    /// <summary>
    /// Assigned in the constructor, so Instance is null until a game object exists and then refers
    /// to the most recently created one.
    /// </summary>
    private static GM_Game _gameInstance;

    // Farseer helpers
    private SpriteBatch _farseerSpriteBatch;

    /// <summary>
    /// -1 means no controller has been chosen yet; see ActiveController.
    /// </summary>
    private int _activeController = -1;

    // Properties
    public static GM_Game Instance
    {
      get { return _gameInstance; }
    }

    /// <summary>
    /// Filled by LoadContent with 22 textures in load order and empty before then.
    /// </summary>
    public static List<Texture2D> Noise8MMFrames
    {
      get;
      set;
    }

    /// <summary>
    /// Indexed by casting a GlobalSoundEffects value to int. A slot that LoadContent does not fill
    /// stays null, so every member that is played needs its own Load line there.
    /// </summary>
    static SoundEffect[] SoundEffects
    {
      get;
      set;
    }
    static public void PlaySound(GlobalSoundEffects soundEffect)
    {
      SoundEffects[(int)soundEffect].Play();
    }
    /// <summary>
    /// Full volume and centred pan. XNA pitch runs from -1 to 1 with 0 as normal, so -0.2 plays
    /// slightly lower.
    /// </summary>
    static public void PlaySound(GlobalSoundEffects soundEffect, float pitch)
    {
      SoundEffects[(int)soundEffect].Play(1.0f, pitch, 0);
    }

    /// <summary>
    /// Returns a new looping instance that has not been started; the caller must call Play and Stop
    /// on it and owns its lifetime.
    /// </summary>
    static public SoundEffectInstance CreateLoopInstance(GlobalSoundEffects soundEffect)
    {
      SoundEffectInstance instance = SoundEffects[(int)soundEffect].CreateInstance();
      instance.IsLooped = true;
      return instance;
    }

    /// <summary>
    /// Set in LoadContent from the scene manager's global data holder, and null before then.
    /// </summary>
    static public ContentManager GlobalContentManager
    {
      get;
      set;
    }
    
    public StatesManager StatesManager
    {
      get;
      set;
    }
    public bool DebugPhysics
    {
      get;
      set;
    }
    /// <summary>
    /// Guards LoadZenvozoEntity so that the template is added to the global list only once.
    /// </summary>
    public bool GMEntityIsLoaded
    {
      get;
      set;
    }
    public int CurrentLevel
    {
      get;
      set;
    }
    public int Lives
    {
      get;
      set;
    }
    /// <summary>
    /// Only a non-negative value updates ActivePlayerIndex, so setting -1 clears the controller
    /// number but leaves ActivePlayerIndex at its previous value. Example: 2 maps to
    /// PlayerIndex.Three, because PlayerIndex.One is 0.
    /// </summary>
    public int ActiveController
    {
      get
      {
        return _activeController;
      }
      set
      {
        if (value >= 0)
        {
          ActivePlayerIndex = (PlayerIndex)value;
        }
        _activeController = value;
      }
    }
    /// <summary>
    /// Stays at PlayerIndex.One (value 0) until a controller is chosen.
    /// </summary>
    public PlayerIndex ActivePlayerIndex
    {
      get;
      private set;
    }

    public GM_Game()
    {
      // Registered first so that Instance can be used by anything created afterwards, including
      // code that runs during content loading.
      _gameInstance = this;
      Noise8MMFrames = new List<Texture2D>();
      // One slot for each GlobalSoundEffects value; every slot is null until LoadContent assigns
      // it.
      SoundEffects = new SoundEffect[IceMath.GetEnumValuesCount(typeof(GlobalSoundEffects))];
      
      Lives = MAX_LIVES;

      StatesManager = new StatesManager();
    }

    protected override void LoadContent()
    {
      try { 
      // The base load comes first; everything below reads through the scene manager's global
      // content manager.
      base.LoadContent();
      GlobalContentManager = SceneManager.GlobalDataHolder.ContentManager;

      // Farseer helpers
      _farseerSpriteBatch = new SpriteBatch(this.GraphicsDevice);

      // The loop runs from i = 1 to 22, and "{0:00}" pads to two digits. So i = 7 gives
      // "Content/Shaders/8mm/8mm-00007" and i = 22 gives "…8mm-00022", and the frames are appended
      // in that order.
      for (int i = 1; i <= 22; ++i)
      {
        Noise8MMFrames.Add(GlobalContentManager.Load<Texture2D>("Content/Shaders/8mm/8mm-000" + string.Format("{0:00}", i)));
      }

      // Each assignment fills the slot of one enum member; a new GlobalSoundEffects value needs a
      // matching line here.
      SoundEffects[(int)GlobalSoundEffects.MenuHighlight] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/MenuHighlight");
      SoundEffects[(int)GlobalSoundEffects.MenuSelection] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/MenuSelection");

      SoundEffects[(int)GlobalSoundEffects.CountdownBeep] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/Countdown_Beep");
      SoundEffects[(int)GlobalSoundEffects.CountdownLongBeep] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/Countdown_Long_Beep");

      SoundEffects[(int)GlobalSoundEffects.ProjectorOff] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/Projector_Off");
      SoundEffects[(int)GlobalSoundEffects.ProjectorRunning] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/Projector_Running");

      SoundEffects[(int)GlobalSoundEffects.LanvaVik] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/OldSpice");
      SoundEffects[(int)GlobalSoundEffects.LanvaVikFull] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/OldSpiceFull");
      SoundEffects[(int)GlobalSoundEffects.ProductWoosh] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/ProductWoosh");
      SoundEffects[(int)GlobalSoundEffects.LabelFadeIn] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/LabelFadeIn");

      SoundEffects[(int)GlobalSoundEffects.GM_ArmpitEvasion] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/ArmpitEvasion");
      SoundEffects[(int)GlobalSoundEffects.GM_FootStep1] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/FootStep1");
      SoundEffects[(int)GlobalSoundEffects.GM_FootStep2] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/FootStep2");
      SoundEffects[(int)GlobalSoundEffects.GM_FootStepSnow1] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/FootStepSnow1");
      SoundEffects[(int)GlobalSoundEffects.GM_FootStepSnow2] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/FootStepSnow2");
      SoundEffects[(int)GlobalSoundEffects.GM_Landing] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/Landing");
      SoundEffects[(int)GlobalSoundEffects.GM_LandingSnow] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/LandingSnow");
      SoundEffects[(int)GlobalSoundEffects.GM_HairsAttack] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/HairsAttack");
      SoundEffects[(int)GlobalSoundEffects.GM_HairImpact] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/HairImpact");
      SoundEffects[(int)GlobalSoundEffects.GM_MustacheWhip] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/MustacheWhip");
      SoundEffects[(int)GlobalSoundEffects.GM_DeathMusic] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/Death");
      SoundEffects[(int)GlobalSoundEffects.GM_Death] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/GM_Death");
      SoundEffects[(int)GlobalSoundEffects.GM_Hurt1] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/GM_Hurt1");
      SoundEffects[(int)GlobalSoundEffects.GM_Hurt2] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/GM_Hurt2");
      SoundEffects[(int)GlobalSoundEffects.GM_Hurt3] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/GM_Hurt3");

      SoundEffects[(int)GlobalSoundEffects.YetiLanding] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/BossLanding");
      SoundEffects[(int)GlobalSoundEffects.YetiIntro] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/YetiIntro");
      SoundEffects[(int)GlobalSoundEffects.YetiAttack] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/YetiAttack");
      SoundEffects[(int)GlobalSoundEffects.YetiDeath] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/YetiDeath");

      SoundEffects[(int)GlobalSoundEffects.SkunkIntro] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/SkunkIntro");
      SoundEffects[(int)GlobalSoundEffects.SkunkAttack] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/SkunkAttack");
      SoundEffects[(int)GlobalSoundEffects.SkunkShout] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/SkunkShout");
      SoundEffects[(int)GlobalSoundEffects.SkunkDeath] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/SkunkDeath");

      SoundEffects[(int)GlobalSoundEffects.SharkAttack] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/SharkAttack");
      SoundEffects[(int)GlobalSoundEffects.SharkIntro] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/SharkIntro");
      SoundEffects[(int)GlobalSoundEffects.SharkShout] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/SharkShout");

      SoundEffects[(int)GlobalSoundEffects.MinotaurAttack] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/MinotaurAttack");
      SoundEffects[(int)GlobalSoundEffects.MinotaurDeath] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/MinotaurDeath");
      SoundEffects[(int)GlobalSoundEffects.MinotaurIntro] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/MinotaurIntro");

      SoundEffects[(int)GlobalSoundEffects.MountainGoatActivation] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/MountainGoatActivation");
      SoundEffects[(int)GlobalSoundEffects.EagleActivation] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/EagleActivation");
      SoundEffects[(int)GlobalSoundEffects.ParrotActivation] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/Parrot");

      SoundEffects[(int)GlobalSoundEffects.BearAttack] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/BearAttack");
      SoundEffects[(int)GlobalSoundEffects.BearDeath] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/BearDeath");

      SoundEffects[(int)GlobalSoundEffects.Falling] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/Falling");
      SoundEffects[(int)GlobalSoundEffects.AirWave] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/AirWave");

      SoundEffects[(int)GlobalSoundEffects.Error] = GlobalContentManager.Load<SoundEffect>("Content/Audio/Sfx/Error");

      // Called last so that the game state starts only after all shared content has loaded.
      InitializeGame();
      }
      catch (Exception ex) 
      { 
        // A failure is written to the console and not rethrown. Loading stops at the failing
        // asset, and InitializeGame is skipped.
        Console.WriteLine("Exception when Loading Content: " + ex);
      }
    }

    /// <summary>
    /// Loads the Zenvozo scene, moves its first template item into the global template list and
    /// unloads the scene, so the template outlives it. Later calls do nothing while
    /// GMEntityIsLoaded is true.
    /// </summary>
    public void LoadZenvozoEntity()
    {
      if (!GMEntityIsLoaded)
      {
        IceScene scene = SceneManager.LoadScene("Content/Scenes/Zenvozo.icescene");
        // Expects the scene to hold at least one template item; the item at index 0 is the one
        // taken.
        SceneItem si = scene.TemplateItems[0];

        SceneManager.GlobalDataHolder.TemplateItems.Add(si);
        si.IsTemplate = true;
        // Marking the item as a template and clearing its parent keep it in the global holder
        // instead of tied to the scene that is unloaded next.
        si.SceneParent = null;

        SceneManager.UnLoadScene(scene);

        GMEntityIsLoaded = true;
      }
    }

    private void InitializeGame()
    {
      IsMouseVisible = true;
      DebugPhysics = false;

      // FARSEER INIT here
      FarseerManager.UpdateRate = 1.0f / 30.0f;
      // Narrow-phase collision uses the separating axis theorem collider; the update rate set just
      // above is 1/30.
      PhysicsSimulator.NarrowPhaseCollider = NarrowPhaseCollider.SAT;

      // All three layers get a zero parallax vector.
      DrawingManager.SetLayerParallax((int)LayerDepth.Background, new Vector3(0.0f, 0.0f, 0.0f));
      DrawingManager.SetLayerParallax((int)LayerDepth.Parallax, new Vector3(0.0f, 0.0f, 0.0f));
      DrawingManager.SetLayerParallax((int)LayerDepth.Terrain, new Vector3(0.0f, 0.0f, 0.0f));

      // The intro countdown starts with no controller chosen.
      ActiveController = -1;
      // Hands control to the state machine, whose Update drives the game flow from here on.
      StatesManager.ChangeStateTo(GameState.IntroCountdown);
    }

    protected override void Update(GameTime gameTime)
    {
      // State logic runs before the base game update, so state changes made this frame take effect
      // before the scene updates.
      StatesManager.Update();

      base.Update(gameTime);
    }

    protected override void Draw(GameTime gameTime)
    {
      // With no active scene, nothing is drawn this frame, and that includes the debug output.
      if (SceneManager.ActiveScene != null)
      {
        base.Draw(gameTime);

        if (DebugPhysics)
        {
          // Uses the first camera's matrix so the debug shapes share the scene's view transform.
          // The active scene must have at least one camera.
          Matrix view = SceneManager.ActiveScene.ActiveCameras[0].Matrix;

          // Draw the farseer debug
          _farseerSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.BackToFront, SaveStateMode.None, view);
          FarseerManager.Instance.DrawDebug(_farseerSpriteBatch);
          _farseerSpriteBatch.End();
        }
      }
    }

    /// <summary>
    /// Opens the marketplace for the active player when CanBuyGame allows it; otherwise plays the
    /// Error sound at a lower pitch. Any exception from the check or from the guide is caught and
    /// discarded.
    /// </summary>
    public void ShowMarketPlace()
    {
      try
      {
        if (ActivePlayerIndex.CanBuyGame())
        {
          Guide.ShowMarketplace(Instance.ActivePlayerIndex);
        }
        else
        {
          PlaySound(GlobalSoundEffects.Error, -0.2f);
        }
      }
      catch
      {
      }
    }
  }
}

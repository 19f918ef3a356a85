/*
 * Runs one playable level. It loads the scene and songs for a level number, builds the player,
 * effects and fade entities from scene templates, and moves the level forward through
 * animation-event callbacks and changes to the global game state. Static switch helpers pick
 * everything level-specific from the level number, and any unmatched number falls back to a
 * default. The expected order is: construct, LoadScene, SetActive, Initialize, then OnLevelStart
 * through OnCutSceneEnded, with Update called repeatedly after that. SetActive must run before
 * Initialize because SetProjectilesManager writes through the static Current. Death, boss
 * transition and level end are each chains of entities whose keyframe and end-of-loop events call
 * the next step.
 */
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.Factories;
using IceCream;
using IceCream.Helpers;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Zenvozo.Gameplay.Actors;
using Zenvozo.Gameplay.Cutscenes;
using Microsoft.Xna.Framework.Media;
using Zenvozo.Gameplay.Platforms;
using Zenvozo.Gameplay.Actors.Enemies;
using IceCream.Drawing;
using IceCream.Farseer;
using Color = Microsoft.Xna.Framework.Color;
using Microsoft.Xna.Framework.GamerServices;
using Zenvozo.Input;
using Zenvozo.Gameplay.Levels;

namespace Zenvozo.Gameplay
{
    public class Level
    {
        /// <summary>
        /// Most recently activated level, set by SetActive. SetProjectilesManager writes through it
        /// and ResumeLevel reads BossFightStarted from it, so it must already point at this level
        /// when Initialize runs.
        /// </summary>
        public static Level Current;

        /// <summary>
        /// Level number given to the constructor, which every per-level switch below keys on. Level
        /// 5 gets CutsceneEnding and goes to credits in OnCutSceneEnded instead of starting play.
        /// </summary>
        private int _id;
        /// <summary>
        /// Player component taken from the copied "Zenvozo" entity in Initialize; the Zenvozo
        /// property returns this same reference.
        /// </summary>
        private ZenvozoActorComponent _gm;
        /// <summary>
        /// Particle effect that follows the player and grows denser as health drops; see
        /// UpdateStench.
        /// </summary>
        private ParticleEffect _stench;
        /// <summary>
        /// Null until the first TeleportToBoss creates the boss entity; later teleports reuse it
        /// and only restore its initial values.
        /// </summary>
        private BossComponent _boss;
        private IceCounter _cameraDelay;

        /// <summary>
        /// Created in Initialize but only registered when the product-obtained animation ends, so
        /// its end-of-loop event is the last step of the level-end chain.
        /// </summary>
        private CompositeEntity _levelFadeToBlack;
        /// <summary>
        /// The death fade and the boss-transition fade are separate copies of the same "FadeDeath"
        /// template. Both are registered at once but stopped and hidden until OnGMDeath or
        /// TeleportToBoss restarts them.
        /// </summary>
        private CompositeEntity _deathFadeOut;
        private CompositeEntity _bossTransitionFadeOut;

        /// <summary>
        /// Registered by StartShinyFx; its "bloom" keyframe starts the chain explode wave, then
        /// product obtained, then fade to black.
        /// </summary>
        private CompositeEntity _levelEndFx;
        /// <summary>
        /// This field and the next two are created only when the level number is 4 or less, and
        /// stay null for any higher number.
        /// </summary>
        private CompositeEntity _productObtainedEntity;
        private CompositeEntity _levelNameIntroEntity;
        private CompositeEntity _levelEndExplodeWave;

        //Boss
        private bool _bossIsDead;

        //Weather effects
        private ParticleEffect _weatherEffectBackground;
        /// <summary>
        /// Both snow effects are assigned and played only for level 1, and Update moves them only
        /// in that level.
        /// </summary>
        private ParticleEffect _weatherEffectForeground;

        //Camera offset
        private Vector2 _cameraOffset;

        //Tutorial
        private Sprite _tutorialSprite;
        /// <summary>
        /// Created only for level 1 and registered together with the tutorial sprite in
        /// ShowTutorial.
        /// </summary>
        private CompositeEntity _tutorialButton;

        public IceScene Scene { get; set; }
        public PhysicsSimulator PhysicsSimulator { get; set; }
        public Camera Camera { get; set; }
        public PlatformManager PlatformManager { get; set; }
        public ZenvozoActorComponent Zenvozo { get { return _gm; } }
        public BossComponent Boss { get { return _boss; } }
        /// <summary>
        /// Update clears this at the end of every call, so a true value set elsewhere lasts until
        /// the next Update finishes.
        /// </summary>
        public bool WasPaused { get; set; }
        /// <summary>
        /// Turned off while the death fade restores the level or while the boss transition runs,
        /// and turned back on when those fades end or the level starts.
        /// </summary>
        public bool AIEnabled { get; set; }

        // Cutscene
        public Cutscene IntroCutScene { get; set; }

        // Extra
        public List<SpawnerComponent> SpawnerComponents { get; set; }
        public Vector2 LevelSpawnPos { get; set; }
        public Vector2 BossSpawnPos { get; set; }
        /// <summary>
        /// A null value leaves the camera unclamped. Start and continue set it from
        /// GetDefaultLockCameraRegion, and InitBossFight switches it to GetBossLockCameraRegion.
        /// </summary>
        public Rectangle? CameraLockRegion { get; set; }
        /// <summary>
        /// Reset by OnBossDeath and decremented once per Update while the boss is dead; the victory
        /// state is entered when Decrement returns true.
        /// </summary>
        public IceCounter BossDeadDelay { get; set; }

        // Music
        public Song Music { get; set; }
        public Song BossMusic { get; set; }

        // Boss
        public bool BossIsDead
        {
            get { return _bossIsDead; }
        }
        /// <summary>
        /// Set by TeleportToBoss and cleared on start or continue. ResumeLevel reads it to return
        /// to the boss-fight state after a death.
        /// </summary>
        public bool BossFightStarted { get; set; }

        // Projectiles
        public ProjectilesManager BossProjectilesManager { get; set; }
        public ProjectilesManager EnemyProjectilesManager { get; set; }

        // HUD
        private HUD _hud = new HUD();

        /// <summary>
        /// Only computes per-level data such as the cutscene, spawn points and counters; the scene
        /// is not loaded here, so LoadScene and Initialize must still run before Update.
        /// </summary>
        public Level(int id)
        {
            _id = id;
            PlatformManager = new PlatformManager();
            IntroCutScene = GetCutScene(id);
            _cameraDelay = new IceCounter(30);
            SpawnerComponents = new List<SpawnerComponent>();
            LevelSpawnPos = GetSpawnPos(id);
            BossSpawnPos = GetBossSpawnPos(id);
            BossDeadDelay = new IceCounter(180);
            // Puts the camera 200 units ahead of the player on X; SetLockedCameraPosition adds
            // this before clamping.
            _cameraOffset = new Vector2(200, 0);
        }

        /// <summary>
        /// Resets the shared Farseer manager before loading the scene file, then loads the level
        /// song and the boss song. Level 5 reuses the Level04 scene, and Music stays null for
        /// levels without a song.
        /// </summary>
        public void LoadScene()
        {
            FarseerManager.Instance.Reset();
            Scene = SceneManager.LoadScene("Content/Scenes/" + GetSceneForLevel(_id));
            Music = LoadMusicForLevel(_id);
            BossMusic = GM_Game.GlobalContentManager.Load<Song>("Content/Audio/Music/Cartoon Battle");
            Scene.ClearColor = new Color(0, 0, 0);
            Scene.WillRenderNotActive = false;
        }

        /// <summary>
        /// Publishes this level through Current and the game's CurrentLevel, which GetLevelColor
        /// later reads, and applies the level's parallax factors.
        /// </summary>
        public void SetActive()
        {
            Current = this;
            GM_Game.Instance.CurrentLevel = _id;
            SetParallax(_id);
        }

        /// <summary>
        /// Needs Scene from LoadScene and Current from SetActive. Sets gravity to 20 * 20 = 400
        /// along positive Y, builds the stench effect, places the player at LevelSpawnPos at 0.75
        /// scale, and creates the projectile managers, fades, level-end effects, the level 1 snow
        /// and tutorial, and the HUD. It ends by setting the camera lock and initializing the intro
        /// cutscene; Update runs only that cutscene while it is running.
        /// </summary>
        public void Initialize()
        {
            PhysicsSimulator = FarseerManager.Instance.PhysicsSimulator;
            PhysicsSimulator.Gravity = new Vector2(0, 20 * 20);
            PlatformManager.LoadPlatforms();

            //Initialize stench effect
            _stench = Scene.CreateCopy<ParticleEffect>("Stench");
            // Starts 50 units below the spawn point and hidden; UpdateStench moves it to 30 units
            // above the player from then on.
            _stench.Position = LevelSpawnPos + new Vector2(0, 50);
            _stench.Visible = false;
            Scene.RegisterSceneItem(_stench);

            //Zenvozo
            SceneItem zenvozoItem = Scene.CreateCopy<CompositeEntity>("Zenvozo");
            zenvozoItem.Scale = new Vector2(0.75f);
            _gm = zenvozoItem.GetComponent<ZenvozoActorComponent>();
            Zenvozo.Owner.Position = LevelSpawnPos;
            Scene.RegisterSceneItem(zenvozoItem);

            // Projectiles
            SetProjectilesManager(_id);

            //Fades
            _levelFadeToBlack = Scene.CreateCopy<CompositeEntity>("FadeToBlack");
            // Not registered here; OnLevelEndProductObtainedEnded registers it, and its end of
            // loop switches to the next level.
            _levelFadeToBlack.EndOfAnimLoopReached += OnLevelEndFadeToBlackEnd;

            _deathFadeOut = Scene.CreateCopy<CompositeEntity>("FadeDeath");
            // Stopping the animation keeps this fade from playing as soon as it is registered;
            // OnGMDeath resets and plays it.
            _deathFadeOut.Animations[0].Stop();
            _deathFadeOut.EndOfAnimLoopReached += DeathEndOfFadeToBlack;
            _deathFadeOut.Visible = false;
            _deathFadeOut.KeyFrameReached += DeathFadeOutKeyFrameReached;
            Scene.RegisterSceneItem(_deathFadeOut);

            // A second copy of the same template, so a boss transition and a death fade each have
            // their own animation state and handlers.
            _bossTransitionFadeOut = Scene.CreateCopy<CompositeEntity>("FadeDeath");
            _bossTransitionFadeOut.Animations[0].Stop();
            _bossTransitionFadeOut.Visible = false;
            _bossTransitionFadeOut.EndOfAnimLoopReached += EndOfBossTransitionFade;
            _bossTransitionFadeOut.KeyFrameReached += BossTransitionFadeOutKeyFrameReached;
            Scene.RegisterSceneItem(_bossTransitionFadeOut);

            //Initialice product obtained entity
           	if (_id <= 4 )
            {
                _productObtainedEntity = Scene.CreateCopy<CompositeEntity>("ProductObtained");
                Sprite prodInfo = Scene.CreateCopy<Sprite>("ProductInfo");
                _productObtainedEntity.SceneItemBank["ProductInfo"] = prodInfo;
                Sprite label = _productObtainedEntity.SceneItemBank["Label"] as Sprite;
                // Picks the label's material area by the level number as text, for example "3" for
                // level 3.
                label.MaterialArea = _id.ToString();
                _productObtainedEntity.EndOfAnimLoopReached += OnLevelEndProductObtainedEnded;
                _productObtainedEntity.KeyFrameReached += OnLevelEndProductObtainedKeyFrameReached;

                _levelNameIntroEntity = Scene.CreateCopy<CompositeEntity>("LevelNameIntro");
                Sprite levelNameSprite = Scene.CreateCopy<Sprite>("LevelName");
                _levelNameIntroEntity.SceneItemBank["LevelName"] = levelNameSprite;
                _levelNameIntroEntity.EndOfAnimLoopReached += AnimShowNameEnded;
                _levelNameIntroEntity.KeyFrameReached += OnLevelNameKeyFrameReached;

                _levelEndExplodeWave = Scene.CreateCopy<CompositeEntity>("ExplodeWave");
                _levelEndExplodeWave.EndOfAnimLoopReached += OnExplodeWaveAnimEnded;
            }

            _levelEndFx = Scene.CreateCopy<CompositeEntity>("LevelEndFx");
            _levelEndFx.KeyFrameReached += OnLevelEndFxKeyFrameReached;

            // Only level 1 gets snow and a tutorial; the tutorial items are copied here but not
            // registered until ShowTutorial.
            if (_id == 1)
            {
                _weatherEffectBackground = Scene.GetSceneItem<ParticleEffect>("Snow Background");
                _weatherEffectForeground = Scene.GetSceneItem<ParticleEffect>("Snow Foreground");
                _weatherEffectBackground.Play();
                _weatherEffectForeground.Play();
                _tutorialSprite = Scene.CreateCopy<Sprite>("Tutorial");
                _tutorialButton = Scene.CreateCopy<CompositeEntity>("TutorialButton");
            }

            _hud.LoadContent();

            BossFightStarted = false;

            CameraLockRegion = GetDefaultLockCameraRegion(_id);
            IntroCutScene.Initialize();

        }

        /// <summary>
        /// Has an effect only in level 1, the only level where the tutorial sprite exists. It
        /// registers the sprite and button and enters the Tutorial state.
        /// </summary>
        public void ShowTutorial()
        {
            if (_tutorialSprite != null)
            {
                Scene.RegisterSceneItem(_tutorialSprite);
                Scene.RegisterSceneItem(_tutorialButton);
                _tutorialButton.Position = new Vector2(452, -230);
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.Tutorial);
            }
        }

        /// <summary>
        /// Marks both items for deletion instead of unregistering them directly, then returns to
        /// InLevel.
        /// </summary>
        public void HideTutorial()
        {
            if (_tutorialSprite != null)
            {
                _tutorialSprite.MarkForDelete = true;
                _tutorialButton.MarkForDelete = true;
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.InLevel);
            }
        }

        /// <summary>
        /// Opacity is 1.1 minus the health fraction, clamped to 0..1, and any result of 0.2 or less
        /// becomes 0. At full health 1.1 - 1 = 0.1, which becomes 0, so there is no stench at 90%
        /// health or more. At half health the opacity is 0.6 and particle type 0 emits 75 * 0.6 =
        /// 45. At zero health 1.1 clamps to 1 and the emission is 75.
        /// </summary>
        public void UpdateStench()
        {
            _stench.Visible = _gm.IsAlive;
            _stench.Position = _gm.Owner.Position + new Vector2(0, -30);
            float opacity = MathHelper.Clamp(1.1f - ((float)_gm.Health / (float)_gm.MaxHealth), 0f, 1f);
            if (opacity <= 0.2f)
            {
                opacity = 0;
            }
            _stench.Emitter.GlobalOpacityModifier.Values[0] = new Vector2(0, opacity);
            _stench.Emitter.ParticleTypes[0].Quantity.Values[0] = new Vector2(0, 75 * opacity);
            // The second particle type is held at 20 regardless of health, while the first scales
            // with opacity.
            _stench.Emitter.ParticleTypes[1].Quantity.Values[0] = new Vector2(0, 20);
        }

        /// <summary>
        /// Zeroes both emission quantities; the next UpdateStench call sets them again from current
        /// health.
        /// </summary>
        public void StopStench()
        {
            _stench.Emitter.ParticleTypes[0].Quantity.Values[0] = new Vector2(0, 0);
            _stench.Emitter.ParticleTypes[1].Quantity.Values[0] = new Vector2(0, 0);
        }

        /// <summary>
        /// Clamps the offset player position into the lock rectangle using the XNA edges Left = X,
        /// Right = X + Width, Top = Y, Bottom = Y + Height. For level 1 the default region (0,
        /// -2000, 26000, 2000) keeps X in 0..26000 and Y in -2000..0. A zero-size boss region such
        /// as (-4500, 0, 0, 0) pins the camera to (-4500, 0).
        /// </summary>
        public void SetLockedCameraPosition()
        {
            Vector2 camPos = Zenvozo.Owner.Position + _cameraOffset;
            if (CameraLockRegion != null)
            {
                camPos.X = MathHelper.Clamp(camPos.X, CameraLockRegion.Value.Left, CameraLockRegion.Value.Right);
                camPos.Y = MathHelper.Clamp(camPos.Y, CameraLockRegion.Value.Top, CameraLockRegion.Value.Bottom);
            }
            // Only the scene's first active camera is moved.
            Scene.ActiveCameras[0].Position = camPos;
        }

        #region splat and level end functionality

        /// <summary>
        /// Final step of the level-end chain, reached when the fade to black finishes its loop.
        /// </summary>
        public void OnLevelEndFadeToBlackEnd(object sender, EventArgs eventArgs)
        {
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.SwitchToNextLevel);
        }

        /// <summary>
        /// Explode wave finished, so the product-obtained entity is shown with its sound.
        /// </summary>
        public void OnExplodeWaveAnimEnded(object sender, EventArgs events)
        {
            Scene.RegisterSceneItem(_productObtainedEntity);
            GM_Game.PlaySound(GlobalSoundEffects.ProductWoosh);
        }

        /// <summary>
        /// Product display finished, so the fade to black starts; its end of loop advances to the
        /// next level.
        /// </summary>
        public void OnLevelEndProductObtainedEnded(object sender, EventArgs events)
        {
            Scene.RegisterSceneItem(_levelFadeToBlack);
        }

        /// <summary>
        /// Plays sounds on the product animation's named keyframes; any other keyframe name is
        /// ignored.
        /// </summary>
        public void OnLevelEndProductObtainedKeyFrameReached(object sender, EventArgs events)
        {
            CompositeKeyFrame currentKf = sender as CompositeKeyFrame;
            if (currentKf.Name == "LabelFadeIn")
            {
                GM_Game.PlaySound(GlobalSoundEffects.LabelFadeIn, -0.2f);
            }
            if (currentKf.Name == "Slide")
            {
                GM_Game.PlaySound(GlobalSoundEffects.LanvaVikFull);
            }
        }

        /// <summary>
        /// At the "bloom" keyframe the explode wave is placed on the player and started. Health is
        /// restored to maximum, which makes UpdateStench compute zero opacity, and stench emission
        /// is stopped.
        /// </summary>
        public void OnLevelEndFxKeyFrameReached(object sender, EventArgs events)
        {
            CompositeKeyFrame currentKf = sender as CompositeKeyFrame;
            if (currentKf.Name == "bloom")
            {
                _levelEndExplodeWave.Position = _gm.Owner.Position;
				Scene.RegisterSceneItem(_levelEndExplodeWave);
                GM_Game.PlaySound(GlobalSoundEffects.AirWave);
                _gm.Health = _gm.MaxHealth;
                StopStench();
            }
        }

        /// <summary>
        /// Plays the intro sound on the "sfx" keyframe of the level-name animation.
        /// </summary>
        public void OnLevelNameKeyFrameReached(object sender, EventArgs events)
        {
            CompositeKeyFrame currentKf = sender as CompositeKeyFrame;
            if (currentKf.Name == "sfx")
            {
                GM_Game.PlaySound(GlobalSoundEffects.LanvaVik);
            }
        }

        #endregion

        #region Level start/stop/reset

        /// <summary>
        /// Restart after the player chooses to continue from ContinueChoice. Lives return to
        /// MAX_LIVES, enemies and boss are restored, projectiles are reset, physics is unpaused and
        /// the default camera lock and non-boss state come back.
        /// </summary>
        public void OnLevelContinue()
        {
            GM_Game.Instance.Lives = GM_Game.MAX_LIVES;
            RestoreEnemies();
            if (BossProjectilesManager != null)
            {
                BossProjectilesManager.ReInitialize();
            }
            if (EnemyProjectilesManager != null)
            {
                EnemyProjectilesManager.ReInitialize();
            }
            // Setting LevelSpawnPos before RestoreInitialValues replaces the BossSpawnPos that
            // InitBossFight may have assigned.
            Zenvozo.InitialPosition = LevelSpawnPos;
            Zenvozo.RestoreInitialValues();
            _bossIsDead = false;

            WasPaused = false;
            CameraLockRegion = GetDefaultLockCameraRegion(_id);
            BossFightStarted = false;
            FarseerManager.Instance.IsPaused = false;
        }
        /// <summary>
        /// Unloads the scene and resets the shared Farseer manager, which LoadScene also resets
        /// before loading.
        /// </summary>
        public void Unload()
        {
            SceneManager.UnLoadScene(Scene);
            FarseerManager.Instance.Reset();			
        }

        /// <summary>
        /// Reached through OnCutSceneEnded for every level except 5. It spawns each spawner's
        /// enemies, enables AI and enters LevelNameIntro; the name entity's end-of-loop event then
        /// calls AnimShowNameEnded.
        /// </summary>
        public void OnLevelStart()
        {
            FarseerManager.Instance.IsPaused = false;
            CameraLockRegion = GetDefaultLockCameraRegion(_id);
            BossFightStarted = false;


            SpawnEnemies();
            AIEnabled = true;
            _bossIsDead = false;
            WasPaused = false;
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.LevelNameIntro);
        }

        /// <summary>
        /// End of the level-name animation. Play begins with music and HUD, and level 1 opens its
        /// tutorial on top.
        /// </summary>
        public void AnimShowNameEnded(object sender, EventArgs args)
        {
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.InLevel);
            PlayMusic();
            _hud.Show();
            if (_id == 1)
            {
                ShowTutorial();
            }
        }

        /// <summary>
        /// Loops the level song. LoadMusicForLevel returns null for levels other than 1, 2 and 3,
        /// so this does nothing there.
        /// </summary>
        public void PlayMusic()
        {
            if (Music != null)
            {
                MediaPlayer.IsRepeating = true;
                MediaPlayer.Play(Music);   
            }
        }

        /// <summary>
        /// Each spawner in SpawnerComponents spawns once; an empty list spawns nothing.
        /// </summary>
        private void SpawnEnemies()
        {
            foreach (SpawnerComponent spawner in SpawnerComponents)
            {
                spawner.Spawn();
            }
        }

        /// <summary>
        /// Restores every spawner and, once the boss has been created, the boss too; death and
        /// continue use this to reset the level.
        /// </summary>
        private void RestoreEnemies()
        {
            foreach (SpawnerComponent spawner in SpawnerComponents)
            {
                spawner.RestoreSpawn();
            }
            if (Boss != null)
            {
                Boss.RestoreInitialValues();
            }
        }

        /// <summary>
        /// Restarts the death fade from its first frame and shows it; its "black" keyframe and end
        /// of loop handle lives and resuming.
        /// </summary>
        public void OnGMDeath()
        {
            InputManager.DeactivateVibration();
            _deathFadeOut.Animations[0].Reset();
            _deathFadeOut.Animations[0].Play();
            _deathFadeOut.Update(0f);
            _deathFadeOut.Visible = true;
        }

        /// <summary>
        /// Acts only in the InLevel state, so repeated calls during the transition or the fight are
        /// ignored. Music stops, the transition fade plays, and the boss is created on first use or
        /// restored afterwards. AI stays off until the fade ends.
        /// </summary>
        public void TeleportToBoss()
        {
            if (GM_Game.Instance.StatesManager.GameState == GameState.InLevel)
            {
                MediaPlayer.Stop();
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.BossTransition);

                _bossTransitionFadeOut.Visible = true;
                _bossTransitionFadeOut.Animations[0].Reset();
                _bossTransitionFadeOut.Animations[0].Play();

                if (Boss == null)
                {
                    SceneItem bossItem = Scene.CreateCopy<CompositeEntity>("Boss");
                    _boss = bossItem.GetComponent<BossComponent>();
                    Scene.RegisterSceneItem(bossItem);
                }
                else
                {
                    Boss.RestoreInitialValues();
                }
                AIEnabled = false;
                BossFightStarted = true;
            }
        }

        /// <summary>
        /// Switches to the fight with looping boss music. In trial mode, level 2 goes straight on
        /// to TrialEnd.
        /// </summary>
        public void OnBossIntroFinished()
        {
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.BossFight);
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Play(BossMusic);
            if (_id == 2 && Guide.IsTrialMode)
            {
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.TrialEnd);
            }
        }

        /// <summary>
        /// Runs at the black point of the boss-transition fade, so the camera lock change and the
        /// teleport happen while the screen is covered.
        /// </summary>
        public void InitBossFight()
        {
            CameraLockRegion = GetBossLockCameraRegion(_id);
            Zenvozo.InitialPosition = BossSpawnPos;
            Zenvozo.TeleportToSpawnPosition();
        }

        /// <summary>
        /// At the "black" keyframe one life is taken. Going below zero, for example from 0 to -1,
        /// opens ContinueChoice. Otherwise enemies, projectiles and the player are restored with AI
        /// off, and DeathEndOfFadeToBlack turns AI back on.
        /// </summary>
        public void DeathFadeOutKeyFrameReached(object sender, EventArgs eventArgs)
        {
            CompositeKeyFrame currentKf = sender as CompositeKeyFrame;
            if (currentKf.Name == "black")
            {
                GM_Game.Instance.Lives--;
                if (GM_Game.Instance.Lives < 0)
                {
                    GM_Game.Instance.StatesManager.ChangeStateTo(GameState.ContinueChoice);
                }
                else
                {
                    RestoreEnemies();
                    if (BossProjectilesManager != null)
                    {
                        BossProjectilesManager.ReInitialize();
                    }
                    if (EnemyProjectilesManager != null)
                    {
                        EnemyProjectilesManager.ReInitialize();
                    }
                    Zenvozo.RestoreInitialValues();
                    AIEnabled = false;
                }
            }
        }

        /// <summary>
        /// Picks the state to return to: BossFight once the boss fight has begun, Tutorial while
        /// the level 1 tutorial sprite is still registered, and InLevel otherwise.
        /// </summary>
        public void ResumeLevel()
        {
            if (Current.BossFightStarted)
            {
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.BossFight);
            }
            else if (_id == 1 && _tutorialSprite != null && _tutorialSprite.IsRegistered)
            {
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.Tutorial);
            }
            else
            {
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.InLevel);
            }
        }

        /// <summary>
        /// End of the death fade. Music restarts only when ResumeLevel chose InLevel, so a resumed
        /// boss fight or tutorial does not switch songs.
        /// </summary>
        public void DeathEndOfFadeToBlack(object sender, EventArgs eventArgs)
        {
            ResumeLevel();
            if (GM_Game.Instance.StatesManager.GameState == GameState.InLevel)
            {
                PlayMusic();
            }
            AIEnabled = true;
            _deathFadeOut.Visible = false;
        }

        /// <summary>
        /// The "black" keyframe of the transition fade moves the player and camera to the boss
        /// area.
        /// </summary>
        public void BossTransitionFadeOutKeyFrameReached(object sender, EventArgs eventArgs)
        {
            CompositeKeyFrame currentKf = sender as CompositeKeyFrame;
            if (currentKf.Name == "black")
            {
                InitBossFight();
            }
        }

        /// <summary>
        /// End of the transition fade re-enables AI and hides the fade.
        /// </summary>
        public void EndOfBossTransitionFade(object sender, EventArgs eventArgs)
        {
            AIEnabled = true;
            _bossTransitionFadeOut.Visible = false;
        }

        /// <summary>
        /// Starts the BossDeadDelay countdown that Update checks before entering LevelVictory; the
        /// HUD is hidden and music stops.
        /// </summary>
        public void OnBossDeath()
        {
            _bossIsDead = true;
            _hud.Hide();
            BossDeadDelay.Reset();
            MediaPlayer.Stop();
        }

        #endregion

        #region Level helper methods

        /// <summary>
        /// Level 5 reuses the Level04 scene, and any unmatched number loads Level01.
        /// </summary>
        public static string GetSceneForLevel(int levelID)
        {
            switch (levelID)
            {
                case 2:
                    return "Level02.icescene";
                case 3:
                    return "Level03.icescene";
                case 4:
                    return "Level04.icescene";
                case 5:
                    return "Level04.icescene";
                default:
                    return "Level01.icescene";
            }
        }

        /// <summary>
        /// Only levels 1, 2 and 3 have a song; every other number yields an empty name and so
        /// returns null instead of loading.
        /// </summary>
        public static Song LoadMusicForLevel(int levelID)
        {
            string songName = null;
            switch (levelID)
            {
                case 1:
                    songName = "Skye Cuillin";
                    break;
                case 2:
                    songName = "Beach Party";
                    break;
                case 3:
                    songName = "Living Voyage";
                    break;
                default:
                    songName = "";
                    break;
            }
            if (string.IsNullOrEmpty(songName))
            {
                return null;   
            }
            return GM_Game.GlobalContentManager.Load<Song>("Content/Audio/Music/" + songName);
        }

        /// <summary>
        /// Tint for the level-end shine; any number other than 2, 3 or 4 gets the default color.
        /// </summary>
        public static Color GetLevelColor(int levelID)
        {
            switch (levelID)
            {
                case 2:
                    return new Color(52, 168, 69);
                case 3:
                    return new Color(218, 147, 22);
                case 4:
                    return new Color(84, 180, 197);
                default:
                    return new Color(128, 191, 198);
            }
        }

        /// <summary>
        /// Player start position per level; any number outside 1 to 5 gets (250, 0).
        /// </summary>
        public static Vector2 GetSpawnPos(int levelID)
        {
            switch (levelID)
            {
                case 1:
                    return new Vector2(250, 50);
                case 2:
                    return new Vector2(0, 0);
                case 3:
                    return new Vector2(-200, 0);
                case 4:
                    return new Vector2(-200, 0);
                case 5:
                    return new Vector2(20000, 0);
                default:
                    return new Vector2(250, 0);
            }
        }

        /// <summary>
        /// Where InitBossFight teleports the player; any number outside 1 to 4 gets the origin.
        /// </summary>
        public static Vector2 GetBossSpawnPos(int levelID)
        {
            switch (levelID)
            {
                case 1:
                    return new Vector2(-4846, 60);
                case 2:
                    return new Vector2(13756, -228);
                case 3:
                    return new Vector2(22224, 70);
                case 4:
                    return new Vector2(600, 40);
                default:
                    return new Vector2(0, 0);
            }
        }

        /// <summary>
        /// Level 5 gets the ending cutscene; any number outside 1 to 5 gets a plain Cutscene.
        /// </summary>
        public static Cutscene GetCutScene(int levelID)
        {
            switch (levelID)
            {
                case 1:
                    return new CutsceneLevel1(levelID);
                case 2:
                    return new CutsceneLevel2(levelID);
                case 3:
                    return new CutsceneLevel3(levelID);
                case 4:
                    return new CutsceneLevel4(levelID);
                case 5:
                    return new CutsceneEnding(levelID);
                default:
                    return new Cutscene(levelID);
            }
        }
        /// <summary>
        /// Clears both managers on Current first, so no manager is kept from an earlier level.
        /// Level 2 gets an enemy manager and levels 3 and 4 a boss manager; all others keep both
        /// null, which the restore code checks for.
        /// </summary>
        public static void SetProjectilesManager(int levelID)
        {
            Current.BossProjectilesManager = null;
            Current.EnemyProjectilesManager = null;
            switch (levelID)
            {
                case 2:
                    Current.EnemyProjectilesManager = new ProjectilesManager(5,"ParrotProjectile");
                    break;
                case 3:
                    Current.BossProjectilesManager = new ProjectilesManager(3,"SkunkProjectile");
                    break;
                case 4:
                    Current.BossProjectilesManager = new ProjectilesManager(3,"StoneProjectile");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rectangles are (X, Y, Width, Height). Level 4's zero width pins the camera X to 0 while
        /// Y ranges over -1000..0, and level 5's zero-size region pins it to (-80000, -80000).
        /// Numbers outside 1 to 5 return null, leaving the camera unclamped.
        /// </summary>
        public static Rectangle? GetDefaultLockCameraRegion(int levelID)
        {
            switch (levelID)
            {
                default:
                    return null;
                case 1:
                    return new Rectangle(0, -2000, 26000, 2000);
                case 2:
                    return new Rectangle(0, -1000, 26000, 1000);
                case 3:
                    return new Rectangle(0, -1000, 26000, 1000);
                case 4:
                    return new Rectangle(0, -1000, 0, 1000);
                case 5:
                    return new Rectangle(-80000, -80000, 0, 0);
            }
        }

        /// <summary>
        /// Every boss region except level 4's has zero size and so fixes the camera at one point,
        /// for example (14080, 0) in level 2. Level 4 fixes X at 768 and lets Y range over
        /// -1000..0.
        /// </summary>
        public static Rectangle? GetBossLockCameraRegion(int levelID)
        {
            switch (levelID)
            {
                default:
                    return null;
                case 1:
                    return new Rectangle(-4500, 0, 0, 0);
                case 2:
                    return new Rectangle(14080, 0, 0, 0);
                case 3:
                    return new Rectangle(22640, 0, 0, 0);
                case 4:
                    return new Rectangle(768, -1000, 0, 1000);
                case 5:
                    return new Rectangle(-80000, -80000, 0, 0);
            }
        }

        /// <summary>
        /// Sets per-layer parallax factors for draw layers 3 to 10. Levels 1, 2 and 3 have their
        /// own tables and any other number uses the default table; for example, level 1 raises the
        /// X factor from 0 at layer 10 to 0.3 at layer 6.
        /// </summary>
        public static void SetParallax(int levelID)
        {
            switch (levelID)
            {
                default:
                    DrawingManager.SetLayerParallax(10, new Vector3(0.2f, 0, 0));
                    DrawingManager.SetLayerParallax(9, new Vector3(0.05f, 0.2f, 0));
                    DrawingManager.SetLayerParallax(8, new Vector3(0.1f, 0.5f, 0));
                    DrawingManager.SetLayerParallax(7, new Vector3(0.25f, 0.5f, 0));
                    DrawingManager.SetLayerParallax(6, new Vector3(1f, 1f, 0));
                    DrawingManager.SetLayerParallax(5, new Vector3(1f, 1f, 1f));
                    DrawingManager.SetLayerParallax(4, new Vector3(1f, 1f, 1f));
                    DrawingManager.SetLayerParallax(3, new Vector3(0f, 1f, 1f));
                    break;
                case 1:
                    DrawingManager.SetLayerParallax(10, new Vector3(0f, 0f, 0f));
                    DrawingManager.SetLayerParallax(9, new Vector3(0.06f, 0, 0));
                    DrawingManager.SetLayerParallax(8, new Vector3(0.1f, 0.018f, 0));
                    DrawingManager.SetLayerParallax(7, new Vector3(0.2f, 0.04f, 0));
                    DrawingManager.SetLayerParallax(6, new Vector3(0.3f, 0.06f, 0));
                    DrawingManager.SetLayerParallax(5, new Vector3(1f, 1f, 1f));
                    DrawingManager.SetLayerParallax(4, new Vector3(1f, 1f, 1f));
                    DrawingManager.SetLayerParallax(3, new Vector3(1f, 1f, 1f));
                    break;
                case 2:
                    DrawingManager.SetLayerParallax(10, new Vector3(0f, 0f, 0f));
                    DrawingManager.SetLayerParallax(9, new Vector3(0.05f, 0.5f, 0));
                    DrawingManager.SetLayerParallax(8, new Vector3(0.08f, 0.6f, 0));
                    DrawingManager.SetLayerParallax(7, new Vector3(0.15f, 0.7f, 0));
                    DrawingManager.SetLayerParallax(6, new Vector3(1f, 1f, 1f));
                    DrawingManager.SetLayerParallax(5, new Vector3(1f, 1f, 1f));
                    DrawingManager.SetLayerParallax(4, new Vector3(1f, 1f, 1f));
                    DrawingManager.SetLayerParallax(3, new Vector3(0f, 1f, 1f));
                    break;
                case 3:
                    DrawingManager.SetLayerParallax(10, new Vector3(0f, 0f, 0f));
                    DrawingManager.SetLayerParallax(9, new Vector3(0.05f, 0.1f, 0));
                    DrawingManager.SetLayerParallax(8, new Vector3(0.1f, 0.2f, 0));
                    DrawingManager.SetLayerParallax(7, new Vector3(0.25f, 0.4f, 0));
                    DrawingManager.SetLayerParallax(6, new Vector3(0.5f, 0.5f, 0));
                    DrawingManager.SetLayerParallax(5, new Vector3(1f, 1f, 1f));
                    DrawingManager.SetLayerParallax(4, new Vector3(1f, 1f, 1f));
                    DrawingManager.SetLayerParallax(3, new Vector3(0f, 1f, 1f));
                    break;
            }
        }

        #endregion

        #region boss battle functionality

        /// <summary>
        /// Starts the level-end effect at the given position, tinted by the level color of the
        /// game's CurrentLevel, which SetActive set to this level.
        /// </summary>
        public void StartShinyFx(Vector2 position)
        {
            Sprite shine = _levelEndFx.SceneItemBank["Shine"] as Sprite;
            shine.Tint = GetLevelColor(GM_Game.Instance.CurrentLevel);
            Scene.RegisterSceneItem(_levelEndFx);
            _levelEndFx.Position = position;
        }

        /// <summary>
        /// Level 5 ends in credits after its cutscene; every other level starts play.
        /// </summary>
        public void OnCutSceneEnded()
        {
            if (_id == 5)
            {
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.ShowCredits);
            }
            else
            {
                OnLevelStart();   
            }
        }
        /// <summary>
        /// Shows the level-name animation. Its keyframe plays the intro sound, and its end of loop
        /// calls AnimShowNameEnded.
        /// </summary>
        public void ShowNameIntro()
        {
            Scene.RegisterSceneItem(_levelNameIntroEntity);
        }

        #endregion

        /// <summary>
        /// While the intro cutscene runs, only the cutscene is updated. Otherwise, with the player
        /// registered, a living player drives the camera, stench and level 1 snow, and a dead
        /// player moves the game to Death. The boss-death countdown then runs and the HUD updates
        /// in the InLevel, BossFight and Death states.
        /// </summary>
        public void Update()
        {
            if (IntroCutScene != null && IntroCutScene.IsRunning)
            {
                IntroCutScene.Update();
            }
            else if (Zenvozo.Owner.IsRegistered)
            {
                if (Zenvozo.IsAlive)
                {
                    SetLockedCameraPosition();  
                    UpdateStench();
                    if (GM_Game.Instance.StatesManager.GameState == GameState.InLevel && _id == 1)
                    {
                        Vector2 pos = SceneManager.ActiveScene.ActiveCameras[0].Position;
                        // The snow effects follow the camera, shifted 560 units up on Y.
                        pos.Y -= 560;
                        _weatherEffectBackground.Position = pos;
                        _weatherEffectForeground.Position = pos;
                    }
                }
                else
                {
                    // Enters Death only once, so later frames with a dead player do not re-trigger
                    // the state change.
                    if (GM_Game.Instance.StatesManager.GameState != GameState.Death)
                    {   
                        GM_Game.Instance.StatesManager.ChangeStateTo(GameState.Death);
                    }
                }

                // After OnBossDeath, counts BossDeadDelay down each frame until Decrement returns
                // true, then enters LevelVictory and calls OnWinLevel. The state check stops it
                // from firing again.
                if (GM_Game.Instance.StatesManager.GameState != GameState.LevelVictory && _bossIsDead)
                {
                    if (BossDeadDelay.Decrement())
                    {
                        GM_Game.Instance.StatesManager.ChangeStateTo(GameState.LevelVictory);
                        Zenvozo.OnWinLevel();
                    }
                }

                if (GM_Game.Instance.StatesManager.GameState == GameState.InLevel ||
                    GM_Game.Instance.StatesManager.GameState == GameState.BossFight ||
                    GM_Game.Instance.StatesManager.GameState == GameState.Death)
                {
                    _hud.Update();
                }
            }
            if (WasPaused)
            {
                WasPaused = false;
            }
        }
    }
}

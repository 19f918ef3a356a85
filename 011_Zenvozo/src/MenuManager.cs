/*
 * Base class for the menu screens. LoadScene loads a scene, overlays an old-movie post-process
 * effect and starts a looping projector sound; subclasses call it first and then fetch their own
 * items from Scene. Update polls the trial-mode state every frame and calls
 * ReactToIsTrialModeChange when it changes. MenuWillFadeOut stops the projector and the music when
 * a subclass starts its exit. A song must be loaded by name with LoadMusic before PlayMusic is
 * called.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using IceCream;
using IceCream.SceneItems;
using IceCream.Input;
using Zenvozo.Shaders;

namespace Zenvozo
{
    public class MenuManager
    {
        protected PostProcessAnimation _oldMovieAnim;
        protected OldMovieEffect _oldMovieEffect;
        protected SoundEffectInstance _projectorInstance;
        protected Song _music;
        protected bool _keepMusicOnUnload;

        public IceScene Scene
        {
            get;
            set;
        }

        public Camera Camera
        {
            get;
            set;
        }

        public bool IsAnimationFinished
        {
            get;
            set;
        }

        public bool IsTrialModeActive;

        public MenuManager()
        {
            this.IsAnimationFinished = false;
        }

        /// <summary>
        /// Sets Scene, which every later lookup uses, and IsTrialModeActive, which subclass setup
        /// can read. Trial mode counts only when the active player can also buy the game.
        /// </summary>
        public virtual void LoadScene(string scene)
        {
            Scene = SceneManager.LoadScene(scene);
            Scene.ClearColor = Color.Black;

            // Load Post Screen Effect
            _oldMovieAnim = Scene.CreateCopy<PostProcessAnimation>("OldMovieEffect");
            // Padding is set on the effect next, so the template's effect must be an
            // OldMovieEffect for that line to work.
            _oldMovieEffect = _oldMovieAnim.IceEffect as OldMovieEffect;
            _oldMovieEffect.Padding = true;
            Scene.RegisterSceneItem(_oldMovieAnim);

            // Play the proyector sound
            _projectorInstance = GM_Game.CreateLoopInstance(GlobalSoundEffects.ProjectorRunning);
            _projectorInstance.Volume = 0.25f;
            _projectorInstance.Play();

            // We do not want to sell fake items to the player
            IsTrialModeActive = Guide.IsTrialMode && GM_Game.Instance.ActivePlayerIndex.CanBuyGame();
        }

        public virtual void ReactToIsTrialModeChange(bool newState)
        {
        }

        public void MenuWillFadeOut()
        {
            MenuWillFadeOut(true);
        }

        public void MenuWillFadeOut(bool playSound)
        {
            _projectorInstance.Stop();
            if (playSound) GM_Game.PlaySound(GlobalSoundEffects.ProjectorOff);
            // The music is stopped only when a song was loaded and _keepMusicOnUnload is false.
            if (this._music != null && !this._keepMusicOnUnload) MediaPlayer.Stop();
        }

        public virtual void UnloadScene()
        {
            if (Scene != null) // We cannot unload the same scene twice
            {
                SceneManager.UnLoadScene(Scene);
                Scene = null;
            }
        }

        protected void LoadMusic(string music)
        {
            this._music = GM_Game.GlobalContentManager.Load<Song>("Content/Audio/Music/" + music);
        }

        protected void PlayMusic(bool loop)
        {
            // Stopping first means every call restarts _music from its beginning. Passing false
            // plays it once.
            MediaPlayer.Stop();
            MediaPlayer.IsRepeating = loop;
            MediaPlayer.Play(_music);
        }

        public virtual void Update()
        {
            bool CanBuyGame = GM_Game.Instance.ActivePlayerIndex.CanBuyGame();
            bool IsTrialMode = Guide.IsTrialMode && CanBuyGame;

            // Comparing against the stored flag makes ReactToIsTrialModeChange run once per
            // change, not every frame.
            if (IsTrialModeActive != IsTrialMode)
            {
                this.IsTrialModeActive = IsTrialMode;

                // The label must be shown!
                if (!this.IsTrialModeActive && CanBuyGame)
                {
                    // The label sound plays only when trial mode turned off while the player can
                    // still buy. It does not play when CanBuyGame itself turned false.
                    GM_Game.PlaySound(GlobalSoundEffects.LabelFadeIn, 0.3f);
                }

                this.ReactToIsTrialModeChange(IsTrialMode);
            }
        }

        public virtual void HandleInput(int gamepadIndex)
        {
        }
    }
}

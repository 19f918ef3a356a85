/*
 * Runs a scripted cutscene as an ordered list of Action steps, showing dialog lines over an
 * old-movie post effect with music and a looping projector sound. Subclasses fill Actions and
 * Actors, then call the base Initialize. That call switches the game state, creates and registers
 * the dialog items and the effect, resets the step indices and starts the audio. Update is called
 * per frame: it sets up each new step once and advances when the step's Update returns true.
 * Ending registers a fade; its "black" key frame stops the effect and audio, and the end of its
 * loop calls OnEnd, which notifies the level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using IceCream.SceneItems;
using IceCream.Farseer;
using IceCream;
using IceCream.Drawing;
using IceCream.Input;
using Microsoft.Xna.Framework.Input;
using Zenvozo.Shaders;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Zenvozo.Gameplay.Cutscenes
{
    public class Cutscene
    {
        #region Accessors

        /// <summary>
        /// Subclasses put the entities their actions refer to here, in the order those actions
        /// index them.
        /// </summary>
        public List<CompositeEntity> Actors { get; set; }

        public bool IsRunning { get; set; }

        public IceScene Scene
        {
            get
            {
                return Level.Current.Scene;
            }
        }

        #endregion

        #region Members

        private Sprite                          _dialogFrame;
        /// <summary>
        /// Steps run in list order, and _currentAction indexes the step currently running.
        /// </summary>
        public List<Action>                     Actions;

        /// <summary>
        /// _lastAction is one behind _currentAction only on the frame a new step begins. Starting
        /// it at -1 makes the first Update load step 0.
        /// </summary>
        int                                     _lastAction;
        int                                     _currentAction;

        TextItem                                _dialogText1;
        TextItem                                _dialogText2;
        TextItem                                _dialogText3;
        TextItem                                _dialogText4;

        PostProcessAnimation                    _oldMovieAnim;
        OldMovieEffect                          _oldMovieEffect;
        Sprite _blankBackground;

        CompositeEntity _buttonA;

        CompositeEntity                         _endFade;

        SoundEffectInstance                     _projectorInstance;
        #endregion

        #region Constructor

        /// <summary>
        /// Only the lists are created here. The scene items come from Initialize, so Update and
        /// StartEnding need Initialize to have run.
        /// </summary>
        public Cutscene( int levelID )
        {
            Actions = new List<Action>();
            Actors  = new List<CompositeEntity>();
        }

        #endregion


        #region Music

        Song _music;

        protected void LoadMusic( string music )
        {
            // The name is appended to the music folder, so "Plucky Daisy" loads
            // "Content/Audio/Music/Plucky Daisy".
            _music = GM_Game.GlobalContentManager.Load<Song>( "Content/Audio/Music/" + music );
        }

        protected void PlayMusic( bool loop )
        {
            if ( _music != null )
            {
                // Stopping first restarts playback from the beginning even if a song was already
                // playing. Nothing happens if no song was loaded.
                MediaPlayer.Stop();
                MediaPlayer.IsRepeating = loop;
                MediaPlayer.Play( _music );
            }
        }

        #endregion


        #region System

        public virtual void Initialize()
        {
            GM_Game.Instance.StatesManager.ChangeStateTo( GameState.Cutscene );
            IsRunning = true;

            #region Initialize members

            _dialogFrame    = Level.Current.Scene.CreateCopy<Sprite>( "DialogFrame" );
            _dialogText1    = Level.Current.Scene.CreateCopy<TextItem>( "DialogText" );
            _dialogText2    = Level.Current.Scene.CreateCopy<TextItem>( "DialogText" );
            _dialogText3    = Level.Current.Scene.CreateCopy<TextItem>( "DialogText" );
            _dialogText4    = Level.Current.Scene.CreateCopy<TextItem>( "DialogText" );

            _buttonA     =   Level.Current.Scene.CreateCopy<CompositeEntity>( "ButtonA" );

            _oldMovieAnim   = Level.Current.Scene.CreateCopy<PostProcessAnimation>( "OldMovieEffect" );
            // Keeping the cast effect lets Show, Hide and LoadNewAction toggle its Padding
            // directly.
            _oldMovieEffect = _oldMovieAnim.IceEffect as OldMovieEffect;
            _oldMovieEffect.Padding = false;

            _blankBackground = Level.Current.Scene.CreateCopy<Sprite>("Blank");
            _blankBackground.Tint = Color.Black;

            // The fade is created but not registered. StartEnding registers it later, and its two
            // events then finish the cutscene.
            _endFade    = Level.Current.Scene.CreateCopy<CompositeEntity>( "FadeDeath" );
            _endFade.EndOfAnimLoopReached += OnEndTransitionDone;
            _endFade.KeyFrameReached += OnKeyFrameReachedEndingTransition;

            #endregion

            Level.Current.Scene.RegisterSceneItem( _blankBackground );
            Level.Current.Scene.RegisterSceneItem( _dialogFrame );
            Level.Current.Scene.RegisterSceneItem( _dialogText1 );
            Level.Current.Scene.RegisterSceneItem( _dialogText2 );
            Level.Current.Scene.RegisterSceneItem( _dialogText3 );
            Level.Current.Scene.RegisterSceneItem( _dialogText4 );

            Level.Current.Scene.RegisterSceneItem( _buttonA );

            Level.Current.Scene.RegisterSceneItem( _oldMovieAnim );

            // Only PositionY changes after this, in LoadNewAction, so every dialog line stays at X
            // 0.
            _dialogText1.Position = new Vector2( 0, 0 );
            _dialogText2.Position = new Vector2( 0, 0 );
            _dialogText3.Position = new Vector2( 0, 0 );
            _dialogText4.Position = new Vector2( 0, 0 );

            _lastAction     = -1;
            _currentAction  = 0;

            LoadMusic( "Plucky Daisy" );
            PlayMusic( true );

            _projectorInstance = GM_Game.CreateLoopInstance( GlobalSoundEffects.ProjectorRunning );
            _projectorInstance.Volume = 0.25f;
            _projectorInstance.Play();
        }

        void HideDialog()
        {
            // _dialogFrame stands in for all the dialog items, since Initialize creates them
            // together. Before Initialize this does nothing.
            if ( _dialogFrame != null )
            {
                _dialogText1.Visible    = false;
                _dialogText2.Visible    = false;
                _dialogText3.Visible    = false;
                _dialogText4.Visible    = false;
                _dialogFrame.Visible    = false;
                _buttonA.Visible        = false;
                _blankBackground.Visible = false;

                // Both hiding and showing turn Padding on, and LoadNewAction turns it off right
                // after ShowDialog. As a result, Padding is off only while a dialog step is on
                // screen, and at the start.
                _oldMovieEffect.Padding = true;
            }
        }

        void ShowDialog()
        {
            if ( _dialogFrame != null )
            {
                _dialogFrame.Visible    = true;
                _blankBackground.Visible = true;

                _oldMovieEffect.Padding = true;
                _buttonA.Visible = true;
            }
        }

        public virtual void OnEnd()
        {
            IsRunning = false;
            Level.Current.OnCutSceneEnded();
        }

        public virtual void StartEnding()
        {
            // Registering the fade is the signal Update checks to stop running steps.
            Scene.RegisterSceneItem( _endFade );
            HideDialog();
        }

        public virtual void Update()
        {
            // Once the fade is registered the script is frozen, and only the fade's events move
            // the cutscene on.
            if ( _endFade.IsRegistered )
            {
                return;
            }

            // An empty script or a fresh Start press skips straight to the ending.
            if ( Actions.Count == 0 || InputCore.IsNewButtonPress( GM_Game.Instance.ActivePlayerIndex, Buttons.Start ) )
            {
                StartEnding();
                return;
            }

            // True only on the first frame of a step, so each step's setup runs once. For example,
            // after step 2 finishes, _currentAction is 3 and _lastAction is 2, so step 3 is loaded
            // on the next call.
            if ( _lastAction < _currentAction )
            {
                LoadNewAction();
            }

            _lastAction = _currentAction;

            Action currAction = Actions[_currentAction];
            Action nextAction = null;
            

            if ( currAction.Update() )
            {
                _currentAction++;

                // Finishing the last step starts the ending instead of indexing past the list.
                if ( _currentAction >= Actions.Count )
                {
                    StartEnding();
                    return;
                }

                nextAction = Actions[_currentAction];
            }

            // Look s for another ItemAction so these two actions can be executed without delay.
            if ( currAction is ItemVisibilityAction || ( nextAction != null && nextAction is ItemVisibilityAction ) )
            {
                // When a visibility step is current, or comes right after a step that just
                // finished, Update runs again in the same frame, so these steps don't each cost a
                // frame.
                Update();
            }
        }

        #endregion
        
        #region Events

        public void OnKeyFrameReachedEndingTransition( object sender, EventArgs events )
        {
            var item = sender as CompositeKeyFrame;

            if ( item.Name == "black" )
            {
                _oldMovieAnim.Stop();
                _oldMovieAnim.Visible = false;
                MediaPlayer.Stop();
                _projectorInstance.Stop();

                Level.Current.SetLockedCameraPosition();
            }
        }

        /// <summary>
        /// The fade's loop end, not StartEnding, is what calls OnEnd and hands control back to the
        /// level.
        /// </summary>
        public void OnEndTransitionDone( object sender, EventArgs events )
        {
            OnEnd();
        }


        #endregion

        #region private

        private void LoadNewAction()
        {
            Action currAction = Actions[_currentAction];

            // Dialog steps show 1 to 4 lines centred on 0, spaced 100 apart. Two lines sit at -50
            // and 50, and three at -100, 0 and 100. A dialog with no lines or more than four shows
            // the frame but leaves the text items as they were.
            if ( currAction is DialogAction )
            {
                ShowDialog();

                _oldMovieEffect.Padding = false;

                var dialogAction = currAction as DialogAction;
                if ( dialogAction.Text.Length == 1 )
                {
                    _dialogText1.Visible    = true;
                    _dialogText2.Visible    = false;
                    _dialogText3.Visible    = false;
                    _dialogText4.Visible    = false;

                    _dialogText1.Text = dialogAction.Text[0];
                    _dialogText1.PositionY = 0;
                }
                else if ( dialogAction.Text.Length == 2 )
                {
                    _dialogText1.Visible    = true;
                    _dialogText2.Visible    = true;
                    _dialogText3.Visible    = false;
                    _dialogText4.Visible    = false;

                    _dialogText1.Text = dialogAction.Text[0];
                    _dialogText1.PositionY = -50;

                    _dialogText2.Text = dialogAction.Text[1];   
                    _dialogText2.PositionY = 50;
                }
                else if ( dialogAction.Text.Length == 3 )
                {
                    _dialogText1.Visible    = true;
                    _dialogText2.Visible    = true;
                    _dialogText3.Visible    = true;
                    _dialogText4.Visible    = false;

                    _dialogText1.Text = dialogAction.Text[0];
                    _dialogText1.PositionY = -100;
                    
                    _dialogText2.Text = dialogAction.Text[1];
                    _dialogText2.PositionY = 0;
                    
                    _dialogText3.Text = dialogAction.Text[2];
                    _dialogText3.PositionY = 100;
                }
                else if ( dialogAction.Text.Length == 4 )
                {
                    _dialogText1.Visible = true;
                    _dialogText2.Visible = true;
                    _dialogText3.Visible = true;
                    _dialogText4.Visible = true;

                    _dialogText1.Text = dialogAction.Text[0];
                    _dialogText1.PositionY = -150;

                    _dialogText2.Text = dialogAction.Text[1];
                    _dialogText2.PositionY = -50;

                    _dialogText3.Text = dialogAction.Text[2];
                    _dialogText3.PositionY = 50;

                    _dialogText4.Text = dialogAction.Text[3];
                    _dialogText4.PositionY = 150;
                }
            }
            else
            {
                // Any step that is not a dialog hides the dialog.
                HideDialog();
            }
        }

        #endregion
    }
}

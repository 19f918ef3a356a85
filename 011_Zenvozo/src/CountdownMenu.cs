/*
 * Plays the intro sequence in stages: a pre-countdown animation, then a disc countdown that shows
 * the numbers 8 down to 3 with a beep each, then the background and main title with the music,
 * then a press-start prompt. Each stage is started from the animation-end event of the stage
 * before it, so LoadScene registers only the first entity and the event handlers register the
 * rest. Once the prompt is up, Update waits for a controller to become active and registers a fade
 * to black. When that fade ends, the game switches to the main menu state.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Zenvozo;

using IceCream.SceneItems;
using IceCream;
using IceCream.Input;
using IceCream.Drawing;

namespace Zenvozo
{
    public class CountdownMenu : MenuManager
    {
        private CompositeEntity _preCountdownEntity;
        private CompositeEntity _discEntity;
        private CompositeEntity _mainTitle;
        private CompositeEntity _pressStartEntity;
        private CompositeEntity _fadeToBlack;
        private Sprite _numberSprite;
        private Sprite _backgroundSprite;
        private int _number;

        public CountdownMenu()
        {
        }

        public override void LoadScene(string scene)
        {
            base.LoadScene(scene);

            // Configure the scene
            // LAYER 0
            this.Scene.ClearColor = Color.Black;
            // Each stage is a copy taken from a template item in the scene. Only the pre-countdown
            // copy is registered now; the handlers register the others when their turn comes.
            this._preCountdownEntity = this.Scene.CreateCopy<CompositeEntity>("PreCountdown");
            this._preCountdownEntity.EndOfAnimLoopReached += this.EndOfPreCountdownAnimLoopReached;
            // The number sprite is the scene's own item, not a copy. The countdown handlers show
            // and hide it.
            this._numberSprite = this.Scene.GetSceneItem<Sprite>("Number");
            this.Scene.RegisterSceneItem(this._preCountdownEntity);

            // LAYER 1
            this._discEntity = this.Scene.CreateCopy<CompositeEntity>("Countdown");
            this._discEntity.EndOfAnimLoopReached += this.EndOfCountdownAnimLoopReached;
            this._discEntity.KeyFrameReached += this.KeyFrameReached;
            // Countdown counter. It is shown at keyframe "1" of each disc loop and lowered at each
            // loop end until a loop ends while it is 3, so six numbers appear: 8, 7, 6, 5, 4 and
            // 3.
            this._number = 8;

            this._mainTitle = this.Scene.CreateCopy<CompositeEntity>("MainTitle");
            this._mainTitle.EndOfAnimLoopReached += EndOfMainTitleReached;

            this._backgroundSprite = this.Scene.CreateCopy<Sprite>("Menu Background");

            this._pressStartEntity = this.Scene.CreateCopy<CompositeEntity>("PressStart");
            this._pressStartEntity.EndOfAnimLoopReached += EndOfFadeInReached;

            this._fadeToBlack = this.Scene.CreateCopy<CompositeEntity>("FadeToBlack");
            this._fadeToBlack.EndOfAnimLoopReached += EndOfFadeToBlackReached;

            LoadMusic("Running Fanfare");
        }

        public override void Update()
        {
            base.Update();

            // Input is taken only while the prompt is up and no fade has started. Registering the
            // fade makes this condition false, so one key press is acted on only once.
            if (this._pressStartEntity.IsRegistered && !this._fadeToBlack.IsRegistered)
            {
                // Wait for the player to press a key to start
                if (GM_Game.Instance.ActiveController >= 0)
                {
                    this.Scene.RegisterSceneItem(this._fadeToBlack);
                    GM_Game.PlaySound(GlobalSoundEffects.MenuSelection);
                    this.MenuWillFadeOut();
                }
            }
        }

        public void EndOfPreCountdownAnimLoopReached(object sender, EventArgs args)
        {
            this._preCountdownEntity.Visible = false;
            this.Scene.RegisterSceneItem(this._discEntity);
        }

        public void EndOfMainTitleReached(object sender, EventArgs args)
        {
            this._mainTitle.Visible = false;

            // Activate the PressStart thingy
            this.Scene.RegisterSceneItem(this._pressStartEntity);
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.PressStart);
        }

        public void EndOfFadeInReached(object sender, EventArgs args)
        {
            // Only the first animation, the fade-in, hands over to the looping Idle animation. The
            // end of an Idle loop is ignored.
            if (this._pressStartEntity.CurrentAnimationID == 0)
            {
                this._pressStartEntity.Animations[0].Stop();
                this._pressStartEntity.PlayAnimation("Idle");
            }
        }

        public void EndOfFadeToBlackReached(object sender, EventArgs args)
        {
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.MainMenu);
        }

        public void EndOfCountdownAnimLoopReached(object sender, EventArgs args)
        {
            this._numberSprite.Visible = false;

            // Trace: the counter starts at 8 and drops by one per loop, so the loop that showed 3
            // is the sixth. That loop ends the countdown here instead of decrementing, and
            // PlayMusic(false) then plays the fanfare once without repeating.
            if (this._number == 3)
            {
                // Restore the original state
                this._discEntity.Visible = false;
                _discEntity.Animations[0].Stop(); // Janky we need to stop the previous animation
                this._numberSprite.Visible = false;

                // The background and title are registered only now. The title's loop end then
                // brings up the press-start prompt.
                this.Scene.RegisterSceneItem(this._backgroundSprite);
                this.Scene.RegisterSceneItem(this._mainTitle);

                // Play the time up
                GM_Game.PlaySound(GlobalSoundEffects.CountdownLongBeep, 0.5f);

                // play The Music
                this.PlayMusic(false);
            }
            else
            {
                this._number--;
            }
        }

        public void KeyFrameReached(object sender, EventArgs args)
        {
            CompositeKeyFrame s = sender as CompositeKeyFrame;
            // Only the keyframe named "1" shows the current number and beeps; every other keyframe
            // passes through without effect.
            if (s.Name == "1")
            {
                this._numberSprite.Visible = true;
                this._numberSprite.MaterialArea = this._number.ToString();
                GM_Game.PlaySound(GlobalSoundEffects.CountdownBeep);
            }
        }
    }
}

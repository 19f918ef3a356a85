/*
 * Runs the pause screen: a vertical list of Resume, then Unlock while in trial mode, then Quit to
 * menu, moved through with the D-pad or left stick and chosen with A. _selectedItem indexes the
 * list, and _itemCount is 2 or 3 depending on trial mode. RefreshItems shows the highlight by
 * setting each text entity's animation, 0 for selected and 1 for normal. Quitting registers a fade
 * to black whose end switches to the main menu; while that fade is registered, input and
 * trial-mode changes are ignored. When the pause came from the system guide, Update resumes the
 * game as soon as the guide closes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using Microsoft.Xna.Framework.Input;
using Zenvozo;

using IceCream;
using IceCream.SceneItems;
using IceCream.Input;
using IceCream.Drawing;

namespace Zenvozo
{
    public class PauseMenu : MenuManager
    {
        /// <summary>
        /// Set from outside. When true, closing the guide resumes play without any menu input.
        /// </summary>
        public bool PausedByGuide { get; set; }

        private CompositeEntity _fadeFromBlack;
        private CompositeEntity _fadeToBlack;
        private CompositeEntity _textResumeGame;
        private CompositeEntity _textUnlockGame;
        private CompositeEntity _textQuitToMenu;

        private int _selectedItem;
        private int _selectedAction;
        private int _itemCount;

        public override void LoadScene(string scene)
        {
            base.LoadScene(scene);

            this.Scene.ClearColor = Color.Black;

            this._fadeFromBlack = this.Scene.CreateCopy<CompositeEntity>("FadeFromBlack");
            this._fadeToBlack = this.Scene.CreateCopy<CompositeEntity>("FadeToBlack");
            this._fadeToBlack.EndOfAnimLoopReached += EndOfFadeToBlackReached;

            // The menu texts are the scene's own items, not copies, so their positions and
            // animations are changed in place.
            this._textResumeGame = this.Scene.GetSceneItem<CompositeEntity>("MenuTextResumeGame");
            this._textUnlockGame = this.Scene.GetSceneItem<CompositeEntity>("MenuTextUnlock");
            this._textQuitToMenu = this.Scene.GetSceneItem<CompositeEntity>("MenuTextQuitToMenu");

            var bg = this.Scene.GetSceneItem<Sprite>("Menu Background");

            this.Scene.RegisterSceneItem(this._fadeFromBlack);

            this._selectedItem = 0; // Set the first item as selected
            // -1 means no action has been chosen yet. HandleInput sets it from the selected item
            // when A is pressed.
            this._selectedAction = -1;

            // Runs after base.LoadScene has set IsTrialModeActive and after _fadeToBlack has been
            // created, because the handler reads both.
            this.ReactToIsTrialModeChange(this.IsTrialModeActive);
            RefreshItems();
        }

        public override void ReactToIsTrialModeChange(bool newState)
        {
            // Once the fade to black is registered, a trial-mode change no longer rebuilds the
            // list.
            if (!this._fadeToBlack.IsRegistered)
            {
                base.ReactToIsTrialModeChange(newState);

                // Reset pos
                this._selectedItem = 0;

                // Always check for other items
                this._itemCount = newState ? 3 : 2;

                // Two items sit at -30 and 30; three sit at -60, 0 and 60. Either way neighbours
                // are 60 units apart and the list is centred on 0.
                if (!newState)
                {
                    // Reset the values
                    this._textUnlockGame.Visible = false;
                    this._textResumeGame.PositionY = -30;
                    this._textQuitToMenu.PositionY = 30;
                }
                else
                {
                    this._textUnlockGame.Visible = true;
                    this._textResumeGame.PositionY = -60;
                    this._textUnlockGame.PositionY = 0;
                    this._textQuitToMenu.PositionY = 60;
                }

                this.RefreshItems();
            }
        }

        public override void Update()
        {
            // We must give time to the users to show up the prompt
            if (!this._fadeToBlack.IsRegistered && PausedByGuide)
            {
                // Guide.IsVisible stays true while the system guide is open, so the menu waits
                // until it closes.
                if (!Guide.IsVisible)
                {
                    // Resume the game even if the user hasn't given any input
                    GM_Game.Instance.StatesManager.ChangeStateTo(GameState.ResumingGame);
                    this.MenuWillFadeOut();
                }
            }

            // Start to update
            base.Update();
        }

        public void EndOfFadeToBlackReached(object sender, EventArgs args)
        {
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.MainMenu);
        }

        public override void HandleInput(int gamepadIndex)
        {
            // The pad index is cast directly to PlayerIndex, so it must be in the range 0 to 3.
            PlayerIndex index = ((PlayerIndex) gamepadIndex);
            if (!this._fadeToBlack.IsRegistered)
            {
                // Press A
                if (InputCore.IsNewButtonPress(index, Buttons.A))
                {
                    // With two items, index 1 means Quit. The unlock branch also needs
                    // IsTrialModeActive, so index 1 falls through to the else branch and quits.
                    this._selectedAction = _selectedItem;

                    if (_selectedAction == 0) // Resume game
                    {
                        GM_Game.Instance.StatesManager.ChangeStateTo(GameState.ResumingGame);
                    }
                    else if (this.IsTrialModeActive && _selectedAction == 1) // Unlock game
                    {
                        // Show the marketplace
                        GM_Game.Instance.ShowMarketPlace();
                    }
                    else // Quit to the menu
                    {
                        // Actually we need to return the control to the main scene for it to
                        // do the transition, because, here we do not have a way to reset the
                        // PauseMenu Instance on mainMenu
                        this.Scene.RegisterSceneItem(this._fadeToBlack);
                    }

                    // The sound and MenuWillFadeOut run for every choice, including Unlock, so the
                    // projector sound also stops when the marketplace is shown.
                    GM_Game.PlaySound(GlobalSoundEffects.MenuSelection);
                    this.MenuWillFadeOut();
                }

                // Press Down
                if (InputCore.IsNewButtonPress(index, Buttons.DPadDown) || InputCore.IsNewButtonPress(index, Buttons.LeftThumbstickDown))
                {
                    // Down is tested first, so when Down and Up are both new presses in the same
                    // frame, only Down is acted on.
                    this.SelectNextItem();
                }
                else if (InputCore.IsNewButtonPress(index, Buttons.DPadUp) || InputCore.IsNewButtonPress(index, Buttons.LeftThumbstickUp))
                {
                    this.SelectPreviousItem();
                }

            } // else the scene must stay blocked
        }

        public void SelectPreviousItem()
        {
            this._selectedItem--;
            if (this._selectedItem < 0)  // 0-1 is < 0
            {
                this._selectedItem = this._itemCount - 1; // wrap to the last item
            }

            this.RefreshItems();
            GM_Game.PlaySound(GlobalSoundEffects.MenuHighlight);
        }

        public void SelectNextItem()
        {
            this._selectedItem++;
            // Example with 3 items: going next from 2 gives 3, which is above 2, so it wraps to 0.
            // Going previous from 0 gives -1, which wraps to 2.
            if (this._selectedItem > (this._itemCount - 1))
            {
                this._selectedItem = 0; // wrap to the first item
            }

            this.RefreshItems();
            GM_Game.PlaySound(GlobalSoundEffects.MenuHighlight);
        }

        public void RefreshItems()
        {
            // Branches on IsTrialModeActive rather than _itemCount. ReactToIsTrialModeChange sets
            // both from the same state, but only while no fade is registered.
            if (!this.IsTrialModeActive) // this._itemCount == 2
            {
                switch (_selectedItem)
                {
                    case 1:
                        {
                            this._textResumeGame.CurrentAnimationID = 1; // NORMAL
                            this._textQuitToMenu.CurrentAnimationID = 0; // selected
                        }
                        break;
                    default:
                        {
                            this._textResumeGame.CurrentAnimationID = 0; // selected
                            this._textQuitToMenu.CurrentAnimationID = 1; // NORMAL
                        }
                        break;
                }
            }
            else // this._itemCount == 3
            {
                switch (_selectedItem)
                {
                    case 2: // quit to menu
                        {
                            this._textResumeGame.CurrentAnimationID = 1; // NORMAL
                            this._textUnlockGame.CurrentAnimationID = 1; // NORMAL
                            this._textQuitToMenu.CurrentAnimationID = 0; // selected
                        }
                        break;
                    case 1: // unlock game
                        {
                            this._textResumeGame.CurrentAnimationID = 1; // NORMAL
                            this._textUnlockGame.CurrentAnimationID = 0; // selected
                            this._textQuitToMenu.CurrentAnimationID = 1; // NORMAL
                        }
                        break;
                    // The default case covers index 0 and any out-of-range value, and highlights
                    // Resume.
                    default: // resume game
                        {
                            this._textResumeGame.CurrentAnimationID = 0; // selected
                            this._textQuitToMenu.CurrentAnimationID = 1; // NORMAL
                            this._textUnlockGame.CurrentAnimationID = 1; // NORMAL
                        }
                        break;
                }
            }
        }
    }
}

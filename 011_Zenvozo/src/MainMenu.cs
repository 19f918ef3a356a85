/*
 * A main menu whose text entities are highlighted one at a time, moved with the D-pad or left
 * stick and chosen with A. In trial mode the list has four rows (start, unlock, credits, exit);
 * otherwise it has three. Unlock opens the marketplace, and any other choice registers the
 * fade-to-black whose end handler starts a new game, shows the credits or exits. Once the fade-out
 * is registered, input and trial-mode changes are ignored, which freezes the choice.
 */
using System;
using IceCream;
using IceCream.Input;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Zenvozo
{
    public class MainMenu : MenuManager
    {
        //Internals
        private CompositeEntity _fadeFromBlack;
        private CompositeEntity _fadeToBlack;

        /// <summary>
        /// Menu texts looked up in the scene by name; animation 0 shows an item highlighted and 1
        /// shows it plain.
        /// </summary>
        private CompositeEntity _textStartGame;
        private CompositeEntity _textExitGame;
        private CompositeEntity _textCredits;
        private CompositeEntity _textUnlockGame;

        /// <summary>
        /// Index of the highlighted row in the current list, from 0 to _itemCount - 1.
        /// </summary>
        private int _selectedItem;
        /// <summary>
        /// Action code read by the fade-out handler: 0 is a new game, 1 is credits, anything else
        /// exits. It is -1 until A is pressed.
        /// </summary>
        private int _selectedAction;
        /// <summary>
        /// 3 in the full game, 4 in trial mode.
        /// </summary>
        private int _itemCount;

        public override void LoadScene(string scene)
        {
            base.LoadScene(scene);
            
            Scene.ClearColor = Color.Black;
            _fadeFromBlack = Scene.CreateCopy<CompositeEntity>("FadeFromBlack");
            _fadeFromBlack.EndOfAnimLoopReached += new EventHandler(EndOfFadeFromBlack);
            
            _fadeToBlack = Scene.CreateCopy<CompositeEntity>("FadeToBlack");
            _fadeToBlack.EndOfAnimLoopReached += new EventHandler(EndOfFadeToBlackReached);
            
            _textStartGame = Scene.GetSceneItem<CompositeEntity>("MenuTextStartNewGame");
            _textUnlockGame = Scene.GetSceneItem<CompositeEntity>("MenuTextUnlock");
            _textExitGame = Scene.GetSceneItem<CompositeEntity>("MenuTextExitGame");
            _textCredits = Scene.GetSceneItem<CompositeEntity>("MenuTextCredits");
            
            Scene.RegisterSceneItem(_fadeFromBlack);

            _selectedItem = 0;
            _selectedAction = -1;
            // Must come after the lookups above, because it reads _fadeToBlack and the texts; it
            // lays out the list for the current mode and resets the selection.
            ReactToIsTrialModeChange(IsTrialModeActive);
            RefreshItems();
        }

        public override void ReactToIsTrialModeChange(bool newState)
        {
            // Skipped once the fade-out is registered, so a mode change cannot reshuffle a choice
            // already made.
            if (!_fadeToBlack.IsRegistered)
            {
                base.ReactToIsTrialModeChange(newState);

                // The row count changes with the mode, so the selection goes back to the top to
                // stay in range.
                _selectedItem = 0;

                _itemCount = newState ? 4 : 3;

                // Rows are 60 apart and centred on 0: three rows at -60, 0 and 60; four at -90,
                // -30, 30 and 90, with Unlock second.
                if (!newState)
                {
                    _textUnlockGame.Visible = false;
                    _textStartGame.PositionY = -60;
                    _textCredits.PositionY = 0;
                    _textExitGame.PositionY = 60;
                }
                else
                {
                    _textUnlockGame.Visible = true;
                    _textStartGame.PositionY = -90;
                    _textUnlockGame.PositionY = -30;
                    _textCredits.PositionY = 30;
                    _textExitGame.PositionY = 90;
                }
                RefreshItems();
            }
        }

        #region Callbacks

        public void EndOfFadeFromBlack(object sender, EventArgs args)
        {
            this.LoadMusic("Barroom Ballet");
            this.PlayMusic(true);
        }

        public void EndOfFadeToBlackReached(object sender, EventArgs args)
        {
            // By now _selectedAction uses full-game numbering, because HandleInput has shifted the
            // trial-mode choices down.
            switch(_selectedAction)
            {
                case 0:
                    GM_Game.Instance.StatesManager.ChangeStateTo(GameState.LoadingNewGame);
                    break;

                case 1:
                    GM_Game.Instance.StatesManager.ChangeStateTo(GameState.ShowCredits);
                    break;

                default:
                    GM_Game.Instance.Exit();
                    break;
            }
        }

        public override void HandleInput(int gamepadIndex)
        {
            PlayerIndex index = (PlayerIndex)gamepadIndex;

            if (!_fadeToBlack.IsRegistered)
            {
                //Select
                if (InputCore.IsNewButtonPress(index, Buttons.A))
                {
                    _selectedAction = _selectedItem;

                    // Starting a game keeps the menu music playing through the unload.
                    if (_selectedAction == 0)
                    {
                        _keepMusicOnUnload = true;
                    }

                    // Trial row 1 is Unlock: it opens the marketplace and the menu stays up
                    // without fading.
                    if(IsTrialModeActive && _selectedAction == 1)
                    {
                        GM_Game.Instance.ShowMarketPlace();
                    }
                    else
                    {
                        // Trial rows 2 (credits) and 3 (exit) become 1 and 2, so the fade-out
                        // handler needs only one numbering.
                        if (IsTrialModeActive && _selectedAction > 1)
                            _selectedAction--;

                        // Registering the fade-out also locks this menu, since both input handling
                        // and the trial-mode handler check IsRegistered.
                        Scene.RegisterSceneItem(_fadeToBlack);
                        GM_Game.PlaySound(GlobalSoundEffects.MenuSelection);
                        MenuWillFadeOut();
                    }
                }

                //Move down
                if (InputCore.IsNewButtonPress(index, Buttons.DPadDown) 
                    || InputCore.IsNewButtonPress(index, Buttons.LeftThumbstickDown))
                {
                    // Up and down are still handled in the same call as A, after it.
                    SelectNextItem();
                }
                else if (InputCore.IsNewButtonPress(index, Buttons.DPadUp)
                         || InputCore.IsNewButtonPress(index, Buttons.LeftThumbstickUp))
                {
                    SelectPreviousItem();
                }
            }
        }
        #endregion

        #region Helpers
        public void SelectPreviousItem()
        {
            _selectedItem--;

            // Wraps around: with three rows, previous from row 0 goes to row 2.
            if(_selectedItem < 0)
            {
                _selectedItem = _itemCount - 1;
            }
            RefreshItems();
            GM_Game.PlaySound(GlobalSoundEffects.MenuHighlight);
        }

        public void SelectNextItem()
        {
            _selectedItem++;

            // Wraps around: next from the last row goes back to row 0.
            if(_selectedItem > _itemCount -1)
            {
                _selectedItem = 0;
            }
            RefreshItems();
            GM_Game.PlaySound(GlobalSoundEffects.MenuHighlight);
        }

        public void RefreshItems()
        {
            // Only the selected row is highlighted, and any index outside the listed cases
            // highlights Start Game. In the full game the unlock text is hidden and left
            // untouched.
            if (!IsTrialModeActive)
            {
                switch (_selectedItem)
                {
                    //Credits
                    case 1:
                        {
                            _textStartGame.CurrentAnimationID = 1;
                            _textCredits.CurrentAnimationID = 0;
                            _textExitGame.CurrentAnimationID = 1;
                            break;
                        }

                    //Exit
                    case 2:
                        {
                            _textStartGame.CurrentAnimationID = 1;
                            _textCredits.CurrentAnimationID = 1;
                            _textExitGame.CurrentAnimationID = 0;
                            break;
                        }

                    default:
                        _textStartGame.CurrentAnimationID = 0;
                        _textCredits.CurrentAnimationID = 1;
                        _textExitGame.CurrentAnimationID = 1;
                        break;
                }
            }
            else
            {
                switch (_selectedItem)
                {
                    //Unlock
                    case 1:
                        {
                            _textStartGame.CurrentAnimationID = 1;
                            _textUnlockGame.CurrentAnimationID = 0;
                            _textCredits.CurrentAnimationID = 1;
                            _textExitGame.CurrentAnimationID = 1;
                            break;
                        }

                    //Credits
                    case 2:
                        {
                            _textStartGame.CurrentAnimationID = 1;
                            _textUnlockGame.CurrentAnimationID = 1;
                            _textCredits.CurrentAnimationID = 0;
                            _textExitGame.CurrentAnimationID = 1;
                            break;
                        }

                    //Exit
                    case 3:
                        {
                            _textStartGame.CurrentAnimationID = 1;
                            _textUnlockGame.CurrentAnimationID = 1;
                            _textCredits.CurrentAnimationID = 1;
                            _textExitGame.CurrentAnimationID = 0;
                            break;
                        }

                    default:
                        _textStartGame.CurrentAnimationID = 0;
                        _textUnlockGame.CurrentAnimationID = 1;
                        _textCredits.CurrentAnimationID = 1;
                        _textExitGame.CurrentAnimationID = 1;
                        break;
                }
            }
        }

        #endregion

    }
}

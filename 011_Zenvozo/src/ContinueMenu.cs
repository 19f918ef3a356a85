/*
 * Runs a two-choice pause menu, resume or quit to the main menu, over a dimmed background with a
 * one-shot music sting and a fade from black. Up and down input moves the selection with
 * wrap-around and refreshes the two text entities. Pressing A records the choice and starts a fade
 * to black. The end of that fade's animation loop switches the game state.
 */
using IceCream.Drawing;
using IceCream.SceneItems;
using IceCream.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;

namespace Zenvozo
{
	public class ContinueMenu : MenuManager
	{
		/// <summary>
		/// This is the highest selection index: the items are 0 (resume) and 1 (quit), and both
		/// selection methods wrap at this bound.
		/// </summary>
		private const int ITEMS_COUNT_MINUS_ONE = 1;

		public override void LoadScene(string scene)
		{
			base.LoadScene(scene);

			LoadMusic ("Greta Sting");
			PlayMusic (false);

			Scene.ClearColor = Color.Black;

			_fadeFromBlack = Scene.CreateCopy<CompositeEntity>("FadeFromBlack");

			_fadeToBlack = Scene.CreateCopy<CompositeEntity>("FadeToBlack");
			// The handler is attached before the fade is registered, so its end-of-loop event
			// always reaches the state change.
			_fadeToBlack.EndOfAnimLoopReached += EndOfFadeToBlackReached;

			_textResumeGame = Scene.GetSceneItem<CompositeEntity> ("MenuTextYes");
			_textQuitToMenu = Scene.GetSceneItem<CompositeEntity> ("MenuTextNo");

			var bg = Scene.GetSceneItem <Sprite>("Menu Background");
			bg.Opacity = 128;

			Scene.RegisterSceneItem(_fadeFromBlack);

			_selectedItem = 0;
			// A value of -1 means no choice has been confirmed yet.
			_selectedAction = -1;

			RefreshItems ();
		}

		public void EndOfFadeToBlackReached(object sender, EventArgs args)
		{
			// Only action 1 leads to the main menu; any other value, including -1, resumes the
			// level.
			if (_selectedAction == 1) {
				GM_Game.Instance.StatesManager.ChangeStateTo (GameState.MainMenu);
			} else {
				GM_Game.Instance.StatesManager.ChangeStateTo (GameState.ContinueLevel);
			}
		}

		public override void HandleInput(int gamepadIndex)
		{
			var index = (PlayerIndex)gamepadIndex;

			// While the fade to black is registered, input is ignored, so a second A press can't
			// register it again or change the recorded action.
			if (!_fadeToBlack.IsRegistered) {

				if (InputCore.IsNewButtonPress (index, Buttons.A))
				{
					_selectedAction = _selectedItem;
					Scene.RegisterSceneItem(_fadeToBlack);
					GM_Game.PlaySound(GlobalSoundEffects.MenuSelection);
					MenuWillFadeOut();
				}

				if (InputCore.IsNewButtonPress(index, Buttons.DPadDown) ||
					InputCore.IsNewButtonPress(index, Buttons.LeftThumbstickDown))
				{
					SelectNextItem ();
				}
				else if (InputCore.IsNewButtonPress(index, Buttons.DPadUp) ||
					InputCore.IsNewButtonPress(index, Buttons.LeftThumbstickUp))
				{
					SelectPreviousItem ();
				}

			}
		}

		public void SelectPreviousItem()
		{
			_selectedItem--;

			if (_selectedItem < 0) {
				// Wraps from the top to the bottom item, e.g. 0 becomes -1 and then 1.
				_selectedItem = ITEMS_COUNT_MINUS_ONE;
			}

			RefreshItems ();
			GM_Game.PlaySound(GlobalSoundEffects.MenuHighlight);
		}

		public void SelectNextItem()
		{
			_selectedItem++;

			// Wraps from the bottom to the top item, e.g. 1 becomes 2 and then 0.
			if (_selectedItem > ITEMS_COUNT_MINUS_ONE) {
				_selectedItem = 0;
			}

			RefreshItems ();
			GM_Game.PlaySound(GlobalSoundEffects.MenuHighlight);
		}

		public void RefreshItems()
		{
			const int quitToMenuItem = 1;
			const int resumeGameItem = 0;

			// The selected text gets animation 0 and the other text gets 1; any out-of-range value
			// falls to the resume layout.
			switch (_selectedItem) {
			case quitToMenuItem:
				_textResumeGame.CurrentAnimationID = 1;
				_textQuitToMenu.CurrentAnimationID = 0;
				break;

			case resumeGameItem:
			default:
				_textResumeGame.CurrentAnimationID = 0;
				_textQuitToMenu.CurrentAnimationID = 1;
				break;
			}
		}

		// Private
		private CompositeEntity _fadeFromBlack;
		private CompositeEntity _fadeToBlack;
		private CompositeEntity _textResumeGame;
		private CompositeEntity _textQuitToMenu;

		private int _selectedItem;
		private int _selectedAction;
	}
}

/*
 * Runs the credits. It fades in from black, starts looping music and scrolls the camera one unit
 * per Update until it reaches Y 2550 or the player presses B or Start. Either way ends in End,
 * which registers a fade to black only once. When that fade finishes, the camera position and the
 * layer 10 parallax are restored and the game returns to the main menu.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using IceCream;
using IceCream.SceneItems;
using IceCream.Input;
using IceCream.Drawing;

namespace Zenvozo
{
    public class CreditsMenu : MenuManager
    {
        private CompositeEntity _fadeFromBlack;
        private CompositeEntity _fadeToBlack;
        private Vector2 _cameraPos;

        public override void LoadScene(string scene)
        {
            base.LoadScene(scene);

            this.Scene.ClearColor = Color.Black;

            this._fadeFromBlack = this.Scene.CreateCopy<CompositeEntity>("FadeFromBlack");
            this._fadeFromBlack.EndOfAnimLoopReached += EndOfFadeFromBlackReached;
            this._fadeToBlack = this.Scene.CreateCopy<CompositeEntity>("FadeToBlack");
            this._fadeToBlack.EndOfAnimLoopReached += EndOfFadeToBlackReached;

            this.Scene.RegisterSceneItem(this._fadeFromBlack);
            // The scroll position is kept here and copied to the active camera on each Update.
            // Starting from zero, the scroll reaches 2550 after 2550 Updates.
            this._cameraPos = Vector2.Zero;

            // Set the paralax to 0 to stop the camera as is in the game
            DrawingManager.SetLayerParallax(10, new Vector3(0, 0, 0));

            // Music!!!
            this.LoadMusic("Plucky Daisy");
            this.PlayMusic(true);
        }

        public void EndOfFadeFromBlackReached(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// The parallax (0.02, 0.02, 0) undoes the zero set in LoadScene. The camera reset happens
        /// only once the fade-out animation ends, not when End is called.
        /// </summary>
        public void EndOfFadeToBlackReached(object sender, EventArgs args)
        {
            // Reset the camera to zero
            SceneManager.ActiveScene.ActiveCameras[0].Position = Vector2.Zero;

            // Restore the original paralax
            DrawingManager.SetLayerParallax(10, new Vector3(0.02f, 0.02f, 0f));

            // RESTORE THE TITLE SCREEN
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.MainMenu);
        }

        /// <summary>
        /// Reads the active player's pad rather than the gamepadIndex argument.
        /// </summary>
        public override void HandleInput(int gamepadIndex)
        {
            // Wait to press B or Start
            if (InputCore.IsNewButtonPress(GM_Game.Instance.ActivePlayerIndex, Buttons.B) ||
                InputCore.IsNewButtonPress(GM_Game.Instance.ActivePlayerIndex, Buttons.Start))
            {
                this.End();
            }
        }

        /// <summary>
        /// The IsRegistered guard means repeated calls register the fade and stop the projector
        /// only once. Repeated calls come from input, and from Update on every frame once the limit
        /// is passed. The false argument skips the projector-off sound.
        /// </summary>
        public void End()
        {
            // Fade to black
            if (!this._fadeToBlack.IsRegistered)
            {
                this.Scene.RegisterSceneItem(this._fadeToBlack);
                this.MenuWillFadeOut(false);
            }
        }

        public override void Update()
        {
            base.Update();

            // Once 2550 is reached the camera stops moving, and End is called again on each later
            // Update, where its guard makes it do nothing.
            if (this._cameraPos.Y >= 2550)
            {
                // End the sequence
                End();
                return;
            }

            // Animate the camera
            var camera = SceneManager.ActiveScene.ActiveCameras[0];
            this._cameraPos.Y += 1f;
            camera.Position = this._cameraPos;
        }
    }
}

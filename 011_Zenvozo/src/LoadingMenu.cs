/*
 * A loading screen that fades in from black, then builds the player entity and level 1 while it is
 * shown. It then fades to black and switches the game state to start the new game. The end-of-loop
 * event of each fade drives the next step.
 */
using System;
using IceCream;
using IceCream.Input;
using IceCream.SceneItems;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Zenvozo.Gameplay;

namespace Zenvozo
{
    public class LoadingMenu : MenuManager
    {
        //Internals
        private CompositeEntity _fadeFromBlack;
        private CompositeEntity _fadeToBlack;

        public override void LoadScene(string scene)
        {
            base.LoadScene(scene);
            
            Scene.ClearColor = Color.Black;
            _fadeFromBlack = Scene.CreateCopy<CompositeEntity>("FadeFromBlack");
            _fadeFromBlack.EndOfAnimLoopReached += new EventHandler(EndOfFadeFromBlackReached);
            
            // The fade-out is prepared now but registered only after loading, so its end event
            // cannot start the game early.
            _fadeToBlack = Scene.CreateCopy<CompositeEntity>("FadeToBlack");
            _fadeToBlack.EndOfAnimLoopReached += new EventHandler(EndOfFadeToBlackReached);
            
            Scene.RegisterSceneItem(_fadeFromBlack);
        }


        #region Callbacks

        public void EndOfFadeFromBlackReached(object sender, EventArgs args)
        {
            // Load order: the player entity first, then the level is made active before its scene
            // is loaded.
            GM_Game.Instance.LoadZenvozoEntity();
            var level = new Level(1);
            level.SetActive();
            level.LoadScene();

            MenuWillFadeOut(false);

            Scene.RegisterSceneItem(_fadeToBlack);
        }

        public void EndOfFadeToBlackReached(object sender, EventArgs args)
        {
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.StartNewGame);
        }
        #endregion
    }
}

/*
 * Shown when the trial ends. Each Update shows the error label when the active player cannot buy
 * the game. Once trial mode ends, it plays a sound and, as soon as the Guide overlay is closed,
 * resumes play through StatesManager. X opens the marketplace and B returns to the main menu.
 */
using Microsoft.Xna.Framework;
using IceCream;
using IceCream.Input;
using IceCream.SceneItems;
using Zenvozo.Gameplay.Cutscenes;
using Zenvozo.Gameplay;
using Zenvozo.Gameplay.Actors;

namespace Zenvozo
{
    public class UnlockScreen
    {

        public IceScene Scene { get; set; }
        public Camera Camera { get; set; }
        SceneItem _error;

        bool _canUserBuy { get; set; }
        bool _hasBeenUnlocked { get; set; }

        public void LoadScene(string scene)
        {
            Scene = SceneManager.LoadScene(scene);
            Scene.ClearColor = Color.Black;
            _error = Scene.GetSceneItem("Error");
            _error.Visible = false;
            // Cleared on every load, so the unlock sound plays once each time the screen is shown.
            _hasBeenUnlocked = false;

        }
        public virtual void UnloadScene()
        {
            if (Scene != null) { SceneManager.UnLoadScene(Scene); Scene = null; }
        }

        public void Update()
        {
            _canUserBuy = GM_Game.Instance.ActivePlayerIndex.CanBuyGame();
            
            _error.Visible = !_canUserBuy;

            if(!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode && !_hasBeenUnlocked)
            {
                _hasBeenUnlocked = true;
                GM_Game.PlaySound(GlobalSoundEffects.LabelFadeIn, 0.4f);
            }

            // Waiting for the Guide overlay to close keeps the purchase dialog in front until the
            // player leaves it.
            if (_hasBeenUnlocked && !Microsoft.Xna.Framework.GamerServices.Guide.IsVisible)
            {
                GameUnlocked();
            }
        }

        public void GameUnlocked()
        {
            GM_Game.Instance.StatesManager.ChangeStateTo(GameState.ResumingGame);
        }

       /// <summary>
       /// X returns immediately, so the same update cannot also act on B.
       /// </summary>
       public void HandleInput()
       {
            if (InputCore.IsNewButtonPress(GM_Game.Instance.ActivePlayerIndex, Microsoft.Xna.Framework.Input.Buttons.X))
            {
                GM_Game.Instance.ShowMarketPlace();
                return;
            }

            if (InputCore.IsNewButtonPress(GM_Game.Instance.ActivePlayerIndex, Microsoft.Xna.Framework.Input.Buttons.B))
            {
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.MainMenu);
            }
        }
    }
}

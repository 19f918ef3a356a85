/*
 * Turns the active gamepad's state into player actions each frame: pause, closing the tutorial,
 * attacks, jumping, crouching and walking. HandleInput is the entry point. It requires a connected
 * pad, a current level and a living boss. Vibration is switched fully on or off for the active
 * controller.
 */
using Microsoft.Xna.Framework.Input;
using IceCream;
using IceCream.Input;
using Microsoft.Xna.Framework.GamerServices;
using Zenvozo.Gameplay.Actors;

using Zenvozo.Gameplay;
using IceCream.Common;

using Zenvozo.Gameplay.Platforms;
using Zenvozo.Gameplay.Cutscenes;
using Microsoft.Xna.Framework;

namespace Zenvozo.Input
{
    public class InputManager
    {
        public static void HandleInput(int gamePadIndex)
        {
            // An index of -1 or below means no pad is assigned. The connection check comes before
            // any state is read.
            if (gamePadIndex > -1 && InputCore.CurrentPadState[gamePadIndex].IsConnected)
            {
                if (Level.Current != null && !Level.Current.BossIsDead)
                {
                    // Input stops once the boss is dead. The index is cast to PlayerIndex, so it
                    // has to be a valid pad number.
                    InputManager.HandleGamepadInput(Level.Current.Zenvozo, InputCore.CurrentPadState[gamePadIndex], (PlayerIndex)gamePadIndex);
                }
            }
        }

        /// <summary>
        /// A players visiual controls for when the gamepad is active
        /// </summary>
        private static void HandleGamepadInput(ZenvozoActorComponent actor, GamePadState gamePadState, PlayerIndex playerIndex)
        {
            // Start or an open Guide requests the pause, but the rest of this call still runs
            // during the same frame.
            if (InputCore.IsNewButtonPress(playerIndex, Buttons.Start) || Guide.IsVisible)
            {
                GM_Game.Instance.StatesManager.ChangeStateTo(GameState.PausedGame);
            }

            if (GM_Game.Instance.StatesManager.GameState == GameState.Tutorial)
            {
                // While the tutorial shows, only A or Start does anything, and each closes the
                // tutorial.
                if (!Level.Current.WasPaused && (InputCore.IsNewButtonPress(playerIndex, Buttons.A) || InputCore.IsNewButtonPress(playerIndex, Buttons.Start)))
                {
                    Level.Current.HideTutorial();
                }
            }
            else if(!Level.Current.WasPaused && Level.Current.Zenvozo.IsAlive && Level.Current.Zenvozo.IsInputEnabled)
            {
                // The else-if chain allows one action per frame, in the priority X, Y, B, then A.
                if (InputCore.IsNewButtonPress(playerIndex, Buttons.X))
                {
                    actor.PrimaryAttack();
                }
                else if (InputCore.IsNewButtonPress(playerIndex, Buttons.Y))
                {
                    actor.SecondaryAttack();
                }
                else if (InputCore.IsNewButtonPress(playerIndex, Buttons.B))
                {
                    actor.ThirdAttack();
                }
                else if (InputCore.IsNewButtonPress(playerIndex, Buttons.A))
                {
                    actor.Jump(false);
                }

                // Pushing the stick down to -0.75 or beyond crouches. Otherwise CrouchUp is called
                // every frame before walking is checked.
                if (gamePadState.ThumbSticks.Left.Y <= -0.75f)
                {
                    actor.Crouch();
                }
                else
                {
                    actor.CrouchUp();
                    if (!gamePadState.ThumbSticks.Left.X.IsWithinValue(0, 0.25f))
                    {
                        // toRight is X > 0.25, so a stick at X = -0.6 faces and walks left.
                        bool toRight = gamePadState.ThumbSticks.Left.X > 0.25f;
                        actor.ChangeDirection(toRight);
                        actor.DoWalk(toRight);
                    }
                }
            }
        }
        public static void ActivateVibration()
        {
            if (GM_Game.Instance.ActiveController >= 0)
            {
                // Sets both motors to full strength. They keep that level until another
                // SetVibration call, such as DeactivateVibration, changes it.
                GamePad.SetVibration((PlayerIndex)GM_Game.Instance.ActiveController, 1f, 1f);
            }
        }
        public static void DeactivateVibration()
        {
            if (GM_Game.Instance.ActiveController >= 0)
            {
                GamePad.SetVibration((PlayerIndex)GM_Game.Instance.ActiveController, 0f, 0f);
            }
        }
    }
}

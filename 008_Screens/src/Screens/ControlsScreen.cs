using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using FarseerGames.FarseerPhysics;
using TreeDecorator;

using ChristmasCombo;

namespace Screens
{
    /// <summary>
    /// This screen shows control scheme
    /// </summary>
    class ControlsScreen : Screen
    {
        /// <summary>
        /// Ornament to swing controls
        /// </summary>
        private Ornament m_ornament;

        /// <summary>
        /// Show the controls on an ornament
        /// </summary>
        public ControlsScreen(PhysicsSimulator sim) : base(true, true, false)
        {
            // The ornament's arguments pass straight to the Ornament constructor; it starts 200
            // above screen centre and begins showing at once.
            m_ornament = new Ornament(GraphicGrabber.MENU_CONTROLS_INDEX, SceneRenderer.GetScreenDim() / 2 - new Vector2(0, 200),
                3000, 600, sim);
            m_ornament.Show();
        }

        /// <summary>
        /// Just draw
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTimer.TimeTracker gameTime)
        {
            m_ornament.Draw(gameTime);
        }

        /// <summary>
        /// Update my ornament
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTimer.TimeTracker gameTime)
        {
            m_ornament.Update(gameTime);

            //if we are out, go!
            if (m_ornament.IsFullyHidden())
            {
                m_ornament.Clear();
                Game1.PopScreen("");
            }
        }

        /// <summary>
        /// Handle button presses
        /// </summary>
        /// <param name="gameTime"></param>
        public override void HandleInput(GameTimer.TimeTracker gameTime)
        {
            //If you are shown completely
            if (m_ornament.IsFullyShown())
            {
                if (ControlManager.PressedActivate(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedBackButton(ControlManager.ActiveMenuIndex) ||
                    ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.A) ||
                    ControlManager.PressedButton(ControlManager.ActiveMenuIndex, Buttons.B))
                {
                    m_ornament.Hide();
                }
            }
        }
    }
}

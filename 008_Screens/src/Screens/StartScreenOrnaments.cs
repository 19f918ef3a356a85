/*
 * A title screen made of five ornaments hanging from a shared physics simulator in front of a tree
 * background; each ornament starts growing into view when the screen is built. The first input
 * from any controller claims the menu for that controller and starts every ornament shrinking.
 * Update steps the simulation and updates each ornament. Once the round has started and every
 * ornament reports fully hidden, Update pops this screen and opens the tree decorating screen on
 * the same simulator.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Renderer;
using LevelGeneration;
using Sensors;

namespace Screens
{
    class StartScreenOrnaments : Screen
    {
        private List<TreeDecorator.Ornament> m_ornaments;
        private RenderSprite m_bg;
        private FarseerGames.FarseerPhysics.PhysicsSimulator m_simulation;

        private bool m_bRoundActive;


        public  StartScreenOrnaments() : base(false, false, false)
        {
            m_bRoundActive = false;
            // Gravity vector is (0, 400); the same simulator is later passed to
            // TreeDecoratorScreen.
            m_simulation = new FarseerGames.FarseerPhysics.PhysicsSimulator(new Vector2(0, 400));
            m_ornaments = new List<TreeDecorator.Ornament>();
            m_bg = SpriteManager.GetSprite("images/treeDecorator/treeBg",
                SceneRenderer.GetScreenDim() / 2, -10.0f);
            // Positions are offsets from the screen centre: three ornaments on the right at x +220
            // and two on the left at x -170. The fourth argument is the width each Ornament grows
            // to.
            m_ornaments.Add(new TreeDecorator.Ornament(TreeDecorator.GraphicGrabber.CREDIT_ME, 
                SceneRenderer.GetScreenDim() / 2 + new Vector2(220, -250),
                1.0f, 400, m_simulation));
            m_ornaments.Last().Show();
            m_ornaments.Add(new TreeDecorator.Ornament(TreeDecorator.GraphicGrabber.ADVERT,
                SceneRenderer.GetScreenDim() / 2 + new Vector2(220, -110),
                1.0f, 300, m_simulation));
            m_ornaments.Last().Show();
            m_ornaments.Add(new TreeDecorator.Ornament(TreeDecorator.GraphicGrabber.CREDIT_MUSIC,
                SceneRenderer.GetScreenDim() / 2 + new Vector2(220, 150),
                1.0f, 400, m_simulation));
            m_ornaments.Last().Show();
            m_ornaments.Add(new TreeDecorator.Ornament(TreeDecorator.GraphicGrabber.TITLE,
                SceneRenderer.GetScreenDim() / 2 + new Vector2(-170, -200),
                1.0f, 361, m_simulation));
            m_ornaments.Last().Show();
            m_ornaments.Add(new TreeDecorator.Ornament(TreeDecorator.GraphicGrabber.PRESS_A,
                SceneRenderer.GetScreenDim() / 2 + new Vector2(-170, 150),
                1.0f, 200, m_simulation));
            m_ornaments.Last().Show();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);
            
            foreach (TreeDecorator.Ornament x in m_ornaments)
            {
                x.Draw(gameTime);
            }
        }

        public override void Update(TimeTracker gameTime)
        {
            // Physics is stepped before the ornaments copy their body poses, so the sprites follow
            // this frame's positions.
            m_simulation.Update(gameTime.FractionOfSecond);
            bool allHidden = true;
            
            foreach (TreeDecorator.Ornament x in m_ornaments)
            {
                x.Update(gameTime);
                if (!x.IsFullyHidden())
                {
                    allHidden = false;
                }
            }

            // The transition waits first for input and then for every ornament to finish shrinking
            // to a zero show timer.
            if (m_bRoundActive)
            {
                if (allHidden)
                {
                    SpawnTreeDecorating();
                }
            }
        }

        private void SpawnTreeDecorating()
        {
            ChristmasCombo.Game1.PopScreen("");
            new TreeDecoratorScreen(m_simulation);
        }


        public override void HandleInput(TimeTracker gameTime)
        {
            if (!m_bRoundActive)
            {
                if (ControlManager.DetectInput() >= 0)
                {
                    ControlManager.ActiveMenuIndex = ControlManager.DetectInput();
                    // Set only once; later input is ignored and Update takes over the transition.
                    m_bRoundActive = true;

                    foreach (TreeDecorator.Ornament x in m_ornaments)
                    {
                        x.Hide();
                    }
                }
            }
        }
    }
}

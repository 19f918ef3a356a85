/*
 * Shows a background and a 3 by 2 grid of ScreenComponent panels, lets any of four controllers
 * move a highlight around the grid, and starts the selected panel on a confirm input.
 * m_iSelectedIndex is a single row-major index from 0 to 5, which ColumnNum and RowNum split into
 * grid coordinates. Once HandleInput activates a panel, navigation is locked. Update then waits
 * for that panel to report Completed, pops this screen and calls the delegate stored for the same
 * cell; every cell's delegate opens the tree decorating screen.
 */
using Microsoft.Xna.Framework;
using Renderer;

namespace Screens
{
    public class StartScreen : Screen
    {
        /// <summary>
        /// Grid width; the row count is written directly as 2, and as (1 + 1) in MoveSelection.
        /// </summary>
        private const int m_iButtonColumns = 3;

        private RenderSprite m_bg;

        public delegate void SelectFunc();
        /// <summary>
        /// Indexed [column, row] like m_subScreens, so a cell's panel and its action share the same
        /// coordinates.
        /// </summary>
        private SelectFunc[,] m_activation;
        private ScreenComponent[,] m_subScreens;

        private bool m_bRoundActive;
        private int m_iSelectedIndex;
        public StartScreen()
            : base(false, false, false)
        {
            m_bg = SpriteManager.GetSprite("images/startscreen",
                SceneRenderer.GetScreenDim() / 2, -10.0f);
            // Panels are spaced 200 apart horizontally starting at x 100, and 150 apart vertically
            // starting at y 300; for example, cell [2, 1] sits at (500, 450).
            m_subScreens = new ScreenComponent[m_iButtonColumns, 2];

            for (int i = 0; i < m_iButtonColumns; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    m_subScreens[i, j] = new ScreenComponent(
                        "images/treeDecorator/treeBg",
                        new Vector2(100 + 200 * i, 300 + 150*j),
                        100.0f, 140.0f);
                }
            }

            m_activation = new SelectFunc[m_iButtonColumns, 2];
            m_activation[0, 0] = SpawnTreeDecorating;
            m_activation[1, 0] = SpawnTreeDecorating;
            m_activation[2, 0] = SpawnTreeDecorating;

            m_activation[0, 1] = SpawnTreeDecorating;
            m_activation[1, 1] = SpawnTreeDecorating;
            m_activation[2, 1] = SpawnTreeDecorating;

            m_bRoundActive = false;
            // -1 marks that no controller owns the menu yet; HandleInput assigns it to the first
            // controller that gives input.
            ControlManager.ActiveMenuIndex = -1;
            ChristmasCombo.Game1.ResetSaveState();

            m_iSelectedIndex = 0;
            m_subScreens[0, 0].Selected = true;
        }

        #region Screen Members
        public override void Draw(TimeTracker gameTime)
        {
            m_bg.Draw(gameTime);

            foreach (ScreenComponent x in m_subScreens)
            {
                x.Draw(gameTime);
            }
        }

        public override void HandleInput(TimeTracker gameTime)
        {
            if (!m_bRoundActive)
            {
                if (ControlManager.DetectInput() >= 0)
                {
                    // DetectInput's result is stored as the menu's owning controller, and setting
                    // m_bRoundActive blocks any further navigation on this screen.
                    ControlManager.ActiveMenuIndex = ControlManager.DetectInput();
                    m_bRoundActive = true;
                    m_subScreens[ColumnNum(), RowNum()].Activate();
                }

                else
                {
                    // Controllers 0 to 3 are polled in order and only the first direction found is
                    // applied, so at most one move happens per call.
                    for (int i = 0; i < 4; i++)
                    {
                        if (ControlManager.PressedLeft(i))
                        {
                            MoveSelection(-1, 0);
                            return;
                        }
                        if (ControlManager.PressedRight(i))
                        {
                            MoveSelection(1, 0);
                            return;
                        }
                        if (ControlManager.PressedUp(i))
                        {
                            MoveSelection(0, -1);
                            return;
                        }
                        if (ControlManager.PressedDown(i))
                        {
                            MoveSelection(0, 1);
                            return;
                        }
                    }
                }
            }
        }
        
        private int ColumnNum()
        {
            // Row-major split: index 4 gives column 1, row 1.
            return m_iSelectedIndex % m_iButtonColumns;
        }

        private int RowNum()
        {
            return m_iSelectedIndex / m_iButtonColumns;
        }

        private void MoveSelection(int i, int j)
        {
            m_subScreens[ColumnNum(), RowNum()].Selected = false;
            // The horizontal step wraps across all six cells: 0 minus one gives 5 and 5 plus one
            // gives 0, so stepping past a row's end lands in the other row.
            m_iSelectedIndex += i;
            if (m_iSelectedIndex < 0)
            {
                m_iSelectedIndex = (1 + 1) * m_iButtonColumns - 1;
            }
            if (m_iSelectedIndex >= (1+1) * m_iButtonColumns)
            {
                m_iSelectedIndex = 0;
            }


            // The vertical step moves by one row of 3, and out-of-range results are mapped back.
            // Moving down from 3, 4 and 5 gives 1, 2 and 0 (for example, 5 + 3 = 8 maps to 0).
            // Moving up from 0, 1 and 2 gives 5, 3 and 4 (for example, 1 - 3 = -2, plus 5, gives
            // 3).
            m_iSelectedIndex = m_iSelectedIndex + j * m_iButtonColumns;
            if (m_iSelectedIndex == (1 + 1) * m_iButtonColumns + 2)
            {
                m_iSelectedIndex = 0;
            }
            else if (m_iSelectedIndex == -m_iButtonColumns)
            {
                m_iSelectedIndex = (1 + 1) * m_iButtonColumns - 1;
            }
            else if (m_iSelectedIndex < 0)
            {
                m_iSelectedIndex += (1 + 1) * m_iButtonColumns - 1;
            }
            else if (m_iSelectedIndex >= (1 + 1) * m_iButtonColumns)
            {
                m_iSelectedIndex -= (1 + 1) * m_iButtonColumns - 1;
            }

            m_subScreens[ColumnNum(), RowNum()].Selected = true;
        }

        private void SpawnTreeDecorating()
        {
            // Builds the tree decorating screen with a new physics simulator whose gravity vector
            // is (0, 400).
            new TreeDecoratorScreen(new FarseerGames.FarseerPhysics.PhysicsSimulator(
                new Vector2(0, 400)));
        }
        
        public override void Update(TimeTracker gameTime)
        {
            foreach (ScreenComponent x in m_subScreens)
            {
                x.Update(gameTime);
            }
            
            // The cell checked here is the one activated in HandleInput, because navigation stays
            // locked once m_bRoundActive is set. Its completion is polled every frame.
            if (m_subScreens[ColumnNum(), RowNum()].Completed())
            {
                ChristmasCombo.Game1.PopScreen("");
                m_activation[ColumnNum(), RowNum()]();
            }
        }
        #endregion
    }
}

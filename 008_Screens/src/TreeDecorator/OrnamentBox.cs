/*
 * Runs an on-screen box that holds 128 decorations in a paged grid, opens and closes with an eased
 * animation, and turns taps into a chosen decoration or a page change. The constructor lays out
 * the grid from the box sprite's size, loads the decorations and starts opening the box. The
 * caller must then call Update every frame, which drives ExpandBox or ShrinkBox and completes page
 * changes, along with Draw to render and GetDecoration to resolve taps. A set of boolean flags
 * records the current phase (opening, open, hiding, shrinking, changing page), and the public Is*
 * queries report it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Renderer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
namespace TreeDecorator
{
    class OrnamentBox
    {
        /// <summary>
        /// Length of the open animation in the same milliseconds that ElapsedMilli adds to
        /// m_iExpansionTimer; the box width finishes at half this time and the height and arrow
        /// fade at the full time.
        /// </summary>
        private const int EXPAND_SPEED = 1000;

        /// <summary>
        /// Easing factor for sin(SINE_STOP * t) / sin(SINE_STOP), which is 0 at t=0 and 1 at t=1
        /// but peaks near t≈0.76 at about 1.14, so the box overshoots by roughly 14% and settles
        /// back.
        /// </summary>
        private const float SINE_STOP = 2.07f;

        private const int DECORATION_COUNT = 128;

        private const int FIRST_ORNAMENT_INDEX = 13;

        private Vector2 m_vBoxSize;
        /// <summary>
        /// Width is 0 and height a third of the full box, so the box grows out of a thin vertical
        /// sliver.
        /// </summary>
        private Vector2 m_vShrunkBoxSize;

        /// <summary>
        /// Runs from 0 to EXPAND_SPEED while opening, and counts back down to 0 while shrinking.
        /// </summary>
        private int m_iExpansionTimer;

        private RenderSprite m_sprBox;
        private RenderSprite m_sprArrowUp;
        private RenderSprite m_sprArrowDown;

        private List<Decoration> m_decorations;
        /// <summary>
        /// One lock sprite per non-first column slot of a single page, built in
        /// LoadAvailableOrnaments and reused on every page.
        /// </summary>
        private List<RenderSprite> m_locks;

        /// <summary>
        /// Used as an integer in the hit test, so the half-size is 25.
        /// </summary>
        private const int ornamentSize = 50;
        private const int ornamentSpacing = 60;

        private const int bufferSpace = 20;

        private const int lockWidth = 50;

        private bool m_bBoxFullyVisible;
        private bool m_bBoxFullyHidden;

        private bool m_bShowingBox;
        private bool m_bHidingBox;
        /// <summary>
        /// Set by HideBox as a request; m_bHidingBox only turns on once the current page's
        /// decorations have finished hiding.
        /// </summary>
        private bool m_bIsHiding;

        private bool m_bPageTransition;

        private int m_iPageNum;

        /// <summary>
        /// Derived once in the constructor from the full box size and never changed, so every page
        /// has numRows * numColumns slots.
        /// </summary>
        private int numRows, numColumns;

        private int m_iMaxPageNum;

        /// <summary>
        /// Page to switch to once the current page has finished hiding.
        /// </summary>
        private int m_iGoPage;

        /// <summary>
        /// Stays true from the moment a new page starts showing until Update sees everything on it
        /// fully shown, so that IsSwitchingPages covers the fade-in too.
        /// </summary>
        private bool m_bIsShowingTransitionOrnaments;

        private FarseerGames.FarseerPhysics.PhysicsSimulator m_simulation;

        public OrnamentBox(FarseerGames.FarseerPhysics.PhysicsSimulator sim)
        {
            m_simulation = sim;
            m_bIsShowingTransitionOrnaments = false;
            m_iMaxPageNum = 0;
            m_bPageTransition = false;
            
            m_sprBox = SpriteManager.GetSprite("images/treeDecorator/box", Vector2.Zero, 1);
            Rectangle r = SceneRenderer.GetScreenSafeArea();
            // Position acts as the sprite centre (the hit tests use ±half size), so this puts the
            // box's right edge on the safe area's right edge.
            Vector2 pos = new Vector2(r.Right - m_sprBox.SurfaceScale.X / 2.0f, r.Bottom - 200);
            m_sprBox.Position = pos;
            // Height is reduced before the size is captured, so the row count and the arrow
            // placement use the reduced height.
            m_sprBox.SurfaceScale = new Vector2(m_sprBox.SurfaceScale.X, m_sprBox.SurfaceScale.Y * 0.82f);
            m_vBoxSize = m_sprBox.SurfaceScale;

            // For example, a full box 400 high gives (400 - 40) / 60 = 6 rows, truncated toward
            // zero.
            numRows = (int) ((m_vBoxSize.Y - 2 * bufferSpace) / ornamentSpacing);
            numColumns = (int)((m_vBoxSize.X - 2 * bufferSpace) / ornamentSpacing);

            m_vShrunkBoxSize = new Vector2(0, m_vBoxSize.Y / 3.0f);

            // The arrows sit centred on the bottom and top edges of the full-size box and stay
            // invisible until ScaleBox fades them in.
            m_sprArrowDown = SpriteManager.GetSprite("images/treeDecorator/boxArrowDown", pos + new Vector2(0.0f, m_vBoxSize.Y / 2.0f), 2);
            m_sprArrowDown.Alpha = 0.0f;

            m_sprArrowUp = SpriteManager.GetSprite("images/treeDecorator/boxArrowUp", pos - new Vector2(0.0f, m_vBoxSize.Y / 2.0f), 2);
            m_sprArrowUp.Alpha = 0.0f;
            

            m_bBoxFullyHidden = false;
            m_bBoxFullyVisible = false;
            m_bShowingBox = false;
            m_bHidingBox = false;
            m_bIsHiding = false;

            m_iExpansionTimer = 0;

            m_iPageNum = 0;

            m_iGoPage = 0;

            m_locks = new List<RenderSprite>();

            LoadAvailableOrnaments();

            // Opening begins immediately, but it only advances when Update is called.
            ShowBox();
        }

        /// <summary>
        /// load all ornaments available to user
        /// </summary>
        public void LoadAvailableOrnaments()
        {
            m_decorations = new List<Decoration>();

            // Offsets the first slot so the grid is centred on the box; with 3 columns, x = 90 -
            // 30 = 60, which puts the columns at centre -60, 0 and +60.
            Vector2 displacementVec = new Vector2(ornamentSpacing * numColumns / 2f - ornamentSpacing / 2f, ornamentSpacing * numRows / 2f - ornamentSpacing / 2f);
            Vector2 upperLeft = m_sprBox.Position - displacementVec;

            for (int i = 0; i < DECORATION_COUNT; i++)
            {
                // The row wraps with % numRows, so every page reuses the same screen slots; page p
                // holds indices p*numRows*numColumns up to the next page's start.
                Vector2 position = new Vector2(upperLeft.X + ornamentSpacing * (i % numColumns), upperLeft.Y + ornamentSpacing * ((i / numColumns) % (numRows)));

                if (i >= FIRST_ORNAMENT_INDEX) // If this is an ornament, as opposed to tinsel
                {
                    m_decorations.Add(new Ornament(i, position, 100, ornamentSize, null));
                }

                else
                {
                    m_decorations.Add(new Tinsel(i, position, 100, null));
                }

                // Only slots on the first page (i / numColumns < numRows) outside column 0 get a
                // lock, so m_locks lists the locked slots in the same order that Draw meets them
                // on any page.
                if (i % numColumns != 0 && i / numColumns < numRows)
                {
                    m_locks.Add(SpriteManager.GetSprite("images/treeDecorator/lock", position, 101));
                    m_locks.Last().Alpha = 0.6f;
                    m_locks.Last().WidthScale = lockWidth;
                }
            }

            // Integer division gives whole pages only; for example, 128 items with 3 columns and 4
            // rows gives 42 / 4 = 10.
            m_iMaxPageNum = m_decorations.Count() / numColumns / numRows;
        }

        public void ShowOrnaments()
        {
            for (int i = 0; i < m_decorations.Count; i++)
            {
                // Only indices on the current page are affected; other pages keep their state.
                if (i >= m_iPageNum * numRows * numColumns && i < (m_iPageNum + 1) * numRows * numColumns)
                {
                    m_decorations[i].Show();
                }
            }
        }

        public void HideOrnaments()
        {
            for (int i = 0; i < m_decorations.Count; i++)
            {
                if (i >= m_iPageNum * numRows * numColumns && i < (m_iPageNum + 1) * numRows * numColumns)
                {
                    m_decorations[i].Hide();
                }
            }
        }

        public Decoration GetDecoration(Vector2 pos)
        {


            // The arrows are tested before the box bounds because they straddle the box edges and
            // may lie partly outside them.
            if (pos.X > m_sprArrowDown.Position.X - m_sprArrowDown.SurfaceScale.X / 2.0f &&
                pos.X < m_sprArrowDown.Position.X + m_sprArrowDown.SurfaceScale.X / 2.0f &&
                pos.Y < m_sprArrowDown.Position.Y + m_sprArrowDown.SurfaceScale.Y / 2.0f &&
                pos.Y > m_sprArrowDown.Position.Y - m_sprArrowDown.SurfaceScale.Y / 2.0f)
            {
                NextPage();

                return null;
            }

            if (pos.X > m_sprArrowUp.Position.X - m_sprArrowUp.SurfaceScale.X / 2.0f &&
                pos.X < m_sprArrowUp.Position.X + m_sprArrowUp.SurfaceScale.X / 2.0f &&
                pos.Y < m_sprArrowUp.Position.Y + m_sprArrowUp.SurfaceScale.Y / 2.0f &&
                pos.Y > m_sprArrowUp.Position.Y - m_sprArrowUp.SurfaceScale.Y / 2.0f)
            {
                PrevPage();

                return null;
            }

            // Any point outside the box rectangle cannot hit a decoration.
            if (pos.X < m_sprBox.Position.X - m_sprBox.SurfaceScale.X / 2.0f ||
                pos.X > m_sprBox.Position.X + m_sprBox.SurfaceScale.X / 2.0f ||
                pos.Y > m_sprBox.Position.Y + m_sprBox.SurfaceScale.Y / 2.0f ||
                pos.Y < m_sprBox.Position.Y - m_sprBox.SurfaceScale.Y / 2.0f)
            {
                return null;
            }

                for (int i = 0; i < m_decorations.Count; i++)
                {
                    if (i >= m_iPageNum * numRows * numColumns && i < (m_iPageNum + 1) * numRows * numColumns)
                    {
                        // Square hit area 50 wide around each decoration's position; the first
                        // match in index order wins.
                        if (pos.X > m_decorations[i].GetPosition().X - ornamentSize / 2
                            && pos.X < m_decorations[i].GetPosition().X + ornamentSize / 2
                            && pos.Y < m_decorations[i].GetPosition().Y + ornamentSize / 2
                            && pos.Y > m_decorations[i].GetPosition().Y - ornamentSize / 2
                           )
                        {
                            // In trial mode only column 0 can be picked; other columns open the
                            // purchase prompt and return nothing, matching the lock sprites drawn
                            // over them.
                            if (ChristmasCombo.Game1.IsTrial()
                                && (m_decorations.IndexOf(m_decorations[i]) % numColumns) != 0)
                            {
                                SpawnPurchaseScreen();
                                return null;
                            }
                            return m_decorations[i];
                        }
                    }
                }
            
                return null;
        }

        public void SpawnPurchaseScreen()
        {
            new Screens.OptionScreen("You must", "purchase to", "unlock this", "ornament", "", "PURCHASE", "CANCEL", true, true, "Purchase", m_simulation, null);
        }

        public void Draw(TimeTracker gameTime)
        {
            m_sprBox.Draw(gameTime);
            m_sprArrowUp.Draw(gameTime);
            m_sprArrowDown.Draw(gameTime);


            int lockCount = 0;
            for (int i = 0; i < m_decorations.Count; i++)
            {
                if (i >= m_iPageNum * numRows * numColumns && i < (m_iPageNum + 1) * numRows * numColumns)
                {
                    m_decorations[i].Draw(gameTime);
                    // lockCount counts the drawn items outside column 0 on this page, which is how many
                    // locks line up with them. Column 0 stays unlocked in trial, matching the
                    // check in GetDecoration.
                    if (i % numColumns != 0)
                        lockCount++;
                }
            }
            // Locks appear during page changes or when the box is settled open, but not while it
            // is growing, shrinking or fully hidden.
            if (ChristmasCombo.Game1.IsTrial() && (IsSwitchingPages() || (!m_bShowingBox && !m_bHidingBox && !IsFullyHidden())))
            {
                for (int i = 0; i < lockCount; i++)
                {
                    m_locks[i].Draw(gameTime);
                }
            }
        }

        public void ShowBox()
        {
            m_bShowingBox = true;
            m_bBoxFullyHidden = false;
            // Starts the visible size from the sliver and rewinds the timer, so ExpandBox always
            // animates from the beginning.
            m_sprBox.SurfaceScale = m_vShrunkBoxSize;

            m_iExpansionTimer = 0;
        }

        public void HideBox()
        {
            m_bIsHiding = true;
            // The box snaps to full size and the ornaments start hiding; shrinking waits until
            // Update sees the current page fully hidden.
            m_sprBox.SurfaceScale = m_vBoxSize;
            HideOrnaments();
        }

        private void ExpandBox(TimeTracker gameTime)
        {
            // Once the timer passes EXPAND_SPEED it is clamped, opening ends and the current
            // page's ornaments are shown.
            m_iExpansionTimer += gameTime.ElapsedMilli;
            if (m_iExpansionTimer > EXPAND_SPEED)
            {
                m_iExpansionTimer = EXPAND_SPEED;
                m_bShowingBox = false;
                ShowOrnaments();
            }

            ScaleBox();
        }

        private void ShrinkBox(TimeTracker gameTime)
        {
            // The countdown starts from wherever the timer stands, normally EXPAND_SPEED after a
            // full open, and ends by marking the box fully hidden.
            m_iExpansionTimer -= gameTime.ElapsedMilli;
            if (m_iExpansionTimer < 0)
            {
                m_iExpansionTimer = 0;
                m_bHidingBox = false;
                m_bIsHiding = false;

                m_bBoxFullyHidden = true;
            }

            ScaleBox();
        }

        private void ScaleBox()
        {
            // Width progress saturates at half of EXPAND_SPEED; at 250 ms timeX is 0.5, which the
            // easing turns into sin(1.035)/sin(2.07) ≈ 0.98 of the width.
            float timeX = System.Math.Min(1.0f, (float)m_iExpansionTimer / ((float)EXPAND_SPEED / 2.0f));
            float timeY = MathHelper.PiOver2;
            // Height progress starts from just after zero and reaches 1 at EXPAND_SPEED; at 250 ms
            // it is about 0.249, which eases to about 0.56.
            float timeYArrow = System.Math.Max(0.0f, ((float)m_iExpansionTimer - timeY) / ((float)EXPAND_SPEED - timeY));

            timeX = (float)(System.Math.Sin(SINE_STOP * timeX) / System.Math.Sin(SINE_STOP));
            timeYArrow = (float)(System.Math.Sin(SINE_STOP * timeYArrow) / System.Math.Sin(SINE_STOP));

            // Blends each axis linearly between the shrunk and full sizes using the eased
            // progress.
            m_sprBox.SurfaceScale = new Vector2(
                (timeX) * m_vBoxSize.X + (1.0f - timeX) * m_vShrunkBoxSize.X, 
                (timeYArrow) * m_vBoxSize.Y + (1.0f - timeYArrow) * m_vShrunkBoxSize.Y);

            // Arrow opacity follows the timer linearly, so the arrows fade in during opening and
            // fade out during shrinking.
            m_sprArrowDown.Alpha = System.Math.Min(1.0f, (float)m_iExpansionTimer / ((float)EXPAND_SPEED));
            m_sprArrowUp.Alpha = m_sprArrowDown.Alpha;
        }

        public void Update(TimeTracker gameTime)
        {
            if (m_bShowingBox)
            {
                ExpandBox(gameTime);
            }

            if (m_bHidingBox)
            {
                ShrinkBox(gameTime);
            }

            // Starts true when no animation is running; the loop below clears it if any
            // current-page decoration is not fully shown.
            m_bBoxFullyVisible = !m_bShowingBox && !m_bHidingBox;
            bool bFullyHidden = true;

            for (int i = 0; i < m_decorations.Count; i++)
            {
                // Every decoration is updated, including off-page ones, so their show or hide
                // animations keep running.
                m_decorations[i].Update(gameTime);
                if (i >= m_iPageNum * numRows * numColumns && i < (m_iPageNum + 1) * numRows * numColumns)
                {
                    if (!m_decorations[i].IsFullyShown())
                    {
                        m_bBoxFullyVisible = false;
                    }
                    if (!m_decorations[i].IsFullyHidden())
                    {
                        bFullyHidden = false;
                    }
                }
            }

            if (m_bBoxFullyVisible)
            {
                m_bIsShowingTransitionOrnaments = false;
            }

            // The box starts shrinking only after the current page's decorations have all hidden.
            if (bFullyHidden && m_bIsHiding)
            {
                m_bHidingBox = true;
            }

            // Completes a page change: the current page has finished hiding, so the target page
            // becomes current and begins showing.
            if (bFullyHidden && m_bPageTransition)
            {
                m_bPageTransition = false;
                m_iPageNum = m_iGoPage;
                m_bIsShowingTransitionOrnaments = true;
                ShowOrnaments();
            }
        }

        public bool IsFullyShown()
        {
            return m_bBoxFullyVisible;
        }

        public bool IsSwitchingPages()
        { 
            return m_bPageTransition || m_bIsShowingTransitionOrnaments;
        }

        public bool IsFullyHidden()
        {
            return m_bBoxFullyHidden;
        }

        public bool IsShowing()
        {
            // Also true during the stretch after expansion ends while the ornaments are still
            // appearing.
            return m_bShowingBox || (!m_bBoxFullyHidden && !m_bBoxFullyVisible && !m_bIsHiding);
        }

        public bool IsHiding()
        {
            return m_bIsHiding;
        }

        public void NextPage()
        {
            if (m_bBoxFullyVisible)
            {
                HideOrnaments();
                // Wraps forward, so page m_iMaxPageNum - 1 goes to 0; the request is ignored
                // unless the box is fully visible.
                m_iGoPage = (m_iPageNum + 1) % m_iMaxPageNum;
                m_bPageTransition = true;
            }
        }

        public void PrevPage()
        {
            if (m_bBoxFullyVisible)
            {
                HideOrnaments();
                // Wraps backward from page 0 to the last whole page.
                m_iGoPage = m_iPageNum - 1;
                if (m_iGoPage < 0)
                {
                    m_iGoPage = this.m_iMaxPageNum - 1;
                }
                m_bPageTransition = true;
            }
        }
    }
}

/*
 * Menu tile that crops a sprite to a screen-sized region, pulses its width while selected, and on
 * activation slides to the screen centre while stretching to full screen width. Callers set
 * Selected and call Update and Draw each frame, then call Activate and poll Completed until the
 * fly-out finishes. After activation the selection pulse is no longer applied.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using Renderer;
using Graphics;

using GameTimer;

using ChristmasCombo;

namespace Screens
{
    /// <summary>
    /// Image for the screen to transition
    /// </summary>
    public class ScreenComponent
    {
        private RenderSprite m_spr;
        private RenderSprite m_border;

        private bool m_bActivated;
        private bool m_bSelected;
        private bool m_bCompletedActivation;
        private Vector2 m_vMoveSpeed;
        private float m_fGrowSpeed;

        private int m_iTransitionTime;
        
        /// <summary>
        /// Pulsing effect for this button
        /// </summary>
        private float m_fGrowthWidth;
        private float m_fStartWidth;
        /// <summary>
        /// Time I've been pulsing
        /// </summary>
        private float m_fPulseTimer;

        /// <summary>
        /// ScreenComponent constructor
        /// </summary>
        public ScreenComponent(String sourceImage, Vector2 location, float startWidth, float growthWidth)
        {
            m_fGrowthWidth = growthWidth;
            m_fStartWidth = startWidth;

            Vector2 scrDim = SceneRenderer.GetScreenDim();

            m_spr = SpriteManager.GetSprite(sourceImage, location, 0f);
            // Crops the image to its centred screen-sized region: a 1600x1000 image on a 1280x720
            // screen gives delCrop (320,280), so the crop starts at (160,140) and ends 1280x720.
            Vector2 delCrop = m_spr.SurfaceScale - scrDim;
            m_spr.GetSpriteImage().X = (int)delCrop.X / 2;
            m_spr.GetSpriteImage().Width -= delCrop.X;
            m_spr.GetSpriteImage().Y = (int)delCrop.Y / 2;
            m_spr.GetSpriteImage().Height -= delCrop.Y;
            m_spr.SurfaceScale = new Vector2(m_spr.GetSpriteImage().Width, m_spr.GetSpriteImage().Height);

            //Grow to maximum extent
            m_spr.WidthScale = startWidth;

            m_border = SpriteManager.GetSprite("images/blankSquare", location, -0.1f);
            // The border is the tile plus 10 in each dimension, so it shows as a frame around the
            // tile when drawn.
            m_border.SurfaceScale = m_spr.SurfaceScale + new Vector2(10, 10);

            m_bSelected = false;
            m_bActivated = false;
            m_bCompletedActivation = false;
            m_iTransitionTime = 0;
        }

        public void Update(TimeTracker gameTime)
        {
            if (m_bActivated) 
            {
                // Once activation completes, neither sprite is moved or resized again.
                if (!m_bCompletedActivation)
                {
                    //Get us in the middle
                    m_spr.Position += gameTime.ElapsedMilli * m_vMoveSpeed;

                    //Get us stretched out
                    m_spr.WidthScale += gameTime.ElapsedMilli * m_fGrowSpeed;

                    // Overshoot is clamped: width snaps to exactly screen width and position to
                    // the centre, which also absorbs any position drift from frame-time rounding.
                    if (m_spr.WidthScale > SceneRenderer.GetScreenDim().X)
                    {
                        m_spr.WidthScale = SceneRenderer.GetScreenDim().X;
                        m_spr.Position = SceneRenderer.GetScreenDim() / 2;
                        m_bCompletedActivation = true;
                    }

                    m_border.SurfaceScale = m_spr.SurfaceScale + new Vector2(10, 10);
                    m_border.Position = m_spr.Position;
                }
            }
            else
            {
                if (m_bSelected)
                {
                    m_fPulseTimer += gameTime.FractionOfSecond;
                    // factor swings between 0.5 and 1.5 with a two-second period.
                    float factor = ((float)(Math.Sin(m_fPulseTimer * Math.PI) + 2) / 2);

                    m_iTransitionTime += gameTime.ElapsedMilli;
                    if (m_iTransitionTime > 200)
                    {
                        m_iTransitionTime = 200;
                    }
                    // m_iTransitionTime (0 to 200 ms) blends start width into pulsing growth
                    // width; at 100 ms with factor 1 the width is half of each.
                    m_spr.WidthScale = m_fStartWidth * (1 - (float)(m_iTransitionTime) / 200) + factor * m_fGrowthWidth * ((float)(m_iTransitionTime) / 200);

                    m_border.SurfaceScale = m_spr.SurfaceScale + new Vector2(10, 10);
                }
                else
                {
                    // The Selected setter zeroes m_fPulseTimer on every change and this branch
                    // never advances it, so factor here is 1 and the width eases back linearly to
                    // the start width.
                    float factor = ((float)(Math.Sin(m_fPulseTimer * Math.PI * 2) + 2) / 2);
                    m_iTransitionTime -= gameTime.ElapsedMilli;
                    if (m_iTransitionTime < 0)
                    {
                        m_iTransitionTime = 0;
                    }
                    m_spr.WidthScale = m_fStartWidth * (1 - (float)(m_iTransitionTime) / 200) + factor * m_fGrowthWidth * ((float)(m_iTransitionTime) / 200);
                }
            }
        }

        public void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);

            // The border is drawn only while selected.
            if (m_bSelected)
            {
                m_border.Draw(gameTime);
            }
        }

        public bool Selected
        {
            get
            {
                return m_bSelected;
            }
            set
            {
                // The pulse restarts only on a real change, so assigning the same value again
                // keeps the pulse phase.
                if (m_bSelected != value)
                {
                    //RESTART
                    m_fPulseTimer = 0;
                }
                m_bSelected = value;
            }
        }

        public void Activate()
        {
            m_spr.Depth = 1;
            m_border.Depth = 0.9f;

            // Both speeds are per millisecond and sized to arrive in about 500 ms; on a 1280-wide
            // screen with width 400 the grow speed is 880 / 500 = 1.76 per millisecond.
            m_fGrowSpeed = (SceneRenderer.GetScreenDim().X - m_spr.WidthScale) / 500f;
            m_vMoveSpeed = (SceneRenderer.GetScreenDim() / 2 - m_spr.Position) / 500f;

            m_bActivated = true;
        }

        public bool Completed()
        {
            return m_bCompletedActivation;
        }

    }
}

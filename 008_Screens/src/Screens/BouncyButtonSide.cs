/*
 * Draws a menu button as a sprite with one or two text lines, which bobs all the time, swells
 * while selected and slides vertically on or off screen. The owning menu calls Enter or Exit with
 * the button's index to stagger the slide. Update then advances the slide, the bob phase and the
 * grow state each frame, before Draw renders the sprite and its text at the resulting scale.
 * Activate plays the select sound and then runs the callback given to the constructor.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

using Renderer;
using ChristmasCombo;

namespace Screens
{
    public class BouncyButtonSide : Button
    {
        public delegate void SelectFunc();

        string m_text;
        string m_text2;

        RenderSprite m_spr;
        
        Vector2 m_vStartingScale;
        Vector2 m_vTransitionSmallA, m_vTransitionSmallB;
        Vector2 m_vTransitionLargeA, m_vTransitionLargeB;
        Vector2 m_vScrollOffset;

        /// <summary>
        /// Blend from 0 (small scale pair) to 1 (large scale pair); it moves 3 per second, so a
        /// full swap takes about a third of a second.
        /// </summary>
        float m_fState;
        bool m_bGrowing;
        /// <summary>
        /// Bob phase in radians, advanced 2 per second, so one bob cycle lasts about 3.14 seconds.
        /// </summary>
        float m_fTimer;

        bool m_bIsEntering;
        bool m_bIsExiting;

        /// <summary>
        /// Milliseconds still to wait before a pending slide starts moving.
        /// </summary>
        int m_iWaitTime;
        
        //the function invoked when the button is hit
        SelectFunc m_activation;

        //the width of the text
        float m_fTextWidth, m_fTextWidth2;

        public BouncyButtonSide(Vector2 pos, RenderSprite spr, string s, string s2, SelectFunc f) : base(pos)
        { 
            Initialize(pos, spr, s, s2, f);
        }
        public BouncyButtonSide(Vector2 pos, RenderSprite spr, string s, SelectFunc f) : base(pos)
        {
            // With no second line, Draw uses the single-line layout.
            Initialize(pos, spr, s, "", f);
        }

        public void Initialize(Vector2 pos, RenderSprite spr, string s, string s2, SelectFunc f)
        {
            m_bIsHorizontal = true;

            m_text2 = s2;
            m_activation = f;
            m_iWaitTime = 0;
            m_bIsExiting = false;
            m_bIsEntering = false;


            m_fState = 0;
            m_bGrowing = false;

            Position = pos;
            m_spr = spr;
            // Every later sprite scale is a multiple of this starting scale, and Draw divides by
            // it to scale the text along with the sprite.
            m_vStartingScale = m_spr.SurfaceScale;


            m_spr.SurfaceScale = m_vTransitionSmallA * m_vStartingScale;
            m_fHeight = m_spr.SurfaceScale.X;
            m_text = s;
            m_fTextWidth = SceneRenderer.GetStringWidth(Renderer.fonts.Calibri, m_text);

            m_fTextWidth2 = SceneRenderer.GetStringWidth(Renderer.fonts.Calibri, m_text2);

            //Controls these two values in the alien-breaking of this on the artist artwork
            //this just tells it how much of the 75px height the image should take up
            
            m_vTransitionSmallA = new Vector2(.25f, .25f);
            m_vTransitionSmallB = new Vector2(.35f, .35f);

            m_vTransitionLargeA = new Vector2(1f, .9f);
            m_vTransitionLargeB = new Vector2(.9f, 1f);

            Deselect();
        }

        

        #region Implementation of abstract methods
        public override void Enter(int index)
        {
            m_bIsEntering = true;
            // Each index adds 100 ms of delay, so index 3 waits 300 ms and the buttons arrive one
            // after another.
            m_iWaitTime = index * 100;

            // The offset starts 150 px below the bottom of the screen, and Update shrinks it to
            // zero.
            m_vScrollOffset = new Vector2(0, SceneRenderer.GetScreenDim().Y + 150 - GlobalPosition.Y);
        }
        public override void Exit(int index)
        {
            m_bIsExiting = true;
            m_iWaitTime = index * 100;
        }

        public override bool IsMoving()
        {
            return m_bIsEntering || m_bIsExiting;
        }

        public override void Activate()
        {
            SoundEffect s = SoundManager.GetSoundEffect("sounds/menus/select");
            SoundManager.AddSoundToPlay(s, 0.5f, 0f, 0);
            m_activation();
        }

        public override void Draw(TimeTracker gameTime)
        {
            m_spr.Draw(gameTime);

            if (m_text2.Equals(""))
            {
               
                // The text scales with the sprite's growth; subtracting half the scaled width
                // centers it horizontally. One line sits 25 up, while two lines use 10 and 45.
                SceneRenderer.DrawString(Renderer.fonts.Calibri, m_text, (m_spr.Position) - m_spr.SurfaceScale / m_vStartingScale * new Vector2(m_fTextWidth / 2, 25), Color.Black, m_spr.SurfaceScale / m_vStartingScale);
            }
            else
            {
                SceneRenderer.DrawString(Renderer.fonts.Calibri, m_text, (m_spr.Position) - m_spr.SurfaceScale / m_vStartingScale * new Vector2(m_fTextWidth / 2, 10), Color.Black, m_spr.SurfaceScale / m_vStartingScale);

                SceneRenderer.DrawString(Renderer.fonts.Calibri, m_text2, (m_spr.Position) - m_spr.SurfaceScale / m_vStartingScale * new Vector2(m_fTextWidth2 / 2, 45), Color.Black, m_spr.SurfaceScale / m_vStartingScale);

            }
            
        }

        public override void Update(TimeTracker gameTime)
        {
            if (m_bIsEntering || m_bIsExiting)
            {
                // The slide only moves once this countdown drops below zero.
                m_iWaitTime -= gameTime.ElapsedMilli;
                if (m_iWaitTime < 0)
                {
                    if (m_bIsEntering)
                    {
                        // Moves 1400 px per second, then clamps at zero to end the entry.
                        m_vScrollOffset -= new Vector2(0, 1400) * gameTime.FractionOfSecond;
                        if (m_vScrollOffset.Y <= 0)
                        {
                            m_vScrollOffset = new Vector2();
                            m_bIsEntering = false;
                        }
                    }
                    else if (m_bIsExiting)
                    {
                        m_vScrollOffset += new Vector2(0, 1400) * gameTime.FractionOfSecond;

                        // Exit ends past the same off-screen distance that Enter starts from, and
                        // the offset is left there.
                        if (m_vScrollOffset.Y > SceneRenderer.GetScreenDim().Y + 150 - GlobalPosition.Y)
                        {
                            m_bIsExiting = false;
                        }
                    }
                }
            }


            //apply our fucntion that I derived to get a natural bouncing animation
            m_fTimer += gameTime.FractionOfSecond * 2;

            // fTrans swings between 0 and 1 with the sine of the bob phase.
            float fTrans = (1f + (float)Math.Sin(m_fTimer)) / 2f;
            
            if (m_bGrowing)
            {
                m_fState += gameTime.FractionOfSecond * 3;
                if (m_fState > 1)
                {
                    m_fState = 1;
                }
            }
            else
            {
                m_fState -= gameTime.FractionOfSecond * 3;
                if (m_fState < 0)
                {
                    m_fState = 0;
                }
            }

            // Bilinear blend. At state 0 the scale bobs between 0.25 and 0.35; at state 1 it
            // alternates between (1, 0.9) and (0.9, 1) for a squash and stretch effect.
            Vector2 vTrans = (1 - m_fState) * ((1 - fTrans) * m_vTransitionSmallA + fTrans * m_vTransitionSmallB) + m_fState * ((1 - fTrans) * m_vTransitionLargeA + fTrans * m_vTransitionLargeB);
            m_spr.SurfaceScale = vTrans * m_vStartingScale;
            // Goes from 0.35 to 1 times the starting X scale as the state grows, matching the
            // larger end of each pair.
            m_fHeight = m_vStartingScale.X * (.35f * (1 - m_fState) + 1f * (m_fState));

            m_spr.Position = (GlobalPosition + m_vScrollOffset) + new Vector2(m_fHeight/2, 0);
        }

        public override void Deselect()
        {
            m_bGrowing = false;
        }

        public override void Select(bool firstSelect)
        {
            m_bGrowing = true;

            if (firstSelect)
            {
                // On the first selection the button snaps to full size without playing the grow
                // animation.
                m_fState = 1;
            }
        }

#endregion
    }
}

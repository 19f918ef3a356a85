/*
 * Plays a timed intro of two full-screen images on a black backbuffer, then hands over to scene 0.
 * Init loads both images through their own content manager keyed "SPLASH" and adds them fully
 * transparent. Update then walks m_stateIndex from -1 to 7, using m_counter as the seconds spent
 * in the current step and zeroing it on each advance. AfterRemove unloads that content manager, so
 * the images must not be used after the scene is removed.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using MiveFen;
using MiveFen.Graphics;
using MiveFen.GameObjects;
using MiveFen.GameObjects.Gui;

namespace ChangeOfColor
{
    public class Splash : BaseScene
    {
        /// <summary>
        /// Starts at -1 so the first step is a one-second pause on black before any image fades in;
        /// 0 to 6 are the timed steps and 7 is the idle end state.
        /// </summary>
        int m_stateIndex = -1;
        MiveFen_2D_Object m_splash1;
        MiveFen_2D_Object m_splash2;

        /// <summary>
        /// Seconds gathered from ElapsedGameTime in the current step; zeroed on every step change,
        /// so any time past a threshold is dropped.
        /// </summary>
        double m_counter = 0;

        public override void Init()
        {
            // A separate manager sharing the root directory of "Content" lets AfterRemove unload
            // just the splash images.
            ManagerManager.ContentManager.CreateAndAddContentManager(
                "SPLASH",
                ManagerManager.ContentManager.GetContentManagerWithKey("Content").RootDirectory);

            m_splash1 = new MiveFen_2D_Object("SPLASH", "Textures/Backgrounds/splash_1", 800, 600);
            m_splash1.Position = new Vector3(400, 300, 0);
            m_splash1.Sprite.Alpha = 0;
            Root2D.AddNodeObjectToChildren(m_splash1);

            m_splash2 = new MiveFen_2D_Object("SPLASH", "Textures/Backgrounds/splash_2", 800, 600);
            m_splash2.Position = new Vector3(400, 300, 0);
            m_splash2.Sprite.Alpha = 0;
            Root2D.AddNodeObjectToChildren(m_splash2);

            (ManagerManager.GameManager as ChangeOfColor_Game).BackbufferColor = Color.Black;
        }

        public override void AfterRemove()
        {
            ManagerManager.ContentManager.UnloadContentManager("SPLASH");
            base.AfterRemove();
        }

        public override void Update(GameTime gameTime)
        {

            switch (m_stateIndex)
            {
                case -1:
                    m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_counter > 1)
                    {
                        m_stateIndex++;
                        m_counter = 0;
                    }
                    break;
                case 0:
                    m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                    // Math.Min caps the factor at 1, so the byte cast stays within 0 to 255; at
                    // 0.5 seconds alpha is (byte)127.5 = 127.
                    m_splash1.Sprite.Alpha = (byte)(Math.Min(m_counter, 1) * 255);
                    if (m_counter > 1)
                    {
                        m_stateIndex++;
                        m_counter = 0;
                    }
                    break;
                case 1:
                    m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                    if (m_counter > 3)
                    {
                        m_stateIndex++;
                        m_counter = 0;
                    }
                    break;
                case 2:
                    m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                    // Mirror of the fade-in: alpha falls from 255 to 0 over one second.
                    m_splash1.Sprite.Alpha = (byte)((1 - Math.Min(m_counter, 1)) * 255);
                    if (m_counter > 1)
                    {
                        m_stateIndex++;
                        m_counter = 0;
                    }
                    break;
                case 3:
                    m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                    m_splash2.Sprite.Alpha = (byte)(Math.Min(m_counter, 1) * 255);
                    if (m_counter > 1)
                    {
                        m_stateIndex++;
                        m_counter = 0;
                    }
                    break;
                case 4:
                    m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                    // After the three-second hold the backbuffer turns white, so the last fade-out
                    // reveals white rather than black.
                    if (m_counter > 3)
                    {
                        m_stateIndex++;
                        m_counter = 0;
                        (ManagerManager.GameManager as ChangeOfColor_Game).BackbufferColor = Color.White;
                    }
                    break;
                case 5:
                    m_counter += gameTime.ElapsedGameTime.TotalSeconds;
                    m_splash2.Sprite.Alpha = (byte)((1 - Math.Min(m_counter, 1)) * 255);
                    if (m_counter > 1)
                    {
                        m_stateIndex++;
                        m_counter = 0;
                    }
                    break;
                case 6:
                    // The index advances before LoadScene so the load is requested once; state 7
                    // then does nothing on later updates.
                    m_stateIndex++;
                    (ManagerManager.GameManager.SceneHandler as SceneHandler).LoadScene(0);
                    break;
                case 7:
                    break;
            }
            base.Update(gameTime);
        }
    }
}

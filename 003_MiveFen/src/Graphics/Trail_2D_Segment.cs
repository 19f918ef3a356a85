/*
 * Trail_2D_Segment is a 2D object that stays at a fixed world position, counts its age and flags
 * itself for removal once the age reaches MaxLifeTime. Each update it recomputes its local
 * position from that world position through its parent and, when fading, lowers its sprite's alpha
 * in step with its age.
 */
using System;
using MiveFen.GameObjects;
using Microsoft.Xna.Framework;

namespace MiveFen.Graphics
{
    /// <summary>
    ///  A segment that is part of a trail.
    /// </summary>
    public class Trail_2D_Segment : MiveFen_2D_Object
    {
        private Vector3 m_globalPosition = Vector3.Zero;
        private bool m_shouldFadeOut = false;

        private double m_maxLifeTime = 1;
        private double m_timer = 0;

        #region setters and getters

        public bool ShouldFadeOut
        {
            get { return m_shouldFadeOut; }
            set { m_shouldFadeOut = value; }
        }

        public Vector3 GlobalPosition
        {
            get { return m_globalPosition; }
            set { m_globalPosition = value; }
        }

        public double MaxLifeTime
        {
            get { return m_maxLifeTime; }
            set { m_maxLifeTime = value; }
        }

        #endregion

        public override void Init()
        {
            Type = "Trail_2D_Segment";
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            m_timer += gameTime.ElapsedGameTime.TotalSeconds;

            //die because we have exceeded our max lifetime
            if (m_timer >= m_maxLifeTime)
            {
                this.Remove = true;
            }

            this.Position = Parent.GlobalToLocal2D(m_globalPosition);

            if (m_shouldFadeOut)
            {
                // Alpha falls linearly from 255; for example, 0.25 s into a 1 s life gives 255
                // times 0.75 = 191.25, truncated to 191.
                Sprite.Alpha = (byte)(255 * (1- (m_timer / m_maxLifeTime)));
            }

            base.Update(gameTime);
        }
    }
}
